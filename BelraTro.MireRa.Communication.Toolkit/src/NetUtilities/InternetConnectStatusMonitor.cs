/*
 * Polls the network connection status on a SingleThreadTimer and raises
 * InternetConnectStatusChangedNotify only when a polled value differs from the one seen last.
 * Start reads the status once before the timer exists, so the first notification reports a real
 * change since Start rather than a change from the field's initial value. Stop unhooks the handler
 * and drops the timer, so a later Start builds a new timer with the new interval. Notification
 * handlers run on thread-pool threads, not on the timer's callback.
 */
using System;
using BelraTro.MireRa.Communication.Toolkit.Timer;
using BelraTro.MireRa.Communication.Toolkit.Win32Wrapper;

namespace BelraTro.MireRa.Communication.Toolkit.NetUtilities
{
    /// <summary>
    /// 互联网连接状态监视器
    /// </summary>
    public class InternetConnectStatusMonitor
    {
        /// <summary>
        /// 开始监视
        /// </summary>
        /// <param name="monitorInterval">监视间隔</param>
        public void Start(uint monitorInterval)
        {
            currentInternetConnectStatus = WinInetWin32Wrapper.GetNetworkConnectedStatus();
            // A second Start while the timer exists keeps the old timer and its interval. Only the
            // cached status is refreshed.
            if(monitoTimer == null)
            {
                monitoTimer = new SingleThreadTimer();
                monitoTimer.Interval = monitorInterval;
                monitoTimer.Elapsed += MonitoTimer_Elapsed;
                monitoTimer.Start();
            }
        }

        /// <summary>
        /// 停止监视
        /// </summary>
        public void Stop()
        {
            if(monitoTimer != null)
            {
                monitoTimer.Elapsed -= MonitoTimer_Elapsed;
                monitoTimer.Stop();
                // Clearing the field lets a later Start create a new timer instead of being
                // skipped by the null check.
                monitoTimer = null;
            }
        }

        /// <summary>
        /// 通知需要感知互联网连接状态变化的观察者
        /// </summary>
        public event Action<InternetConnectStatus> InternetConnectStatusChangedNotify;

        protected void OnInternetConnectStatusChangedNotify(InternetConnectStatus internetConnectStatus)
        {
            Action<InternetConnectStatus> tempHandler = InternetConnectStatusChangedNotify;
            if(tempHandler != null)
            {
                // Each handler runs on a thread-pool thread and this returns at once, so
                // notifications may arrive out of order or after Stop.
                foreach (Action<InternetConnectStatus> item in tempHandler.GetInvocationList())
                {
                    Action<InternetConnectStatus> handler = item;
                    // Any exception a handler throws is discarded here. It never reaches the timer
                    // callback and does not stop the other queued handlers.
                    System.Threading.ThreadPool.QueueUserWorkItem(_ => { try { handler(internetConnectStatus); } catch { } });
                }
            }
        }

        #region 私有方法

        void MonitoTimer_Elapsed()
        {
            var internetConnectStatus = WinInetWin32Wrapper.GetNetworkConnectedStatus();
            // The event fires once per transition. Repeated polls with the same value raise
            // nothing.
            if(internetConnectStatus != currentInternetConnectStatus)
            {
                OnInternetConnectStatusChangedNotify(internetConnectStatus);
                // The cache is updated after queuing the notification. Handlers get the new status
                // as an argument rather than reading this field.
                currentInternetConnectStatus = internetConnectStatus;
            }
        }

        #endregion

        #region 字段

        /// <summary>
        /// This value is only compared against before Start runs. Start overwrites it with a live
        /// reading.
        /// </summary>
        InternetConnectStatus currentInternetConnectStatus = InternetConnectStatus.NoAvailableConnect;
        
        private SingleThreadTimer monitoTimer;

        #endregion
    }
}
