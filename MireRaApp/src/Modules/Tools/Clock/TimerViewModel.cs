/*
 * Backs the countdown and count-up timer window with a one-second DispatcherTimer whose running
 * state follows IsRuning. From outside, OnStart, OnPause and OnReset are the only ways to run or
 * stop it. Timer_Tick advances TimeValue and ends a countdown at zero: it stops, restores the
 * faded display, resets the window's mouse-hide timer and tells the mobile platform. tempValue is
 * the countdown length in seconds, saved to AppConfig in minutes when a countdown starts.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using MireRa.Core;
using MireRa.RemoteControl;

namespace MireRa.Modules.Tools.Clock
{
    /// <summary>
    /// 计时器窗口（NewCountDownWindow）的视图模型：倒计时或正计时，每秒走一格；
    /// 倒计时到 0 时停下并通知移动讲台。倒计时时长存于 AppConfig 的 TimerDuration（分钟）。
    /// </summary>
    public class TimerViewModel : ObservableObject
    {
        private readonly NewCountDownWindow window;
        /// <summary>
        /// DispatcherTimer ticks on the UI thread, so Timer_Tick can set bound properties directly.
        /// </summary>
        private readonly DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };

        /// <summary>
        /// 设定的倒计时时长（秒），复位时回到它
        /// </summary>
        public double tempValue;

        /// <summary>
        /// 全屏前窗口的位置，退出全屏时回到这里
        /// </summary>
        public Point lastPoint;

        public TimerViewModel(NewCountDownWindow window)
        {
            this.window = window;
            timer.Tick += Timer_Tick;
            // The setting is in minutes with 3.0 as the fallback, so a fresh config gives 180
            // seconds.
            tempValue = AppConfig.Get("TimerDuration", 3.0) * 60;
            TimeValue = TimeSpan.FromSeconds(tempValue);
        }

        private TimeSpan timeValue;
        /// <summary>
        /// 显示的时间
        /// </summary>
        public TimeSpan TimeValue
        {
            get { return timeValue; }
            set
            {
                if (timeValue == value) return;
                timeValue = value;
                OnPropertyChanged("TimeValue");
            }
        }

        private bool isRuning;
        /// <summary>
        /// 是否在计时
        /// </summary>
        public bool IsRuning
        {
            get { return isRuning; }
            private set
            {
                if (isRuning == value) return;
                isRuning = value;
                // The timer is started and stopped only here, which keeps it in step with
                // IsRuning.
                if (isRuning) timer.Start(); else timer.Stop();
                OnPropertyChanged("IsRuning");
            }
        }

        private bool isUpDown;
        /// <summary>
        /// true 为正计时，false 为倒计时
        /// </summary>
        public bool IsUpDown
        {
            get { return isUpDown; }
            set
            {
                if (isUpDown == value) return;
                isUpDown = value;
                OnPropertyChanged("IsUpDown");
            }
        }

        private bool sizeChange;
        /// <summary>
        /// 计时中闲置后显示已淡出（只剩点击区）
        /// </summary>
        public bool SizeChange
        {
            get { return sizeChange; }
            set
            {
                if (sizeChange == value) return;
                sizeChange = value;
                OnPropertyChanged("SizeChange");
            }
        }

        private bool isFullScreen;
        /// <summary>
        /// 是否全屏显示
        /// </summary>
        public bool IsFullScreen
        {
            get { return isFullScreen; }
            set
            {
                if (isFullScreen == value) return;
                isFullScreen = value;
                OnPropertyChanged("IsFullScreen");
            }
        }

        /// <summary>
        /// 开始（或继续）计时；倒计时时长为 0 时不开始
        /// </summary>
        public void OnStart()
        {
            if (!IsUpDown)
            {
                // A countdown already at zero has nothing to run, so starting does nothing.
                if (TimeValue <= TimeSpan.Zero) return;
                // Saves the set length, not the time left: with tempValue 90 it writes "1.5", so
                // pausing and restarting keeps the chosen duration.
                AppConfig.Set("TimerDuration", (tempValue / 60).ToString());
            }
            IsRuning = true;
            window.ResetHideMouseTimer();
        }

        public void OnPause()
        {
            IsRuning = false;
            window.ResetHideMouseTimer();
        }

        /// <summary>
        /// 停止并复位：倒计时回到设定时长，正计时回到 0
        /// </summary>
        public void OnReset()
        {
            IsRuning = false;
            SizeChange = false;
            TimeValue = IsUpDown ? TimeSpan.Zero : TimeSpan.FromSeconds(tempValue);
        }

        /// <summary>
        /// 移动讲台要求全屏
        /// </summary>
        public void OnFullScreenForControl()
        {
            IsFullScreen = true;
            window.WindowState = WindowState.Maximized;
            // The drag translation is zeroed so the maximized window is not shifted by wherever it
            // had been dragged.
            if (window.myTranslate != null)
            {
                window.myTranslate.X = 0;
                window.myTranslate.Y = 0;
            }
        }

        /// <summary>
        /// 退出全屏，回到全屏前的位置
        /// </summary>
        public void ReturnToLastPoint()
        {
            window.WindowState = WindowState.Normal;
            // A lastPoint of (0,0) is taken as never recorded, and the current translation is
            // kept.
            if (window.myTranslate != null && (lastPoint.X != 0 || lastPoint.Y != 0))
            {
                window.myTranslate.X = lastPoint.X;
                window.myTranslate.Y = lastPoint.Y;
            }
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            if (IsUpDown)
            {
                TimeValue = TimeValue.Add(TimeSpan.FromSeconds(1));
                return;
            }
            // Clamped at zero: with 0.6 seconds left (0.01 minutes set), the subtraction goes
            // negative and 0 is shown.
            var left = TimeValue.Subtract(TimeSpan.FromSeconds(1));
            TimeValue = left > TimeSpan.Zero ? left : TimeSpan.Zero;
            // Reaching zero ends the countdown: ticking stops, the full display returns and the
            // mobile platform is notified.
            if (TimeValue == TimeSpan.Zero)
            {
                IsRuning = false;
                SizeChange = false;
                window.ResetHideMouseTimer();
                MobilePlatformController.Instance.NotifyStopTiming();
            }
        }
    }
}
