/*
 * Shows a modal busy window on its own STA thread, so the window stays responsive while the
 * calling thread is blocked. Show and Close may be called from any thread. The static instance,
 * isShowing and closeRequested are shared by those callers and the window thread, and they are
 * read and written only under syncRoot. Show starts at most one window at a time. Close shuts down
 * that window's dispatcher, which ends ShowDialog, and the thread's finally block then clears the
 * shared state so a later Show can open a new window.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace MireRa.Controls
{
    internal sealed partial class LoadIndicator : Window
    {
        #region Fields

        private const string DEFAULT_TEXT = "正在加载，请稍候...";

        private static readonly DependencyPropertyKey TextPropertyKey = DependencyProperty.RegisterReadOnly("Text", typeof(string), typeof(LoadIndicator), new PropertyMetadata(DEFAULT_TEXT));

        private static LoadIndicator loadIndicator;

        private static readonly object syncRoot = new object();

        private static bool isShowing;

        private static bool closeRequested;

        #endregion

        #region Instance

        /// <summary>
        /// Initializes a new instance of the <see cref="LoadIndicator"/> class.
        /// </summary>
        /// <param name="text">The text.</param>
        private LoadIndicator(string text = DEFAULT_TEXT)
        {
            InitializeComponent();

            this.Text = text;
            // The window is its own data context, so its markup can bind to Text.
            this.DataContext = this;

            this.Loaded += LoadIndicator_Loaded;
            this.Dispatcher.ShutdownFinished += Dispatcher_ShutdownFinished;
        }

        #endregion

        #region HandleEvents

        private void LoadIndicator_Loaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= LoadIndicator_Loaded;

            this.Decorator.IsBusyIndicatorShowing = true;
        }

        private void Dispatcher_ShutdownFinished(object sender, EventArgs e)
        {
            this.Dispatcher.ShutdownFinished -= Dispatcher_ShutdownFinished;

            lock (syncRoot)
            {
                loadIndicator = null;
            }
        }

        #endregion

        #region Functions

        internal static void Show(string text = DEFAULT_TEXT)
        {
            lock (syncRoot)
            {
                // While a window is showing or still starting, the text passed to this call is
                // ignored.
                if (isShowing)
                {
                    // A Show after a Close that came before the window was made keeps the pending one.
                    if (loadIndicator == null)
                    {
                        closeRequested = false;
                    }
                    return;
                }
                isShowing = true;
                closeRequested = false;
            }
            {
                var thread = new Thread(state =>
                {
                    try
                    {
                        LoadIndicator indicator;
                        // The flag is checked under the lock, so a Close that arrives after Show
                        // but before this point stops the window from being created at all.
                        lock (syncRoot)
                        {
                            if (closeRequested)
                            {
                                return;
                            }
                            loadIndicator = indicator = new LoadIndicator((string)state);
                        }
                        // ShowDialog runs this thread's dispatcher loop and returns once Close
                        // triggers the dispatcher's shutdown.
                        indicator.ShowDialog();
                    }
                    catch (Exception)
                    { }
                    finally
                    {
                        lock (syncRoot)
                        {
                            loadIndicator = null;
                            isShowing = false;
                        }
                    }
                })
                {
                    Name = "Load Indicator",
                };
                // WPF windows need an STA thread. The text reaches the lambda as the thread start
                // state.
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start(text);
            }
        }

        internal static void Close()
        {
            lock (syncRoot)
            {
                // The flag is set even when no window exists yet, so a thread that is about to
                // create one exits instead. A later Show resets the flag.
                closeRequested = true;
                if (loadIndicator == null)
                {
                    return;
                }
                loadIndicator.Dispatcher.BeginInvokeShutdown(DispatcherPriority.Normal);
            }
        }

        #endregion

        #region Properties

        public static readonly DependencyProperty TextProperty = TextPropertyKey.DependencyProperty;

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            private set { SetValue(TextPropertyKey, value); }
        }

        #endregion
    }
}
