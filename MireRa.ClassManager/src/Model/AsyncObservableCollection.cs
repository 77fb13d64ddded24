using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Threading;

namespace MireRa.ClassManager.Model {
    /// <summary>
    /// Raises change events on the dispatcher thread of each WPF handler, so the collection can be
    /// modified off the UI thread.
    /// </summary>
    public class AsyncObservableCollection<T> : ObservableCollection<T>
    {
        public override event NotifyCollectionChangedEventHandler CollectionChanged;

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            var eh = this.CollectionChanged;
            if (eh != null)
            {
                Delegate[] delegates = eh.GetInvocationList();

                foreach (NotifyCollectionChangedEventHandler handler in delegates)
                {
                    DispatcherObject dispatcherObject = handler.Target as DispatcherObject;

                    if (dispatcherObject != null)
                    {
                        Dispatcher dispatcher = dispatcherObject.Dispatcher;
                        if (dispatcher != null && !dispatcher.CheckAccess())
                        {
                            // Cross-thread handlers receive a Reset instead of the original
                            // arguments, since the item details may be stale by the time the
                            // queued call runs.
                            dispatcher.BeginInvoke(DispatcherPriority.DataBind,
                                (System.Action)(() => handler(this,
                                    new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset))));

                            continue;
                        }
                    }

                    // Handlers that are not WPF objects, or are on their own thread, are called
                    // synchronously with the real arguments.
                    handler(this, e);
                }
            }
        }
    }
}
