/*
 * Merges bursts of calls to the same delegate into a single delayed call. DelayAction queues each
 * value under a key taken from the delegate's method and target, and stores the latest delegate. A
 * timer started in the static constructor with an interval of 30 drains every queue and keeps only
 * the last non-null value. It then invokes the stored action once with that value. The static
 * dictionary and LockObj are shared between callers and the timer callback.
 */
using System.Collections.Concurrent;

namespace MireRa.CommonUtils {
    /// <summary>
    /// 延时执行处理,特别针对来源于WPF的事件
    /// 当遇复复杂的业务逻辑计算时,可延时使用
    /// </summary>
    public class DelayActionHelper {

        /// <summary>
        /// 存储延时的任务对象
        /// </summary>
        public class ActionModel {
            /// <summary>
            /// 构造
            /// </summary>
            public ActionModel() {
                Sources = new ConcurrentQueue<object>();
            }

            /// <summary>
            /// 响应执行的task
            /// </summary>
            public System.Action<object> Action { get; set; }
            /// <summary>
            /// 存储数据源信息
            /// </summary>
            public ConcurrentQueue<object> Sources { get; set; }
        }

        /// <summary>
        /// One entry per key built in DelayAction; entries stay after their action is cleared and
        /// are reused on the next call.
        /// </summary>
        private static ConcurrentDictionary<string, ActionModel> ObjList = new ConcurrentDictionary<string, ActionModel>();
        static object LockObj = new object();
        /// <summary>
        /// 构造
        /// </summary>
        static DelayActionHelper() {
            var sttimer = new SingleThreadTimer {
                Interval = 30
            };
            sttimer.Elapsed += Sttimer_Elapsed;
            sttimer.Start();
        }
        /// <summary>
        /// 延时执行
        /// </summary>
        /// <param name="obj">更新的对象</param>
        /// <param name="action">执行的任务</param>
        public static void DelayAction(object obj, System.Action<object> action) {
            // The key is the method's signature text plus the target's ToString. Two instances
            // whose ToString returns the same text share one entry, and a static method with no
            // target is keyed by its signature alone.
            var key = action.Method.ToString() + action.Target?.ToString();
            if (!ObjList.ContainsKey(key)) {
                ObjList[key] = new ActionModel();
            }
            // Assigning the action and enqueueing happen under the same lock as the clearing in
            // Sttimer_Elapsed, so a new value can't be queued between the IsEmpty check and the
            // action being set to null.
            lock (LockObj) {
                ObjList[key].Action = action;
                ObjList[key].Sources.Enqueue(obj);
            }
        }

        /// <summary>
        /// 定时响应
        /// </summary>
        static void Sttimer_Elapsed() {
            foreach (var item in ObjList) {
                if (item.Value.Sources.Count > 0) {
                    var model = item.Value;
                    object converter = null;
                    // Only the newest non-null value survives: a queue of A, null, B calls the
                    // action once with B. A queue holding only nulls calls nothing.
                    while (model.Sources.TryDequeue(out object outdata)) {
                        if (outdata != null) {
                            converter = outdata;
                        }
                    }

                    var result = converter != null && model.Action != null;
                    if (result) {
                        model.Action?.Invoke(converter);
                    }
                    // Cleared after a drain that leaves nothing queued, so queued values fire only once; the next
                    // DelayAction call sets the action again.
                    lock (LockObj) {
                        if (model.Sources.IsEmpty) {
                            model.Action = null;
                        }
                    }
                }
            }
        }
    }
}
