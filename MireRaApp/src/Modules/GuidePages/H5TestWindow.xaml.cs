/*
 * Hosts a CefSharp browser that loads a local HTML page from the application's
 * Resources\OnlineTest folder and closes the window as soon as a frame finishes loading. The
 * browser is created in the constructor, its address is set on Loaded, the FrameLoadEnd handler
 * posts Close to the window's dispatcher, and Unloaded disposes the browser and logs any disposal
 * error as a warning.
 */
using System;
using System.IO;
using System.Windows;

namespace MireRa.Modules.GuidePages
{
    /// <summary>
    /// H5TestWindow.xaml 的交互逻辑
    /// </summary>
    public partial class H5TestWindow : Window
    {
        public CefSharp.Wpf.ChromiumWebBrowser Browser
        {
            get;
            private set;
        }

        public H5TestWindow()
        {
            InitializeComponent();

            Browser = new CefSharp.Wpf.ChromiumWebBrowser();
            BrowserControl.Content = Browser;
            // Subscribed here, before Loaded sets the address, so the first finished frame is
            // already observed.
            Browser.FrameLoadEnd += Browser_FrameLoadEnd;

            Loaded += H5TestWindow_Loaded;
            Unloaded += H5TestWindow_Unloaded;
        }

        //loaded
        private void Browser_FrameLoadEnd(object sender, CefSharp.FrameLoadEndEventArgs e)
        {
            //关闭测试的浏览器
            Dispatcher.BeginInvoke(new Action(() => { Close(); }));
        }

        private void H5TestWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Browser.Dispose();
            }
            catch (Exception ex)
            {
                CommonUtils.Logger.Log.Warning(ex.ToString());
            }
        }

        private void H5TestWindow_Loaded(object sender, RoutedEventArgs e)
        {
            string autoPath = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Resources\\OnlineTest", "loading_empty.html");
            Browser.Address = autoPath;
        }
    }
}
