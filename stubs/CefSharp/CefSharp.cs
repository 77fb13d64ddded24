// Stand-in for the Chromium host's core types (namespace CefSharp), as the program names them: the browser,
// frame and popup-window interfaces MireRa.CommonUtils's LifeSpanHandler implements and uses, the page-load and script-result
// types MireRaApp reads, and the runtime start/stop. No Chromium runtime is loaded; nothing here renders or runs script.
using System;
using System.Threading.Tasks;

namespace CefSharp
{
    /// <summary>A browser control.</summary>
    public interface IWebBrowser : IDisposable
    {
    }

    /// <summary>The browser behind a control.</summary>
    public interface IBrowser
    {
        /// <summary>Whether a document has been loaded.</summary>
        bool HasDocument { get; }
    }

    /// <summary>A frame of a page.</summary>
    public interface IFrame
    {
        /// <summary>Runs script in the frame without waiting for a result.</summary>
        void ExecuteJavaScriptAsync(string code);

        /// <summary>Runs script in the frame and gives its result.</summary>
        Task<JavascriptResponse> EvaluateScriptAsync(string script);
    }

    /// <summary>Result of <see cref="IFrame.EvaluateScriptAsync"/>.</summary>
    public class JavascriptResponse
    {
        public bool Success { get; set; }

        public object Result { get; set; }

        /// <summary>Why the script failed (when Success is false).</summary>
        public string Message { get; set; }
    }

    /// <summary>Arguments of the FrameLoadEnd event, raised when a frame has finished loading.</summary>
    public class FrameLoadEndEventArgs : EventArgs
    {
    }

    /// <summary>Position and size asked for a popup window; int.MinValue where not given.</summary>
    public interface IWindowInfo
    {
        int X { get; }

        int Y { get; }

        int Width { get; }

        int Height { get; }
    }

    /// <summary>How a page asked a popup to open; no member is named by callers.</summary>
    public enum WindowOpenDisposition
    {
    }

    /// <summary>Browser creation, popup and close callbacks.</summary>
    public interface ILifeSpanHandler
    {
        bool DoClose(IWebBrowser browserControl, IBrowser browser);

        void OnAfterCreated(IWebBrowser browserControl, IBrowser browser);

        void OnBeforeClose(IWebBrowser browserControl, IBrowser browser);

        bool OnBeforePopup(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName, WindowOpenDisposition targetDisposition, bool userGesture, IWindowInfo windowInfo, ref bool noJavascriptAccess, out IWebBrowser newBrowser);
    }

    /// <summary>Settings for starting the runtime.</summary>
    public class CefSettings
    {
    }

    /// <summary>Start and stop of the Chromium runtime; here there is nothing to start, so starting always succeeds.</summary>
    public static class Cef
    {
        public static bool Initialize(CefSettings settings)
        {
            return true;
        }

        public static void Shutdown()
        {
        }
    }
}
