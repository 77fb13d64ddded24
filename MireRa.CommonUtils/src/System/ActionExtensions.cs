using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace System
{
    /// <summary>
    /// Action类型的 等待接口扩展
    /// </summary>
    public static class ActionExtensions
    {
        /// <summary>
        /// 等待 Action 类型的方法执行完成
        /// </summary>
        public static TaskAwaiter GetAwaiter(this Action action)
        {
            // Allows `await action;`: the delegate runs on the thread pool, not on the awaiting
            // thread.
            var task = new Task(action);
            task.Start();
            return task.GetAwaiter();
        }

        /// <summary>
        /// 等待 带参数Action 类型的方法执行完成
        /// </summary>
        public static TaskAwaiter GetAwaiter(this Action<object> action, object state)
        {
            // The state object is passed to the action when the task runs.
            var task = new Task(action, state);
            task.Start();
            return task.GetAwaiter();
        }
    }
}
