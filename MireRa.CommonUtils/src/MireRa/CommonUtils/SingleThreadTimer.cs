/*
 * Calls the Elapsed handlers repeatedly on one background thread, aiming for one start per
 * Interval milliseconds. Start and Stop share a lock and the isRunning flag. Stop clears the
 * thread reference, and the worker loop exits once the flag is false or it is no longer the
 * referenced thread. Time spent in the handlers is subtracted from the wait, so a handler slower
 * than Interval makes the next run start at once.
 */
namespace MireRa.CommonUtils
{
    using System.Threading;

    /// <summary>
    /// 单一线程来完成定时器功能
    /// </summary>
    public class SingleThreadTimer
    {
        private const uint DefaultInterval = 1000;
        /// <summary>
        /// 定时器线程工作
        /// </summary>
        private Thread workThread;
        /// <summary>
        /// 定时器线程工作中标志
        /// </summary>
        private volatile bool isRunning;
        private uint _interval = DefaultInterval;

        /// <summary>
        /// 获取和设置定时器间隔
        /// </summary>
        public uint Interval
        {
            get
            {
                return this._interval;
            }
            set
            {
                this._interval = value;
            }
        }

        /// <summary>
        /// 定时器到期
        /// </summary>
        public event System.Action Elapsed;

        protected void OnElapsed()
        {
            // Handlers run on the worker thread, not on the caller's thread; the worker loop
            // swallows any exception they throw.
            if (this.Elapsed != null)
            {
                this.Elapsed();
            }
        }

        private ThreadPriority timerThreadPriority = ThreadPriority.Normal;
        public SingleThreadTimer() : this(ThreadPriority.Normal)
        {
        }

        private object innerSynLock = new object();
        public SingleThreadTimer(ThreadPriority timerThreadPriority)
        {
            this.timerThreadPriority = timerThreadPriority;
        }

        /// <summary>
        /// 启动定时器
        /// </summary>
        public void Start()
        {
            lock (this.innerSynLock)
            {/* // 以防多次重入 */
                if (this.isRunning)
                {
                    return;
                }
                this.isRunning = true;
                // After a Stop, workThread is null, so the next Start creates a fresh thread even
                // if the old one is still asleep.
                if (this.workThread == null)
                {
                    this.workThread = new Thread(() => this.WorkThreadEntry());
                    this.workThread.Priority = timerThreadPriority;/* // 优先级不需要设置为Highest，由使用者来判定 */
                    this.workThread.IsBackground = true;
                    this.workThread.Start();
                }
            }
        }

        /// <summary>
        /// 终止定时器
        /// </summary>
        public void Stop()
        {
            lock (this.innerSynLock)
            {
                if (!this.isRunning)
                {
                    return;
                }
                this.isRunning = false;/* // 以防线程处在Sleep状态来不及醒过来，将线程引用置为null */
                // The old thread exits at its next loop check because it is no longer workThread,
                // so it cannot keep ticking alongside a newer thread started later.
                this.workThread = null;
            }
        }

        /// <summary>
        /// 定时器工作线程入口
        /// </summary>
        private void WorkThreadEntry()
        {
            while (this.isRunning && object.ReferenceEquals(this.workThread, Thread.CurrentThread))
            {/* // 得到执行开始时间 */
                // TickCount is in milliseconds, the same unit as Interval.
                int beginTimePoint = System.Environment.TickCount;
                try
                {
                    this.OnElapsed();
                }
                catch { }/* // 得到执行结束时间 */
                int endTimePoint = System.Environment.TickCount;
                /* // 计算出执行时间间隔 */
                long elapsedTime = endTimePoint - beginTimePoint;
                // With Interval 1000, a handler that takes 300 ms leads to a 700 ms sleep, and one
                // that takes 1200 ms skips the sleep; with Interval 0 the loop never sleeps.
                if (elapsedTime < this._interval)
                {
                    // Stop does not wake this sleep, so the old thread can stay alive for up to
                    // one interval after Stop returns.
                    Thread.Sleep((int)(this._interval - elapsedTime));
                }
            }
        }
    }
}
