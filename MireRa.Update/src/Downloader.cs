/*
 * Downloads one update file with WebClient into a path built from the save folder and the file's
 * relative path, skipping the transfer when a file with the expected MD5 is already there.
 * WebClient's progress and completion are forwarded to the ProgressChanged and Completed
 * delegates, which the owner sets before calling Start. Cancel stops a transfer in progress, which
 * then completes with Cancelled set.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;

namespace Update
{
    public class Downloader
    {
        protected WebClient WebClient;
        public Action<Downloader, decimal> ProgressChanged;
        public Action<Downloader, AsyncCompletedEventArgs> Completed;
        public UpdateFile UpdateFile { get; private set; }

        private string BasePath =
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory + @"download\update");

        public Downloader(UpdateFile updateFile,string savePath = "")
        {
            if(!string.IsNullOrEmpty(savePath))
            {
                BasePath = savePath;
            }
            UpdateFile = updateFile;
            WebClient = new WebClient();
            WebClient.DownloadProgressChanged += web_DownloadProgressChanged;
            WebClient.DownloadFileCompleted += web_DownloadFileCompleted;
        }

        void web_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Fraction of this file received, e.g. 512 000 of 2 048 000 bytes gives 0.25.
            var progress = (decimal) e.BytesReceived/(decimal) e.TotalBytesToReceive;
            if (ProgressChanged != null)
            {
                ProgressChanged.Invoke(this, progress);
            }
        }

        /// <summary>
        /// Also called directly by Start when the file is skipped, so the owner gets one completion
        /// either way.
        /// </summary>
        void web_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            IsFinish = true;
            if (Completed != null)
            {
                Completed.Invoke(this, e);
            }
        }

        /// <summary>
        /// 是否结束
        /// </summary>
        public bool IsFinish { get; private set; }
        /// <summary>
        /// 开始下载文件
        /// </summary>
        public void Start()
        {
            // Leading '/' and then '\' characters are trimmed so filePath is joined under
            // BasePath; Path.Combine would otherwise return a rooted second part on its own.
            var savePath = Path.Combine(BasePath,UpdateFile.filePath.TrimStart(new char[]{'/'}).TrimStart(new char[]{'\\'}));
            // The resolved path must lie inside BasePath; a filePath that resolves outside it,
            // e.g. through "..", makes Start throw before anything is written.
            if (!IsUnderBasePath(savePath))
            {
                throw new InvalidOperationException(string.Format("更新文件路径不在下载目录内:{0}", UpdateFile.filePath));
            }
            if (!Directory.Exists(Path.GetDirectoryName(savePath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(savePath));
            }
            //如果文件存在，则MD5比较，不存在则下载              
            if (File.Exists(savePath))
            {
                var md5 = MD5Helper.GetMD5(savePath);
                // A matching hash skips the file: progress is reported as 1 and completion is
                // raised as a success.
                if (md5 == UpdateFile.fileMd5 || string.IsNullOrEmpty(md5))
                {
                    //文件已存在，并md5值一样，则跳过
                    if (ProgressChanged != null)
                    {
                        ProgressChanged(this, 1);
                    }
                    Log.Info("文件已下载:{0},跳过",UpdateFile.fileName);
                    web_DownloadFileCompleted(this, new AsyncCompletedEventArgs(null, false, null));
                    return;
                }
                else
                {
                    //文件存在，且md值不一样，前删除文件，重新下载
                    try
                    {
                        // A file with a different hash is deleted before the new download; a
                        // failed delete is ignored.
                        File.Delete(savePath);
                    }
                    catch
                    {

                    }
                }
            }
            Log.Info("正在下载:{0}",UpdateFile.fileName);
            // The transfer runs asynchronously; Start returns at once and the results arrive
            // through the WebClient events.
            WebClient.DownloadFileAsync(new Uri(UpdateFile.downloadUrl), savePath);
        }

        /// <summary>
        /// Compares resolved full paths case-insensitively against BasePath with a trailing
        /// separator added, so a sibling such as "update2" does not count as inside "update".
        /// </summary>
        private bool IsUnderBasePath(string path)
        {
            var baseFull = Path.GetFullPath(BasePath);
            if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseFull += Path.DirectorySeparatorChar;
            }
            var fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 取消文件下载
        /// </summary>
        public void Cancel()
        {
            // Only a busy client is cancelled; WebClient then raises completion with Cancelled
            // set, which DownLoadManager treats as a stop.
            if (WebClient.IsBusy)
            {
                WebClient.CancelAsync();
            }
        }

    }
}
