using System;
using System.Threading;
using System.Threading.Tasks;

namespace MireRa.Threading.Tasks
{
    /// <summary>
    /// TaskFactory.StartNew with a typed state: the delegate gets the state as its own type.
    /// </summary>
    public static class TaskFactoryExtensions
    {
        public static Task<TResult> StartNew<TState, TResult>(this TaskFactory factory, Func<TState, TResult> function, TState state)
        {
            return factory.StartNew(s => function((TState)s), state);
        }

        public static Task StartNew<TState>(this TaskFactory factory, Action<TState> action, TState state)
        {
            return factory.StartNew(s => action((TState)s), state);
        }

        /// <summary>
        /// StartNew on the given scheduler, with no cancellation and the default options.
        /// </summary>
        public static Task StartNew(this TaskFactory factory, Action action, TaskScheduler scheduler)
        {
            return factory.StartNew(action, CancellationToken.None, TaskCreationOptions.None, scheduler);
        }

        public static Task StartNew<TState>(this TaskFactory factory, Action<TState> action, TState state, TaskScheduler scheduler)
        {
            return factory.StartNew(s => action((TState)s), state, CancellationToken.None, TaskCreationOptions.None, scheduler);
        }
    }
}
