/*
 * Wraps a Windows multimedia timer. Start asks winmm, through WinMMWin32ApiWrapper.CreateTimer,
 * for a periodic or one-shot timer with the given interval and a 1 ms resolution. The timer then
 * calls OnElapsed, which raises Elapsed on a thread owned by the timer, not the caller's. Under
 * innerSynLock, timerId also serves as the running flag: 0 means no timer exists, so a repeated
 * Start or a repeated Dispose does nothing.
 */
using System;

using BelraTro.MireRa.Communication.Toolkit.Win32Wrapper;

namespace BelraTro.MireRa.Communication.Toolkit.Timer
{
    /// <summary>
    /// Windows底层准确的多媒体定时器
    /// 用于替代 System.Timers.Timer及System.Threading.Timer创建的定时器。
    /// </summary>
    public class MMTimer : IDisposable
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="interval">定时器的精度(单位:毫秒). 即计时器多久触发.</param>
        /// <param name="timedTaskTriggerType">计时器触发回调函数的类型.</param>
        public MMTimer(uint interval, WinMMWin32ApiWrapper.TimedTaskTriggerType timedTaskTriggerType = WinMMWin32ApiWrapper.TimedTaskTriggerType.Periodic)
        {
            this.interval = interval;
            this.timedTaskTriggerType = timedTaskTriggerType;
            // The delegate is kept in a field so it stays reachable while native code holds a
            // pointer to it. A delegate passed only inline could be garbage-collected while the
            // timer still calls it.
            timerCallback = new WinMMWin32ApiWrapper.TimerCallback(OnElapsed);
        }

        /// <summary>
        /// 释放所有资源
        /// </summary>
        public void Dispose()
        {
            lock (innerSynLock)
            {
                if (timerId != 0)
                {
                    try
                    {
                        WinMMWin32ApiWrapper.ReleaseTimer(timerId);
                    }
                    catch { }
                    // Resetting timerId to 0 lets a later Start create a new timer on the same
                    // instance.
                    timerId = 0;
                }
            }
        }

        /// <summary>
        /// 计时器的句柄标识.
        /// </summary>
        private uint timerId;

        private WinMMWin32ApiWrapper.TimedTaskTriggerType timedTaskTriggerType;

        private uint interval;

        private WinMMWin32ApiWrapper.TimerCallback timerCallback;

        /// <summary>
        /// 定时时间到触发的事件
        /// </summary>
        public event Action Elapsed;

        /// <summary>
        /// 定时时间到触发的事件实现
        /// </summary>
        /// <param name="timerID"></param>
        /// <param name="msg"></param>
        /// <param name="userDataPtr"></param>
        /// <param name="data1Ptr"></param>
        /// <param name="data2Ptr"></param>
        protected void OnElapsed(uint timerID, uint msg, UIntPtr userDataPtr, UIntPtr data1Ptr, UIntPtr data2Ptr)
        {
            // The handler is copied to a local first, so an unsubscribe between the null test and
            // the call cannot leave a null to invoke.
            Action elapsed = Elapsed;
            if (elapsed != null)
                elapsed();
        }

        private object innerSynLock = new object();

        /// <summary>
        /// 启动定时器
        /// </summary>
        public void Start()
        {
            lock (innerSynLock)
            {
                // With the Once trigger type, timerId stays non-zero after the single firing, so a
                // further Start does nothing until Dispose resets it.
                if (timerId == 0)
                {
                    // The resolution is fixed at 1 ms. A return of 0 means the timer was not
                    // created, and that case is reported by throwing.
                    timerId = WinMMWin32ApiWrapper.CreateTimer(interval, 1, timerCallback, timedTaskTriggerType);
                    if (timerId == 0)
                        throw new Exception("启动定时器失败!");
                }
            }
        }
    }
}
