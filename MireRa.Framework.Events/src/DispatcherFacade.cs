using System;
using System.Windows.Threading;

namespace MireRa.Framework.Events
{
    /// <summary>
    /// Runs delegates on the WPF dispatcher of the thread that created this facade: directly when already
    /// on that thread, else queued to it.
    /// </summary>
    public class DispatcherFacade : IDispatcherFacade
    {
        private readonly Dispatcher dispatcher;

        public DispatcherFacade()
        {
            dispatcher = Dispatcher.CurrentDispatcher;
        }

        public void BeginInvoke(Delegate method, object arg)
        {
            if (dispatcher.CheckAccess())
                method.DynamicInvoke(arg);
            else
                dispatcher.BeginInvoke(DispatcherPriority.Normal, method, arg);
        }
    }
}
