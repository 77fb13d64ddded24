using System.Windows;
using System.Windows.Controls;
using CefSharp.Wpf;

namespace MireRa.CommonUtils
{
    public static class ChromiumWebBrowserExtensions
    {
        /// <summary>
        /// Takes the browser out of the WPF element that shows it (a Decorator's Child, a Panel's
        /// children or a ContentControl's content), so nothing draws it once it is disposed.
        /// </summary>
        public static void RemoveImageShowInWPF(this ChromiumWebBrowser browser)
        {
            DependencyObject parent = browser.Parent;
            Decorator decorator = parent as Decorator;
            if (decorator != null && decorator.Child == browser)
            {
                decorator.Child = null;
                return;
            }
            Panel panel = parent as Panel;
            if (panel != null)
            {
                panel.Children.Remove(browser);
                return;
            }
            ContentControl content = parent as ContentControl;
            if (content != null && content.Content == browser)
            {
                content.Content = null;
            }
        }
    }
}
