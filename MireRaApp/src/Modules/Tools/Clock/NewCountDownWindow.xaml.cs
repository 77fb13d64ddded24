/*
 * Runs the floating timer window: it builds a TimerViewModel as its data context, turns minimize,
 * maximize and remote commands into visual-state changes and view-model calls, and fades
 * NormalZone while the timer runs and the pointer stays still horizontally. One shared Storyboard
 * and one DispatcherTimer drive the fade. Mouse movement restarts the 2.5 second timer, its tick
 * starts a 500 ms fade to 0.2, and completion sets tvViewModel.SizeChange to true, after which
 * mouse movement no longer resets anything. Presses or touches on littleZone or fullscreen,
 * leaving full screen, or maximizing then bring the zone back to full opacity.
 */
using System;
using System.Runtime.CompilerServices;
using MireRa.Modules.Tools.Clock;

namespace MireRa.Modules.Tools.Clock
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;
    using Core;
    using RemoteControl;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using MireRa.Controls;
    /// <summary>
    /// NewCountDownWindow.xaml 的交互逻辑
    /// </summary>
    public sealed partial class NewCountDownWindow : DragWindow, IWindowControllable, IAlwaysOnTop
    {       
        /// <summary>
        /// View model created in the constructor and set as DataContext; its IsRuning and
        /// SizeChange flags gate the fade logic.
        /// </summary>
        public TimerViewModel tvViewModel;
        /// <summary>
        /// Idle timer whose tick starts the fade; it is restarted, not reset, on each qualifying
        /// mouse move.
        /// </summary>
        public DispatcherTimer _hideMouseTimer;
        /// <summary>
        /// Last pointer X seen by the mouse-move handler; vertical movement is never compared, so
        /// it does not delay the fade.
        /// </summary>
        private Double oldx;

        private const string VSN_NORMAL = "Normal";       // 常规状态
        private const string VSN_MINIMIZED = "Minimized"; // 最小化状态

        /// <summary>
        /// Fade duration in milliseconds, read by StartFadeAnimation.
        /// </summary>
        double timeSpan = 500;
        /// <summary>
        /// Single storyboard reused for every fade, so each start clears its old children first.
        /// </summary>
        Storyboard story = new Storyboard();

        /// <summary>
        ///  构造函数
        /// </summary>
        public NewCountDownWindow()
        {
            InitializeComponent();
            tvViewModel = new TimerViewModel(this);
            this.DataContext = tvViewModel;
            //绑定最大化最小化事件
            OnMaximizeWindow += DragWindow_Maximize;
            OnMinimizeWindow += Window_OnMinimizeWindow;
            this.PreviewMouseLeftButtonDown += Window_PreviewMouseLeftButtonDown;
            this.MouseMove += new MouseEventHandler(NewCountDownWindow_MouseMove);
            _hideMouseTimer = new DispatcherTimer();
            //设置触发频率（几秒钟隐藏）
            _hideMouseTimer.Interval = TimeSpan.FromSeconds(2.5);
            _hideMouseTimer.Tick += _hideMouseTimer_Tick;
            if (null != _hideMouseTimer)
            {
                _hideMouseTimer.Stop();
            }
        }

        void _hideMouseTimer_Tick(object sender, EventArgs e)
        {
            StopHideMouseTimer();
        }

        //重置开始
        public void ResetHideMouseTimer()
        {         
            // Does nothing while the minimized zone is shown, so a minimized window is never faded
            // back in.
            if (null != _hideMouseTimer && MinimizZone.Visibility == Visibility.Collapsed)
            {
                // Stopping the storyboard drops the animated opacity, so the local value of 1 set
                // below is what shows.
                story.Stop();
                story.Children.Clear();
                tvViewModel.SizeChange = false;
                NormalZone.Opacity = 1;
                _hideMouseTimer.Stop();
                _hideMouseTimer.Start();
        }
    }

        //结束
        public void StopHideMouseTimer()
        {
            // The fade only starts while the timer is running and the window is not minimized;
            // otherwise the tick leaves the idle timer running.
            if (null != _hideMouseTimer && tvViewModel.IsRuning && MinimizZone.Visibility == Visibility.Collapsed)
            {
                StartFadeAnimation();
                _hideMouseTimer.Stop();
            }
        }

        //监控鼠标移动事件 
        private void NewCountDownWindow_MouseMove(object sender, MouseEventArgs e)
        {           
            if (tvViewModel.IsRuning)
            {
                // Once the fade has completed (SizeChange true), movement is ignored here and only
                // the zone handlers or full-screen exit restore it.
                if (!tvViewModel.SizeChange && MinimizZone.Visibility == Visibility.Collapsed)
                {
                    Point p = Mouse.GetPosition(this);
                    // Only a change in X counts: moving from (10,5) to (10,40) keeps oldx at 10
                    // and does not restart the timer.
                    if (p.X != oldx)
                    {
                        ResetHideMouseTimer();
                    }
                    oldx = p.X;
                }
            }
        }

        //变化动画
        private void StartFadeAnimation()
        {

            story.Children.Clear();
            NormalZone.RenderTransform = new TranslateTransform();
            DoubleAnimation anim = new DoubleAnimation();
            anim.From = 1;
            anim.To = 0.2;
            anim.Duration = new Duration(TimeSpan.FromMilliseconds(timeSpan));
            Storyboard.SetTarget(anim, NormalZone);
            Storyboard.SetTargetProperty(anim, new PropertyPath("Opacity"));
            story.Children.Add(anim);
            // Because the storyboard is shared, removing the handler first keeps exactly one
            // Completed subscription however many fades run.
            story.Completed -= story_Completed;
            story.Completed += story_Completed;
            story.Begin();
        }

        //动画结束
        void story_Completed(object sender, EventArgs e)
        {
            // Sets the local opacity and marks the zone as faded, which blocks further mouse-move
            // resets.
            NormalZone.Opacity = 0;
            tvViewModel.SizeChange = true;
        }


        void Window_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MobilePlatformController.Instance.OnMouseButtonStatusHooked();
        }



        public event EventHandler OnMinmizeTrans;
    public event EventHandler OnMaximizeTrans;
    public event EventHandler OnRestoreTrans;

    /// <summary>
    /// Saves the current translation, switches to the Minimized visual state, stops any fade and
    /// the idle timer, and hides littleZone.
    /// </summary>
    public void OnMinimize()
        {
            lastTranslate = new Point(myTranslate.X, myTranslate.Y);
            var handler = OnMinmizeTrans;
            VisualStateManager.GoToElementState(this, VSN_MINIMIZED, false);
            if (null != handler)
            {
                // SetMinimize runs only when OnMinmizeTrans has a subscriber.
                SetMinimize();
                handler(this, EventArgs.Empty);
            }
            story.Stop();
            _hideMouseTimer.Stop();
            if (littleZone.Visibility == Visibility.Visible)
            {
                littleZone.Visibility = Visibility.Hidden;
            }
            this.IsMinimize = true;
        }

        void Window_OnMinimizeWindow()
        {
            this.OnMinimize();
        }

        void Window_OnRestoreWindow()
        {
            var handler = OnRestoreTrans;
            if (null != handler)
            {
                handler(this, null);
            }
        }

    /// <summary>
    /// Raises OnMaximizeTrans, then OnRestoreTrans after clearing IsMinimize, so restore listeners
    /// already see the window as not minimized.
    /// </summary>
    public void DragWindow_Maximize()
    {
        var handlerMax = OnMaximizeTrans;
        var handlerRes = OnRestoreTrans;
        System.Windows.VisualStateManager.GoToElementState(this, VSN_NORMAL, false);
        if (null != handlerMax)
        {
            handlerMax(this, EventArgs.Empty);
        }
        this.IsMinimize = false;
        if (null != handlerRes)
        {
            handlerRes(this, EventArgs.Empty);
        }
        this.NormalZone.Opacity = 1;
    }

    /// <summary>
    /// Same state change as OnMinimize, but the fade storyboard, idle timer and littleZone are left
    /// as they are.
    /// </summary>
    public void MinimizeForRemote()
    {
        var handler = OnMinmizeTrans;
        System.Windows.VisualStateManager.GoToElementState(this, VSN_MINIMIZED, false);
        lastTranslate = new Point(myTranslate.X, myTranslate.Y);
        if (null != handler)
        {
            this.SetMinimize();
            handler(this, EventArgs.Empty);
        }
        this.IsMinimize = true;
    }

        void IWindowControllable.ResponseToControl(LocalWindowOperCommandData commandData)
        {
            // Null commands and commands without a case are ignored.
            if (null == commandData)
            {
                return;
            }
            switch (commandData.Command)
            {
                case LocalWindowOperType.SetCountdownTimer:
                    // All three parts must be present, otherwise the timer is left untouched.
                    if (commandData.CommandParams != null && commandData.CommandParams.Hour != null && commandData.CommandParams.Min != null && commandData.CommandParams.Sec != null)
                    {
                        this.tvViewModel.OnReset();
                        // Hour 1, Min 2, Sec 3 gives a TimeValue of 01:02:03 and a tempValue of
                        // 3723 seconds.
                        this.tvViewModel.TimeValue = new TimeSpan((int)commandData.CommandParams.Hour, (int)commandData.CommandParams.Min, (int)commandData.CommandParams.Sec);
                        this.tvViewModel.tempValue = this.tvViewModel.TimeValue.TotalSeconds;
                    }
                    break;
                case LocalWindowOperType.CountdownTimerResume:
                    // IsUpDown is set before OnStart or OnPause so the same calls serve countdown
                    // (false) and count-up (true).
                    this.tvViewModel.IsUpDown = false;
                    this.tvViewModel.OnStart();
                    break;
                case LocalWindowOperType.CountdownTimerPause:
                    this.tvViewModel.IsUpDown = false;
                    this.tvViewModel.OnPause();
                    break;
                case LocalWindowOperType.PositiveTimerResume:
                    this.tvViewModel.IsUpDown = true;
                    this.tvViewModel.OnStart();
                    break;
                case LocalWindowOperType.PositiveTimerPause:
                    this.tvViewModel.IsUpDown = true;
                    this.tvViewModel.OnPause();
                    break;
                case LocalWindowOperType.TimerFullScreen:
                    // The current translation is stored in lastPoint before entering full screen.
                    tvViewModel.lastPoint = new Point(myTranslate.X, myTranslate.Y);
                    this.tvViewModel.OnFullScreenForControl();
                    break;
                case LocalWindowOperType.TimerNormalScreen:
                    // Reuses the full-screen exit handler with null arguments, which it never
                    // reads.
                    ResetHideMouseTimer();
                    FullScreen_OnPreviewMouseUp(null,null);
                    break;
                case LocalWindowOperType.CountdownTimerStop:
                    this.tvViewModel.OnReset();

                    break;
                case LocalWindowOperType.CloseCountdownTimer:
                    //取消全屏
                    if (this.fullscreen.Visibility == Visibility.Visible)
                    {
                        // Leaving full screen first, so the window minimizes from its normal size.
                        this.WindowState = WindowState.Normal;
                        this.tvViewModel.IsFullScreen = false;
                    }
                    // Clears the faded flag so the next restore is not treated as already faded.
                    tvViewModel.SizeChange = false;
                    this.OnMinimize();
                    break;
                // Accepted with no action.
                case LocalWindowOperType.OpenCountdownTimer:
                    break;
            }
        }

        /// <summary>
        /// Cancels a running or completed fade and shows the zone fully, without restarting the
        /// idle timer.
        /// </summary>
        private void LittleZone_OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {          
            story.Stop();
            story.Children.Clear();
            tvViewModel.SizeChange = false;
            NormalZone.Opacity = 1;
        }

        /// <summary>
        /// Leaves full screen, returns to the point stored in the view model, and restarts the idle
        /// countdown.
        /// </summary>
        private void FullScreen_OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            tvViewModel.IsFullScreen = false;
            tvViewModel.SizeChange = false;
            tvViewModel.ReturnToLastPoint();
            ResetHideMouseTimer();
        }

        private void NewCountDownWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Captures the starting translation so a minimize before any move has a value to
            // restore.
            lastTranslate = new Point(myTranslate.X, myTranslate.Y);
        }

        /// <summary>
        /// Touch counterpart of LittleZone_OnPreviewMouseUp, with the same steps.
        /// </summary>
        private void littleZone_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            story.Stop();
            story.Children.Clear();
            tvViewModel.SizeChange = false;
            NormalZone.Opacity = 1;
        }

        /// <summary>
        /// Touch counterpart of FullScreen_OnPreviewMouseUp, with the same steps.
        /// </summary>
        private void fullscreen_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            tvViewModel.IsFullScreen = false;
            tvViewModel.SizeChange = false;
            tvViewModel.ReturnToLastPoint();
            ResetHideMouseTimer();
        }

}
}
