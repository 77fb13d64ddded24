using System;
using System.IO;

namespace MireRa.Transports
{
    /// <summary>
    /// 下载任务信息类.
    /// </summary>
    public class DownloadInfo<T> : DownloadInfo
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public DownloadInfo()
        {
            this.TypeName = typeof(T).ToString();
        }
    }


    /// <summary>
    /// 下载任务信息类.
    /// </summary>
    public class DownloadInfo : ITaskInfo
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public DownloadInfo()
        {
            // TypeName is saved with the JSON and used by NetTaskStore to rebuild the exact
            // subclass.
            this.TypeName = this.GetType().ToString();
        }

        /// <summary>
        /// 对象创建.
        /// </summary>
        public DownloadInfo Create(string url, string title, string saveFilePath, string id, string user, Action<DownloadInfo> taskAction = null, Action<DownloadInfo> errorAction = null)
        {
            this.Title = title;
            this.Url = url;
            this.Id = id;
            this.FileName = saveFilePath;
            this.Ext = Path.GetExtension(saveFilePath);
            this.User = user;
            this.TaskAction = taskAction;
            this.ErrorAction = errorAction;
            CreatedDateTime = DateTime.Now;

            return this;
        }

        /// <summary>
        /// Tag
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// url
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 保存文件路径
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 保存文件路径
        /// </summary>
        public string SaveFilePath
        {
            get
            {
                return FileName;
            }
        }

        /// <summary>
        /// 扩展名
        /// </summary>
        public string Ext { get; set; }

        /// <summary>
        /// 文件大小
        /// </summary>
        public long FileSize { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreatedDateTime { get; set; }

        /// <summary>
        /// 完成时间
        /// </summary>
        public DateTime FinishDateTime { get; set; }

        /// <summary>
        /// 下载进度
        /// </summary>
        public double Progress { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public TaskState State { get; set; }

        /// <summary>
        /// 下载用户
        /// </summary>
        public string User { get; set; }

        /// <summary>
        /// 是否已经完成.
        /// </summary>
        public bool IsFinished { get; set; }

        /// <summary>
        /// Null until the first fetch of file info; once set, it holds the resume offset that is
        /// saved and restored.
        /// </summary>
        public DownloadFileInfo DownloadFileInfo
        {
            get;
            set;
        }

        //下载完成后处理的动作委托
        [Newtonsoft.Json.JsonIgnore]
        public Action<DownloadInfo> TaskAction { get; set; }

        //下载出错时处理的动作委托
        //保存时不保存此动作，每次由系统带入。
        [Newtonsoft.Json.JsonIgnore]
        public Action<DownloadInfo> ErrorAction { get; set; }


        /// <summary>
        /// 下载完成
        /// </summary>
        public virtual void Completed()
        {
            if (TaskAction != null)
            {
                TaskAction(this);
            }
        }

        /// <summary>
        /// 任务类型名称.
        /// </summary>
        public string TypeName
        {
            get;
            protected set;
        }

        /// <summary>
        /// 准备
        /// </summary>
        public virtual void Prepare()
        {
        }


        /// <summary>
        /// 创建任务
        /// </summary>
        public virtual INetTask CreateTask()
        {
            return new Downloader(this);
        }
    }

    /// <summary>
    /// 下载文件信息
    /// </summary>
    public class DownloadFileInfo
    {
        /// <summary>
        /// 文件大小
        /// </summary>
        public long FileSize
        {
            get;
            set;
        }
        /// <summary>
        /// 上次长度
        /// </summary>
        public long LastFileLength
        {
            get;
            set;
        }
        /// <summary>
        /// 是否支持断点续传
        /// </summary>
        public bool AcceptRanges
        {
            get;
            set;
        }
        /// <summary>
        /// 文件类型
        /// </summary>
        public string MimeType
        {
            get;
            set;
        }
        /// <summary>
        /// 最后修改时间。
        /// </summary>
        public DateTime LastModified
        {
            get;
            set;
        }
    }
}
