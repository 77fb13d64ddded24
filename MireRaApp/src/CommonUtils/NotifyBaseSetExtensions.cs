/*
 * Writes the field and raises the change only when object.Equals reports a different value, so
 * assigning the same value twice notifies only once.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace MireRa.CommonUtils
{
    /// <summary>
    /// 属性赋值：值有变化时写入字段并通知该属性改变
    /// </summary>
    public static class NotifyBaseSetExtensions
    {
        public static void Set<T, TValue>(this T source, ref TValue field, TValue value, Expression<Func<T, object>> property) where T : INotifyPropertyChanged
        {
            if (Equals(field, value))
            {
                return;
            }
            field = value;
            source.RaisePropertyChanged(property);
        }
    }
}
