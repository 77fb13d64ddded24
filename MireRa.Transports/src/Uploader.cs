/*
 * Uploads one local file in resumable chunks over HTTP on a background thread. Start launches
 * Upload, which decides once per run whether to use the edge-server URLs and then fetches or
 * re-checks the server's record (UploadFileInfo). It then loops HttpResumeUpload, each round
 * posting one 64 KB slice from FilePos as multipart form data and adopting the returned record as
 * the new position. Pause aborts the worker thread, while Cancel pauses, deletes the server record
 * on another thread and raises Canceled. State and Progress live in the shared UploaderInfo and
 * raise their events on every change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Net;
using System.Threading;
using MireRa.CommonUtils.Logger;
using MireRa.Framework;
using MireRa.CommonUtils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows;
using System.IO;

namespace MireRa.Transports
{
    public class Uploader : INetTask,INotifyPropertyChanged
    {
        public event Action<INetTask, double> ProgressChanged;
        public event Action<INetTask, TaskState> StateChanged;
        public event Action<INetTask> Canceled;
        public event Action<INetTask> Completed;

        /// <summary>
        /// Milliseconds passed as the request Timeout for each chunk: 3,600,000 ms is one hour.
        /// </summary>
        int postTimeOut = 3600000;
        /// <summary>
        /// True selects the Edge_ URLs in the CMS_ properties; Upload sets it from IsExistEdgeServ
        /// and clears it to retry once against the non-edge URLs.
        /// </summary>
        bool temp = true;
        /// <summary>
        /// The worker running Upload; replaced on each Start and aborted by Pause.
        /// </summary>
        protected Thread mainThread;
        public UploaderInfo InnerInfo { get; private set; }
        public Uploader(UploaderInfo uploaderItem)
        {
            this.InnerInfo = uploaderItem;
        }
        /// <summary>
        /// 是否存在边缘服务器
        /// </summary>
        protected virtual bool IsExistEdgeServ
        {
            get
            {
                bool existEdgeServ = false;
                // Comes from app configuration, not from Setting.IsExistEdgeServ; a missing or
                // unparsable value counts as false.
                if (bool.TryParse(AppContextConfiguration.GetAppConfigParam("IsExistEdgeServ"), out existEdgeServ))
                {
                    return existEdgeServ;
                }
                return false;
            }
        }
        /// <summary>
        /// Each CMS_ property reads temp on every access, so changing temp mid-run redirects the
        /// next request.
        /// </summary>
        protected virtual string CMS_CreateFidUrl
        {
            get
            {
                if (temp)
                {
                    return InnerInfo.Setting.Edge_CreateFidUrl;
                }
                else
                {
                    return InnerInfo.Setting.CreateFidUrl;
                }
            }
        }
        protected virtual string CMS_FileResumeUrl
        {
            get
            {
                if (temp)
                {
                    return InnerInfo.Setting.Edge_FileResumeUrl;
                }
                else
                {
                    return InnerInfo.Setting.FileResumeUrl;
                }
            }
        }
        protected virtual string CMS_UncompletedFilesUrl
        {
            get
            {
                if (temp)
                {
                    return InnerInfo.Setting.Edge_UncompletedFilesUrl;
                }
                else
                {
                    return InnerInfo.Setting.UncompletedFilesUrl;
                }
            }
        }
        protected virtual string CMS_DeleteUncompleteFiles
        {
            get
            {
                if (temp)
                {
                    return InnerInfo.Setting.Edge_DeleteUncompleteFiles;
                }
                else
                {
                    return InnerInfo.Setting.DeleteUncompleteFiles;
                }
            }
        }

        /// <summary>
        /// Exposes the shared info through ITaskInfo; all task state lives there, so saving the
        /// info saves the task.
        /// </summary>
        public ITaskInfo TaskInfo
        {
            get { return this.InnerInfo; }
        }
        public string FileName
        {
            get { return this.InnerInfo.FileName; }
        }

        public object Tag
        {
            get { return this.InnerInfo.Tag; }
        }
        public string Title
        {
            get { return this.InnerInfo.Title; }
        }

        public string Ext
        {
            get { return this.InnerInfo.Ext; }
        }

        public long FileSize
        {
            get { return this.InnerInfo.FileSize; }
        }
        public string UserId
        {
            get { return this.InnerInfo.UserKey; }
        }
        public double Progress
        {
            get
            {
                return InnerInfo.Progress;
            }
            set
            {
                // The equality check keeps repeated identical values from raising events; the
                // events fire on whichever thread sets the value, usually the worker.
                if (value != InnerInfo.Progress)
                {
                    this.InnerInfo.Progress = value;
                    if (this.ProgressChanged != null)
                    {
                        this.ProgressChanged(this, value);
                    }
                    RaisePropertyChanged("Progress");
                }
            }
        }
        public string Id { get { return this.InnerInfo.Id; } }


        public DateTime CreatedDateTime { get { return this.InnerInfo.CreatedDateTime; } }
        /// <summary>
        /// 完成时间
        /// </summary>
        public DateTime FinishDateTime
        {
            get
            {
                return InnerInfo.FinishDateTime;
            }
            set
            {
                InnerInfo.FinishDateTime = value;
                RaisePropertyChanged("FinishDateTime");
            }
        }
        public Exception LastError
        {
            get;
            private set;
        }
        public TaskState State
        {
            get
            {
                return InnerInfo.State;
            }
            set
            {
                // StateChanged fires synchronously on the setting thread, which is how
                // TransportManager learns of Ended; setting the same state again raises nothing.
                if (this.InnerInfo.State != value)
                {
                    this.InnerInfo.State = value;
                    if (this.StateChanged != null)
                    {
                        this.StateChanged(this, value);
                    }
                    RaisePropertyChanged("State");
                }
            }
        }

        /// <summary>
        /// 通知视图层刷新数据
        /// </summary>
        protected void RaiseChanged()
        {
            this.RaisePropertyChanged("FileSize");
        }
        /// <summary>
        /// 文件（用于上传的文件块信息）
        /// </summary>
        public UploadFileInfo UploadFileInfo
        {
            get
            {
                return this.InnerInfo.UploadFileInfo;
            }
            set
            {
                this.InnerInfo.UploadFileInfo = value;
            }
        }

        public virtual void Start()
        {
            try
            {
                // A live worker is aborted and joined before a new one is made, so at most one
                // Upload runs per task.
                if (mainThread != null)
                {
                    if (mainThread.IsAlive)
                    {
                        State = TaskState.Paused;
                        mainThread.Abort();
                        mainThread.Join();
                    }
                    mainThread = null;
                }
                // Upload runs with isRetry false, so each Start reads the edge setting again.
                mainThread = new Thread(new ThreadStart(() => { Upload(); }));
                mainThread.IsBackground = true;
                // Working from here on, so a Pause before the worker gets there (a restored task
                // is Paused) still stops it.
                State = TaskState.Working;
                mainThread.Start();

            }
            catch (Exception ex)
            {
                // Failures while aborting or creating the thread are recorded here instead of
                // being thrown to the caller.
                State = TaskState.Error;
                LastError = ex;
            }
        }
        public virtual void Pause()
        {
            // Paused or Ended tasks are left untouched, so repeated pauses do nothing.
            if (State != TaskState.Paused && State != TaskState.Ended)
            {
                try
                {
                    // State changes before the abort so loops that test for Paused stop even if
                    // the abort is absorbed; the thread is not joined, so it may still be
                    // finishing when Pause returns.
                    State = TaskState.Paused;
                    if (mainThread != null)
                    {
                        mainThread.Abort();
                        mainThread = null;
                    }
                }
                catch (Exception ex)
                {
                    State = TaskState.Error;
                    LastError = ex;
                }
            }
        }
        public virtual void Cancel()
        {
            this.Pause();
            // The delete request runs on its own background thread, so Cancel does not wait on the
            // network; its failures are only logged.
            if (this.UploadFileInfo != null)
            {
                Thread th = new Thread(new ThreadStart(this.DeleteUploadFileInfo));
                th.IsBackground = true;
                th.Start();
            }
            if (this.Canceled != null)
            {
                // TransportManager handles Canceled by removing the task from its list.
                this.Canceled(this);
            }
        }

        /// <summary>
        /// UploadManager.PauseAllAfterAsync polls this after pausing to wait for workers to exit.
        /// </summary>
        public bool IsRuning()
        {
            // A worker inside a retry wait or a network call counts as running too.
            return (this.mainThread != null
                && this.mainThread.IsAlive);
        }

        /// <summary>
        /// isRetry is true only for the single fallback call from the catch below, so temp stays
        /// false instead of being re-read.
        /// </summary>
        protected virtual void Upload(bool isRetry = false)
        {
            try
            {
                if (!isRetry)
                {
                    temp = IsExistEdgeServ;
                }
                // A missing file ends the run in Error without setting LastError.
                if (!File.Exists(FileName))
                {
                    Logger.Log.Warning("上传失败!文件不存在!" + FileName);
                    State = TaskState.Error;
                    return;
                }

                State = TaskState.Working;
                RaiseChanged();
                InnerInfo.Prepare();
                //创建/检查文件分块信息
                if (this.UploadFileInfo == null)
                {
                    CreateUploadFileInfo();

                }
                else
                {
                    // If the server no longer lists this FId, UploadFileInfo becomes null and a
                    // new one is created.
                    UpdateUploadFileInfo();
                    if (this.UploadFileInfo == null)
                    {
                        CreateUploadFileInfo();
                    }

                }
                RaiseChanged();
                //开始上传文件
                if (!HttpResumeUpload())
                {
                    State = TaskState.Error;
                    return;
                }
                // Covers a pause that lands after the last chunk has already been accepted.
                if (State == TaskState.Paused)
                {
                    return;
                }
                // Completion order: progress 100, the info's TaskAction, a one-second wait, the
                // Completed event, FinishDateTime, and finally Ended, which TransportManager turns
                // into its Ended event.
                Progress = 100;
                InnerInfo.Completed();
                Thread.Sleep(1000);
                OnCompleted();
                FinishDateTime = DateTime.Now;
                State = TaskState.Ended;
                InnerInfo.IsFinished = true;
            }
            catch (ThreadAbortException)
            {
                // Pause and Start abort this thread; ResetAbort lets the thread exit quietly with
                // State left as the aborting call set it.
                Thread.ResetAbort();
            }
            catch (Exception ex)
            {
                Logger.Log.Warning("上传失败!" + ex.ToString());
                // On the first failure with edge URLs the task switches to the main URLs and
                // reruns the whole upload on this thread; a second failure falls through to Error.
                if (temp)
                {
                    temp = false;
                    Upload(true);
                    return;
                }

                // LastError only records the kind of failure, IOException if the file has gone and
                // WebException otherwise; the logged exception itself is not kept.
                if (!File.Exists(FileName))
                {
                    LastError = new IOException();
                }
                else
                {
                    LastError = new WebException();
                }                
                State = TaskState.Error;
            }
        }
        /// <summary>
        /// 创建服务端文件块信息
        /// </summary>
        private void CreateUploadFileInfo()
        {
            int iTryTimes = 0;
            while (true)
            {
                string strData = "";
                try
                {
                    // The name sent joins the file's directory, the title without its extension
                    // and the file's own extension; e.g. C:\a\x.mp4 titled Lesson gives
                    // C:\a\Lesson.mp4.
                    string displayname = Path.Combine(Path.GetDirectoryName(InnerInfo.FileName), Path.GetFileNameWithoutExtension(InnerInfo.Title) + Path.GetExtension(InnerInfo.FileName));
                    // The MD5 of the whole file is computed again on every attempt.
                    strData = string.Format("fileMd5={0}&userId={1}&fileLength={2}&filePathLocal={3}", SerializableHelper.GetMD5HashFromFile(InnerInfo.FileName), this.UserId, InnerInfo.FileSize, System.Web.HttpUtility.UrlEncode(displayname));
                    var result = HttpHelper.HttpPost(CMS_CreateFidUrl, strData);
                    var ret = new {
                        result = string.Empty, data = new UploadFileInfo()
                    };
                    var data = JsonConvert.DeserializeAnonymousType(result, ret);
                    // Only the result code "000000" counts as success; any other code, or a reply
                    // that fails to parse, goes to the retry path.
                    if (data.result == "000000")
                    {
                        this.UploadFileInfo = data.data;
                    }
                    else
                    {
                        throw new ApplicationException("获取数据失败!" + result);
                    }
                }
                catch (ThreadAbortException)
                {
                    // An abort here is cancelled and the request repeated without counting a try.
                    Thread.ResetAbort();
                    continue;
                }
                catch (Exception ex)
                {
                    // The post-increment allows six attempts in all, two seconds apart, before the
                    // exception is rethrown to Upload.
                    if (iTryTimes++ < 5)
                    {
                        Logger.Log.Error("创建上传文件失败，重试！" + CMS_CreateFidUrl + strData, ex);
                        Thread.Sleep(2000);
                        continue;
                    }
                    throw ex;
                }
                break;
            }
        }
        /// <summary>
        /// 检测文件块信息是否已经存在服务器
        /// </summary>
        private void UpdateUploadFileInfo()
        {
            int iTryTimes = 0;
            while (true)
            {
                try
                {
                    string strData = string.Format("userId={0}", this.UserId);
                    var result = MireRa.CommonUtils.HttpHelper.HttpPost(CMS_UncompletedFilesUrl, strData);
                    var ret = new
                    {
                        result = string.Empty,
                        data = new
                        {
                            uncompletedFiles = new List<UploadFileInfo>()
                        }
                    };
                    var data = JsonConvert.DeserializeAnonymousType(result, ret);
                    if (data.result == "000000")
                    {
                        // Looks up the stored FId among this user's unfinished files on the server
                        // and takes the server's copy, so FilePos reflects what the server
                        // actually holds.
                        this.UploadFileInfo = data.data.uncompletedFiles.FirstOrDefault(r => r.FId == this.UploadFileInfo.FId);
                    }
                    else
                    {
                        throw new ApplicationException("获取数据失败!" + result);
                    }
                }
                catch (ThreadAbortException)
                {
                    Thread.ResetAbort();
                    continue;
                }
                catch (Exception ex)
                {
                    // Same six-attempt, two-second retry rule as CreateUploadFileInfo.
                    if (iTryTimes++ < 5)
                    {
                        Logger.Log.Warning("检查文件失败，重试！" + ex.ToString());
                        Thread.Sleep(2000);
                        continue;
                    }
                    throw ex;
                }
                break;
            }
        }
        protected void DeleteUploadFileInfo()
        {

            if (this.UploadFileInfo != null)
            {
                try
                {
                    string strData = string.Format("userId={0}", this.UserId);
                    var fids = new JObject();
                    // fids is sent as a string holding a bracketed FId, not as a JSON array; e.g.
                    // FId abc gives {"fids": "[abc]"}.
                    fids.Add("fids", "[" + this.UploadFileInfo.FId + "]");
                    // Posts as JSON with a 5000 ms timeout; the reply is not examined.
                    var data = HttpHelper.HttpPost(this.CMS_DeleteUncompleteFiles, fids.ToString(), 5000, "application/json;charset=utf-8", false);
                }
                catch (Exception ex)
                {
                    Logger.Log.Warning("删除文件失败！" + ex.ToString());
                }

            }
        }

        protected void OnCompleted()
        {
            if (Completed != null)
            {
                // BeginInvoke queues the handlers to the UI thread without waiting for them (without a
                // WPF application they run at once on this thread).
                UiThread.BeginInvoke(new Action(() =>
                {
                    Completed(this);
                }));
            }
        }
        /// <summary>
        /// 上传文件，支持断点。分块请求
        /// </summary>                    
        public virtual bool HttpResumeUpload()
        {
            string url = CMS_FileResumeUrl;
            var file = FileName;
            int iTryTimes = 0;
            // Each round sends one slice and adopts the server's record, so progress follows the
            // FilePos the server reports; a Paused state stops the loop before the next slice.
            while (this.UploadFileInfo.FilePos != this.UploadFileInfo.FileLength && this.State != TaskState.Paused)
            {
                try
                {
                    // Set again each round so the task shows Working after a retry.
                    this.State = TaskState.Working;
                    System.Collections.Specialized.NameValueCollection NameValues = new System.Collections.Specialized.NameValueCollection();
                    NameValues.Add("fid", this.UploadFileInfo.FId.ToString());
                    NameValues.Add("userId", this.UploadFileInfo.UserId);
                    NameValues.Add("fileLength", this.UploadFileInfo.FileLength.ToString());
                    NameValues.Add("fileMd5", this.UploadFileInfo.FileMd5);
                    NameValues.Add("fileNameLocal", this.UploadFileInfo.FileNameLocal);
                    NameValues.Add("filePos", this.UploadFileInfo.FilePos.ToString());
                    // Every form field comes from the current record, so the server sees the same
                    // FId, MD5 and position it last returned.
                    var result = HttpResumeUpload(url, file, "part", "application/octet-stream", NameValues, this.postTimeOut);
                    //成功{ "result": "000000", "data": { ... "filePos": ..., "postComplete": "N" ... } }
                    //失败{ "result": "060010", "data": null }  
                    var ret = new {
                        result = string.Empty, data = new UploadFileInfo()
                    };
                    var data = JsonConvert.DeserializeAnonymousType(result, ret);
                    // A failure reply such as the 060010 example has null data and is thrown into
                    // the retry path.
                    if (data.data == null)
                    {
                        throw new ApplicationException("服务器返回错误!返回值:" + result);

                    }
                    Logger.Log.Debug("上传中.." + Progress);
                    // Replacing the record moves FilePos to the server's value, which the while
                    // condition then tests.
                    this.UploadFileInfo = data.data;
                }
                catch (ThreadAbortException)
                {
                    // An abort here is cancelled and the loop re-checks State; Pause sets Paused
                    // before aborting, so the loop then exits.
                    Thread.ResetAbort();
                }
                catch (Exception ex)
                {
                    // Six attempts, five seconds apart, before the exception reaches Upload; the
                    // counter is never reset, so the limit covers the whole file rather than each
                    // slice.
                    if (iTryTimes++ < 5)
                    {
                        Logger.Log.Warning("上传文件中途失败，重试！" + ex.ToString());
                        Thread.Sleep(5000);
                        continue;
                    }
                    throw ex;
                }
            }
            if (State == TaskState.Paused)
            {
                Logger.Log.Debug("强制暂停");
                // Aborting its own thread sends control to Upload's ThreadAbortException handler,
                // which ends the run without marking it complete.
                Thread.CurrentThread.Abort();
            }
            // A zero-length record returns false even though both positions match.
            if (this.UploadFileInfo.FilePos == this.UploadFileInfo.FileLength && this.UploadFileInfo.FileLength != 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 使用http方式上传文件到服务器
        /// </summary>
        public string HttpResumeUpload(string url, string @file, string paramName, string contentType, System.Collections.Specialized.NameValueCollection nvc, int timeOunt = 0)
        {
            // The boundary is a run of dashes plus the current tick count in hex, new for each
            // request.
            string boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");
            byte[] beginBoundary = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");
            byte[] endBoundary = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
            System.Net.HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            request.Method = "POST";
            request.KeepAlive = true;
            // Sends the credentials of the current security context with the request.
            request.Credentials = System.Net.CredentialCache.DefaultCredentials;
            // A timeout of zero or less keeps the library's default Timeout.
            if (timeOunt > 0) request.Timeout = timeOunt;
            try
            {
                // The file is opened for reading on every chunk and closed before the response is
                // read.
                System.IO.FileStream infs = new System.IO.FileStream(file, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                List<byte[]> ListPostData = new List<byte[]>();
                //这里将列表写到Request.Body
                string formdataTemplate = "Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}";
                // Each field is written as boundary, Content-Disposition header, blank line and
                // value, with no trailing CRLF because the next beginBoundary starts with one.
                foreach (string key in nvc.Keys)
                {
                    //格式为  \r\n--boundary\r\n
                    ListPostData.Add(beginBoundary);
                    string formitem = string.Format(formdataTemplate, key, nvc[key]);
                    byte[] formitembytes = System.Text.Encoding.UTF8.GetBytes(formitem);
                    //写入表单数据，如 Content-Disposition: form-data; name="id"\r\n\r\n61
                    ListPostData.Add(formitembytes);
                }
                //在这里添加文件
                //添加文件头,格式为 \r\n--boundary\r\n
                ListPostData.Add(beginBoundary);
                string headerTemplate = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: {2}\r\n\r\n";
                // filename carries the full local path of the file.
                string header = string.Format(headerTemplate, paramName, file, contentType);
                byte[] headerbytes = System.Text.Encoding.UTF8.GetBytes(header);
                ListPostData.Add(headerbytes);
                // 写入文件
                byte[] buffer = new byte[65536];
                // At most 65,536 bytes go per request; e.g. a 200,000-byte file at FilePos 131,072
                // sends its last 68,928 bytes.
                int bytesRead = 0;
                //根据offset决定读取的起始位置;从哪里开始读
                infs.Seek(UploadFileInfo.FilePos, SeekOrigin.Begin);
                //读取真实的数据
                bytesRead = infs.Read(buffer, 0, buffer.Length);
                //计算整体长度
                long dataLength = ListPostData.Sum(r => r.Length) + bytesRead + endBoundary.Length;
                // 设置 HttpWebRequest的属性 Request.Headers
                request.ContentLength = dataLength; //header +文件流长度 + 分隔符
                using (Stream requestStream = request.GetRequestStream())
                {
                    // 写入 Request.Body
                    foreach (byte[] item in ListPostData)
                    {
                        requestStream.Write(item, 0, item.Length);
                    }
                    try
                    {
                        //写入文件的二进制数据
                        requestStream.Write(buffer, 0, bytesRead);
                        // Progress is set once the bytes are written, before the server confirms
                        // them; e.g. FilePos 131,072 plus 65,536 read of a 262,144-byte file gives
                        // 75.
                        this.Progress = Math.Round((UploadFileInfo.FilePos + bytesRead) * 100.0 / infs.Length, 2);

                    }
                    catch (Exception ex)
                    {
                        Logger.Log.Error(ex);
                        infs.Close();
                    }
                    infs.Close();
                    //写入分界线
                    requestStream.Write(endBoundary, 0, endBoundary.Length);
                    requestStream.Close();
                }
                //Get可以知道,读取Request.Body的操作是在GetResponse()中执行。
                HttpWebResponse response = null;
                try
                {
                    // The server's JSON reply is returned as text for the parameterless
                    // HttpResumeUpload to parse.
                    response = (HttpWebResponse)request.GetResponse();
                    System.IO.StreamReader sr = new System.IO.StreamReader(response.GetResponseStream());
                    return sr.ReadToEnd();
                }
                finally
                {
                    if (response != null) { response.Close(); response = null; }
                }

            }
            finally
            {
                // Abort in finally releases the connection whether the request succeeded or threw.
                request.Abort();
                request = null;
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public virtual void RaisePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

    }
}
