/*
 * A draggable countdown window that counts a minute value down once per second and plays a ring
 * sound during its last five seconds. The count can be started, paused, stopped and set from its
 * own commands or from remote commands handled in ResponseToControl. A threading timer stays idle
 * until IsRuning turns true; OnIsRuningChanged arms or disarms it, and each tick runs Time_Changed
 * on the UI thread. Time_Changed lowers Value by one second, which re-enters OnValueChanged to
 * update IsReminding and setupValue. The configured duration is read from and saved to AppConfig,
 * and the audio files are loaded on a background task at construction.
 */
using System;
using System.IO;
using System.Media;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MireRa.CommonUtils;
using MireRa.CommonUtils.Logger;
using MireRa.Controls;
using MireRa.Core;
using MireRa.RemoteControl;
using MireRa.Modules.Tools.Clock.Interactivity;
using Timer = System.Threading.Timer;

namespace MireRa.Modules.Tools.Clock
{
    /// <summary>
    /// CountDownWindow.xaml 的交互逻辑
    /// </summary>
    internal sealed partial class CountDownWindow : DragWindow, IWindowControllable, IAlwaysOnTop
    {
        // The timer state is checked for each second.
        private const Int32 TIMER_PERIOD = 1000;

        /// <summary>
        /// Audio file names and the folder name, used both inside the packed resource path and as a
        /// local folder relative to the current directory.
        /// </summary>
        private const String AFD_ROOT = "Audio";
        private const String AFN_APPLE_RING = "AppleRing.mp3";
        private const String AFN_TICK = "Tick.wav";
        private const String VSN_NORMAL = "Normal";
        private const String VSN_MINIMIZED = "Minimized";
        /// <summary>
        /// Bounds, in minutes, applied only to mouse-wheel edits of Value.
        /// </summary>
        private const Int32 TICK_MINIMUM = 0;
        private const Int32 TICK_MAXIMUM = 45;

        #region Dependency Properties

        /// <summary>
        /// Countdown value in minutes as a fraction, e.g. 2.5 means 2 min 30 s; the default of 3 is
        /// replaced in the constructor by the saved TimerDuration.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value",
            typeof(double),
            typeof(CountDownWindow),
            new PropertyMetadata(3d, OnValueChanged));

        /// <summary>
        /// 获取/设置倒计时的值。
        /// </summary>
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public static readonly DependencyProperty IsSettingProperty = DependencyProperty.Register(
            "IsSetting",
            typeof(bool),
            typeof(CountDownWindow),
            new PropertyMetadata(false));

        /// <summary>
        /// 获取/设置一个值，指示当前是否在设置。
        /// </summary>
        public bool IsSetting
        {
            get { return (bool)GetValue(IsSettingProperty); }
            set { SetValue(IsSettingProperty, value); }
        }

        /// <summary>
        /// Read-only to callers; its change callback starts or stops the tick timer and refreshes
        /// command states.
        /// </summary>
        private static readonly DependencyPropertyKey IsRuningPropertyKey = DependencyProperty.RegisterReadOnly(
            "IsRuning",
            typeof(bool),
            typeof(CountDownWindow),
            new PropertyMetadata(false, OnIsRuningChanged));

        public static readonly DependencyProperty IsRuningProperty = IsRuningPropertyKey.DependencyProperty;

        /// <summary>
        /// 获取一个值，指示当前是否在倒计时。
        /// </summary>
        public bool IsRuning
        {
            get { return (bool)GetValue(IsRuningProperty); }
            private set { SetValue(IsRuningPropertyKey, value); }
        }

        /// <summary>
        /// True while running with fewer than six whole seconds left; it is recomputed only when
        /// Value changes, not when IsRuning changes.
        /// </summary>
        private static readonly DependencyPropertyKey IsRemindingPropertyKey = DependencyProperty.RegisterReadOnly(
            "IsReminding",
            typeof(bool),
            typeof(CountDownWindow),
            new PropertyMetadata(false));

        public static readonly DependencyProperty IsRemindingProperty = IsRemindingPropertyKey.DependencyProperty;

        /// <summary>
        /// 获取一个值，指示当前是否正在提醒。
        /// </summary>
        public bool IsReminding
        {
            get { return (bool)GetValue(IsRemindingProperty); }
            private set { SetValue(IsRemindingPropertyKey, value); }
        }

        #endregion

        #region Command Properties

        /// <summary>
        /// Raised so the surrounding view can play the minimize, maximize and restore animations.
        /// </summary>
        public event EventHandler OnMinmizeTrans;
        public event EventHandler OnMaximizeTrans;
        public event EventHandler OnRestoreTrans;

        public ICommand Minimize { get; private set; }
        public ICommand Setting { get; private set; }
        public ICommand Shutdown { get; private set; }

        public ICommand Start { get; private set; }
        public ICommand Pause { get; private set; }
        public ICommand Stop { get; private set; }

        #endregion

        /// <summary>
        /// Created with an infinite due time, so it does not fire until OnIsRuningChanged gives it
        /// a one-second due time.
        /// </summary>
        private readonly Timer timer;

        /// <summary>
        /// Set back to false by OnStart, so the first tick of each run may write the duration to
        /// the config.
        /// </summary>
        private bool isSaved;
        private bool isDisposed;
        /// <summary>
        /// Last Value seen while running; OnValueChanged updates it, and the first tick of a run
        /// compares against it.
        /// </summary>
        private double setupValue;

        public CountDownWindow()
        {
            this.InitializeComponent();

            // Audio preparation runs off the UI thread; the continuation is scheduled on the UI
            // context because the MediaPlayer must be opened there.
            Task.Factory.StartNew<String>(this.BeginInitializeMediaPlayer)
                .ContinueWith(this.EndBeginInitializeMediaPlayer, TaskScheduler.FromCurrentSynchronizationContext());

            // The callback runs on a thread-pool thread, so the tick action passed as state is run
            // synchronously on the dispatcher.
            this.timer = new Timer(state =>
            {
                this.Dispatcher.Invoke((Action)state);
            }, new Action(this.Time_Changed), Timeout.Infinite, CountDownWindow.TIMER_PERIOD);

            this.Minimize = new DelegateCommand(this.OnMinimize);
            this.Setting = new DelegateCommand(this.OnSetting, this.CanSetting);
            this.Shutdown = new DelegateCommand(this.OnShutdown);
            this.Start = new DelegateCommand(this.OnStart, this.CanStart);
            this.Pause = new DelegateCommand(this.OnPause, this.CanPause);
            this.Stop = new DelegateCommand(this.OnStop);
            // Starts from the saved duration, or 3 minutes if none is stored.
            this.Value = this.TimerDuration;

            // Commands and dependency properties are bound from XAML against the window itself.
            this.DataContext = this;

            this.PreviewMouseLeftButtonDown += this.Window_PreviewMouseLeftButtonDown;
            this.PreviewMouseWheel += this.Window_PreviewMouseWheel;
            this.Unloaded += this.Window_Unloaded;

            OnMinimizeWindow += this.Window_OnMinimizeWindow;
            OnRestoreWindow += this.Window_OnRestoreWindow;
            OnMaximizeWindow += DragWindow_Maximize;
        }

        protected override void OnClosed(EventArgs e)
        {
            // Set before disposing the timer, so a callback that is already queued on the
            // dispatcher returns at once in Time_Changed.
            isDisposed = true;
            timer.Dispose();
            base.OnClosed(e);
        }

        private void Window_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Every left press, including those that start a drag, is reported to the mobile
            // controller.
            MobilePlatformController.Instance.OnMouseButtonStatusHooked();
        }

        private void Window_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Disable MouseWheel on Run
            if (this.IsRuning || !(Mouse.DirectlyOver is ScrollViewer)) return;

            // Delta and the per-line delta are both integers, so the division truncates first: a
            // 120 delta gives 1, which is 1/6 minute (10 seconds), while a 60 delta gives 0 and
            // changes nothing.
            var value = this.Value + e.Delta / Mouse.MouseWheelDeltaForOneLine / 6d;
            if (value < TICK_MINIMUM)
            {
                value = TICK_MINIMUM;
            }
            if (value > TICK_MAXIMUM)
            {
                value = TICK_MAXIMUM;
            }
            this.Value = value;
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            this.PreviewMouseLeftButtonDown -= this.Window_PreviewMouseLeftButtonDown;
            this.PreviewMouseWheel -= this.Window_PreviewMouseWheel;
            this.Unloaded -= this.Window_Unloaded;
            OnMinimizeWindow -= this.Window_OnMinimizeWindow;
            OnRestoreWindow -= this.Window_OnRestoreWindow;
            OnMaximizeWindow -= DragWindow_Maximize;

            // Stops a ring that may still be playing once the window leaves the tree.
            this.remindMediaPlayer.Stop();
        }

        private void Window_OnMinimizeWindow()
        {
            this.OnMinimize();
        }

        private void Window_OnRestoreWindow()
        {
            var onRestoreTrans = OnRestoreTrans;
            if (onRestoreTrans != null)
            {
                onRestoreTrans(this, null);// This code make the window play restore animation
            }
        }

        /// <summary>
        /// Returns to the normal visual state, then raises the maximize and restore events in that
        /// order around clearing IsMinimize.
        /// </summary>
        public void DragWindow_Maximize()
        {
            var onMaximizeTrans = OnMaximizeTrans;
            var onRestoreTrans = OnRestoreTrans;
            VisualStateManager.GoToElementState(this, VSN_NORMAL, false);
            if (onMaximizeTrans != null)
            {
                onMaximizeTrans(this, EventArgs.Empty); // This code make the window play Maximize animation
            }

            this.IsMinimize = false;
            if (onRestoreTrans != null)
            {
                onRestoreTrans(this, EventArgs.Empty);// This code make the window play restore animation
            }
        }

        #region Methods

        // The timespan for each step.
        private readonly TimeSpan timeStep = TimeSpan.FromSeconds(-1);

        private readonly MediaPlayer remindMediaPlayer = new MediaPlayer();

        private readonly SoundPlayer tickSoundPlayer = new SoundPlayer();

        private void Time_Changed()
        {
            // Prevent invoking when IsDisposed is true. Because the timer may be disposed.
            if (this.isDisposed) return;

            // On the first tick of a run, a Value that differs from the last value recorded while
            // running is saved as the new default duration.
            if (!this.isSaved && this.Value != this.setupValue)
            {
                this.TimerDuration = this.Value;
                this.isSaved = true;
            }

            // Step
            var timeSpan = TimeSpan.FromMinutes(this.Value).Add(this.timeStep);
            // Value minus one second, e.g. 3 → 2:59 → 2.98333 minutes; a negative span is clamped
            // to zero, so Value never drops below 0.
            if (timeSpan.TotalMilliseconds < 0)
            {
                timeSpan = TimeSpan.Zero;
            }
            this.Value = timeSpan.TotalMinutes;

            // The cast truncates, so 4.9 seconds counts as 4.
            var totalSeconds = (int)timeSpan.TotalSeconds;

            // Stop
            if (totalSeconds <= 0)
            {
                // Clearing IsRuning disarms the timer through OnIsRuningChanged, so no further
                // ticks follow this one.
                this.remindMediaPlayer.Stop();
                this.IsRuning = false;
                MobilePlatformController.Instance.NotifyStopTiming();
                return;
            }


            // Remind
            if (totalSeconds <= 5)
            {
                // Runs on each of the final five ticks, so the ring restarts from its beginning
                // every second.
                this.remindMediaPlayer.Volume = 1;
                this.remindMediaPlayer.IsMuted = false;

                // Hack
                var uri = this.remindMediaPlayer.Source;
                // Closing and reopening the same source, then stopping before playing, rewinds the
                // player so Play does not resume from a paused or finished position.
                this.remindMediaPlayer.Close();
                this.remindMediaPlayer.Open(uri);
                this.remindMediaPlayer.Stop();
                this.remindMediaPlayer.Play();
                return;
            }
        }

        private void OnMinimize()
        {
            var onMinmizeTrans = OnMinmizeTrans;
            VisualStateManager.GoToElementState(this, VSN_MINIMIZED, false);
            if (onMinmizeTrans != null)
            {
                // SetMinimize is called only when a listener for the minimize animation exists,
                // while the visual state and IsMinimize change in either case.
                SetMinimize();
                onMinmizeTrans(this, EventArgs.Empty);//此代码用于向程序主入口“ViewModel”传递播放动画的命令
            }
            this.IsMinimize = true;
        }

        private void OnSetting()
        {
            this.IsSetting = !this.IsSetting;
        }

        /// <summary>
        /// Settings cannot be toggled during a countdown; the button state refreshes because
        /// OnIsRuningChanged requeries commands.
        /// </summary>
        private bool CanSetting()
        {
            return !this.IsRuning;
        }

        private void OnShutdown()
        {
            this.Close();
        }

        private void OnStart()
        {
            // The first tick arrives one second after IsRuning is set, through the timer change in
            // OnIsRuningChanged.
            DragScrollBehavior.SetIsCorrecting(this, false);
            this.isSaved = false;
            this.IsSetting = false;
            this.IsRuning = true;
        }

        private bool CanStart()
        {
            // A zero Value cannot start, since the first tick would end the run at once.
            return !this.IsRuning && this.Value > 0;
        }

        private void OnPause()
        {
            this.remindMediaPlayer.Pause();
            this.IsRuning = false;
        }

        private bool CanPause()
        {
            // Pausing keeps Value, so a later start resumes from the remaining time.
            return this.IsRuning && this.Value > 0;
        }

        private void OnStop()
        {
            this.IsRuning = false;
            this.remindMediaPlayer.Stop();
            DragScrollBehavior.SetIsCorrecting(this, false);
            // IsRuning is already false here, so this reset is handled by OnValueChanged as a
            // manual edit rather than as a running change.
            this.SetCurrentValue(CountDownWindow.ValueProperty, this.TimerDuration);
        }

        private double TimerDuration
        {
            get
            {
                // The stored value is read with 3 minutes as the fallback.
                return AppConfig.Get("TimerDuration", 3.0);
            }
            set
            {
                // Saved as a string produced by the current culture's number formatting.
                AppConfig.Set("TimerDuration", value.ToString());
            }
        }

        void IWindowControllable.ResponseToControl(LocalWindowOperCommandData commandData)
        {
            if (commandData == null)
            {
                return;
            }

            var command = commandData.Command;

            switch (command)
            {
                case LocalWindowOperType.SetCountdownTimer:
                    {
                        // All three parts must be present; otherwise the command is ignored and
                        // the countdown keeps its state.
                        if (commandData.CommandParams != null
                            && commandData.CommandParams.Hour != null
                            && commandData.CommandParams.Min != null
                            && commandData.CommandParams.Sec != null)
                        {
                            this.OnStop();
                            int hour = (int)commandData.CommandParams.Hour;
                            int min = (int)commandData.CommandParams.Min;
                            int sec = (int)commandData.CommandParams.Sec;
                            // Hours, minutes and seconds are folded into minutes, e.g. 1 h 2 m 30
                            // s → 60 + 2 + 0.5 = 62.5; this path is not bounded by the wheel's
                            // 0–45 range.
                            this.Value = hour * 60d + min + sec / 60d;
                        }
                    }
                    break;
                case LocalWindowOperType.CountdownTimerResume:
                    {
                        // Calls OnStart directly, so the CanStart condition is not evaluated on
                        // this path.
                        this.OnStart();
                    }
                    break;
                case LocalWindowOperType.CountdownTimerPause:
                    {
                        this.OnPause();
                    }
                    break;
                case LocalWindowOperType.CountdownTimerStop:
                    {
                        this.OnStop();
                    }
                    break;
                case LocalWindowOperType.CloseCountdownTimer:
                    {
                        // A remote close minimizes the window instead of closing it, so it stays
                        // available for later remote commands.
                        this.MinimizeForRemote();
                    }
                    break;
            }
        }
        private void MinimizeForRemote()//远程关闭
        {
            var onMinmizeTrans = OnMinmizeTrans;
            VisualStateManager.GoToElementState(this, VSN_MINIMIZED, false);

            // The current translation is kept so later move calculations start from where the
            // window was left.
            lastTranslate = new Point(myTranslate.X, myTranslate.Y);//记录值以供移动计算用（它不是最小化的动画）

            if (onMinmizeTrans != null)
            {
                SetMinimize();
                onMinmizeTrans(this, EventArgs.Empty);
            }
            this.IsMinimize = true;
        }
        #endregion

        #region Sounds

        private String BeginInitializeMediaPlayer()
        {
            // Runs on the background task: the tick sound is kept as a resource stream, while the
            // ring is written to disk and its path is returned, since the MediaPlayer is opened
            // from a file URI.
            this.tickSoundPlayer.Stream = this.GetResourceStream(AFN_TICK);
            return this.GetResourceLocalPath(AFN_APPLE_RING);
        }

        private Stream GetResourceStream(string fileName)
        {
            // Pack-relative URI into this assembly's resources under the clock module's audio
            // folder.
            return Application.GetResourceStream(new Uri("/MireRaApp;component/Modules/Tools/Clock/" + AFD_ROOT + "/" + fileName, UriKind.Relative)).Stream;
        }

        private String GetResourceLocalPath(String fileName)
        {
            // Resolved against the process's current directory, and created if missing.
            var audioDirectoryInfo = new DirectoryInfo(AFD_ROOT);
            var fileFullName = Path.Combine(audioDirectoryInfo.FullName, fileName);
            if (!audioDirectoryInfo.Exists)
            {
                audioDirectoryInfo.Create();
            }
            // An existing file is reused without being rewritten.
            if (!File.Exists(fileFullName))
            {
                using (var stream = this.GetResourceStream(fileName))
                {
                    var data = new Byte[stream.Length];
                    stream.Read(data, 0, data.Length);
                    File.WriteAllBytes(fileFullName, data);
                }
            }
            return fileFullName;
        }

        private void EndBeginInitializeMediaPlayer(Task<String> task)
        {
            if (task.IsFaulted)
            {
                // On failure the ring player is never opened and no source is set.
                Log.Warning("音频文件释放失败！详细信息：" + Environment.NewLine + task.Exception);
                return;
            }
            // Runs on the UI thread through the continuation scheduler; task.Result is the
            // absolute local path.
            this.remindMediaPlayer.Open(new Uri(task.Result, UriKind.Absolute));
        }

        #endregion

        #region Dependency Properties Handling

        /// <summary>
        /// Static, so the last even second that played a tick is shared by every window instance.
        /// </summary>
        private static int previousTotalSeconds = 0;

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var value = (double)e.NewValue;
            var totalSeconds = (int)TimeSpan.FromMinutes(value).TotalSeconds;
            var window = (CountDownWindow)d;

            var isRuning = (bool)d.GetValue(IsRuningProperty);

            // Only meaningful while running; with IsRuning false this always evaluates to false.
            d.SetValue(IsRemindingPropertyKey, isRuning && totalSeconds < 6);

            if (isRuning)
            {
                // Each value set while running is recorded; at the first tick of a run it is
                // compared with Value before the step.
                window.setupValue = value;
            }
            else
            {
                // While the value is being adjusted, a tick sounds each time the whole-second
                // count lands on a new even number, e.g. 180 → 170 s on a wheel step.
                if (previousTotalSeconds != totalSeconds && totalSeconds % 2 == 0)
                {
                    previousTotalSeconds = totalSeconds;
                    window.tickSoundPlayer.Play();
                }
            }
        }

        private static void OnIsRuningChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Refreshes CanStart, CanPause and CanSetting, then gives the timer a one-second due
            // time and period when running or an infinite due time when stopped.
            CommandManager.InvalidateRequerySuggested();
            (d as CountDownWindow).timer.Change(((bool)e.NewValue) ? TIMER_PERIOD : Timeout.Infinite, TIMER_PERIOD);
        }

        #endregion
    }
}
