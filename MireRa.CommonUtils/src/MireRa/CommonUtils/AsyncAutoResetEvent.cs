/*
 * An awaitable auto-reset event: each Set releases exactly one waiter in arrival order. If none is
 * waiting, Set leaves one signal that the next WaitAsync consumes at once. The queue and the flag
 * are guarded by locking the queue itself.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MireRa.CommonUtils
{
    /// <summary>
    /// 基于Task的异步AutoResetEvent
    /// </summary>
    public class AsyncAutoResetEvent
    {
        private readonly Queue<TaskCompletionSource<bool>> m_waits = new Queue<TaskCompletionSource<bool>>();
        private bool m_signaled;

        private static readonly Task s_completed = Task.FromResult(true);

        /// <summary>
        /// 异步等待
        /// </summary>
        public Task WaitAsync()
        {
            lock (m_waits)
            {
                if (m_signaled)
                {
                    // Consuming the signal here is the auto-reset, so a second WaitAsync will
                    // queue.
                    m_signaled = false;
                    return s_completed;
                }

                var completion = new TaskCompletionSource<bool>();
                m_waits.Enqueue(completion);
                return completion.Task;
            }
        }

        /// <summary>
        /// 设置事件状态为：有信号
        /// </summary>
        /// <remarks>多次调用Set（未发生WaitAsync）只会被AutoResetEvent识别为1次</remarks>
        public void Set()
        {
            TaskCompletionSource<bool> toRelease = null;
            lock (m_waits)
            {
                if (m_waits.Count > 0)
                {
                    toRelease = m_waits.Dequeue();
                }
                else if (!m_signaled)
                {
                    m_signaled = true;
                }
            }

            // The waiter is completed after the lock is released, since continuations of its task
            // may run inline on this thread.
            toRelease?.SetResult(true);
        }
    }
}
