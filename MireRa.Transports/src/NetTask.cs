using System;
using System.ComponentModel;

namespace MireRa.Transports
{
    /// <summary>
    /// 传输任务的接口
    /// </summary>
    public interface INetTask : INotifyPropertyChanged
    {
        /// <summary>
        /// 附带的数据
        /// </summary>
        Object Tag { get; }

        /// <summary>
        /// 标题
        /// </summary>
        String Title { get; }

        /// <summary>
        /// 扩展名
        /// </summary>
		String Ext { get; }

        /// <summary>
        /// 总大小
        /// </summary>
        Int64 FileSize { get; }

        /// <summary>
        /// 进度
        /// </summary>
        Double Progress { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        DateTime CreatedDateTime { get; }

        /// <summary>
        /// 完成时间
        /// </summary>
        DateTime FinishDateTime { get; }

        /// <summary>
        /// 状态
        /// </summary>
        TaskState State { get; }

        /// <summary>
        /// Begins or resumes the transfer.
        /// </summary>
        void Start();

        /// <summary>
        /// Suspends the transfer; State is expected to become Paused.
        /// </summary>
        void Pause();

        /// <summary>
        /// Stops the transfer for good; Canceled is raised afterwards.
        /// </summary>
        void Cancel();

        /// <summary>
        /// 任务进度变动时引发的事件
        /// </summary>
        event Action<INetTask, double> ProgressChanged;

        /// <summary>
        /// 任务状态变动时引发的事件
        /// </summary>
        event Action<INetTask, TaskState> StateChanged;

        /// <summary>
        /// 任务被取消时引发的事件
        /// </summary>
        event Action<INetTask> Canceled;

        /// <summary>
        /// 任务完成时引发的事件
        /// </summary>
        event Action<INetTask> Completed;

        /// <summary>
        /// 任务对应的信息
        /// </summary>
        ITaskInfo TaskInfo { get; }
    }

    /// <summary>
    /// Describes a task kind and creates INetTask instances from it, so a task can be rebuilt from
    /// its info.
    /// </summary>
    public interface ITaskInfo
    {
        /// <summary>
        /// 获取任务的类型
        /// </summary>
        String TypeName { get; }

        /// <summary>
        /// 创建任务
        /// </summary>
        /// <returns></returns>
        INetTask CreateTask();

        /// <summary>
        /// 当当前任务完成时,外部调用它告诉任务完成
        /// </summary>
        void Completed();
    }

    /// <summary>
    /// 代表任务的当前状态
    /// </summary>
    public enum TaskState
    {
        /// <summary>
        /// 磁盘空间不足
        /// </summary>
        NoSpace = 3,

        /// <summary>
        /// 工作中
        /// </summary>
        Working = 4,

        /// <summary>
        /// 等待重连
        /// </summary>
        Retry = 5,

        /// <summary>
        /// 已暂停
        /// </summary>
        Paused = 6,

        /// <summary>
        /// 已结束
        /// </summary>
        Ended = 7,

        /// <summary>
        /// 错误
        /// </summary>
        Error = 8,

        /// <summary>
        /// 网络未连接
        /// </summary>
        NoNetwork = 9
    }
}
