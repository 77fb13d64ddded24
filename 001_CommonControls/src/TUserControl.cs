using System.Windows;
using System.Windows.Controls;
using MireRa.CommonUtils;
using Common.Controls;

namespace MireRa.Controls
{
    public class TUserControl : UserControl
    {
        public TUserControl()
        {
            this.Loaded += TUserControl_Loaded;
        }

        private void TUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // GetWindow works only once the control is in a window, which is why this waits for
            // Loaded; it runs again on each reload.
            var win = Window.GetWindow(this) as TWindow;
            if (win != null)
            {
                PartentWindow = win;
                // The view model gets the window only if it is an IWindowVM that is already the
                // DataContext at load time.
                if (this.DataContext is IWindowVM)
                {
                    (this.DataContext as IWindowVM).Window = win;
                }
            }
        }

        public TWindow PartentWindow { get; private set; }
    }
}
