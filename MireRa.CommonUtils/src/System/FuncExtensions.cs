/*
 * Curries or partially applies two- and three-argument Funcs, and makes Funcs awaitable by running
 * them as tasks.
 */
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace System
{
    /// <summary>
    /// Func类型的 柯里化、部分应用及等待接口扩展
    /// </summary>
    public static class FuncExtensions
    {
        public static Func<T1, Func<T2, TResult>> Curry<T1, T2, TResult>(this Func<T1, T2, TResult> func)
        {
            // For add = (a, b) => a + b, add.Curry()(2)(3) gives 5; func only runs once the last
            // argument is supplied.
            return arg1 => arg2 => func(arg1, arg2);
        }

        public static Func<T1, Func<T2, Func<T3, TResult>>> Curry<T1, T2, T3, TResult>(this Func<T1, T2, T3, TResult> func)
        {
            return arg1 => arg2 => arg3 => func(arg1, arg2, arg3);
        }

        public static Func<T2, TResult> Partial<T1, T2, TResult>(this Func<T1, T2, TResult> func, T1 arg1)
        {
            // Fixes the first argument: add.Partial(2)(3) gives 5.
            return arg2 => func(arg1, arg2);
        }

        public static Func<T3, TResult> Partial<T1, T2, T3, TResult>(this Func<T1, T2, T3, TResult> func, T1 arg1, T2 arg2)
        {
            return arg3 => func(arg1, arg2, arg3);
        }

        /// <summary>
        /// 等待 Func 类型的方法执行完成
        /// </summary>
        public static TaskAwaiter<TResult> GetAwaiter<TResult>(this Func<TResult> function)
        {
            // Each await builds and starts a new task on the current scheduler, so awaiting the
            // same delegate twice runs it twice.
            var task = new Task<TResult>(function);
            task.Start();
            return task.GetAwaiter();
        }

        /// <summary>
        /// 等待 带参数Func 类型的方法执行完成
        /// </summary>
        public static TaskAwaiter<TResult> GetAwaiter<TResult>(this Func<object, TResult> function, object state)
        {
            var task = new Task<TResult>(function, state);
            task.Start();
            return task.GetAwaiter();
        }
    }
}
