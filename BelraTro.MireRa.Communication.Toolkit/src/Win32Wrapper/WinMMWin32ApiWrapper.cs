using System;
using System.Runtime.InteropServices;

namespace BelraTro.MireRa.Communication.Toolkit.Win32Wrapper
{
    /// <summary>
    /// Windows 底层时钟
    /// </summary>
    public static class WinMMWin32ApiWrapper
    {
        [DllImport("Winmm.dll", CharSet = CharSet.Auto)]
        private static extern uint timeSetEvent(uint uDelay, uint uResolution, TimerCallback lpTimeProc, UIntPtr dwUser, uint fuEvent);

        [DllImport("Winmm.dll", CharSet = CharSet.Auto)]
        private static extern uint timeKillEvent(uint uTimerID);

        [DllImport("Winmm.dll", CharSet = CharSet.Auto)]
        private static extern uint timeGetTime();

        /// <summary>
        /// 创建计时器
        /// </summary>
        /// <param name="interval">定时器的精度(单位:毫秒). 即计时器多久触发.</param>
        /// <param name="precision">计时器的分辨率(单位:毫秒), 推荐为0. 值越小, 则质量越高.</param>
        /// <param name="timerCallback">计时器的回调函数.</param>
        /// <param name="timerEventType">计时器触发回调函数的类型.</param>
        /// <returns></returns>
        public static uint CreateTimer(uint interval, uint precision, TimerCallback timerCallback, TimedTaskTriggerType timerEventType)
        {
            // The native call returns 0 when the timer cannot be created, and MMTimer.Start relies
            // on that.
            return timeSetEvent(interval, precision, timerCallback, UIntPtr.Zero, (uint)timerEventType);
        }

        /// <summary>
        /// 释放计时器
        /// </summary>
        /// <param name="timerID">计时器的标志</param>
        public static void ReleaseTimer(uint timerID)
        {
            timeKillEvent(timerID);
        }

        /// <summary>
        /// 获取当前系统运行时间
        /// </summary>
        /// <returns></returns>
        public static uint GetTime()
        {
            // The value is in milliseconds and wraps around after about 49.7 days, so compare
            // differences rather than absolute values.
            return timeGetTime();
        }

        /// <summary>
        /// 定时计划任务的类型
        /// </summary>
        public enum TimedTaskTriggerType : uint
        {
            /// <summary>
            /// 一次性触发回调函数
            /// </summary>
            Once = 0,

            /// <summary>
            /// 循环触发回调函数
            /// </summary>
            Periodic = 1,
        }

        /// <summary>
        /// 定时时间到触发的回调函数
        /// </summary>
        /// <param name="timerID"></param>
        /// <param name="msg"></param>
        /// <param name="userDataPtr"></param>
        /// <param name="data1Ptr"></param>
        /// <param name="data2Ptr"></param>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void TimerCallback(uint timerID, uint msg, UIntPtr userDataPtr, UIntPtr data1Ptr, UIntPtr data2Ptr);
    }
}
