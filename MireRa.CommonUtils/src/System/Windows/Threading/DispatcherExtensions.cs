using System.Windows.Threading;

namespace System.Windows.Threading
{
    /// <summary>对 System.Windows.Threading.Dispatcher 的扩展方法。</summary>
    public static class DispatcherExtensions
    {
        /// <summary>执行指定的委托。</summary>
        /// <typeparam name="T">该委托中的参数类型。</typeparam>
        /// <param name="dispatcher">具有异步操作顺序、线程同步和优先级处理功能的 <see cref="Dispatcher"/>。</param>
        /// <param name="action">在指定线程上下文的线程上执行的委托 (Delegate)。</param>
        /// <param name="args">指定的参数。</param>
        /// <returns>一个用于管理一个优先级的异步操作（顺序相关操作）的对象(用于在单个线程上调用方法)。</returns>
        public static DispatcherOperation BeginInvoke<T>(this Dispatcher dispatcher, Action<T> action, T args)
        {
            // Wrapping args in an array passes it as exactly one argument. Passed directly, an
            // args that is itself object[] would be spread into several arguments, and a null
            // would pass no argument. Runs at Normal priority.
            return dispatcher.BeginInvoke(action, new object[] { args });
        }

        /// <summary>执行指定的具有指定优先级的委托。</summary>
        /// <typeparam name="T">委托参数的类型。</typeparam>
        /// <param name="dispatcher">具有异步操作顺序、线程同步和优先级处理功能的 <see cref="Dispatcher"/>。</param>
        /// <param name="action">在指定线程上下文的线程上执行的委托 (Delegate)。</param>
        /// <param name="priority">该操作的优先级(相对于 <see cref="System.Windows.Threading.Dispatcher"/> 事件队列中的其他事件进行操作)。</param>
        /// <param name="args">指定的参数。</param>
        /// <returns>一个用于管理一个优先级的异步操作（顺序相关操作）的对象(用于在单个线程上调用方法)。</returns>
        public static DispatcherOperation BeginInvoke<T>(this Dispatcher dispatcher, Action<T> action, DispatcherPriority priority, T args)
        {
            // Same single-argument wrapping as above, at the given priority.
            return dispatcher.BeginInvoke(action, priority, new object[] { args });
        }

        /// <summary>在与 <see cref="System.Windows.Threading.Dispatcher"/> 关联的线程上执行指定的委托。</summary>
        /// <typeparam name="T">委托参数的类型。</typeparam>
        /// <param name="dispatcher">具有异步操作顺序、线程同步和优先级处理功能的 <see cref="Dispatcher"/>。</param>
        /// <param name="action">在指定线程上下文的线程上执行的委托 (Delegate)。</param>
        /// <param name="args">指定的参数。</param>
        public static void Invoke<T>(this Dispatcher dispatcher, Action<T> action, T args)
        {
            // Blocks until action has run on the dispatcher's thread. Exceptions thrown by action
            // reach the caller.
            dispatcher.Invoke(action, new object[] { args });
        }

        /// <summary>在与 <see cref="System.Windows.Threading.Dispatcher"/> 关联的线程上，以指定的优先级，执行指定委托。</summary>
        /// <typeparam name="T">委托参数的类型。</typeparam>
        /// <param name="dispatcher">具有异步操作顺序、线程同步和优先级处理功能的 <see cref="Dispatcher"/>。</param>
        /// <param name="action">在指定线程上下文的线程上执行的委托 (Delegate)。</param>
        /// <param name="priority">该操作的优先级(相对于 <see cref="System.Windows.Threading.Dispatcher"/> 事件队列中的其他事件进行操作)。</param>
        /// <param name="args">指定的参数。</param>
        public static void Invoke<T>(this Dispatcher dispatcher, Action<T> action, DispatcherPriority priority, T args)
        {
            // Blocks like the overload above, but queues at the given priority.
            dispatcher.Invoke(action, priority, new object[] { args });
        }
    }
}
