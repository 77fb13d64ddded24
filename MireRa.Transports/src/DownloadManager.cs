/*
 * Singleton manager for Downloader tasks that can export each task's DownloadInfo for saving and
 * rebuild the task list from such a list.
 */
using System.Collections.Generic;
using System.Linq;

namespace MireRa.Transports
{
    public class DownloadManager : TransportManager<Downloader, DownloadManager>
    {
        public List<DownloadInfo> GetInfoList()
        {
            lock (lockObj)
            {
                return TaskList.Select(r => r.InnerInfo).ToList();
            }
          
        }

        public void RestoreInfoList(List<DownloadInfo> list)
        {
            // Removing every existing task first makes a restore replace the list rather than
            // append to it; a null list leaves the manager empty.
            this.Clear();
            if (list != null)
            {
                foreach (var item in list)
                {
                    var task = item.CreateTask() as Downloader;
                    // Restored tasks are added without being started.
                    this.Add(task, false);
                }
            }
        }
    }
}
