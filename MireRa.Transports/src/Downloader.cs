/*
 * Runs one HTTP download on a background thread and writes it into a local file. Progress, state,
 * sizes and the resume offset are kept in the wrapped DownloadInfo, so that object holds
 * everything needed to continue later. Start spawns a thread that runs Download. Download calls
 * Prepare, probes the server once with GetFileInfo to fill DownloadFileInfo and preallocate the
 * file, then hands off to HttpResumeDownload, which requests from LastFileLength onward and
 * appends 8 KB chunks. Pause and Cancel set State to Paused, which the read loop polls, and also
 * abort the thread and close the shared FStream.
 */
using MireRa.CommonUtils.Logger;
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows;

namespace MireRa.Transports
{
    public class Downloader : INetTask, INotifyPropertyChanged
    {
        #region 事件定义
        /// <summary>
        /// Raised from the Progress setter, so during a download it fires on the worker thread, not
        /// through the dispatcher that Completed uses.
        /// </summary>
        public event Action<INetTask, double> ProgressChanged;
        public event Action<INetTask, TaskState> StateChanged;
        public event Action<INetTask> Canceled;
        public event Action<INetTask> Completed;

        #endregion


        /// <summary>
        /// All properties below read and write this object rather than fields of their own, so
        /// progress and state changes land in the record that holds the persisted fields.
        /// </summary>
        public DownloadInfo InnerInfo;
        public Downloader(DownloadInfo downloadItem)
        {
            this.InnerInfo = downloadItem;
        }

        /// <summary>
        /// Set by the catch blocks in Start, Pause and Download and never cleared, so after a later
        /// success it still holds the previous failure.
        /// </summary>
        public Exception LastError { get; private set; }

        public ITaskInfo TaskInfo
        {
            get { return InnerInfo; }
        }

        public string FileName
        {
            get
            {
                return InnerInfo.FileName;
            }
        }


        public object Tag
        {
            get { return InnerInfo.Tag; }
        }

        public string Title
        {
            get
            {
                return InnerInfo.Title;
            }
        }

        public string Ext
        {
            get
            {
                return InnerInfo.Ext;
            }
        }

        public long FileSize
        {
            get
            {
                return InnerInfo.FileSize;
            }
        }

        public string UserId
        {
            get
            {
                return InnerInfo.User;
            }
        }

        public double Progress
        {
            get
            {
                return InnerInfo.Progress;
            }
            set
            {
                // Events fire only on a real change. Progress is rounded to two decimals, so a
                // chunk too small to move it by 0.01 raises nothing.
                if (value != InnerInfo.Progress)
                {
                    InnerInfo.Progress = value;
                    if (ProgressChanged != null)
                        ProgressChanged(this, value);
                    this.RaisePropertyChanged("Progress");
                }
            }
        }

        public string Id
        {
            get
            {
                return InnerInfo.Id;
            }
        }


        public DateTime CreatedDateTime
        {
            get
            {
                return InnerInfo.CreatedDateTime;
            }
        }


        public DateTime FinishDateTime
        {
            get
            {
                return InnerInfo.FinishDateTime;
            }
            set
            {
                InnerInfo.FinishDateTime = value;
                this.RaisePropertyChanged("FinishDateTime");
            }
        }


        public TaskState State
        {
            get { return InnerInfo.State; }
            set
            {
                // ErrorAction runs only on a transition into Error, after the StateChanged
                // handlers. Setting Error twice in a row invokes it once.
                if (InnerInfo.State != value)
                {
                    InnerInfo.State = value;
                    if (StateChanged != null)
                        StateChanged(this, value);
                    if (value == TaskState.Error && InnerInfo.ErrorAction != null)
                    {
                        InnerInfo.ErrorAction(InnerInfo);
                    }
                    this.RaisePropertyChanged("State");
                }
            }
        }

        /// <summary>
        /// FStream is opened and written by the worker in HttpResumeDownload but closed by Pause on
        /// the caller's thread, so the file handle is released even when the worker is aborted
        /// mid-write.
        /// </summary>
        Thread mainThread = null;
        FileStream FStream;

        public virtual void Start()
        {
            try
            {
                // A task that is Ended or Working is left alone. Paused, Error or any other state
                // gets a fresh thread, and any earlier thread is aborted first.
                if (this.State != TaskState.Ended && this.State != TaskState.Working)
                {
                    if (mainThread != null)
                    {
                        mainThread.Abort();
                        mainThread = null;
                    }
                    mainThread = new Thread(() =>
                    {
                        Download();
                    });
                    mainThread.IsBackground = true;
                    mainThread.Start();

                }
            }
            catch (Exception ex)
            {
                this.State = TaskState.Error;
                this.LastError = ex;
            }

        }

        /// <summary>
        /// 停止下载
        /// </summary>
        public virtual void Pause()
        {
            if (this.State != TaskState.Paused && this.State != TaskState.Ended)
            {
                try
                {
                    // State must become Paused before the abort. After the worker resets the abort
                    // in HttpResumeDownload it loops back, sees Paused, returns false, and
                    // Download exits without reaching Completed.
                    this.State = TaskState.Paused;

                    if (mainThread != null)
                    {
                        mainThread.Abort();
                        mainThread = null;

                        if (FStream != null)
                        {
                            FStream.Close();
                            FStream.Dispose();
                            FStream = null;
                        }
                    }
                }
                catch (Exception ex)
                {
                    this.State = TaskState.Error;
                    this.LastError = ex;
                }
            }

        }

        public virtual void Cancel()
        {
            // Pausing first closes FStream, so the file is no longer held open when it is deleted.
            // Canceled handlers run before the file is removed.
            Pause();
            if (Canceled != null)
                Canceled(this);
            try
            {
                if (File.Exists(this.FileName))
                {
                    try
                    {
                        File.Delete(this.FileName);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("取消下载删除文件异常：" + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("取消下载删除文件异常：" + ex.Message);
            }
        }

        /// <summary>
        /// Issues an ordinary GET and reads only the response headers. A ContentLength of -1
        /// (unknown) falls back to the FileSize already on the task. Range support is assumed only
        /// when Accept-Ranges equals "bytes", compared case-insensitively.
        /// </summary>
        public DownloadFileInfo GetFileInfo(string url)
        {
            DownloadFileInfo fileInfo = new DownloadFileInfo();
            HttpWebRequest hWebRequest = (HttpWebRequest)HttpWebRequest.Create(url);
            try
            {

                using (HttpWebResponse hWebResponse = (HttpWebResponse)hWebRequest.GetResponse())
                {
                    fileInfo.MimeType = hWebResponse.ContentType;
                    fileInfo.LastModified = hWebResponse.LastModified;
                    fileInfo.FileSize = hWebResponse.ContentLength == -1 ? this.FileSize : hWebResponse.ContentLength;
                    fileInfo.AcceptRanges = string.Compare(hWebResponse.Headers["Accept-Ranges"], "bytes", true) == 0;
                    hWebResponse.Close();

                }

            }
            finally
            {
                hWebRequest.Abort();
            }
            return fileInfo;
        }

        void AllocLocalFile()
        {

            FileInfo info = new FileInfo(this.FileName);
            if (!Directory.Exists(info.DirectoryName))
            {
                Directory.CreateDirectory(info.DirectoryName);
            }
            if (info.Exists)
            {
                InnerInfo.FileName = this.FileName;
            }
            // FileMode.Create truncates any existing file and then sets its length to the expected
            // size. Math.Max keeps a negative size from reaching SetLength, and a size of 0 leaves
            // an empty file.
            using (FileStream fileStream = new FileStream(this.FileName, FileMode.Create, FileAccess.Write))
            {
                fileStream.SetLength(Math.Max(this.FileSize, 0));
            }

        }

        /// <summary>
        /// The worker body. It marks Working, runs Prepare, probes and allocates only when no
        /// DownloadFileInfo exists yet, transfers, and then finishes, in that order. On resume, the
        /// saved DownloadFileInfo skips the probe and the truncating allocation, so bytes already
        /// on disk survive.
        /// </summary>
        private void Download()
        {
            try
            {
                this.State = TaskState.Working;

                //调用准备过程
                InnerInfo.Prepare();

                // A saved record whose server refused ranges cannot be continued, so the partial
                // file is deleted and HttpResumeDownload takes its create-new-file branch.
                if (InnerInfo.DownloadFileInfo != null && !InnerInfo.DownloadFileInfo.AcceptRanges)
                {
                    try
                    {
                        File.Delete(InnerInfo.FileName);
                    }
                    catch
                    {
                    }
                }

                if (InnerInfo.DownloadFileInfo == null)
                {
                    int initial = 0;
                    while (true)
                    {
                        try
                        {
                            InnerInfo.DownloadFileInfo = GetFileInfo(InnerInfo.Url);
                            InnerInfo.FileSize = InnerInfo.DownloadFileInfo.FileSize;
                            AllocLocalFile();
                            break;
                        }
                        catch (Exception ex)
                        {
                            // The post-increment compares the old count: failures 1 to 5 are
                            // logged and retried after 2 s, and the sixth is rethrown to the outer
                            // catch, for six attempts in all.
                            if (initial++ < 5)
                            {
                                Log.Error("创建下载文件失败，重试！\r\n" + InnerInfo.Url, ex);
                                Thread.Sleep(2000);
                            }
                            else
                            {
                                throw ex;
                            }
                        }
                    }
                }

                // False means a pause was seen during the transfer, so the task must not be marked
                // done.
                if (!HttpResumeDownload())
                {
                    return;
                }

                // Forced to 100 here, whatever the byte ratio gave, because the stream ended.
                Progress = 100;
                //已经停止下载
                if (State == TaskState.Paused)
                {
                    return;
                }

                // TaskAction runs synchronously on the worker before the Completed event is queued
                // and before FinishDateTime and Ended are set, so it still sees State as Working.
                InnerInfo.Completed();
                this.OnCompleted();

                this.FinishDateTime = DateTime.Now;
                this.State = TaskState.Ended;
                InnerInfo.IsFinished = true;

            }
            catch (System.Threading.ThreadAbortException)
            {
                // Abort from Pause or Start lands here. Without ResetAbort the exception would be
                // rethrown at the end of the catch. The task stays in whatever state the aborting
                // caller set.
                Thread.ResetAbort();
            }
            catch (Exception ex)
            {
                // Any other failure, including a rethrow after the retries, is recorded. Setting
                // Error runs ErrorAction through the State setter.
                Log.Error("下载失败!" + InnerInfo.Url, ex);
                LastError = ex;
                State = TaskState.Error;
            }
        }

        /// <summary>
        /// Completed is posted to the WPF dispatcher, so handlers run on the UI thread after
        /// Download has moved on (without a WPF application, at once on the download thread).
        /// </summary>
        protected void OnCompleted()
        {
            if (Completed != null)
            {
                UiThread.BeginInvoke(new Action(() =>
                {
                    Completed(this);
                }));
            }

        }

        /// <summary>
        /// Returns true when the response body is exhausted and false when a pause is observed.
        /// Exceptions escape only after the retry budget is spent.
        /// </summary>
        private bool HttpResumeDownload()
        {

            int err_times = 0;
            while (true)
            {
                if (this.State == TaskState.Paused)
                {
                    return false;
                }

                this.State = TaskState.Working;
                HttpWebRequest hWebRequest = null;

                try
                {
                    //读取上次已传的大小
                    long length = InnerInfo.DownloadFileInfo.LastFileLength;
                    // File.OpenWrite does not truncate and starts at position 0, so seeking from
                    // Current by length puts the write head at the resume offset. For example,
                    // LastFileLength 40960 means writing starts at byte 40960, inside the
                    // preallocated file.
                    if (File.Exists(this.FileName))
                    {
                        FStream = File.OpenWrite(this.FileName);
                        FStream.Seek(length, SeekOrigin.Current);
                    }
                    else
                    {
                        FStream = new FileStream(this.FileName, FileMode.Create);
                        length = 0;
                    }

                    hWebRequest = (HttpWebRequest)HttpWebRequest.Create(InnerInfo.Url);

                    //当本地文件长度大于0时，进行续传处理
                    if (InnerInfo.DownloadFileInfo.LastFileLength > 0)
                    {
                        // AddRange(long) sends a Range: bytes=N- header, so the server returns
                        // only the part still missing.
                        hWebRequest.AddRange(InnerInfo.DownloadFileInfo.LastFileLength);
                    }

                    using (HttpWebResponse hWebResponse = (HttpWebResponse)hWebRequest.GetResponse())
                    {
                        using (System.IO.Stream sm = hWebResponse.GetResponseStream())
                        {
                            byte[] read = new byte[1024 * 8];
                            int realReadLen;
                            // State is checked before every read, which is how Pause stops a
                            // transfer that is not aborted.
                            while (this.State != TaskState.Paused)
                            {
                                realReadLen = 0;
                                //记录本次下载的数据包长度
                                realReadLen = sm.Read(read, 0, 1024 * 8);
                                // A read of 0 bytes marks the end of the body.
                                if (realReadLen == 0)
                                {
                                    sm.Close();
                                    hWebResponse.Close();
                                    return true;
                                }
                                //将本次下载的数据包追加到数据尾部
                                if (realReadLen > 0)
                                {
                                    FStream.Write(read, 0, realReadLen);
                                    InnerInfo.DownloadFileInfo.LastFileLength += realReadLen;
                                    // Percent from bytes written so far: 40960 of 81920 gives
                                    // 50.00.
                                    Progress = Math.Round((InnerInfo.DownloadFileInfo.LastFileLength * 100.0) / InnerInfo.DownloadFileInfo.FileSize, 2);

                                }
                            }
                            if (State == TaskState.Paused)
                            {

                                return false;
                            }
                            sm.Close();
                        }
                        hWebResponse.Close();
                    }
                    return true;
                }
                catch (System.Threading.ThreadAbortException)
                {
                    Thread.ResetAbort();
                    // Abort is reset and the loop restarts. If Pause caused it, the check at the
                    // top of the loop returns false.
                    continue;
                }
                catch (Exception ex)
                {
                    // Up to five retries, 5 s apart, with the sixth failure thrown to Download.
                    // Each retry reopens the file at the updated LastFileLength, so completed
                    // chunks are kept.
                    if (err_times++ < 5)
                    {
                        Log.Error("下载文件失败，重试！\r\n" + InnerInfo.Url, ex);
                        Thread.Sleep(5000);
                    }
                    else
                    {
                        throw ex;
                    }
                }
                finally
                {

                    // Runs on every exit, including the returns inside the loop, so the file is
                    // closed before a retry reopens it or Cancel deletes it.
                    if (FStream != null)
                    {
                        FStream.Close();
                        FStream.Dispose();
                        FStream = null;
                    }
                    if (hWebRequest != null)
                    {
                        hWebRequest.Abort();
                    }

                }
            }
        }



        /// <summary>
        /// The field: target applies the attribute to the compiler-generated delegate field,
        /// keeping subscribers out of binary serialization.
        /// </summary>
        [field: NonSerializedAttribute]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 抛出 PropertyChanged 事件。
        /// クラスの外部から本メソッドを実行される場合があります
        /// ので、public にしておいた方がよいでしょう。
        /// </summary>
        /// <param name="propertyName">Property name.</param>
        public virtual void RaisePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
