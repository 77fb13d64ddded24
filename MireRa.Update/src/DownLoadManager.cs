/*
 * Downloads a list of update files one after another, each through a new Downloader, and reports
 * combined progress across the list. Start copies the list, and each successful completion removes
 * the finished entry and starts the next, until the list is empty and DownloadCompleted fires. A
 * failed download is logged and the same file is restarted after a delay, so the sequence only
 * advances on success. Stop cancels the current file; a cancelled completion is ignored, so
 * nothing further starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Update
{
    /// <summary>
    /// 下载器
    /// </summary>
    public class DownLoadManager
    {
        /// <summary>
        /// Zero-based position of the file now downloading; with Count it places per-file progress
        /// within the overall range.
        /// </summary>
        private int Index;
        /// <summary>
        /// Number of files at Start; it stays fixed while UpdateFiles shrinks, so it is the divisor
        /// for overall progress.
        /// </summary>
        private int Count;
        private Downloader CurrentDownloader;
        /// <summary>
        /// 下载异常的重试计数
        /// </summary>
        private int retryCount = 0;
        /// <summary>
        /// Files still to download; each is removed when it finishes, so the first entry is the
        /// current file.
        /// </summary>
        private List<UpdateFile> UpdateFiles = new List<UpdateFile>();
        public DownLoadManager()
        {

            
        }

        /// <summary>
        /// 开始下载
        /// </summary>
        public void Start()
        {
            Index = 0;
            Count = UpdateFiles.Count;

            if (UpdateFiles.Count > 0)
            {
                var file = UpdateFiles.FirstOrDefault();
                DownloadFile(file);
            }
        }

        /// <summary>
        /// Copies the caller's list so the removals below leave it untouched.
        /// </summary>
        public void Start(List<UpdateFile> updateFiles)
        {
            this.UpdateFiles = new List<UpdateFile>(updateFiles);
            this.Start();
        }

        public void Stop()
        {
            if (CurrentDownloader != null)
            {
                CurrentDownloader.Cancel();
            }
        }

        /// <summary>
        /// Folder to save into; the empty default makes Downloader use its own folder under the
        /// application base directory. Subclasses can override it.
        /// </summary>
        protected virtual string GetBaseSavePath()
        {
            return string.Empty; 
        }

        /// <summary>
        /// 下载指定文件
        /// </summary>
        /// <param name="task"></param>
        private Downloader DownloadFile(UpdateFile task)
        {
            if (CurrentDownloader != null)
            {
                CurrentDownloader =null;
            }
            CurrentDownloader = new Downloader(task,GetBaseSavePath());
            // Runs on success, failure or cancel; only success advances, and a cancelled download
            // skips everything, including the retry.
            CurrentDownloader.Completed = (downloader, args) =>
            {
                try
                {
                    if (!args.Cancelled)
                    {
                        if (args.Error == null)
                        {
                            //下载成功，移除该任务
                            if (task != null)
                            {
                                this.UpdateFiles.Remove(task);
                            }
                            if (UpdateFiles.Count > 0)
                            {
                                Index++;
                                var nextFile = UpdateFiles.FirstOrDefault();
                                DownloadFile(nextFile);
                            }
                            else
                            {
                                Log.Info("文件全部下载完成!");
                                if (DownloadCompleted != null)
                                {
                                    DownloadCompleted();
                                }
                            }
                        }
                        else
                        {
                            // Rethrowing sends a failed download into the same retry path as an
                            // exception from the code above.
                            throw args.Error;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex, string.Format("下载文件发生异常{0}", task.downloadUrl));

                    // Waits 3 s, and once retryCount reaches 3 (counted since this manager was
                    // created) waits another 30 s, then restarts the same file with a new
                    // Downloader.
                    System.Threading.Thread.Sleep(3000);
                    retryCount++;
                    if (retryCount >= 3)
                    {
                        Log.Error(string.Format("重试后下载异常{0},延时下载", task.downloadUrl));
                        System.Threading.Thread.Sleep(30000);
                        //此时下载器已经退出，应重新初始化
                        this.DownloadFile(task);
                    }
                    else
                    {
                        //此时下载器已经退出，应重新初始化
                        this.DownloadFile(task);
                    }
                }
            };
            CurrentDownloader.ProgressChanged = (downloader, progress) =>
            {
                // Overall progress is the finished share plus this file's share. Example: with 4
                // files, Index 1 and the current file half done, p = 1/4 + (1/4)·0.5 = 0.375.
                var p = Index / (decimal)Count + (1M / Count) * progress;
                if (ProgressChanged != null)
                {
                    ProgressChanged(p);
                }
            };
            CurrentDownloader.Start();
            return CurrentDownloader;
        }
  
        public event Action DownloadCompleted;

        public event Action<decimal> ProgressChanged;
    }
}
