/*
 * Serializable description of one upload task: file, title, size, times, progress, state, user,
 * server URLs and the server's chunk record. Create fills it from a local file, and CreateTask
 * builds the Uploader that reads and writes these values as it runs. Completed runs the optional
 * TaskAction when an upload finishes. The generic subclass records its type argument's full name
 * in TypeName.
 */
using System;
using System.IO;
using MireRa.Framework;
using MireRa.CommonUtils;
using MireRa.CommonUtils.Logger;
using Newtonsoft.Json.Linq;
using System.IO.IsolatedStorage;
using Newtonsoft.Json;

namespace MireRa.Transports
{
    /// <summary>
    /// Stores T's full type name in TypeName at construction; the base class leaves TypeName null.
    /// </summary>
    public class UploaderInfo<T> : UploaderInfo
    {
        public UploaderInfo()
        {
            TypeName = typeof(T).FullName;
        }
    }
    public class UploaderInfo : ITaskInfo
    {
        public UploaderInfo Create(string fileName, string id, string user, string displayName = "", Action<UploaderInfo> taskAction = null)
        {
            // A missing file leaves name, title, size, extension and CreatedDateTime unset, but
            // Id, UserKey and TaskAction are still applied and the object is returned.
            FileInfo info = new FileInfo(fileName);
            if (info.Exists)
            {
                CreatedDateTime = DateTime.Now;
                FileName = info.FullName;
                this.Title = Path.GetFileName(info.Name);
                if (!string.IsNullOrEmpty(displayName))
                {
                    this.Title = displayName;
                }
                FileSize = info.Length;

                this.Ext = Path.GetExtension(info.Name);
            }
            if (taskAction != null)
            {
                // A null taskAction keeps any TaskAction already set.
                TaskAction = taskAction;
            }
            this.Id = id;
            this.UserKey = user;
            // Returns this same instance so the call can follow a constructor.
            return this;
        }
        /// <summary>
        /// 任务标签
        /// </summary>
        public object Tag
        {
            get;
            set;
        }
        /// <summary>
        /// 任务ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 扩展名
        /// </summary>
        public string Ext { get; set; }

        /// <summary>
        /// 文件大小
        /// </summary>
        public long FileSize { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>        
        public DateTime CreatedDateTime { get; set; }
        /// <summary>
        /// 完成时间
        /// </summary>
        public DateTime FinishDateTime { get; set; }
        /// <summary>
        /// 进度
        /// </summary>
        public double Progress { get; set; }
        /// <summary>
        /// 当前状态
        /// </summary>
        public TaskState State { get; set; }
        /// <summary>
        /// 用户标识
        /// </summary>
        public string UserKey { get; set; }
        /// <summary>
        /// OSS文件对象名称
        /// </summary>
        public string Objectkey { get; set; }
        public string UploadId { get; set; }
        /// <summary>
        /// 空间名称
        /// </summary>
        public string Bucketname { get; set; }
        /// <summary>
        /// 考试CM压缩包大小
        /// </summary>
        public long ExamZipFileSize { get; set; }
        /// <summary>
        /// 考试CM压缩包名称
        /// </summary>
        public string ExamZipFileName { get; set; }
        /// <summary>
        /// 是否完成
        /// </summary>
        public bool IsFinished { get; set; }

        /// <summary>
        /// 任务动作
        /// </summary>
        [JsonIgnore]
        public Action<UploaderInfo> TaskAction { get; set; }
        /// <summary>
        /// 文件（用于上传的文件块信息）
        /// </summary>
        public UploadFileInfo UploadFileInfo { get; set; }

        /// <summary>
        /// Uploader picks the edge or non-edge URL from here on every request, depending on its own
        /// temp flag.
        /// </summary>
        public ServerSetting Setting { get; set; }

        /// <summary>
        /// Subclasses override this to build their own Uploader type; the managers' restore code
        /// casts the result to Uploader.
        /// </summary>
        public virtual INetTask CreateTask()
        {
            return new Uploader(this);
        }

        public string TypeName
        {
            get;
            protected set;
        }
        public virtual void Completed()
        {
            if (TaskAction != null)
            {
                // Called from Uploader.Upload on the worker thread after the last chunk, before
                // Completed is raised.
                TaskAction(this);
            }
        }
        /// <summary>
        /// Called on the worker at the start of each run, before the server record is fetched; the
        /// base does nothing.
        /// </summary>
        public virtual void Prepare()
        {
            
        }
    }
    /// <summary>
    /// 服务器固定属性
    /// </summary>
    public class ServerSetting
    {
        /// <summary>
        /// Uploader does not read this flag; it takes the edge choice from app configuration
        /// instead.
        /// </summary>
        public bool IsExistEdgeServ { get; set; }
        public string CreateFidUrl { get; set; }
        public string FileResumeUrl { get; set; }
        public string UncompletedFilesUrl { get; set; }
        public string DeleteUncompleteFiles { get; set; }
        public string Edge_CreateFidUrl { get; set; }
        public string Edge_FileResumeUrl { get; set; }
        public string Edge_UncompletedFilesUrl { get; set; }
        public string Edge_DeleteUncompleteFiles { get; set; }
    }
}
