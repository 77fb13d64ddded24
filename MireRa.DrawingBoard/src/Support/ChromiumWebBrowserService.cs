using System.Windows.Input;
using CefSharp.Wpf;
using MireRa.Windows.Input;

namespace MireRa.Chromium.Controls
{
    /// <summary>
    /// Settings of an embedded browser.
    /// </summary>
    public static class ChromiumWebBrowserService
    {
        /// <summary>
        /// With <paramref name="enabled"/>, a touch or pen tap in the page opens the on-screen
        /// keyboard (the page's text boxes can't be seen from outside).
        /// </summary>
        public static void SetVirtualKeyboard(ChromiumWebBrowser browser, bool enabled)
        {
            browser.PreviewTouchUp -= Browser_PreviewTouchUp;
            browser.PreviewStylusUp -= Browser_PreviewStylusUp;
            if (enabled)
            {
                browser.PreviewTouchUp += Browser_PreviewTouchUp;
                browser.PreviewStylusUp += Browser_PreviewStylusUp;
            }
        }

        private static void Browser_PreviewTouchUp(object sender, TouchEventArgs e)
        {
            VirtualKeyboardService.Open();
        }

        private static void Browser_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            VirtualKeyboardService.Open();
        }
    }
}
