using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using MireRa.DrawingBoard.BasicElements.FileControls.ViewModel;
using MireRa.DrawingBoard.Core;
using MireRa.DrawingBoard.Core.Model;
using MireRa.DrawingBoard.Core.PageManager;

namespace MireRa.DrawingBoard.BasicElements.FileControls
{
    /// <summary>
    /// The older video player of the board, on the system media player (WPF MediaElement): play,
    /// pause, stop, mute, full screen (a second player in a full-screen window, from the same
    /// position) and a picture of the current frame.
    /// </summary>
    public class VideoDisplayer : UserControl
    {
        private readonly MediaElement player;
        private readonly Button playImage;
        private readonly DispatcherTimer positionTimer;

        /// <summary>
        /// Playing state.
        /// </summary>
        public PlayerStatus playerStatus = PlayerStatus.Stopped;

        /// <summary>
        /// Time, volume, mute and full-screen state shown by the player.
        /// </summary>
        public VideoDisplayerViewModel videoDisplayerData = new VideoDisplayerViewModel();

        /// <summary>
        /// The full-screen window while open.
        /// </summary>
        public VideoFullScreen videoFullScreen;

        public VideoDisplayer(Uri mediaSource)
        {
            AllowDrop = true;
            player = new MediaElement
            {
                Source = mediaSource,
                LoadedBehavior = MediaState.Manual,
                UnloadedBehavior = MediaState.Manual,
                Stretch = Stretch.Uniform
            };
            player.MediaOpened += (s, e) =>
            {
                if (player.NaturalDuration.HasTimeSpan)
                    videoDisplayerData.TotalTimeValue = player.NaturalDuration.TimeSpan.TotalSeconds;
            };
            player.MediaEnded += (s, e) => wmStop();
            playImage = new Button { Content = "▶", FontSize = 48, Foreground = Brushes.White, Background = Brushes.Transparent, BorderThickness = new Thickness(0), HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            playImage.Click += (s, e) => wmPlay();
            var dragBar = new Thumb { Height = 24, Cursor = System.Windows.Input.Cursors.SizeAll, VerticalAlignment = VerticalAlignment.Top, Opacity = 0 };
            dragBar.DragDelta += (s, e) =>
            {
                DesignerItem item = Parent as DesignerItem;
                if (item != null && AllowDrop && !item.IsLock) item.SetControlLocation(item, e);
            };
            Content = new Grid { Background = Brushes.Black, Children = { player, playImage, dragBar } };
            positionTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(200) };
            positionTimer.Tick += (s, e) => videoDisplayerData.CurrentTimeValue = player.Position.TotalSeconds;
        }

        /// <summary>
        /// Position of the video.
        /// </summary>
        public TimeSpan Position
        {
            get { return player.Position; }
            set { player.Position = value; }
        }

        public void wmPlay()
        {
            player.Play();
            playerStatus = PlayerStatus.Playing;
            positionTimer.Start();
            SetPlayImgVisible(this, false);
        }

        public void wmPause()
        {
            player.Pause();
            playerStatus = PlayerStatus.Paused;
            positionTimer.Stop();
            SetPlayImgVisible(this, true);
        }

        public void wmStop()
        {
            player.Stop();
            playerStatus = PlayerStatus.Stopped;
            positionTimer.Stop();
            videoDisplayerData.CurrentTimeValue = 0;
            SetPlayImgVisible(this, true);
        }

        /// <summary>
        /// Mutes or unmutes.
        /// </summary>
        public void wmChangeSilent()
        {
            videoDisplayerData.IsSilence = !videoDisplayerData.IsSilence;
            player.IsMuted = videoDisplayerData.IsSilence;
        }

        /// <summary>
        /// Shows or hides the big play button of <paramref name="displayer"/>.
        /// </summary>
        public void SetPlayImgVisible(VideoDisplayer displayer, bool visible)
        {
            displayer.playImage.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Plays on in a full-screen window from the current position; <paramref name="fromRemote"/>
        /// is kept by the window.
        /// </summary>
        public void FullScreen(bool fromRemote)
        {
            if (videoDisplayerData.isFullScreen) return;
            bool wasPlaying = playerStatus == PlayerStatus.Playing;
            wmPause();
            videoFullScreen = new VideoFullScreen(new VideoDisplayer(player.Source), fromRemote);
            videoFullScreen.Closed += (s, e) => ExitFullScreen();
            videoDisplayerData.isFullScreen = true;
            videoFullScreen.Show();
            videoFullScreen.mPlayer.Position = player.Position;
            if (wasPlaying) videoFullScreen.mPlayer.wmPlay();
        }

        /// <summary>
        /// Closes the full-screen window; this player goes on from where that one was.
        /// </summary>
        public void ExitFullScreen()
        {
            VideoFullScreen window = videoFullScreen;
            if (window == null) return;
            videoFullScreen = null;
            videoDisplayerData.isFullScreen = false;
            bool wasPlaying = window.mPlayer.playerStatus == PlayerStatus.Playing;
            player.Position = window.mPlayer.Position;
            window.mPlayer.wmStop();
            window.Close();
            if (wasPlaying) wmPlay();
        }

        /// <summary>
        /// Takes every other video of the current page out of full screen.
        /// </summary>
        public void ExitFullScreenOtherVideo()
        {
            CourseBoard board = Course.Instance.CurrentBoard;
            if (board == null) return;
            foreach (VideoDisplayer other in board.DesingerCanvas.Children.OfType<DesignerItem>().Select(item => item.Content).OfType<VideoDisplayer>())
            {
                if (other != this) other.ExitFullScreen();
            }
        }

        /// <summary>
        /// Puts a picture of the frame shown on the clipboard.
        /// </summary>
        public void ShotButton_OnClick(object sender, RoutedEventArgs e)
        {
            int width = (int)player.ActualWidth, height = (int)player.ActualHeight;
            if (width <= 0 || height <= 0) return;
            var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(player);
            Clipboard.SetImage(bitmap);
        }
    }

    /// <summary>
    /// Full-screen window of a VideoDisplayer, holding its own player.
    /// </summary>
    public class VideoFullScreen : Window
    {
        public VideoDisplayer mPlayer;

        public VideoFullScreen(VideoDisplayer player, bool fromRemote)
        {
            mPlayer = player;
            FromRemote = fromRemote;
            WindowStyle = WindowStyle.None;
            WindowState = WindowState.Maximized;
            ResizeMode = ResizeMode.NoResize;
            Topmost = true;
            Content = player;
            KeyDown += (s, e) =>
            {
                if (e.Key == System.Windows.Input.Key.Escape) Close();
            };
        }

        /// <summary>
        /// Opened by the remote control.
        /// </summary>
        public bool FromRemote { get; private set; }
    }
}
