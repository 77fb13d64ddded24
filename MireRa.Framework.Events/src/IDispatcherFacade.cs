using System;

namespace MireRa.Framework.Events
{
    /// <summary>
    /// Provides a dispatcher facade for invoking delegates on the UI thread.
    /// </summary>
    public interface IDispatcherFacade
    {
        /// <summary>
        /// Executes a delegate asynchronously on the UI thread.
        /// </summary>
        /// <param name="method">A delegate to a method that is pushed onto the dispatcher queue and executed.</param>
        /// <param name="arg">The argument to pass to the specified delegate.</param>
        void BeginInvoke(Delegate method, object arg);
    }
}
