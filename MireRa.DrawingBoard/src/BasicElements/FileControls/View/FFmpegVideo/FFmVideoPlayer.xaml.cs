/*
 * Hosts an FFME media element in a board item, with play state, volume and full-screen flags kept
 * in FFmVideoPlayerViewModel. Button and slider handlers pass straight to the view model, and its
 * property changes come back through PlayerVM_PropertyChanged to set the volume and the play
 * button glyph. The media element sits in MediaHost, or in the full-screen window's host while
 * full screen; each move empties the old host first, because a WPF element can have only one
 * parent. DisposeMedia drops the element, and LoadResource makes a fresh one on construction and
 * on every Loaded.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Xml.Linq;
using MireRa.DrawingBoard.BasicElements.FileControls.FileInterface;
using MireRa.DrawingBoard.Core;
using MireRa.DrawingBoard.Core.Model;
using MireRa.DrawingBoard.Interface;

namespace MireRa.DrawingBoard.BasicElements.FileControls.View.FFmpegVideo
{
    /// <summary>
    /// The video (or audio) player of the board: the FFmpeg media element with a title bar to drag
    /// the item by, play/stop, a seek bar, volume and full screen (FFmVideoFullScreen). All state
    /// is in PlayerVM.
    /// </summary>
    public partial class FFmVideoPlayer : UserControl, IPlayStop, IFileControl, IDeleteRelease
    {
        /// <summary>
        /// Where the press on the seek bar landed, handed to the view model together with the
        /// release point.
        /// </summary>
        private Point timeSliderDownPoint;
        /// <summary>
        /// Non-null only while this control's full-screen window is open; ExitFullScreen uses it as
        /// its guard.
        /// </summary>
        private Window fullScreenWindow;
        private ContentControl fullScreenMediaHost;

        public FFmVideoPlayer(MediaType mediaType, Uri source)
        {
            InitializeComponent();
            PlayerVM = new FFmVideoPlayerViewModel { MediaType = mediaType, Source = source };
            if (source != null)
            {
                PlayerVM.VideoTitle = Path.GetFileNameWithoutExtension(source.IsAbsoluteUri ? source.LocalPath : source.OriginalString);
            }
            // The view model calls back into the control to leave full screen and to refresh the
            // play glyph.
            PlayerVM.ExitFullScreenAction = ExitFullScreen;
            PlayerVM.SetPlayImgVisibleAction = () => SetPlayImgVisible();
            PlayerVM.PropertyChanged += PlayerVM_PropertyChanged;
            LayoutRoot.DataContext = PlayerVM;
            // The Media != null check in LoadResource makes the Loaded call do nothing unless
            // DisposeMedia ran in between.
            LoadResource();
            Loaded += (s, e) => LoadResource();
        }

        public FFmVideoPlayerViewModel PlayerVM { get; private set; }

        private void PlayerVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(FFmVideoPlayerViewModel.CurrentRealVolumeValue):
                    // With no media (after DisposeMedia) the volume stays only in the view model,
                    // and LoadResource applies it to the next element.
                    if (PlayerVM.Media != null) PlayerVM.Media.Volume = PlayerVM.CurrentRealVolumeValue;
                    break;
                case nameof(FFmVideoPlayerViewModel.MediaPlayerStatus):
                    SetPlayImgVisible();
                    break;
            }
        }

        /// <summary>
        /// Shows on the play button of <paramref name="player"/> (this one by default) whether it
        /// plays.
        /// </summary>
        public void SetPlayImgVisible(FFmVideoPlayer player = null)
        {
            player = player ?? this;
            // Shows the pause glyph while playing and the play glyph otherwise.
            player.BtnPlay.Content = player.PlayerVM.IsPlaying ? "❚❚" : "▶";
        }

        private void BtnPlay_Click(object sender, RoutedEventArgs e)
        {
            PlayerVM.BtnPlay_ClickDo();
        }

        private async void BtnStop_Click(object sender, RoutedEventArgs e)
        {
            await PlayerVM.Stop();
        }

        private void TimeSlider_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            timeSliderDownPoint = e.GetPosition(TimeSlider);
            PlayerVM.TimeSlider_MouseDownDo();
        }

        private void TimeSlider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            PlayerVM.TimeSlider_MouseUpDo(e.GetPosition(TimeSlider), timeSliderDownPoint, TimeSlider);
        }

        private void DragBar_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Uses ParentItem when it is set, else the visual parent if that is a DesignerItem.
            DesignerItem item = ParentItem ?? Parent as DesignerItem;
            if (item != null && AllowDrop && !item.IsLock)
            {
                item.SetControlLocation(item, e);
            }
        }

        #region Full screen

        private void BtnFullScreen_Click(object sender, RoutedEventArgs e)
        {
            FullScreen();
        }

        /// <summary>
        /// Moves the media element into a full-screen window with the full-screen controls.
        /// </summary>
        public void FullScreen()
        {
            // Does nothing when already full screen or when there is no media element.
            if (PlayerVM.IsFullScreen || PlayerVM.Media == null) return;
            // The element must leave MediaHost before it can go into the window's host.
            MediaHost.Content = null;
            fullScreenMediaHost = new ContentControl { Content = PlayerVM.Media };
            var controls = new FFmVideoFullScreen(PlayerVM);
            fullScreenWindow = new Window
            {
                WindowStyle = WindowStyle.None,
                WindowState = WindowState.Maximized,
                ResizeMode = ResizeMode.NoResize,
                Topmost = true,
                Content = new Grid { Children = { fullScreenMediaHost, controls } }
            };
            // Closing the window by any means runs ExitFullScreen. Because that method clears
            // fullScreenWindow before calling Close, the second call made from Closed returns at
            // once.
            fullScreenWindow.Closed += (s, e) => ExitFullScreen();
            PlayerVM.IsExitFromFullScreen = false;
            PlayerVM.IsFullScreen = true;
            fullScreenWindow.Show();
            // Runs after Show, once the window exists on screen.
            controls.InitWhenShow();
        }

        /// <summary>
        /// Closes the full-screen window (if open) and puts the media element back.
        /// </summary>
        public void ExitFullScreen()
        {
            Window window = fullScreenWindow;
            if (window == null) return;
            // Cleared before Close so the reentrant call from the Closed handler stops at the null
            // check.
            fullScreenWindow = null;
            if (fullScreenMediaHost != null)
            {
                // Detached from the window's host first, so it can be placed back in MediaHost.
                fullScreenMediaHost.Content = null;
                fullScreenMediaHost = null;
            }
            window.Close();
            MediaHost.Content = PlayerVM.Media;
            PlayerVM.IsFullScreen = false;
        }

        #endregion

        #region Media life

        /// <summary>
        /// Stops playing (awaitable).
        /// </summary>
        public async Task StopPlayerMedia()
        {
            await PlayerVM.Stop();
        }

        /// <summary>
        /// Lets go of the media element and its timers; LoadResource makes a new one.
        /// </summary>
        public void DisposeMedia()
        {
            // Leaves full screen first, so the window is closed and the element is back in
            // MediaHost before it is detached.
            ExitFullScreen();
            PlayerVM.Dispose();
            MediaHost.Content = null;
            // With Media null, the next LoadResource (for example on Loaded) builds a new element.
            PlayerVM.Media = null;
        }

        /// <summary>
        /// Makes the media element when there is none (new, or after DisposeMedia).
        /// </summary>
        public void LoadResource()
        {
            if (PlayerVM.Media != null) return;
            PlayerVM.IsDispose = false;
            PlayerVM.Media = new Unosquare.FFME.MediaElement { Volume = PlayerVM.CurrentRealVolumeValue };
            MediaHost.Content = PlayerVM.Media;
        }

        public void ReleaseObject()
        {
            DisposeMedia();
        }

        #endregion

        #region IPlayStop

        public bool IsLoop { get; set; }

        public bool IsAutoPlay { get; set; }

        public bool IsOverPage { get; set; }

        public int PlanPage { get; set; }

        /// <summary>
        /// DesignerCanvas.Delete_Executed skips an item whose player reports false here, so a
        /// playing video survives a delete.
        /// </summary>
        public bool CanDelete => !PlayerVM.IsPlaying;

        public async void StopAtPlayMode()
        {
            await PlayerVM.Stop();
        }

        public async void AutoPlayMode(bool iseduaudio = false)
        {
            await PlayerVM.Play();
        }

        #endregion

        #region IFileControl

        public string ResourceName { get; set; }

        public DesignerItem ParentItem { get; set; }

        public XElement Save(XElement rawitem)
        {
            return FileControlFactory.SaveFileControl(this);
        }

        public IElementControl Load(XElement item, bool isEdited = false)
        {
            // Always throws, so this control cannot be built from XML through this method.
            throw new NotSupportedException();
        }

        #endregion
    }
}
