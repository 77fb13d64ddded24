/*
 * Generic base that keeps a locked list of network tasks for one kind of transfer. Add subscribes
 * to a task's StateChanged and Canceled events, stores the task, raises Added and can start it. A
 * cancel from the task removes it, and its Ended state raises the manager's Ended event. Bulk
 * pause, start and clear walk the list under lockObj, which derived managers also take when they
 * read the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace MireRa.Transports
{
    /// <summary>
    /// Base for singleton transfer managers. TManager is the derived manager type, and one instance is
    /// built through its public parameterless constructor.
    /// </summary>
    public class TransportManager<T, TManager>
        where T : INetTask
        where TManager : new()
    {
        /// <summary>
        /// Guarded by lockObj; derived managers read and loop over it directly under that same
        /// lock.
        /// </summary>
        protected List<T> taskList = new List<T>();
        protected object lockObj = new object();
        /// <summary>
        /// Created when the closed generic type is first used, one per T/TManager pair;
        /// DownloadManager and UploadManager pass themselves as TManager.
        /// </summary>
        static TManager instance = new TManager();
        public static TManager Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// 传输结束
        /// </summary>
        public event Action<INetTask> Ended;
        /// <summary>
        /// 添加任务
        /// </summary>
        public event Action<INetTask> Added;
        /// <summary>
        /// 移除
        /// </summary>
        public event Action<INetTask> Removed;

        public ReadOnlyCollection<T> TaskList
        {
            get
            {
                lock (lockObj)
                {
                    // AsReadOnly wraps the live list without copying it, so later adds and removes
                    // show through the returned view.
                    return taskList.AsReadOnly();
                }
            }
        }

        public void Remove(int index)
        {
            // An index outside the list throws ArgumentOutOfRangeException from the list indexer.
            Remove(taskList[index]);
        }
        public void Remove(T task)
        {
            if (task.State != TaskState.Ended || task.State != TaskState.Paused)
            {
                task.Pause();
            }
            lock (lockObj)
            {
                // Unhooking stops any later cancel or state change from this task from reaching
                // the manager.
                task.Canceled -= task_Canceled;
                task.StateChanged -= task_StateChanged;
                taskList.Remove(task);
            }
            // Raised outside the lock, and raised even when the task was not in the list.
            OnRemoved(task);
        }
        public void ClearEnded()
        {
            lock (lockObj)
            {
                // Walking backwards keeps the remaining indices valid while items are removed;
                // Removed is raised while the lock is still held.
                for (int i = taskList.Count - 1; i >= 0; i--)
                {
                    if (taskList[i].State == TaskState.Ended)
                    {
                        var item = taskList[i];
                        taskList.RemoveAt(i);
                        OnRemoved(item);
                    }
                }
            }
        }
        public void Clear()
        {
            lock (lockObj)
            {
                // Backwards, because Remove shrinks the list under the loop; Monitor locks are
                // reentrant, so Remove taking lockObj again on this thread does not deadlock.
                for (int i = taskList.Count - 1; i >= 0; i--)
                {
                    var item = taskList[i];
                    this.Remove(item);

                }
            }
        }
        public void PauseAll()
        {
            lock (lockObj)
            {
                for (int i = 0; i < taskList.Count; i++)
                {
                    // Only Working tasks are paused; Paused, Ended and Error tasks are left as
                    // they are.
                    if (taskList[i].State == TaskState.Working)
                    {
                        taskList[i].Pause();
                    }
                }
            }
        }
        public void StartAll()
        {
            lock (lockObj)
            {
                for (int i = 0; i < taskList.Count; i++)
                {
                    // Starts every task that is neither Ended nor already Working, including tasks
                    // in Error.
                    if (taskList[i].State != TaskState.Ended)
                    {
                        if (taskList[i].State != TaskState.Working)
                        {
                            taskList[i].Start();
                        }
                    }
                }
            }
        }
        public void StartAllNoError()
        {
            lock (lockObj)
            {
                for (int i = 0; i < taskList.Count; i++)
                {
                    // Unlike StartAll this also skips tasks in Error, so failed tasks wait for an
                    // explicit Start.
                    if (taskList[i].State != TaskState.Ended)
                    {
                        if (taskList[i].State != TaskState.Error)
                        {
                            if (taskList[i].State != TaskState.Working)
                            {
                                taskList[i].Start();
                            }
                        }
                    }
                }
            }
        }
        public T Add(T task, bool autoStart)
        {
            // Handlers are attached before the task is stored or started, so no early state change
            // is missed.
            task.StateChanged += task_StateChanged;
            task.Canceled += task_Canceled;
            lock (lockObj)
            {
                taskList.Add(task);
            }
            OnAdded(task);
            if (autoStart)
            {
                // Start runs after Added has been raised and outside the lock.
                task.Start();
            }
            return task;
        }

        private void task_Canceled(INetTask task)
        {
            // The cast holds because this handler is only attached to T instances, through Add.
            this.Remove((T)task);
        }

        private void task_StateChanged(INetTask task, TaskState state)
        {
            // Only the transition to Ended is forwarded; other states are ignored here.
            if (state == TaskState.Ended)
            {
                OnEnded((T)task);
            }
        }
        protected virtual void OnEnded(T d)
        {
            if (this.Ended != null)
            {
                this.Ended(d);
            }
        }
        protected virtual void OnAdded(T d)
        {
            if (this.Added != null)
            {
                this.Added(d);
            }
        }
        protected virtual void OnRemoved(T d)
        {
            if (this.Removed != null)
            {
                this.Removed(d);
            }
        }
    }
}
