/*
 * Calls Elapsed repeatedly on one background thread, starting a new call every Interval
 * milliseconds as measured with Environment.TickCount. Start and Stop only change isRunning and
 * workThread under innerSynLock. The worker loop reads both volatile fields and ends once the
 * timer is stopped or once it is no longer the current worker. Exceptions from handlers are
 * caught, so one failing call does not end the loop.
 */
using System;

using System.Threading;

namespace BelraTro.MireRa.Communication.Toolkit.Timer
{
    /// <summary>
    /// 支持多客户端的单线程定时时间器
    /// </summary>
    public class SingleThreadTimer
    {
        #region 属性

        /// <summary>
        /// Defaults to 1000 ms. A change is picked up the next time the worker works out its sleep.
        /// </summary>
        private uint _interval = 1 * 1000;

        /// <summary>
        /// 触发回调函数的时间间隔(毫秒)
        /// </summary>
        public uint Interval
        {
            get { return this._interval; }
            set { this._interval = value; }
        }

        #endregion

        #region 事件回调

        /// <summary>
        /// 定时时间到触发的事件
        /// </summary>
        public event Action Elapsed;

        /// <summary>
        /// 定时时间到触发的事件实现
        /// </summary>
        protected void OnElapsed()
        {
            if (Elapsed != null)
                Elapsed();
        }

        #endregion

        #region 成员字段

        /// <summary>
        /// Identifies the one thread allowed to keep looping. Stop clears it, so a later Start
        /// creates a fresh thread instead of reusing one that may still be finishing.
        /// </summary>
        private volatile Thread workThread;

        private volatile bool isRunning;

        private object innerSynLock = new object();

        #endregion

        #region 构造函数

        public SingleThreadTimer()
        {
        }

        #endregion

        #region 公开方法

        /// <summary>
        /// 启动定时器
        /// </summary>
        public void Start()
        {
            lock (innerSynLock)
            {
                if (isRunning)
                    return;
                isRunning = true;

                // If Stop and then Start are called before the old thread sees the flag, the old
                // loop sees that it is no longer the current worker and ends.
                if (workThread == null)
                {
                    // IsBackground stops this thread from keeping the process alive at exit.
                    workThread = new Thread(() => { WorkThreadEntry(); }) { IsBackground = true };
                    workThread.Start();
                }
            }
        }

        /// <summary>
        /// 停止定时器
        /// </summary>
        public void Stop()
        {
            lock (innerSynLock)
            {
                if (!isRunning)
                    return;
                isRunning = false;

                workThread = null;
            }
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// 用于执行定时逻辑的工作线程入口
        /// </summary>
        private void WorkThreadEntry()
        {
            // Checked before each call, so a Stop during the handler or during the sleep ends the
            // loop only after that sleep finishes.
            while (isRunning && workThread == Thread.CurrentThread)
            {
                int tc = Environment.TickCount;

                try
                {
                    this.OnElapsed();
                }
                catch (Exception)
                {
                }

                // Sleeps for what remains of the interval after the handler returns. For example,
                // an interval of 1000 with a 300 ms handler sleeps 700 ms, while a handler that
                // takes 1200 ms leads straight into the next call.
                int tmp = Environment.TickCount - tc;
                if (tmp < this._interval)
                    Thread.Sleep((int)(this._interval - tmp));
            }
        }

        #endregion
    }
}
