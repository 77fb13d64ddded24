using System;
using System.Windows;
using System.Windows.Threading;
using MireRa.CommonUtils;

namespace MireRa.ClassManager.ViewModel
{
    /// <summary>
    /// Base of the view models: property change notices and Notify, which raises a notice event for
    /// the view (the view answers through the args' Completed callback).
    /// </summary>
    public abstract class ViewModelBaseCore<TViewModel> : NotifyBase
    {
        protected void Notify(EventHandler<NotificationEventArgs> handler, NotificationEventArgs e)
        {
            if (handler != null)
            {
                InternalNotify(() => handler(this, e));
            }
        }

        protected void Notify<TOutgoing>(EventHandler<NotificationEventArgs<TOutgoing>> handler, NotificationEventArgs<TOutgoing> e)
        {
            if (handler != null)
            {
                InternalNotify(() => handler(this, e));
            }
        }

        protected void Notify<TOutgoing, TIncoming>(EventHandler<NotificationEventArgs<TOutgoing, TIncoming>> handler, NotificationEventArgs<TOutgoing, TIncoming> e)
        {
            if (handler != null)
            {
                InternalNotify(() => handler(this, e));
            }
        }

        /// <summary>
        /// The views open dialogs from these notices, and some are raised on worker threads (class
        /// loading, the card receiver), so the handler runs on the UI thread; from another thread
        /// it is queued there and Notify returns at once.
        /// </summary>
        private static void InternalNotify(Action raise)
        {
            Dispatcher dispatcher = Application.Current == null ? null : Application.Current.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                raise();
            }
            else
            {
                dispatcher.BeginInvoke(raise);
            }
        }
    }
}
