using System.Threading;
using System.Threading.Tasks;

namespace MireRa.CommonUtils
{
    /// <summary>
    /// 基于Task的异步 ManualResetEvent 
    /// </summary>
    /// <remarks>
    /// 此类的核心是替换了TaskCompletionSource，使之在信号为reset情况下执行Task().IsCompleted=false
    /// </remarks>
    /// <example>
    ///  ConsoleLog("std out").start 1 2 3
    ///  staticEvent.WaitAsync().ContinueWith(task =>ConsoleLog("std out"));
    ///  ConsoleLog("std out").start 4 5 6 with enter key
    ///  staticEvent.Set();
    ///  ConsoleLog("std out").start 7 8 9
    ///  staticEvent.Reset();
    ///  ConsoleLog("std out").start 10 11 12
    ///  staticEvent.Set();
    /// output:
    /// start 1 2 3
    /// start 4 5 6
    /// start 7 8 9
    /// start 10 11 12
    /// std out
    /// </example>
    public class AsyncManualResetEvent
    {
        /// <summary>
        /// volatile so every call sees the latest source after Reset swaps it.
        /// </summary>
        private volatile TaskCompletionSource<bool> m_tcs = new TaskCompletionSource<bool>();

        /// <summary>
        /// 异步等待
        /// </summary>
        /// <remarks>因为m_tcs可变，因此不能执行成返回静态result</remarks>
        public Task WaitAsync()
        {
            // All waiters before a Set share one task and are released together. It stays
            // completed until Reset.
            return m_tcs.Task;
        }

        /// <summary>
        /// 设置事件状态为：有信号
        /// </summary>
        public void Set()
        {
            // TrySetResult makes repeated Set calls no-ops instead of throwing.
            m_tcs.TrySetResult(true);
        }

        /// <summary>
        /// 将事件状态改为：无信号
        /// </summary>
        /// <remarks>
        /// Reset并非是将事件改为非终止状态，而是利用CompareExchange方法对当前TaskCompletionSource(tcs)的状态和完成状态（tcs.Task.IsCompleted）的判断来确定对应关系，
        /// 并在不等时创建新的TaskCompletionSource对象tcs2,在系统层面改变了TaskCompletionSource对象，替换了release状态，
        /// 使之成为reset的等待
        /// </remarks>
        public void Reset()
        {
            var tsc = m_tcs;
            // Only a completed source is replaced, so Reset on an unset event does nothing. The
            // loop retries if another thread swapped m_tcs meanwhile.
            while (tsc.Task.IsCompleted &&
                Interlocked.CompareExchange(ref m_tcs, new TaskCompletionSource<bool>(), tsc) != tsc)
                tsc = m_tcs;
        }
    }
}
