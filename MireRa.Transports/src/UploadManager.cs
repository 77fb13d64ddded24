/*
 * Singleton manager for Uploader tasks. Besides saving and restoring UploaderInfo lists, it can
 * pause every upload, wait for the worker threads to stop and then run a callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MireRa.Transports
{
    public class UploadManager : TransportManager<Uploader, UploadManager>
    {
        public List<UploaderInfo> GetInfoList()
        {
            lock (lockObj)
            {
                return TaskList.Select(r => r.InnerInfo).ToList();
            }

        }

        public void RestoreInfoList(List<UploaderInfo> list)
        {
            this.Clear();
            if (list != null)
            {
                foreach (var item in list)
                {
                    var task = item.CreateTask() as Uploader;
                    this.Add(task, false);
                }
            }
        }
        public void PauseAllAfterAsync(Action action)
        {
            this.PauseAll();//先暂停所有

            lock (lockObj)
            {
                for (int i = 0; i < taskList.Count; i++)//异步等待暂停结束
                {
                    int sleepTime = 0;
                    // Each task gets up to 3000 ms in 100 ms steps, and the waiting blocks the
                    // calling thread while it holds lockObj; e.g. three stuck tasks hold the
                    // caller for up to 9 seconds.
                    while (taskList[i].IsRuning() && sleepTime < 3000)//3秒钟最大延时
                    {
                        sleepTime += 100;
                        System.Threading.Thread.Sleep(100);
                    }
                }
            }
            if (action != null)
            {
                // Runs on the caller's thread after the wait, whether or not every worker actually
                // stopped.
                action();
            }
        }
    }
}
