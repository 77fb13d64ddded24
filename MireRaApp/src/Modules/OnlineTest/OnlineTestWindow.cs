using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MireRa.Modules.OnlineTest
{
    /// <summary>
    /// Window of the online test views (paper list, exercise analysis). The analysis view finds
    /// it as its parent window and plays the analysis videos of an exercise in its videoplayer.
    /// </summary>
    public class OnlineTestWindow : Window
    {
        private readonly ContentControl body = new ContentControl();

        public OnlineTestWindow()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            videoplayer = new OnlineTestVideoPlayer { Visibility = Visibility.Collapsed };
            Grid grid = new Grid();
            grid.Children.Add(body);
            grid.Children.Add(videoplayer);
            Content = grid;
        }

        /// <summary>
        /// The view shown in the window.
        /// </summary>
        public object Body
        {
            get { return body.Content; }
            set { body.Content = value; }
        }

        public OnlineTestVideoPlayer videoplayer { get; private set; }
    }

    /// <summary>
    /// Video panel over the online test window: setting Source (a local file) plays it; the close
    /// button stops it and hides the panel.
    /// </summary>
    public class OnlineTestVideoPlayer : Grid
    {
        private readonly MediaElement media = new MediaElement { LoadedBehavior = MediaState.Manual, UnloadedBehavior = MediaState.Stop };
        private string source;

        public OnlineTestVideoPlayer()
        {
            Background = new SolidColorBrush(Color.FromArgb(0xE6, 0x00, 0x00, 0x00));
            Children.Add(media);
            Button close = new Button
            {
                Content = "×",
                Width = 40,
                Height = 40,
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Top
            };
            close.Click += (s, e) =>
            {
                media.Stop();
                Visibility = Visibility.Collapsed;
            };
            Children.Add(close);
        }

        public string Source
        {
            get { return source; }
            set
            {
                source = value;
                if (string.IsNullOrEmpty(value))
                {
                    media.Stop();
                    media.Source = null;
                    return;
                }
                media.Source = new Uri(value, UriKind.Absolute);
                media.Play();
            }
        }
    }
}
