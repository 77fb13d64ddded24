/*
 * Typed get, set and remove helpers over the Application.Properties dictionary, keyed by any
 * object. Get falls back to a caller-supplied default, and Set overwrites whatever the key held
 * before.
 */
namespace System.Windows
{
    /// <summary>对 System.Windows.Application 的扩展方法。</summary>
    public static class ApplicationExtensions
    {
        /// <summary>通过指定的键获取应用程序范围内的属性的值，若不存在则获取指定的默认值。</summary>
        /// <typeparam name="T">值的类型。</typeparam>
        /// <param name="application">应用程序对象。</param>
        /// <param name="key">应用程序范围内的属性的键。</param>
        /// <param name="defaultValue">默认值。</param>
        /// <returns>应用程序范围内的属性的值。</returns>
        public static T Get<T>(this Application application, object key, T defaultValue = default)
        {
            T result;
            object value = application.Properties[key];
            // A missing key reads as null, and null never matches the is-pattern, so both a
            // missing key and a value of another type return defaultValue; for example, an int
            // stored under the key and read with Get<string> gives the default.
            if (value is T)
            {
                result = (T)value;
            }
            else
            {
                return defaultValue;
            }
            return result;
        }

        /// <summary>添加或更新一个应用程序属性。</summary>
        /// <typeparam name="T">要保留的应用程序范围内的值的类型。</typeparam>
        /// <param name="application">应用程序对象。</param>
        /// <param name="key">应用程序范围内的属性的键。</param>
        /// <param name="value">应用程序范围内的属性的值。</param>
        public static void Set<T>(this Application application, object key, T value)
        {
            application.Properties[key] = value;
        }

        /// <summary>尝试删除具有指定键的应用程序属性。</summary>
        /// <param name="application">应用程序对象。</param>
        /// <param name="key">应用程序范围内的属性的键。</param>
        public static void Remove(this Application application, object key)
        {
            application.Properties.Remove(key);
        }
    }
}
