/*
 * Keeps a queue of HTTP requests that must eventually reach a server, persisting each one as a
 * JSON file so it survives restarts. The constructor reloads saved files into an in-memory list,
 * AddTask writes a new file and appends it, and Start runs one background loop that takes the head
 * of the list, sends it through Upload and either deletes it or moves it to the back. The list,
 * and every add, remove or reorder on it, is guarded by lockFileObj. A task that fails is held
 * back until SyncInterval has passed since its last attempt, and is dropped from the list after
 * its fourth failure.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using System.Threading;
using Newtonsoft.Json;
using MireRa.TaskService.Common;
using MireRa.CommonUtils;
using System.Reflection;

namespace MireRa.TaskService
{
    public sealed class HttpTaskManager
    {
        /// <summary>
        /// Runs once, when the static Instance field is initialised; the instance fields
        /// HttpTaskCache and lockFileObj are already set by then, so InitCache can fill the list.
        /// </summary>
        private HttpTaskManager()
        {

            lock (lockFileObj)
            {
                string runpath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                // The queue folder sits under the folder of the executing assembly and is created
                // on first use, so GetFiles in InitCache never sees a missing directory.
                string path = Path.Combine(runpath, "Task\\HttpTask");
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                HttpTaskSavePath = path;
                InitCache();
            }

            ///设置每个任务最小执行时间
            HttpTaskManager.SyncInterval = Common.ConfigHelper.Get<int>("SyncRetryInterval", 30) * 60 * 1000;
            // RequestTimeOut is read from configuration with a default of 30000 and handed as is
            // to both HttpHelper calls in Upload.
            HttpTaskManager.RequestTimeOut = Common.ConfigHelper.Get<int>("RequestTimeOut", 30000);
            Logger.Log.Info("HttpTaskManager Start");
        }

        /// <summary>
        /// 初始化本地缓存
        /// </summary>
        private void InitCache()
        {
            // Files are loaded in the order GetFiles returns them, which becomes the send order
            // after a restart; a file that fails to read or parse, lacks Id or Url, or whose name
            // differs from its task Id is skipped silently.
            var files = Directory.GetFiles(HttpTaskSavePath);
            foreach (var item in files)
            {
                try
                {
                    FileInfo fileInfo = new FileInfo(item);
                    var txt = File.ReadAllText(item);
                    var task = JsonConvert.DeserializeObject<HttpTask>(txt);
                    if (task != null && task.CheckData() && fileInfo.Name == task.Id)
                    {
                        if (!HttpTaskCache.Any(r => r.Id == task.Id))
                        {
                            HttpTaskCache.Add(task);
                        }
                    }

                }
                catch
                {
                    //忽略异常任务
                }
            }
        }

        /// <summary>
        /// 添加文件到队列中
        /// </summary>
        /// <param name="task"></param>
        public void AddTask(HttpTask task)
        {
            // Any Id that came in with the task is replaced by a new GUID, which is also the file
            // name, so the Id check below never finds a match for a fresh task. The file is
            // written before the task enters the list; a save failure is only logged, and the task
            // is still queued in memory.
            task.Id = Guid.NewGuid().ToString();
            InnerSaveHttpTaskToFile(task);
            lock (lockFileObj)
            {
                if (!HttpTaskCache.Any(r => r.Id == task.Id))
                {
                    HttpTaskCache.Add(task);
                }
            }
        }

        /// <summary>
        /// Also called while the caller already holds lockFileObj; the lock is re-entrant for the
        /// same thread, so the nested lock does not block.
        /// </summary>
        private void RemoveTask(string taskId)
        {
            lock (lockFileObj)
            {
                var task = HttpTaskCache.FirstOrDefault(r => r.Id == taskId);
                if (task != null)
                {
                    HttpTaskCache.Remove(task);
                }
            }

            InnerDeleteHttpTask(taskId);
        }

        /// <summary>
        /// 序列化任务到文件
        /// </summary>
        /// <param name="task"></param>
        private void InnerSaveHttpTaskToFile(HttpTask task)
        {
            // The file is written only here, from AddTask, so later changes to RetryCount and
            // TickCount stay in memory and a reloaded task starts again at 0 for both.
            try
            {
                //序列化任务到本地
                string jsonText = JsonConvert.SerializeObject(task);

                if (!Directory.Exists(HttpTaskSavePath))
                {
                    Directory.CreateDirectory(HttpTaskSavePath);
                }

                //保存到文件
                File.WriteAllText(Path.Combine(HttpTaskSavePath, task.Id), jsonText);
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex);
            }

        }


        /// <summary>
        /// 删除任务
        /// </summary>
        /// <param name="taskd"></param>
        private void InnerDeleteHttpTask(string taskd)
        {
            try
            {
                //删除文件
                string path = Path.Combine(HttpTaskSavePath, taskd);
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex);
            }

        }


        /// <summary>
        /// SyncTask
        /// </summary>
        public void Start()
        {
            // The SyncTask check makes a second Start call a no-op, so only one sending loop ever
            // runs.
            if (SyncTask == null)
            {
                SyncTask = Task.Factory.StartNew(() =>
                {
                    Logger.Log.Info("HttpTask-启动任务线程，当前总任务数：" + HttpTaskCache.Count);
                    HttpTask task = null;
                    // Every branch leaves task null at the end of its pass, so the loop keeps
                    // polling: every 5 s while offline, every 0.5 s while the list is empty, and
                    // otherwise one task per pass.
                    while (task == null)
                    {
                        if (!Network.IsConnectedToInternet)
                        {
                            Thread.Sleep(5 * 1000);
                        }
                        else
                        {
                            lock (lockFileObj)
                            {
                                //自动获取队列头的任务 
                                task = HttpTaskCache.FirstOrDefault();
                            }
                            if (task == null)
                            {
                                //停0.5秒重新扫描
                                Thread.Sleep(500);
                            }
                            else
                            {
                                ///任务处理最小间隔时间判断
                                if (task.TickCount != 0 && unchecked(Environment.TickCount - task.TickCount) < SyncInterval)
                                {
                                    //没有达到设置的最小间隔时间,移动到最后一个任务添加队列
                                    lock (lockFileObj)
                                    {
                                        // A task still inside its wait window goes to the back so
                                        // the tasks behind it can be tried; the Contains check
                                        // covers a task removed by another thread after it was
                                        // picked. The unchecked subtraction stays correct when
                                        // Environment.TickCount wraps past int.MaxValue, and
                                        // TickCount 0 means the task has not failed yet and may be
                                        // sent at once.
                                        if (HttpTaskCache.Contains(task))
                                        {
                                            HttpTaskCache.Remove(task);
                                            HttpTaskCache.Add(task);
                                        }
                                    }

                                    task = null;
                                    Thread.Sleep(1000);
                                }
                                else
                                {
                                    //开始任务
                                    try
                                    {
                                        Logger.Log.Info("HttpTask-开始任务{0}，剩余任务数：{1}", task.Id, HttpTaskCache.Count);
                                        if (Upload(task))
                                        {
                                            //成功，删除任务
                                            lock (lockFileObj)
                                            {
                                                // On success the task leaves both the list and its
                                                // file on disk.
                                                RemoveTask(task.Id);
                                            }
                                            Logger.Log.Info("HttpTask-结束任务，当前剩余任务数：" + HttpTaskCache.Count);
                                        }
                                        else
                                        {
                                            //失败， 移动到最后一个任务添加队列
                                            lock (lockFileObj)
                                            {
                                                // The failure is stamped with the current tick
                                                // count, which starts the SyncInterval wait.
                                                // RetryCount goes 1, 2, 3 on the first three
                                                // failures and the task is re-queued each time; on
                                                // the fourth it reaches 4 and is removed from the
                                                // list, while its file stays on disk and is loaded
                                                // again by InitCache on the next start.
                                                task.RetryCount++;
                                                task.TickCount = Environment.TickCount;
                                                if (HttpTaskCache.Contains(task))
                                                {
                                                    HttpTaskCache.Remove(task);//放在队列最后
                                                    if (task.RetryCount <= 3)//超过重试上限，就不再添加队列
                                                    {
                                                        HttpTaskCache.Add(task);
                                                    }
                                                }
                                            }

                                            Logger.Log.Info("HttpTask-任务失败{0}，剩余任务数：{1}", task.Id, HttpTaskCache.Count);
                                        }

                                    }
                                    catch (Exception ex)
                                    {
                                        Logger.Log.Error(ex);
                                    }

                                    //处理完成任务，设置为null
                                    task = null;
                                }
                            }
                        }
                    }
                    Logger.Log.Info("HttpTask-结束任务线程");
                });
            }
        }


        /// <summary>
        /// Sends Post with a JSON content type or Get with Data as given; any other Method sends
        /// nothing and returns false. An exception sleeps 3 s and calls Upload again, and
        /// reTryCount counts these in a row: a request that throws three times returns false after
        /// about 6 s of waiting.
        /// </summary>
        private bool Upload(HttpTask task)
        {
            try
            {
                bool succeeded = false;
                if (task.Method == HttpMethodType.Post)
                {
                    succeeded = HttpHelper.HttpPostAgent(task.Url, task.Data, RequestTimeOut, "application/json;charset=utf-8").CheckIsSucceed;
                }
                else if (task.Method == HttpMethodType.Get)
                {
                    succeeded = HttpHelper.HttpGetAgent(task.Url, task.Data, RequestTimeOut).CheckIsSucceed;
                }
                // Any call that gets an answer, success or not, clears the count, so the next task
                // starts with a full three tries.
                reTryCount = 0;
                return succeeded;
            }
            catch (Exception ex)
            {

                reTryCount++;
                if (reTryCount >= 3)
                {
                    reTryCount = 0;
                    Logger.Log.Error("HttpTask-访问接口出错:" + ex.Message);
                    return false;
                }

                //停3秒重试
                Thread.Sleep(3000);
                return Upload(task);
            }
        }


        private readonly string HttpTaskSavePath;
        public static HttpTaskManager Instance = new HttpTaskManager();
        /// <summary>
        /// Minimum gap in milliseconds between attempts on one task; the default SyncRetryInterval
        /// of 30 minutes gives 30 × 60 × 1000 = 1,800,000.
        /// </summary>
        public static int SyncInterval;
        public static int RequestTimeOut;
        private Task SyncTask = null;
        /// <summary>
        /// The head of this list is the next task to send; the order changes as tasks are moved to
        /// the back.
        /// </summary>
        private List<HttpTask> HttpTaskCache = new List<HttpTask>();
        private readonly object lockFileObj = new object();
        /// <summary>
        /// Shared across all Upload calls; only the single sending loop calls Upload, so the count
        /// belongs to whichever task is being sent at the moment.
        /// </summary>
        private int reTryCount = 0;
    }

    /// <summary>
    /// Serialised as is into the task's file and also the format of the pipe message that creates a
    /// task.
    /// </summary>
    public class HttpTask
    {
        public string Id { get; set; }

        public string Url { get; set; }

        public string Data { get; set; }

        public HttpMethodType Method { get; set; }

        /// <summary>
        /// A task counts as valid only when both Id and Url are non-empty; Data and Method are not
        /// checked.
        /// </summary>
        public bool CheckData()
        {
            if (!string.IsNullOrEmpty(Id) && !string.IsNullOrEmpty(Url))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// 记录开始时间
        /// </summary>
        public int TickCount { get; set; }
        /// <summary>
        /// 记录失败次数
        /// </summary>
        public int RetryCount { get; set; }
    }
}
