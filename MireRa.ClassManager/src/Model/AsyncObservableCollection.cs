/*
 * Lets a collection that WPF binds to be changed from worker threads. Every mutating override
 * wraps its base call in one shared lock. The base methods raise OnCollectionChanged while still
 * inside that lock. OnCollectionChanged sends the event to each subscriber on its own. A
 * subscriber that is not a DispatcherObject, or whose dispatcher is the current thread, is called
 * at once with the real change. Any other subscriber gets a Reset queued to its dispatcher at
 * DataBind priority. That queued call takes the same lock before it runs.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Threading;

namespace MireRa.ClassManager.Model {
    /// <summary>
    /// Raises change events on the dispatcher thread of each WPF handler, so the collection can be
    /// modified off the UI thread. Changes and those queued handler calls hold syncRoot, so a
    /// handler never reads the list while another thread changes it.
    /// </summary>
    public class AsyncObservableCollection<T> : ObservableCollection<T>
    {
        private readonly object syncRoot = new object();

        /// <summary>
        /// Overridden so that OnCollectionChanged below can walk the invocation list handler by
        /// handler, instead of the base class raising the event.
        /// </summary>
        public override event NotifyCollectionChangedEventHandler CollectionChanged;

        protected override void InsertItem(int index, T item)
        {
            lock (syncRoot) { base.InsertItem(index, item); }
        }

        protected override void RemoveItem(int index)
        {
            lock (syncRoot) { base.RemoveItem(index); }
        }

        protected override void SetItem(int index, T item)
        {
            lock (syncRoot) { base.SetItem(index, item); }
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            lock (syncRoot) { base.MoveItem(oldIndex, newIndex); }
        }

        protected override void ClearItems()
        {
            lock (syncRoot) { base.ClearItems(); }
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Copied to a local so that a handler unsubscribing during the loop does not change
            // the list being walked.
            var eh = this.CollectionChanged;
            if (eh != null)
            {
                Delegate[] delegates = eh.GetInvocationList();

                foreach (NotifyCollectionChangedEventHandler handler in delegates)
                {
                    // A static handler has a null Target, so it falls through and is called
                    // directly on the current thread.
                    DispatcherObject dispatcherObject = handler.Target as DispatcherObject;

                    if (dispatcherObject != null)
                    {
                        Dispatcher dispatcher = dispatcherObject.Dispatcher;
                        // CheckAccess is false only when the current thread is not the one that
                        // owns that dispatcher.
                        if (dispatcher != null && !dispatcher.CheckAccess())
                        {
                            // The queued call sends Reset instead of e. By the time it runs on the
                            // UI thread, the list may have changed again and the indices in e
                            // would no longer fit. Reset makes the handler reread the whole list
                            // while it holds syncRoot.
                            dispatcher.BeginInvoke(DispatcherPriority.DataBind,
                                (System.Action)(() => { lock (syncRoot) { handler(this,
                                    new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset)); } }));

                            // Skips the direct call, so a cross-thread handler receives only the
                            // queued Reset.
                            continue;
                        }
                    }

                    // Runs synchronously with the original arguments, still inside the lock held
                    // by the mutating method.
                    handler(this, e);
                }
            }
        }
    }
}
