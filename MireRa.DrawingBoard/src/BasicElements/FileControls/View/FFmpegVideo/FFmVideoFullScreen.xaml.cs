/*
 * Runs a full-screen video view over a player view model passed in as the DataContext, and most
 * actions are forwarded to that model. On Loaded it subscribes the model's start and stop
 * hide-mouse actions, and ExitFullScreen removes them again. Moving the mouse restarts a
 * storyboard that fades Ert and the pause image and then hides the cursor. InitWhenShow starts a
 * 1.5-second timer, and mouse moves are ignored until it first ticks. Keys, the mouse wheel, the
 * sliders, a double-click on Thumb1 and the shot button handle exit, play, volume, seeking and
 * snapshots.
 */
using MireRa.DrawingBoard.Core.Model;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using MireRa.Globalization;

namespace MireRa.DrawingBoard.BasicElements.FileControls.View.FFmpegVideo
{
    /// <summary>
    /// FFmVideoFullScreen.xaml 的交互逻辑
    /// </summary>
    public partial class FFmVideoFullScreen
    {
        /// <summary>
        /// Null whenever the DataContext is not a FFmVideoPlayerViewModel, which is why most
        /// handlers check it first.
        /// </summary>
        public FFmVideoPlayerViewModel PlayerVM {
            get { return (this.DataContext as FFmVideoPlayerViewModel); }
        }
        /// <summary>
        /// Only the horizontal position is remembered, so purely vertical mouse movement does not
        /// restart the hide storyboard.
        /// </summary>
        private double _mouseOldX;
        /// <summary>
        /// Press position on the time slider, handed to the view model together with the release
        /// position.
        /// </summary>
        private Point _oldPoi;
        /// <summary>
        /// Starts true and is cleared only by the control-bar timer tick, so mouse moves are
        /// ignored until InitWhenShow's timer has fired.
        /// </summary>
        private bool _fromNormal = true;

        /// <summary>
        /// One storyboard is reused, and StartHideMouseStoryboard rebuilds its children on each
        /// call.
        /// </summary>
        private Storyboard _hideMouseStoryboard=new Storyboard();
        private bool _isHideMouseEnable = true;
        /// <summary>
        /// Passing blx as false marks the session as coming from a mobile platform and turns hiding
        /// off.
        /// </summary>
        public FFmVideoFullScreen(FFmVideoPlayerViewModel playerVM, bool blx = true)
        {
            InitializeComponent();

            this.DataContext = playerVM;
            this.Loaded += (o, e) =>
              {
                  if (PlayerVM != null)
                  {
                      PlayerVM.StartHideMouseStoryboardAction += StartHideMouseStoryboard;
                      PlayerVM.StopHideMouseStoryboardAction += StopHideMouseStoryboard;
                      // Stop before Start resets IsHideMouse and the cursor before a fresh
                      // countdown begins.
                      StopHideMouseStoryboard();
                      StartHideMouseStoryboard();
                  }
                  InitPlayStatus();
              };
            if (PlayerVM != null)
            {
                _isHideMouseEnable = blx;
                if (!blx)
                {
                    PlayerVM.IsFromMobilePlatform = true;
                    PlayerVM.IsFromMobilePlatform_PauseImg = true;
                    // With _isHideMouseEnable false, later calls to StartHideMouseStoryboard only
                    // clear the children and return.
                    StopHideMouseStoryboard();
                }
            }
            this.MouseMove += VideoFullScreen_MouseMove;
            this.MouseWheel += VideoFullScreen_MouseWheel;
            this.KeyDown += VideoFullScreen_KeyDown;
        }

        #region 退出全屏

        private void BtnRevert_Click(object sender, RoutedEventArgs e)
        {
            ExitFullScreen();
        }
        public void ExitFullScreen()
        {
            // Both guards make repeated calls, from Esc, the button or a double-click, harmless
            // after the first.
            if (PlayerVM == null)
            { return; }
            if (!PlayerVM.IsFullScreen)
            { return; }
            PlayerVM.IsExitFromFullScreen = true;
            StopHideMouseStoryboard();
            PlayerVM.StartHideMouseStoryboardAction -= StartHideMouseStoryboard;
            PlayerVM.StopHideMouseStoryboardAction -= StopHideMouseStoryboard;
            if (_showControlBar!=null)
            { _showControlBar.Stop(); }
            // A WPF element can have only one logical parent, so the media element is detached
            // from this host's ContentControl before the view model leaves full screen.
            if ((PlayerVM.Media as FrameworkElement).Parent is ContentControl ccParent)
            {
                ccParent.Content = null;
            }
            PlayerVM.ExitFullScreen();
        }

        #endregion

        #region 鼠标

        private void StartHideMouseStoryboard()
        {
            if (PlayerVM == null) { return; }
            // Children are cleared before the enable check, so a disabled view keeps no stale
            // animations.
            _hideMouseStoryboard.Children.Clear();
            if (!_isHideMouseEnable)
            {
                return;
            }
            // With FillBehavior.Stop the animated values revert when the storyboard ends, so
            // HideMouseStoryboard_Completed sets Cursor to None itself.
            _hideMouseStoryboard.FillBehavior = FillBehavior.Stop;

            DoubleAnimationUsingKeyFrames doubleAnimation = new DoubleAnimationUsingKeyFrames();

            doubleAnimation.Duration = PlayerVM.HideMouseTimeSpan;

            // With HideMouseTimeSpan at 3.4 s, opacity holds at 1 until 0.4 s and then falls
            // linearly to 0 at 3.4 s.
            doubleAnimation.KeyFrames.Add(new EasingDoubleKeyFrame(1, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0))));
            doubleAnimation.KeyFrames.Add(new EasingDoubleKeyFrame(1, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, 0, 400))));
            doubleAnimation.KeyFrames.Add(new EasingDoubleKeyFrame(0, KeyTime.FromTimeSpan(PlayerVM.HideMouseTimeSpan)));
            Storyboard.SetTarget(doubleAnimation, Ert);
            Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath("Opacity"));

            _hideMouseStoryboard.Children.Add(doubleAnimation);
            // The pause image is faded only while playing.
            if (PlayerVM.MediaPlayerStatus == PlayerStatus.Playing)
            {
                DoubleAnimationUsingKeyFrames doubleAnimationPause = new DoubleAnimationUsingKeyFrames();

                doubleAnimationPause.Duration = PlayerVM.HideMouseTimeSpan;

                doubleAnimationPause.KeyFrames.Add(new EasingDoubleKeyFrame(1, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0))));
                doubleAnimationPause.KeyFrames.Add(new EasingDoubleKeyFrame(1, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, 0, 400))));
                doubleAnimationPause.KeyFrames.Add(new EasingDoubleKeyFrame(0, KeyTime.FromTimeSpan(PlayerVM.HideMouseTimeSpan)));
                Storyboard.SetTarget(doubleAnimationPause, PauseImg);
                Storyboard.SetTargetProperty(doubleAnimationPause, new PropertyPath("Opacity"));

                _hideMouseStoryboard.Children.Add(doubleAnimationPause);
            }

            ObjectAnimationUsingKeyFrames objectAnimation = new ObjectAnimationUsingKeyFrames();
            objectAnimation.Duration = PlayerVM.HideMouseTimeSpan;

            // The cursor is hidden at 0.4 s, well before the opacity fade ends.
            objectAnimation.KeyFrames.Add(new DiscreteObjectKeyFrame(Cursors.Arrow, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0))));
            objectAnimation.KeyFrames.Add(new DiscreteObjectKeyFrame(Cursors.None, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, 0, 400))));
            Storyboard.SetTarget(objectAnimation, this);
            Storyboard.SetTargetProperty(objectAnimation, new PropertyPath("Cursor"));

            _hideMouseStoryboard.Children.Add(objectAnimation);

            // Removing the handler before adding it keeps repeated starts from stacking Completed
            // handlers.
            _hideMouseStoryboard.Completed -= HideMouseStoryboard_Completed;
            _hideMouseStoryboard.Completed += HideMouseStoryboard_Completed;
            _hideMouseStoryboard.Begin();
        }
        private void StopHideMouseStoryboard()
        {
            _hideMouseStoryboard.Stop();
            if (PlayerVM != null)
            {
                PlayerVM.IsHideMouse = false;
            }
            this.Cursor = Cursors.Arrow;
        }

        private void HideMouseStoryboard_Completed(object sender, EventArgs e)
        {
            if (PlayerVM != null)
            {
                PlayerVM.IsHideMouse = true;
            }
            this.Cursor = Cursors.None;
        }

        private void VideoFullScreen_MouseMove(object sender, MouseEventArgs e)
        {
            if (_fromNormal)
            {
                return;
            }
            // Only a change in X counts as movement.
            Point nowPosition = Mouse.GetPosition(this);
            if (nowPosition.X != _mouseOldX 
                && !PlayerVM.IsFromMobilePlatform)
            {
                PlayerVM.IsFromMobilePlatform_PauseImg = false;
                // This gives a 0.4 s hold followed by a 3 s fade.
                PlayerVM.HideMouseTimeSpan = new TimeSpan(0, 0, 0, 3, 400);
                StopHideMouseStoryboard();
                StartHideMouseStoryboard();

            }
            // The mobile flag is cleared on the first move without restarting the hide storyboard,
            // so only the next move with a new X starts it.
            PlayerVM.IsFromMobilePlatform = false;
            _mouseOldX = nowPosition.X;
        }

        #endregion

        private void VideoFullScreen_KeyDown(object sender, KeyEventArgs e)
        {
            // Esc leaves full screen, and Space toggles play through the view model.
            switch (e.Key)
            {
                case Key.Escape:
                    ExitFullScreen();
                    break;
                case Key.Space:
                    PlayerVM.BtnPlay_ClickDo();
                    break;
            }
        }

        #region 控制项

        /// <summary>
        /// Once created, the timer is reused for every later show and stopped in ExitFullScreen.
        /// </summary>
        private DispatcherTimer _showControlBar;

        /// <summary>
        /// Call this each time the view is shown: it refreshes the play button and restores the 1.5
        /// s window in which mouse moves are ignored.
        /// </summary>
        public void InitWhenShow()
        {
            InitPlayStatus();
            _fromNormal = true;
            if (_showControlBar==null)
            {
                _showControlBar = new DispatcherTimer();
                _showControlBar.Interval = TimeSpan.FromSeconds(1.5);
                _showControlBar.Tick += _showControlBar_Tick;
                _showControlBar.Stop();
                _showControlBar.Start();
            }
            else
            {
                _showControlBar.Stop();
                _showControlBar.Start();
            }
        }

        private void _showControlBar_Tick(object sender, EventArgs e)
        {
            // The timer keeps running, so this tick repeats every 1.5 s until ExitFullScreen stops
            // it.
            _fromNormal = false;
        }
        /// <summary>
        /// Sets the play button's content and tooltip from the current status, giving one pair for
        /// Playing and the other pair for every other status.
        /// </summary>
        private void InitPlayStatus()
        {
            if (PlayerVM!=null)
            {
                if (PlayerVM.MediaPlayerStatus == PlayerStatus.Playing)
                {
                    PlayerVM.BtnPlayContent = ";";
                    PlayerVM.BtnPlayToolTip = R.Get("Video_Tip9");
                }
                else
                {
                    PlayerVM.BtnPlayContent = "4";
                    PlayerVM.BtnPlayToolTip = R.Get("Video_Tip10");
                }
            }
        }
        #region 音量的控制
        /// <summary>
        /// 滑块拖拽
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VolumeSlider_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The click position maps linearly onto 0–100: a click at X 50 on a 200-wide slider
            // gives 25.
            Point point = e.GetPosition(sender as UIElement);
            // 用点击位置更新音量
            PlayerVM.CurrentVolumeValue = (sender as Slider).Value = point.X / (sender as Slider).ActualWidth * 100;
            // IsShowVolumePress stays false from press until VolumeSlider_MouseUp sets it back to
            // true.
            PlayerVM.IsShowVolumePress = false;
        }
        /// <summary>
        /// 滑块拖拽结束
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VolumeSlider_MouseUp(object sender, MouseButtonEventArgs e)
        {
            PlayerVM.IsShowVolumePress = true;
        }

        private void VideoFullScreen_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A Delta of 0 counts as downward.
            bool isUp = e.Delta > 0 ? true : false;
            double now = PlayerVM.CurrentVolumeValue;
            double max = VolumeValue.Maximum;
            if (isUp)
            {
                // Each notch moves the volume by 2, clamped to VolumeValue.Maximum: from 99 with a
                // maximum of 100, 101 becomes 100.
                now = (now += 2) > max ? max : now;
            }
            else
            {
                // The lower bound is 0: from 1, the result -1 becomes 0.
                now = (now -= 2) < 0 ? 0 : now;
            }
            PlayerVM.CurrentVolumeValue = now;
        }
        #endregion

        #region 播放按钮
        /// <summary>
        /// 播放按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnPlay_Click(object sender, RoutedEventArgs e)
        {
            PlayerVM?.BtnPlay_ClickDo();
        }
        #endregion

        #region 视频进度条拖拽
        /// <summary>
        /// 视频进度条拖拽
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimeSlider_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (PlayerVM == null) { return; }
            _oldPoi = e.GetPosition(sender as UIElement);
            // IsShowPlayPress stays false until TimeSlider_MouseUp restores it.
            PlayerVM.TimeSlider_MouseDownDo();
            PlayerVM.IsShowPlayPress = false;
        }

        /// <summary>
        /// 视频进度条拖拽结束
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimeSlider_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (PlayerVM == null) { return; }
            Point point = e.GetPosition(sender as UIElement);

            // The view model receives both points and the slider so it can work out the seek
            // position.
            PlayerVM.TimeSlider_MouseUpDo(point, _oldPoi, sender as Slider);
            PlayerVM.IsShowPlayPress = true;
        }
        #endregion
        #endregion
        private void Thumb1_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)sender;
            // A first click starts a 300 ms one-shot timer and stores it in Tag, so a second click
            // can tell that it follows the first.
            if (e.ClickCount == 1)
            {
                System.Timers.Timer timer = new System.Timers.Timer(300);
                timer.AutoReset = false;
                timer.Elapsed += (o, ex) =>
                {
                    // Elapsed fires off the UI thread, so reading Tag has to go through the
                    // element's Dispatcher.
                    element.Dispatcher.Invoke(new Action(() =>
                    {
                        System.Timers.Timer t = (System.Timers.Timer)element.Tag;
                        t.Stop();
                        t.Dispose();
                    }));
                };
                timer.Start();
                element.Tag = timer;
            }
            if (e.ClickCount > 1)
            {
                // A multi-click finds the stored timer, cancels it and leaves full screen.
                if (element.Tag is System.Timers.Timer timer)
                {
                    timer.Stop();
                    timer.Dispose();
                    if (PlayerVM != null)
                    {
                        ExitFullScreen();
                    }
                }
            }
        }

        public void ShotButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (PlayerVM!=null)
            {
                // IsStartShot is pulsed true then false so listeners see a change, and only after
                // that does ShotPlayer run.
                PlayerVM.IsStartShot = true;
                PlayerVM.IsStartShot = false;
                PlayerVM.ShotPlayer();
            }
        }
    }
}
