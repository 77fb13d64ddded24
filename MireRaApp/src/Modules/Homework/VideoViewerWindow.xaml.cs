/*
 * Shows one example attachment's PreviewUrl in a modal window that hosts a browser control. The
 * constructor is private, so the static ShowDialog is the way in, and it moves to the UI thread
 * when needed. The constructor wires the window events, takes the owner from the given element and
 * makes the window its own DataContext, so bindings reach Attachment and Shutdown. Loaded
 * navigates once, LoadCompleted hides the page's scrollbars, and Unloaded disposes the browser.
 */
namespace MireRa.Modules.Homework
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Navigation;
    using MireRa.CommonUtils;
    using MireRa.Models.Homework;
    using mshtml;

    internal sealed partial class VideoViewerWindow : System.Windows.Window
    {
        private VideoViewerWindow(DependencyObject d, ExampleAttachment attachment)
        {
            this.InitializeComponent();

            this.Attachment = attachment;
            // The command that bindings use to close the window.
            this.Shutdown = new DelegateCommand(this.Close);

            this.Loaded += this.VideoViewerWindow_Loaded;
            this.Unloaded += this.VideoViewerWindow_Unloaded;
            this.MouseLeftButtonDown += this.VideoViewerWindow_MouseLeftButtonDown;

            this.Browser.LoadCompleted += this.Browser_LoadCompleted;

            this.Owner = Window.GetWindow(d);
            this.DataContext = this;
        }

        public ExampleAttachment Attachment { get; private set; }

        public ICommand Shutdown { get; private set; }

        private void VideoViewerWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void VideoViewerWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes so navigation happens only on the first Loaded.
            this.Loaded -= this.VideoViewerWindow_Loaded;

            this.Browser.Source = this.Attachment.PreviewUrl;
        }

        private void VideoViewerWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Unloaded -= this.VideoViewerWindow_Unloaded;
            this.Browser.Dispose();
        }

        private void Browser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            // The cast relies on the mshtml COM interop types; both the root style and the body's
            // scroll attribute are set to stop scrolling.
            var document = (HTMLDocumentClass)this.Browser.Document;

            document.documentElement.style.overflow = "hidden";
            document.body.setAttribute("scroll", "no", 1);
        }

        internal static bool? ShowDialog(DependencyObject d, ExampleAttachment attachment)
        {
            if (!Application.Current.CheckAccess())
            {
                // Off the UI thread, it calls itself again through the dispatcher and blocks until
                // the dialog closes, passing back its result.
                return (bool?)Application.Current.Dispatcher.Invoke(new Func<DependencyObject, ExampleAttachment, bool?>(ShowDialog), d, attachment);
            }

            return new VideoViewerWindow(d, attachment).ShowDialog();
        }
    }
}
