using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace MireRa.CommonUtils
{
    /// <summary>
    /// Base of bindable models: raises PropertyChanged for a named property.
    /// </summary>
    [Serializable]
    public class NotifyBase : INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Raises PropertyChanged by expression, e.g. this.RaisePropertyChanged(r => r.IsBusy).
    /// </summary>
    public static class NotifyBaseExtensions
    {
        public static void RaisePropertyChanged<T>(this T source, Expression<Func<T, object>> property) where T : INotifyPropertyChanged
        {
            string name = GetPropertyName(property);
            if (source is NotifyBase notifyBase)
            {
                notifyBase.RaisePropertyChanged(name);
            }
            else if (source is ObservableObject observable)
            {
                observable.RaisePropertyChanged(name);
            }
        }

        private static string GetPropertyName(LambdaExpression expression)
        {
            Expression body = expression.Body;
            // A value-type property is boxed to object, which wraps the member in a Convert node.
            if (body is UnaryExpression unary)
            {
                body = unary.Operand;
            }
            return ((MemberExpression)body).Member.Name;
        }
    }
}
