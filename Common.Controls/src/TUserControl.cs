/*
 * When loaded, finds its hosting window; if that is a TWindow, stores it in PartentWindow and
 * passes it to an IWindowVM data context, and an IViewModel data context gets this control as its
 * View. The wiring runs on every Loaded event and uses only the DataContext present at that
 * moment.
 */
using System.Windows;
using System.Windows.Controls;
using MireRa.CommonUtils;
using Common.Controls;

namespace MireRa.Controls
{
    public class TUserControl : UserControl, IView
    {
        public TUserControl()
        {
            this.Loaded += TUserControl_Loaded;
        }

        private void TUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var win = Window.GetWindow(this) as TWindow;
            if (win != null)
            {
                PartentWindow = win;
                if (this.DataContext is IWindowVM)
                {
                    (this.DataContext as IWindowVM).Window = win;
                }
            }
            // The view model reaches its view through View, as with the program's windows.
            if (this.DataContext is IViewModel)
            {
                (this.DataContext as IViewModel).View = this;
            }
        }

        public TWindow PartentWindow { get; private set; }
    }
}
