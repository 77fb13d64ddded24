/*
 * Ties a view model to its view: assigning View moves the Loaded and Unloaded handlers from the
 * old FrameworkElement to the new one, so each load of the view runs InitializeData. Window
 * resolves the hosting window on demand from the current View and falls back to the application's
 * main window.
 */
using System;
using System.Windows;

namespace MireRa.CommonUtils
{
    public class ViewModelBase : NotifyBase, IViewModel
    {
        public IWindow Window
        {
            get
            {
                if (View != null)
                {
                    // GetWindow finds the window that contains the view, and it counts only if
                    // that window implements IWindow.
                    var window1 = System.Windows.Window.GetWindow(View as DependencyObject) as IWindow;
                    if (window1 != null)
                        return window1;
                    // Reached only when View is set, so with no View this property returns null
                    // even when a main window exists.
                    if (Application.Current.MainWindow != null)
                        return Application.Current.MainWindow as IWindow;
                }
                return null;
            }
        }

        private IView _View;
        public virtual IView View
        {
            get { return _View; }
            set
            {
                if (value != _View)
                {
                    if (_View is FrameworkElement)
                    {
                        (_View as FrameworkElement).Loaded -= Load;
                        (_View as FrameworkElement).Unloaded -= UnLoad;
                    }
                    _View = value;
                    // Window is derived from View, so its change is announced together with
                    // View's.
                    RaisePropertyChanged(nameof(Window));
                    RaisePropertyChanged(nameof(View));
                    if (value is FrameworkElement)
                    {
                        (value as FrameworkElement).Loaded += Load;
                        (value as FrameworkElement).Unloaded += UnLoad;
                    }
                }
            }
        }

        public virtual void InitializeData()
        {
        }

        protected virtual void Load(object sender, RoutedEventArgs e)
        {
            InitializeData();
        }

        protected virtual void UnLoad(object sender, RoutedEventArgs e)
        {
        }
    }
}
