/*
 * Holds one process-wide busy flag that every TWindow binds its IsBusy to, plus static helpers
 * over TWindow.AllOpenedWindow. The private constructor leaves Instance as the only instance.
 */
using MireRa.CommonUtils;
using System;
using System.Linq;

namespace Common.Controls
{
    public  class TWindowIndicator:NotifyBase
    {
        bool _IsBusy;
        TWindowIndicator() { }
        public bool IsBusy
        {
            get { return _IsBusy; }
            set
            {
                if (value == _IsBusy)
                    return;
                _IsBusy = value;
                this.RaisePropertyChanged(r => r.IsBusy);
            }
        }

        public static void SetBusy<T>(bool isBusy) where T:TWindow
        {
            // Matches the exact type T, not subclasses, takes the first such window shown, and
            // sets IsBusy asynchronously on its dispatcher; with no match, nothing happens.
            TWindow win = TWindow.AllOpenedWindow.FirstOrDefault(r => r.GetType() == typeof(T));
            if(win!=null)
                win.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        win.IsBusy = isBusy;
                    }));
        }
        public static IBusyIndicator GetCurrentBusyIndicator()
        {
            return TWindow.AllOpenedWindow.LastOrDefault();
        }

        public static bool HasBusyState()
        {
            bool isBusy = false;
            // Runs the query synchronously on the UI thread and returns false when no application
            // exists.
            if (System.Windows.Application.Current != null && System.Windows.Application.Current.Dispatcher != null)
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => isBusy = TWindow.AllOpenedWindow.Any(r => r.IsBusy)));
            return isBusy;
        }

        public static TWindowIndicator Instance = new TWindowIndicator();
    }
}
