using System;
using MireRa.Transports;

namespace MireRa.Core.Transports
{
    /// <summary>
    /// Hands transfers to the transport library's managers.
    /// </summary>
    public static class TransportService
    {
        /// <summary>
        /// Queues a download with the download manager and starts it. <paramref name="completed"/>,
        /// when given, is raised when the file has been downloaded.
        /// </summary>
        public static INetTask AddToDownload(DownloadInfo downloadInfo, Action<INetTask> completed)
        {
            Downloader task = (Downloader)downloadInfo.CreateTask();
            if (completed != null)
            {
                task.Completed += completed;
            }
            return DownloadManager.Instance.Add(task, true);
        }
    }
}
