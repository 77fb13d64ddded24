/*
 * Saves and restores upload and download transfer lists as JSON under Task\ResumeTask in the
 * program folder. Start restores the lists, starts every transfer, saves uploads again whenever
 * one is added, ended or removed, and follows network changes: going online restores and restarts
 * everything, going offline pauses and saves. Saves and restores are serialised on LockObj.
 */
using MireRa.Transports;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace MireRa.TaskService
{
    public class NetTaskStoreManager
    {
        public static void Start()
        {
            // restore last tasks.
            RestoreAll();

            // start all tasks.
            TransportManager<Uploader, UploadManager>.Instance.StartAllNoError();

            // auto save tasks.
            AutoSave();

            //声明网络状态发生改变事件的处理函数
            Network.StateChanged += Network_StateChanged;

            Logger.Log.Info("NetTaskStore Start:" + TransportManager<Uploader, UploadManager>.Instance.TaskList.Count(r => r.IsRuning()));
        }


        /// <summary>
        /// 在本网络状态发生该表的时候处理
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">网络状态发生该表的参数</param>
        private static void Network_StateChanged(object sender, NetworkStateChangedEventArgs e)
        {
            //先判断目前的网络状态
            if (e.IsConnectedToInternet)
            {
                // Both branches run on the thread pool, so the timer thread that raised the event
                // is not held up by file work.
                Task.Factory.StartNew(() =>
                {
                    //重新扫描所有的上传任务
                    RestoreAll();
                    //并且开始所有的上传任务
                    TransportManager<Uploader, UploadManager>.Instance.StartAllNoError();
                });
            }
            else
            {
                Task.Factory.StartNew(() =>
                {
                    //保存所有的任务
                    SaveAll();
                });
            }
            Logger.Log.Info("Network_StateChanged->e.IsConnectedToInternet:" + e.IsConnectedToInternet);
        }


        /// <summary>
        /// Shared by all three transfer events so the same delegate can be removed again; each
        /// event queues a separate save of the full upload list, and LockObj keeps two saves from
        /// writing the file at once.
        /// </summary>
        private static Action<INetTask> saveAction = new Action<INetTask>((t) =>
        {
            Logger.Log.Info("NetTaskStore AutoSave");
            Task.Factory.StartNew(() =>
            {
                string user = "ResumeTask";
                lock (LockObj)
                {
                    SaveUploads(user);
                }
            });
        });


        /// <summary>
        /// Removing the handler first keeps repeated calls, such as the one at the end of each
        /// RestoreAll, from attaching it more than once.
        /// </summary>
        public static void AutoSave()
        {
            TransportManager<Uploader, UploadManager>.Instance.Added -= saveAction;
            TransportManager<Uploader, UploadManager>.Instance.Ended -= saveAction;
            TransportManager<Uploader, UploadManager>.Instance.Removed -= saveAction;

            TransportManager<Uploader, UploadManager>.Instance.Added += saveAction;
            TransportManager<Uploader, UploadManager>.Instance.Ended += saveAction;
            TransportManager<Uploader, UploadManager>.Instance.Removed += saveAction;
        }

        public static void DisAutoSave()
        {
            TransportManager<Uploader, UploadManager>.Instance.Added -= saveAction;
            TransportManager<Uploader, UploadManager>.Instance.Ended -= saveAction;
            TransportManager<Uploader, UploadManager>.Instance.Removed -= saveAction;
        }


        private static object LockObj = new object();
        public static void SaveAll()
        {
            lock (LockObj)
            {
                string user = "ResumeTask";
                Save(user);
            }
        }

        public static void RestoreAll()
        {
            // Auto-save is off while the lists are rebuilt, so any events raised by the restore do
            // not schedule saves of a half-built list.
            DisAutoSave();
            lock (LockObj)
            {
                string user = "ResumeTask";
                Restore(user);
            }
            AutoSave();
        }



        public static void Save(string user)
        {
            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // The upload list is written by the callback after uploads are paused; downloads are
            // paused only, and DownloadTask.dat is read by Restore but not written in this class.
            TransportManager<Uploader, UploadManager>.Instance.PauseAllAfterAsync(() => SaveUploads(user));
            TransportManager<Downloader, DownloadManager>.Instance.PauseAll();
        }


        private static void SaveUploads(string user)
        {
            try
            {
                string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                List<UploaderInfo> infoList = TransportManager<Uploader, UploadManager>.Instance.GetInfoList();
                // One file per user key holds the whole upload list and is overwritten on each
                // save; any error is logged and the old file, if any, is kept or partly replaced
                // as File.WriteAllText leaves it.
                string newFile = string.Format(@"Task\{0}\UploadTask.dat", user);
                string fullNewpath = Path.Combine(path, newFile);
                if (!Directory.Exists(Path.GetDirectoryName(fullNewpath)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(fullNewpath));
                }

                string json = JsonConvert.SerializeObject(infoList);
                File.WriteAllText(fullNewpath, json);
            }
            catch (Exception ex)
            {
                Logger.Log.Error("保存上传记录出错!", ex);
            }

        }

        public static void Restore(string user)
        {
            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            //解析上传任务
            try
            {
                string newFile = string.Format(@"Task\{0}\UploadTask.dat", user);
                string fullNewpath = Path.Combine(path, newFile);
                if (File.Exists(fullNewpath))
                {
                    string content = File.ReadAllText(fullNewpath);
                    List<UploaderInfo> uploads = new List<UploaderInfo>();
                    if (!string.IsNullOrWhiteSpace(content))
                    {
                        // Each entry that carries TypeName is deserialised as that type so
                        // subclass fields come back, and its UserKey is forced to the user whose
                        // file was read; entries without TypeName become plain UploaderInfo. An
                        // array element that is not an object fails the cast, and the catch below
                        // skips the whole upload file.
                        var jArray = JArray.Parse(content);
                        foreach (JObject token in jArray)
                        {
                            JToken typeName;
                            if (token.TryGetValue("TypeName", out typeName))
                            {
                                var p = (UploaderInfo)JsonConvert.DeserializeObject(token.ToString(), GetType(typeName.ToString()));
                                if (p.UserKey != user)
                                {
                                    p.UserKey = user;
                                }

                                uploads.Add(p);
                            }
                            else
                            {
                                uploads.Add(JsonConvert.DeserializeObject<UploaderInfo>(token.ToString()));
                            }
                        }
                    }

                    // Blank file content still reaches here with an empty list.
                    TransportManager<Uploader, UploadManager>.Instance.RestoreInfoList(uploads);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error("还原上传记录出错!", ex);
            }

            //解析下载任务
            try
            {
                // Downloads have their own try block, so a broken upload file does not stop them
                // from being restored.
                var newFile = string.Format(@"Task\{0}\DownloadTask.dat", user);
                var fullNewpath = Path.Combine(path, newFile);

                if (File.Exists(fullNewpath))
                {
                    string content = File.ReadAllText(fullNewpath);
                    List<DownloadInfo> downloads = new List<DownloadInfo>();
                    if (!string.IsNullOrWhiteSpace(content))
                    {
                        var jArray = JArray.Parse(content);
                        foreach (JObject token in jArray)
                        {
                            JToken typeName;
                            if (token.TryGetValue("TypeName", out typeName))
                            {

                                var p = (DownloadInfo)JsonConvert.DeserializeObject(token.ToString(), GetType(typeName.ToString()));
                                p.User = user;
                                downloads.Add(p);
                            }
                            else
                            {
                                downloads.Add(JsonConvert.DeserializeObject<DownloadInfo>(token.ToString()));
                            }
                        }
                    }

                    TransportManager<Downloader, DownloadManager>.Instance.RestoreInfoList(downloads);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error("还原下载记录出错!", ex);
            }
        }

        /// <summary>
        /// Type.GetType alone finds a name without an assembly only in the calling assembly and the
        /// core library, so every loaded assembly is searched after it; returns null when no
        /// assembly has the type.
        /// </summary>
        public static Type GetType(string typeName)
        {
            var type = Type.GetType(typeName);
            if (type != null) return type;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = a.GetType(typeName);
                if (type != null)
                    return type;
            }
            return null;
        }
    }
}
