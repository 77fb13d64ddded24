// Stand-in for the Chromium host's WPF browser control (CefSharp.Wpf.ChromiumWebBrowser), with the members
// MireRaApp, MireRa.CommonUtils and MireRa.DrawingBoard call. No Chromium runs here: the control shows nothing, every navigation ends at once with an
// empty page (FrameLoadEnd is raised on the control's dispatcher, so callers that wait for a load go on), script
// is not run, and JavaScript objects registered for a page are never called.
using System;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        private string address;

        private readonly BlankBrowser browser = new BlankBrowser();

        private readonly BlankFrame mainFrame = new BlankFrame();

        /// <summary>Raised when a navigation has finished.</summary>
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

        /// <summary>Address of the page; setting it navigates there.</summary>
        public string Address
        {
            get { return address; }
            set
            {
                address = value;
                Load();
            }
        }

        public bool IsTouchSupported { get; set; }

        public bool IsBrowserInitialized => true;

        public bool IsDisposed { get; private set; }

        /// <summary>Gets the popup and close callbacks; never called here, as no page opens popups.</summary>
        public ILifeSpanHandler LifeSpanHandler { get; set; }

        public IBrowser GetBrowser()
        {
            return browser;
        }

        public IFrame GetMainFrame()
        {
            return mainFrame;
        }

        public void ExecuteScriptAsync(string script)
        {
        }

        /// <summary>Makes an object callable from the page's script under the given name.</summary>
        public void RegisterJsObject(string name, object objectToBind, bool camelCaseNames)
        {
        }

        public void Reload()
        {
            Load();
        }

        public void Dispose()
        {
            IsDisposed = true;
        }

        /// <summary>Ends a navigation: the (empty) document is there and FrameLoadEnd follows on the dispatcher.</summary>
        private void Load()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (IsDisposed)
                {
                    return;
                }
                browser.HasDocument = true;
                FrameLoadEnd?.Invoke(this, new FrameLoadEndEventArgs());
            }));
        }

        private sealed class BlankBrowser : IBrowser
        {
            public bool HasDocument { get; set; }
        }

        /// <summary>A frame with no script engine: script is dropped and evaluation fails.</summary>
        private sealed class BlankFrame : IFrame
        {
            public void ExecuteJavaScriptAsync(string code)
            {
            }

            public Task<JavascriptResponse> EvaluateScriptAsync(string script)
            {
                return Task.FromResult(new JavascriptResponse { Success = false });
            }
        }
    }
}
