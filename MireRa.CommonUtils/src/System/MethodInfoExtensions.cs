/*
 * Wraps MethodInfo.CreateDelegate so callers get the delegate already cast to TDelegate.
 */
using System.Reflection;

namespace System
{
    /// <summary>
    /// Typed forms of MethodInfo.CreateDelegate (also for DynamicMethod).
    /// </summary>
    public static class MethodInfoExtensions
    {
        public static TDelegate CreateDelegate<TDelegate>(this MethodInfo method) where TDelegate : Delegate
        {
            return (TDelegate)method.CreateDelegate(typeof(TDelegate));
        }

        /// <summary>
        /// The target is bound as the instance of an instance method, or as the first argument of a
        /// static one.
        /// </summary>
        public static TDelegate CreateDelegate<TDelegate>(this MethodInfo method, object target) where TDelegate : Delegate
        {
            return (TDelegate)method.CreateDelegate(typeof(TDelegate), target);
        }
    }
}
