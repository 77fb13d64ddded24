/*
 * Saves the upload and download task lists as JSON files under Task\<user>\ beside the executing
 * assembly, and rebuilds the lists from those files. Start restores the "All" lists, starts both
 * managers' tasks, and only then hooks AutoSave. AutoSave, SaveAll and RestoreAll hold LockObj, so
 * these file operations do not overlap. Restore reads each element's TypeName to rebuild the exact
 * subclass that was saved, and falls back to the base info type when the field is absent.
 */
using MireRa.CommonUtils.Logger;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;


namespace MireRa.Transports
{
    public class NetTaskStore
    {
        private static object LockObj = new object();

        /// <summary>
        /// Restoring comes before StartAllNoError so the restored tasks are among those started.
        /// AutoSave is registered last.
        /// </summary>
        public static void Start()
        {
            RestoreAll();

            TransportManager<Uploader, UploadManager>.Instance.StartAllNoError();
            TransportManager<Downloader, DownloadManager>.Instance.StartAllNoError();
            NetTaskStore.AutoSave();
        }

        /// <summary>
        /// 注册事件，自动保存
        /// </summary>
        public static void AutoSave()
        {
            // Every Added, Ended or Removed event schedules a thread-pool write of both lists
            // under "All". The task argument is ignored, and the lock keeps two overlapping writes
            // from hitting the same files at once.
            Action<INetTask> action = (t) =>
            {
                //存储
                Task.Factory.StartNew(() =>
                {
                    string user = "All";
                    lock (LockObj)
                    {
                        SaveUploads(user);
                        SaveDownloads(user);
                    }
                });

            };

            //监听添加、完成、移除事件

            TransportManager<Uploader, UploadManager>.Instance.Added += (t) =>
            {
                action(t);
            };

            TransportManager<Uploader, UploadManager>.Instance.Ended += (t) =>
            {
                action(t);
            };
            TransportManager<Uploader, UploadManager>.Instance.Removed += (t) =>
            {
                action(t);
            };

            // The download manager's three events are wired the same way as the upload ones, and
            // each rewrites both files.
            TransportManager<Downloader, DownloadManager>.Instance.Added += (t) =>
            {
                action(t);
            };

            TransportManager<Downloader, DownloadManager>.Instance.Ended += (t) =>
            {
                action(t);
            };
            TransportManager<Downloader, DownloadManager>.Instance.Removed += (t) =>
            {
                action(t);
            };
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        public static void SaveAll()
        {
            // Goes through Save, so all tasks are paused as a side effect of saving.
            lock (LockObj)
            {
                Save("All");
            }
        }

        /// <summary>
        /// 加载任务数据
        /// </summary>
        public static void RestoreAll()
        {
            lock (LockObj)
            {
                Restore("All");
            }
        }

        /// <summary>
        /// 保存当前的任务到文件中。需要每个用户分别保存。  
        /// </summary>
        /// <param name="user"></param>
        public static void Save(string user)
        {
            string filepath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            //试图暂停上传任务
            TransportManager<Uploader, UploadManager>.Instance.PauseAllAfterAsync(() =>
            {
                //全部暂停后执行
                SaveUploads(user);
            });

            // Downloads are paused and then written straight away. Because Download resumes from
            // LastFileLength and the existing file, they can continue on the next Start.
            TransportManager<Downloader, DownloadManager>.Instance.PauseAll();

            //下载直接暂停，还可以继续下载。
            SaveDownloads(user);
        }

        private static void SaveUploads(string user)
        {
            try
            {
                string filepath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                //序列化上传管理器的所有任务为JSon字符串
                List<UploaderInfo> uploadInfoList = TransportManager<Uploader, UploadManager>.Instance.GetInfoList();
                // For user "All" this resolves to <assembly dir>\Task\All\UploadTask.dat, and the
                // folder is created on first save.
                string fileName = string.Format("Task\\{0}\\UploadTask.dat", user);
                string file = Path.Combine(filepath, fileName);
                if (!Directory.Exists(Path.GetDirectoryName(file)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                }
                // The whole list replaces the file on each save. Errors are only logged, so a
                // failed save does not stop the caller.
                string str = Newtonsoft.Json.JsonConvert.SerializeObject(uploadInfoList);
                File.WriteAllText(file, str);
            }
            catch (Exception ex)
            {
                Log.Error("保存上传记录出错!", ex);
            }
        }

        private static void SaveDownloads(string user)
        {

            try
            {
                string filepath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                //序列化下载管理器的所有任务为JSon字符串
                List<DownloadInfo> downloadInfoList = TransportManager<Downloader, DownloadManager>.Instance.GetInfoList();
                var fileName = string.Format("Task\\{0}\\DownloadTask.dat", user);
                string file = Path.Combine(filepath, fileName);
                if (!Directory.Exists(Path.GetDirectoryName(file)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                }
                // TaskAction and ErrorAction carry JsonIgnore, so restored downloads come back
                // with both delegates null.
                string str = Newtonsoft.Json.JsonConvert.SerializeObject(downloadInfoList);
                File.WriteAllText(file, str);
            }
            catch (Exception ex)
            {
                Log.Error("保存下载记录出错!", ex);
            }
        }

        /// <summary>
        /// Uploads and downloads are restored in separate try blocks, so a corrupt upload file does
        /// not prevent restoring downloads.
        /// </summary>
        public static void Restore(string user)
        {
            string filepath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            //还原上传任务
            try
            {
                var fileName = string.Format("Task\\{0}\\UploadTask.dat", user);
                var file = Path.Combine(filepath, fileName);

                if (File.Exists(file))
                {
                    //从JSon字符串，反序列化所有任务
                    string str = File.ReadAllText(file);
                    var uploadInfoList = new List<UploaderInfo>();
                    //还原Task
                    if (!string.IsNullOrWhiteSpace(str))
                    {
                        var js = JArray.Parse(str);

                        foreach (var item in js)
                        {
                            var jobj = (JObject)item;

                            //处理父子类型任务
                            JToken type;
                            // TypeName was filled in the info constructors from the runtime type's
                            // full name, which lets a DownloadInfo<T> or another subclass come
                            // back as itself rather than as the base type.
                            if (jobj.TryGetValue("TypeName", out type))
                            {
                                var info = (UploaderInfo)JsonConvert.DeserializeObject(jobj.ToString(), GetType(type.ToString()));

                                //由于用户退出，保存再加载，用户已经不是原来的用户了,所以改为当前用户
                                if (info.UserKey != user)
                                {
                                    info.UserKey = user;
                                }
                                uploadInfoList.Add(info);
                            }
                            else
                            {
                                uploadInfoList.Add(JsonConvert.DeserializeObject<UploaderInfo>(jobj.ToString()));
                            }
                        }
                    }

                    TransportManager<Uploader, UploadManager>.Instance.RestoreInfoList(uploadInfoList);
                }
            }
            catch (Exception ex)
            {
                Log.Error("还原上传记录出错!", ex);
            }

            //还原下载任务
            try
            {
                //读取Json格式，反序列化下载任务
                var fileName = string.Format("Task\\{0}\\DownloadTask.dat", user);
                var file = Path.Combine(filepath, fileName);
                if (File.Exists(file))
                {
                    //从JSon字符串，反序列化所有任务
                    string str = File.ReadAllText(file);
                    var downloadInfoList = new List<DownloadInfo>();
                    //还原Task
                    if (!string.IsNullOrWhiteSpace(str))
                    {
                        foreach (var item in JArray.Parse(str))
                        {
                            var jobj = (JObject)item;

                            //处理父子类型任务
                            JToken type;
                            if (jobj.TryGetValue("TypeName", out type))
                            {
                                var info = (DownloadInfo)JsonConvert.DeserializeObject(jobj.ToString(), GetType(type.ToString()));
                                // Unlike uploads, the user is overwritten unconditionally.
                                info.User = user;
                                downloadInfoList.Add(info);
                            }
                            else
                            {
                                downloadInfoList.Add(JsonConvert.DeserializeObject<DownloadInfo>(jobj.ToString()));
                            }
                        }
                    }

                    TransportManager<Downloader, DownloadManager>.Instance.RestoreInfoList(downloadInfoList);
                }
            }
            catch (Exception ex)
            {
                Log.Error("还原下载记录出错!", ex);
            }
        }


        /// <summary>
        /// Type.GetType with a name that is not assembly-qualified searches only the calling
        /// assembly and mscorlib, so the loop then tries every assembly already loaded into the
        /// domain. Returns null when none has the type.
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
