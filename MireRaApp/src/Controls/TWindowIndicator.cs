/*
 * Holds one shared busy flag that every TWindow binds its IsBusy to. Its static helpers search
 * TWindow.AllOpenedWindow for windows that are allowed to show busy state.
 */
using MireRa.CommonUtils;
using System;
using System.Linq;
using System.Windows;
using Xceed.Wpf.Toolkit;

namespace MireRa.Controls
{
    /// <summary>
    /// 窗体类上的状态属性。用于窗体类加载状态。
    /// </summary>
    public class TWindowIndicator : NotifyBase
    {

        /// <summary>
        /// The constructor is private, so Instance is the only object; the TWindow bindings use it
        /// as their source.
        /// </summary>
        private TWindowIndicator() { }

        public static TWindowIndicator Instance = new TWindowIndicator();

        private bool _IsBusy;
        /// <summary>
        /// 繁忙状态
        /// </summary>
        public bool IsBusy
        {
            get { return _IsBusy; }
            set
            {
                if (value != _IsBusy)
                {
                    _IsBusy = value;
                    RaisePropertyChanged("IsBusy");
                    this.RaisePropertyChanged(r => r.IsBusy);
                }
            }
        }

        /// <summary>
        /// 设置一个繁忙状态(如果这个窗口没实例化,则该方法不生效) 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="isBusy"></param>
        public static void SetBusy<T>(bool isBusy)
            where T : TWindow
        {
            // Matches the exact type T, not subclasses, and takes the first such window in the
            // list. The change is queued on that window's dispatcher, so it is applied after this
            // call returns.
            TWindow win = TWindow.AllOpenedWindow.FirstOrDefault(r => r.GetType() == typeof(T) && r.CanShowBusy);
            if (win != null)
            {
                win.Dispatcher.BeginInvoke((Action)(() =>
                {
                    win.IsBusy = isBusy;
                }));
            }
        }

        public static IBusyIndicator GetCurrentBusyIndicator()
        {
            // Returns the most recently shown window that can show busy state, or null if there is
            // none.
            return TWindow.AllOpenedWindow.LastOrDefault(r => r.CanShowBusy);
        }

        public static bool HasBusyState()
        {
            bool isBusy = false;
            if (Application.Current != null && Application.Current.Dispatcher != null)
            {
                // Reads the list synchronously on the application's dispatcher; with no running
                // application it reports false.
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    isBusy = TWindow.AllOpenedWindow.Any(r => r.IsBusy);
                }));
            }
            return isBusy;
        }
    }


}
