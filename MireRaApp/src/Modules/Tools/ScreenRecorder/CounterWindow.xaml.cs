/*
 * A DispatcherTimer adds one second per tick and shows the total as hh:mm:ss. When the two-hour
 * cap is reached the timer stops and OverTimeNotify is raised. Pause and Continue here only stop
 * or restart the timer and swap the two buttons. The button handlers do not touch the timer; they
 * go through RecordWrapper instead. The constructor registers the window with ToolWinowManage and
 * maps the drag window's minimize and maximize events to visual-state changes.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using MireRa.Controls;
using MireRa.Core;

namespace MireRa.Modules.Tools.ScreenRecorder
{
    /// <summary>
    /// 录课计时窗口：显示已录时长，可暂停、继续、保存；录满 MaxDuration 时发出 OverTimeNotify。
    /// 用户关闭窗口（IsExternalClose 仍为 true）时由 RecordTool 保存录制；最小化进工具条由 ToolWinowManage 排列。
    /// </summary>
    public partial class CounterWindow : DragWindow
    {
        private const string VSN_NORMAL = "Normal";
        private const string VSN_MINIMIZED = "Minimized";

        /// <summary>
        /// 一次录制的最长时长
        /// </summary>
        public static readonly TimeSpan MaxDuration = TimeSpan.FromHours(2);

        private readonly DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        private TimeSpan elapsed = TimeSpan.Zero;

        public event EventHandler OnMinmizeTrans;
        public event EventHandler OnMaximizeTrans;
        public event EventHandler OnRestoreTrans;

        /// <summary>
        /// 录满时长时发生
        /// </summary>
        public event Action OverTimeNotify;

        /// <summary>
        /// 窗口是否由用户关闭；程序关闭前先置为 false
        /// </summary>
        public bool IsExternalClose { get; set; } = true;

        public CounterWindow()
        {
            InitializeComponent();
            timer.Tick += Timer_Tick;
            OnMinimizeWindow += Minimize;
            OnMaximizeWindow += Maximize;
            ToolWinowManage.Instance.AddRecordWindow(this);
            // Stops the timer when the window closes, so no later Tick writes into the closed
            // window.
            Closed += (s, e) => timer.Stop();
        }

        public void Start()
        {
            // Resets the count, so calling Start again restarts at 00:00:00. Use Continue to
            // resume after Pause.
            elapsed = TimeSpan.Zero;
            ShowTime();
            timer.Start();
        }

        public void Pause()
        {
            timer.Stop();
            btnPause.Visibility = Visibility.Collapsed;
            btnContinue.Visibility = Visibility.Visible;
        }

        public void Continue()
        {
            timer.Start();
            btnPause.Visibility = Visibility.Visible;
            btnContinue.Visibility = Visibility.Collapsed;
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            elapsed = elapsed.Add(TimeSpan.FromSeconds(1));
            ShowTime();
            // With a one-second tick the cap is reached after 7200 ticks. The timer is stopped
            // before the event is raised, so the event fires once unless Continue restarts the
            // timer.
            if (elapsed >= MaxDuration)
            {
                timer.Stop();
                OverTimeNotify?.Invoke();
            }
        }

        private void ShowTime()
        {
            txtTime.Text = elapsed.ToString(@"hh\:mm\:ss");
        }

        private void Minimize()
        {
            VisualStateManager.GoToElementState(this, VSN_MINIMIZED, false);
            // SetMinimize and the transfer event run only when something has subscribed to
            // OnMinmizeTrans. The visual state and IsMinimize change either way.
            if (OnMinmizeTrans != null)
            {
                SetMinimize();
                OnMinmizeTrans(this, EventArgs.Empty);
            }
            IsMinimize = true;
        }

        private void Maximize()
        {
            VisualStateManager.GoToElementState(this, VSN_NORMAL, false);
            OnMaximizeTrans?.Invoke(this, EventArgs.Empty);
            IsMinimize = false;
            OnRestoreTrans?.Invoke(this, EventArgs.Empty);
        }

        private void BtnPause_Click(object sender, RoutedEventArgs e)
        {
            RecordWrapper.GetInstance().Pause();
        }

        private void BtnContinue_Click(object sender, RoutedEventArgs e)
        {
            RecordWrapper.GetInstance().Continue();
        }

        private void BtnStop_Click(object sender, RoutedEventArgs e)
        {
            RecordWrapper.GetInstance().Save();
        }
    }
}
