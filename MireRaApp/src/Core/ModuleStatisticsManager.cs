/*
 * Counts per-user module usage in memory, saves it to a local JSON file and periodically uploads
 * it together with machine, login, terminal and page figures. Behavior adds to the counts under a
 * lock that it shares with the save and sync paths. A background thread, started by StartMonitor,
 * saves every 3 s when new data exists and calls Sync once per configured interval. Sync merges
 * memory with any pending backup file, moves everything into that backup, clears memory and
 * uploads, and deletes the backup only after a successful upload. Static counters set elsewhere
 * supply the terminal and page figures, and ClearAll resets them.
 */
using MireRa.CommonUtils;
using MireRa.CommonUtils.Authorization;
using MireRa.Interface;
using MireRa.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;

namespace MireRa.Core
{
    public class ModuleStatisticsManager
    {
        /// <summary>
        /// Created eagerly on first use of the class, so the constructor's file load and interval
        /// setup run at that moment; the sync thread still waits for StartMonitor.
        /// </summary>
        public static ModuleStatisticsManager Instance = new ModuleStatisticsManager();
        public static int _PPtCounts = 0; //PPt使用次数
        public static int _EduCounts = 0; //教育资源
        public static int _ZZBoardCounts = 0; //纸质黑板
        public static int _RemoteCounts = 0; //遥控次数
        /// <summary>
        /// Each of these lists keeps every reported connection count; GetTerminalLinkInfo uploads
        /// only the largest value, or 0 when the list is empty.
        /// </summary>
        public static List<int> _StudentPadCounts = new List<int>();//平板连接数
        public static List<int> _StudentPenCounts = new List<int>();//笔连接数
        public static List<int> _CardCounts = new List<int>(); //点名器连接数

        private readonly string FileSavePath;
        private readonly string FileBakSavePath;
        private Thread SyncThread;
        public readonly List<ModuleStatModel> ModuleStatList = new List<ModuleStatModel>();
        private object FileLockObj = new object();
        /// <summary>
        /// Milliseconds between local save attempts in OnSync.
        /// </summary>
        private int SaveInterval = 3000;
        /// <summary>
        /// Milliseconds between uploads, worked out from minutes in the constructor.
        /// </summary>
        private int SyncInterval;
        /// <summary>
        /// Set at construction, so the first upload happens no earlier than one SyncInterval after
        /// the instance is created.
        /// </summary>
        private int TrySaveFileTickCount = Environment.TickCount;
        /// <summary>
        /// Raised by Behavior and lowered only after a save succeeds, so a failed write is tried
        /// again on the next tick.
        /// </summary>
        private bool CanTryToSaveFile;
        private bool IsSyncing;
        /// <summary>
        /// Identity and class fields of the most recent entry that Behavior created for a non-null
        /// user; the terminal and page records sent with each upload are stamped from it.
        /// </summary>
        private UserStatisticsInfo _ufInfo = new UserStatisticsInfo();

        /// <summary>
        /// Gets one item per Behavior call, duplicates included; ClearAll empties it.
        /// </summary>
        public List<ICModuleEnum> listicIcModuleEnums = new List<ICModuleEnum>();
        public static System.Timers.Timer timer = new System.Timers.Timer();
        /// <summary>
        /// The login fields are copied into each upload payload; loginNowtime starts the
        /// use-duration clock.
        /// </summary>
        public static int logintime = 0;
        public static int loginSource = 1;
        public static DateTime? loginNowtime;
        /// <summary>
        /// Resets the static counters and login fields and stops the timer, but leaves
        /// ModuleStatList and the files alone, so recorded usage still reaches the next upload.
        /// </summary>
        public static void ClearAll()
        {
            try
            {
                _CardCounts.Clear();
                _StudentPadCounts.Clear();
                _StudentPenCounts.Clear();
                _ZZBoardCounts = 0;
                _RemoteCounts = 0;
                _EduCounts = 0;
                _PPtCounts = 0;
                logintime = 0;
                loginSource = 1;
                timer.Enabled = false;
                Instance.listicIcModuleEnums.Clear();
            }
            catch (Exception ex)
            {                
                Logger.Log.Error(ex);
            }
        }
        /// <summary>
        /// Private constructor, reached only through Instance.
        /// </summary>
        private ModuleStatisticsManager()
        {
            lock (FileLockObj)
            {
                // Paths are built next to the running assembly, and the Statistics folder is
                // created so that later writes cannot fail for want of a folder.
                string filedir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                var filepath = Path.Combine(filedir, @"Statistics\Module.dat");
                if (!Directory.Exists(Path.GetDirectoryName(filepath)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(filepath));
                }
                FileSavePath = filepath;
                FileBakSavePath = Path.Combine(filedir, @"Statistics\Module.bak");
                // Restores counts that were saved but not yet moved into the backup by a sync;
                // GetStatisticsFile returns an empty list when the file is missing or unreadable.
                ModuleStatList = GetStatisticsFile(FileSavePath) ?? new List<ModuleStatModel>();
            }

            // The thread is only created here; OnSync does not run until StartMonitor.
            SyncThread = new Thread(OnSync);
            SyncThread.IsBackground = true;
            GC.KeepAlive(SyncThread);
            var inSyncInterval = AppConfig.Get("StatisticsWidgetInfoTime", 0);
            if (inSyncInterval == 0)
                inSyncInterval = 5;//5分钟上传一次
            // Minutes become milliseconds: with the default of 5, the interval is 5 * 60 * 1000 =
            // 300000 ms, so about every 100th 3-second tick starts an upload.
            SyncInterval = inSyncInterval * 60 * 1000;
        }
        public void StartMonitor()
        {
            // Starts the loop if the thread's state is not Running.
            if (SyncThread.ThreadState != ThreadState.Running)
            {
                SyncThread.Start();
            }
        }
        /// <summary>
        /// 定时写入本地文件(如果内存中的数据需要及时上传，可以调用Sync方法)
        /// </summary>
        private void OnSync()
        {
            // Runs for the life of the process. Every 3 s it writes the whole list, but only if
            // Behavior marked new data; every SyncInterval it starts an upload (Sync).
            while (true)
            {
                Thread.Sleep(SaveInterval);
                // Environment.TickCount is compared by subtraction, so the elapsed-time test keeps
                // working after the tick counter wraps.
                if (Environment.TickCount - TrySaveFileTickCount >= SyncInterval)
                {
                    TrySaveFileTickCount = Environment.TickCount;
                    // Sync only queues a task and returns, so this loop goes on at once; both
                    // sides take FileLockObj before touching the list or files.
                    Sync();
                }
                //如果没有新的统计数据,跳过本次循环
                if (!CanTryToSaveFile)
                    continue;
                try
                {
                    //写入到本地文件
                    lock (FileLockObj)
                    {
                        //保存数据
                        var json = JsonConvert.SerializeObject(ModuleStatList);
                        // Writes the whole list each time, not just the changes, so Module.dat
                        // always reflects current memory.
                        File.WriteAllText(FileSavePath, json);
                    }
                    CanTryToSaveFile = false;
                }
                catch (Exception ex)
                {
                    Logger.Log.Error("保存统计数据出错", ex);
                }
            }
        }
        /// <summary>
        /// Finds or creates the caller's ModuleStatModel (a null user goes under an empty user id),
        /// then the entry for this module type, and adds one to its count.
        /// </summary>
        public void Behavior(User user, ICModuleEnum type)
        {
            listicIcModuleEnums.Add(type);
            lock (FileLockObj)
            {
                string userId = string.Empty;
                if (user != null)
                    userId = user.UserId;
                // A linear search by user id, done inside the lock because OnSync and Sync read
                // and clear the same list.
                var file = ModuleStatList.FirstOrDefault(r => r.UserId == userId);
                if (file == null)
                {
                    file = new ModuleStatModel();
                    file.UserId = userId;
                    ModuleStatList.Add(file);
                }
                // Entries are matched by widget id alone within a user, so class and course fields
                // are fixed when the entry is first created; later calls only raise Count and the
                // time.
                var info = file.StatisticsInfoList.FirstOrDefault(r => r.WidgetId == (int)type);
                if (info == null)
                {
                    info = new UserStatisticsInfo();
                    info.WidgetId = (int)type;
                    // For a null user the new entry keeps the empty strings from its constructor,
                    // and _ufInfo is not changed.
                    if (user != null)
                    {
                        info.UserId = userId;
                        info.PlatformCode = user.PlatformCode;
                        info.OrgId = user.OrgId;
                        info.UserName = user.UserName;
                        if (ClassModel.CurrentClass != null)
                        {
                            info.ClassId = ClassModel.CurrentClass.ClassID;
                            info.CourseNum = ClassModel.CurrentClass.Guid.ToString();
                            if (!string.IsNullOrEmpty(info.ClassId))
                            {
                                // ClassType is "0" for a real class and "1" otherwise, and it is
                                // set only when a class id exists.
                                info.ClassType = ClassModel.CurrentClass.IsRealClass ? "0" : "1";
                                info.ClassType = info.ClassType ?? "";
                            }
                            else
                            {
                                info.ClassId = "";
                                info.ClassType = "";
                            }
                        }
                        else
                        {
                            info.ClassId = "";
                            info.ClassType = "";
                            info.CourseNum = string.Empty;
                        }
                        _ufInfo = info;
                    }
                    file.StatisticsInfoList.Add(info);
                }
                info.Count++;
                info.LastUpdateTime = DateTime.Now;
            }
            // Set after the lock is released; OnSync reads this flag on its next tick to decide
            // whether to save.
            CanTryToSaveFile = true;
            //每当有行为激活时，先保存到内存，并且将最后行为时间更新

        }

        /// <summary>
        /// 同步统计数据(将本地文件的统计数据和内存中的统计数据合并,并保存到文件中) 
        /// </summary>
        public void Sync()
        {
            // Runs on a thread-pool task so callers are not blocked by file IO or the upload.
            Task.Factory.StartNew(() =>
            {
                // A sync already under way makes this call return with nothing done; the finally
                // block clears the flag on every path, including the early return below.
                if (IsSyncing)
                    return;
                IsSyncing = true;
                try
                {
                    List<ModuleStatModel> uploadlist = new List<ModuleStatModel>();
                    lock (FileLockObj)
                    {
                        //将本地文件读取到内存，并和内存中的数据合并，然后保存到本地另一个文件中,并且将本地读取的统计文件清空
                        if (File.Exists(FileBakSavePath))
                        {
                            var filelist = GetStatisticsFile(FileBakSavePath);
                            // Module.bak holds data from earlier syncs whose upload did not
                            // succeed, so it is merged in and sent again.
                            uploadlist = Merge(ModuleStatList, filelist);
                        }
                        else
                        {
                            uploadlist = Merge(ModuleStatList, new List<ModuleStatModel>());
                        }
                        // When both memory and backup are empty there is nothing to upload; no
                        // file is written or deleted.
                        if (uploadlist.Count == 0)
                            return;
                        //保存合并的数据
                        var json = JsonConvert.SerializeObject(uploadlist);
                        // Memory is cleared and Module.dat deleted only after the merged data is
                        // on disk in Module.bak, so the counts exist in at least one file
                        // throughout.
                        File.WriteAllText(FileBakSavePath, json);

                        ModuleStatList.Clear();
                        File.Delete(FileSavePath);
                    }
                    //调用接口上传统计数据
                    if (Upload(uploadlist))
                    {
                        //如果上传成功,清空文件
                        lock (FileLockObj)
                        {
                            // On failure the backup stays, and the next Sync merges it with new
                            // memory data and tries again.
                            File.Delete(FileBakSavePath);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log.Error(ex);
                }
                finally
                {
                    IsSyncing = false;
                }

            });
        }
        /// <summary>
        /// 读取本地统计文件
        /// </summary>
        private List<ModuleStatModel> GetStatisticsFile(string filepath)
        {
            var statlist = new List<ModuleStatModel>();
            try
            {
                if (File.Exists(filepath))
                {
                    var json = File.ReadAllText(filepath);
                    var loaded = JsonConvert.DeserializeObject<List<ModuleStatModel>>(json);
                    if (loaded != null)
                    {
                        statlist.Clear();
                        statlist = loaded;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Warning("还原数据文件失败：" + filepath, ex);
            }
            return statlist;
        }
        /// <summary>
        /// 合并数据
        /// </summary>
        private List<ModuleStatModel> Merge(List<ModuleStatModel> memoryList, List<ModuleStatModel> backupList)
        {
            var dic = new Dictionary<string, UserStatisticsInfo>();
            foreach (var stat in memoryList)
            {
                foreach (var info in stat.StatisticsInfoList)
                {
                    // Memory entries are keyed by their owning model's UserId and backup entries
                    // by the entry's own UserId. Example: memory user A, widget 3, course X with
                    // Count 2, plus backup A|3|X with Count 5, give one entry with Count 7.
                    var key = (stat.UserId + "|" + info.WidgetId + "|" + info.CourseNum) ?? "";
                    if (!dic.ContainsKey(key))
                    {
                        dic[key] = new UserStatisticsInfo();
                    }
                    var item = dic[key];
                    item.Duration += info.Duration;
                    item.Count += info.Count;
                    // Counts and durations add up and the latest LastUpdateTime is kept; the other
                    // fields come from whichever matching entry came last, with null text turned
                    // into "".
                    item.WidgetId = info.WidgetId;
                    if (info.LastUpdateTime > item.LastUpdateTime)
                    {
                        item.LastUpdateTime = info.LastUpdateTime;
                    }
                    item.UserId = info.UserId;
                    item.UserName = info.UserName;
                    item.OrgId = info.OrgId ?? "";
                    item.PlatformCode = info.PlatformCode;
                    item.ClassId = info.ClassId ?? "";
                    item.ClassType = info.ClassType ?? "";
                    item.CourseNum = info.CourseNum ?? "";

                }
            }
            foreach (var stat in backupList)
            {
                foreach (var info in stat.StatisticsInfoList)
                {
                    var key = (info.UserId + "|" + info.WidgetId + "|" + info.CourseNum) ?? "";

                    if (!dic.ContainsKey(key))
                    {
                        dic[key] = new UserStatisticsInfo();
                    }
                    var item = dic[key];
                    item.Duration += info.Duration;
                    item.Count += info.Count;
                    item.WidgetId = info.WidgetId;
                    if (info.LastUpdateTime > item.LastUpdateTime)
                    {
                        item.LastUpdateTime = info.LastUpdateTime;
                    }
                    item.UserId = info.UserId;
                    item.UserName = info.UserName;
                    item.OrgId = info.OrgId ?? "";
                    item.PlatformCode = info.PlatformCode;
                    item.ClassId = info.ClassId ?? "";
                    item.ClassType = info.ClassType ?? "";
                    item.CourseNum = info.CourseNum ?? "";

                }
            }
            var newlist = new List<ModuleStatModel>();
            // The new models get no UserId of their own; the user id lives only on each entry.
            // Empty input lists give an empty result.
            foreach (var item in dic.Values.GroupBy(r => r.UserId))
            {
                var newstat = new ModuleStatModel();
                foreach (var info in item)
                {
                    newstat.StatisticsInfoList.Add(info);
                }
                newlist.Add(newstat);
            }
            return newlist;
        }
        private int ReTryCount;
        /// <summary>
        /// 上传统计数据
        /// </summary>
        private bool Upload(List<ModuleStatModel> list)
        {
            try
            {
                var inpost = new InnerUploadJson();
                // Machine, OS, CPU, memory and version fields are collected anew on every attempt,
                // retries included.
                inpost.machineInfo = HardWareTool.GetMacAddressByNetworkInformation();
                inpost.operationSystemInfo = Environment.OSVersion.ToString();
                inpost.operationSystemsType = Environment.Is64BitOperatingSystem ? "64位" : "32位";
                inpost.cpuInfo = GetCpuInfo();
                inpost.memory = GetMemoryInfo();
                inpost.terminalVersion = AppConfig.SoftwareVersion;
                inpost.loginSource = loginSource;
                inpost.loginTaking = logintime;
                //上传这次登录后的使用时长（秒，向上取整）
                if (loginNowtime.HasValue)
                {
                    // Seconds since login, rounded up: 90.2 s becomes 91. Without a login time
                    // useTaking stays 0.
                    var time = DateTime.Now - loginNowtime.Value;
                    inpost.useTaking =
                        Math.Ceiling(time.TotalSeconds);
                }
                var allList = new List<UserStatisticsInfo>();
                // The per-user grouping is flattened, since each entry already carries its own
                // user id.
                list.ForEach(r => allList.AddRange(r.StatisticsInfoList));
                inpost.list = allList;
                // Both helpers take their identity fields from _ufInfo, not from the user passed
                // in.
                inpost.terminalLinkInfo = GetTerminalLinkInfo(App.User);
                inpost.pageCount = GetMergePageCount(App.User);
                var postdata = JsonConvert.SerializeObject(inpost);
                bool isb = HttpTaskService.AddHttpTask(AppConfig.StatisticsWidgetInfo, postdata.ToString(), HttpTaskService.HttpMethodType.Post);

                // Reached only when nothing threw; a false return from AddHttpTask also resets the
                // retry counter.
                ReTryCount = 0;
                return isb;
            }
            catch (Exception ex)
            {
                // Trace: first failure sets 1, sleeps and recurses; second sets 2 and recurses;
                // third reaches 3, resets to 0, logs and returns false.
                ReTryCount++;
                if (ReTryCount >= 3)
                {
                    ReTryCount = 0;
                    Logger.Log.Error("上传统计出错", ex);
                    return false;
                }
                else
                {
                    Thread.Sleep(3000);
                    return Upload(list);
                }

            }
        }

        #region[统计模型]
        /// <summary>
        /// Property names here have no JsonProperty attributes, so they are sent exactly as
        /// written.
        /// </summary>
        public class InnerUploadJson
        {
            public string operationSystemInfo { get; set; }
            public string machineInfo { get; set; }
            public List<UserStatisticsInfo> list { get; set; }
            public List<PageCount> pageCount { get; set; }
            public List<TerminalLinkInfo> terminalLinkInfo { get; set; }
            public string operationSystemsType { get; set; }
            public string cpuInfo { get; set; }
            public string memory { get; set; }
            public string terminalVersion { get; set; }
            public int loginSource { get; set; }
            public int loginTaking { get; set; }
            public double useTaking { get; set; }
        }
        public class ModuleStatModel
        {
            //用户id
            public string UserId { get; set; }
            private List<UserStatisticsInfo> _StatisticsInfoList;
            public List<UserStatisticsInfo> StatisticsInfoList
            {
                // Created lazily so the list is never null, even when JSON read back from a file
                // has no such field.
                get { return _StatisticsInfoList ?? (_StatisticsInfoList = new List<UserStatisticsInfo>()); }
                set { _StatisticsInfoList = value; }
            }
        }

        public class UserStatisticsInfo
        {
            /// <summary>
            /// Only the four identity strings start empty; ClassType, ClassId and CourseNum stay
            /// null until Behavior or Merge sets them.
            /// </summary>
            public UserStatisticsInfo()
            {
                PlatformCode = OrgId = UserName = UserId = string.Empty;
            }

            /// <summary>
            /// These JSON names are used both in the upload and in the local Module.dat and
            /// Module.bak files, since the same class is serialized in both places.
            /// </summary>
            [JsonProperty("widgetId")]
            public int WidgetId { get; set; }
            [JsonProperty("useCount")]
            public int Count { get; set; }
            [JsonProperty("useTime")]
            public int Duration { get; set; }
            /// <summary>
            /// This property has no JsonProperty attribute, so it is written under its own name;
            /// Merge uses it to keep the latest time.
            /// </summary>
            public DateTime LastUpdateTime { get; set; }

            [JsonProperty("userId")]
            public string UserId { get; set; }
            [JsonProperty("userName")]
            public string UserName { get; set; }
            [JsonProperty("platformCode")]
            public string PlatformCode { get; set; }
            [JsonProperty("orgId")]
            public string OrgId { get; set; }
            [JsonProperty("classType")]
            public string ClassType { get; set; }
            [JsonProperty("classId")]
            public string ClassId { get; set; }
            [JsonProperty("courseNum")]
            public string CourseNum { get; set; }
        }
        //课堂行为记录（只有名片夹、纸质黑板、智能笔、智能平板、课堂遥控器（默认4个）这5个数据需要统计）
        public class TerminalLinkInfo
        {
            //1.智能终端类型：智能平板 2.纸质黑板 3. 智能笔 4.名片夹 5.课堂遥控器
            [JsonProperty("terminalType")]
            public int TerminalType { get; set; }
            /// <summary>
            /// The course id is sent under the name courseNum, as in UserStatisticsInfo.
            /// </summary>
            [JsonProperty("courseNum")]
            public string CourseId { get; set; }
            [JsonProperty("linkNum")]
            public int LinkNum { get; set; }

            [JsonProperty("orgId")]
            public string OrgId { get; set; }
            [JsonProperty("userId")]
            public string UserId { get; set; }
            [JsonProperty("platformCode")]
            public string PlatformCode { get; set; }
            [JsonProperty("classType")]
            public string ClassType { get; set; }
            [JsonProperty("classId")]
            public string ClassId { get; set; }

        }
        //课件行为记录（PPT 和 资源这两个数据需要统计）
        public class PageCount
        {
            // 1.ppt资源 2.教育资源
            [JsonProperty("type")]
            public int Type { get; set; }

            /// <summary>
            /// Uses the same courseNum name as the other records so that pages match usage entries
            /// on the wire.
            /// </summary>
            [JsonProperty("courseNum")]
            public string CourseId { get; set; }
            [JsonProperty("pageNum")]
            public int PageNum { get; set; }

            [JsonProperty("orgId")]
            public string OrgId { get; set; }
            [JsonProperty("userId")]
            public string UserId { get; set; }
            [JsonProperty("platformCode")]
            public string PlatformCode { get; set; }
            [JsonProperty("classType")]
            public string ClassType { get; set; }
            [JsonProperty("classId")]
            public string ClassId { get; set; }

        }
        #endregion

        #region[上传数据]
        /// <summary>
        /// 获取cpu信息
        /// </summary>
        /// <returns></returns>
        private string GetCpuInfo()
        {
            try
            {
                // Returns the first processor whose Name and CurrentClockSpeed both read, for
                // example "Name,3400 Mhz,"; a processor that throws is skipped, and the fallback
                // text is used when none succeeds.
                ManagementObjectSearcher mos = new ManagementObjectSearcher("root\\CIMV2",
                    $"SELECT * FROM Win32_Processor");
                foreach (ManagementObject mo in mos.Get())
                {
                    try
                    {
                        return mo.GetPropertyValue("Name").ToString() + "," +
                               mo.GetPropertyValue("CurrentClockSpeed").ToString() + " Mhz,";
                    }
                    catch
                    {
                    }

                }
                return "未知";
            }
            catch (Exception ex)
            {
                Logger.Log.Error("获取cpu型号错误：", ex);
                return "未知";
            }

        }
        /// <summary>
        /// 获取内存大小
        /// </summary>
        /// <returns></returns>
        private string GetMemoryInfo()
        {
            try
            {
                ManagementObjectSearcher objMOS = new ManagementObjectSearcher();
                // Reads only the Capacity property of each physical memory module; values are
                // bytes.
                objMOS.Query = new SelectQuery("Win32_PhysicalMemory ", "", new string[] { "Capacity" });
                ManagementObjectCollection MOC = objMOS.Get();

                var iter = MOC.GetEnumerator();
                long lCapacity = 0;
                while (iter.MoveNext())
                {
                    var mo = (ManagementBaseObject)iter.Current;
                    // Modules with no Capacity are skipped, but a value that fails to parse makes
                    // the whole result the fallback text.
                    if (mo.Properties["Capacity"].Value != null)
                    {
                        try
                        {
                            lCapacity += long.Parse(mo.Properties["Capacity"].Value.ToString());
                        }
                        catch
                        {
                            return "未知";
                        }
                    }
                }
                // Integer division to MB: two 8 GiB modules give 17179869184 bytes, which is
                // 16384MB.
                return lCapacity / 1024 / 1024 + "MB";
            }
            catch (Exception ex)
            {
                Logger.Log.Error("获取内存大小错误：", ex);
                return "未知";
            }

        }
        #endregion


        #region[合并终端接入（极致粗暴）]
        /// <summary>
        /// 获取课堂行为记录，（只有名片夹、纸质黑板、智能笔、智能平板、课堂遥控器（默认4个）这5个数据需要统计）
        /// </summary>
        /// <returns></returns>
        private List<TerminalLinkInfo> GetTerminalLinkInfo(User user)
        {
            // Builds one record for each terminal type 1 to 5, always in this order and always
            // five, even when a count is 0.
            var list = new List<TerminalLinkInfo>();
            var infoPad = new TerminalLinkInfo()
            {
                TerminalType = 1,
                //智能平板可能有多组在一起的数据（合并的时候，并接入关系会拿到平板 的最大值）eg: 1+1   2+2 3+3
                LinkNum = _StudentPadCounts.Count > 0 ? _StudentPadCounts.Max() : 0
            };
            var infoZZHB = new TerminalLinkInfo()
            {
                TerminalType = 2,
                LinkNum = _ZZBoardCounts
            };
            var infoPen = new TerminalLinkInfo()
            {
                TerminalType = 3,
                //智能笔
                LinkNum = _StudentPenCounts.Count > 0 ? _StudentPenCounts.Max() : 0
            };

            var infoCard = new TerminalLinkInfo()
            {
                TerminalType = 4,
                //名片夹中可能有点名器的数据（需要去除点名器，合并的时候，并接入关系会拿到所有点名名片夹终端）eg: 0 1234
                LinkNum = _CardCounts.Count > 0 ? _CardCounts.Max() : 0
            };

            var infoRemote = new TerminalLinkInfo()
            {
                TerminalType = 5,
                LinkNum = _RemoteCounts
            };

            list.Add(infoPad);
            list.Add(infoZZHB);
            list.Add(infoPen);
            list.Add(infoCard);
            list.Add(infoRemote);

            foreach (var infotermninal in list)
            {
                // Every record is stamped from _ufInfo, so each one carries the identity and class
                // of the most recent entry that Behavior created.
                infotermninal.UserId = _ufInfo.UserId ?? "";
                infotermninal.PlatformCode = _ufInfo.PlatformCode ?? "";
                infotermninal.OrgId = _ufInfo.OrgId ?? "";
                infotermninal.ClassId = _ufInfo.ClassId ?? "";
                infotermninal.ClassType = _ufInfo.ClassType ?? "";
                infotermninal.CourseId = _ufInfo.CourseNum ?? "";

            }
            return list;
        }
        private List<PageCount> GetMergePageCount(User user)
        {
            // Always exactly two records, PPT pages as type 1 and educational resources as type 2,
            // each stamped with the same identity as the terminal records.
            var list = new List<PageCount>();
            var infoPPT= new PageCount()
            {
                //1.ppt资源 2.教育资源
                Type=1,
                PageNum = _PPtCounts
            };
            var infoEDU = new PageCount()
            {
                Type = 2,
                PageNum = _EduCounts
            };
            list.Add(infoPPT);
            list.Add(infoEDU);
            foreach (var infotermninal in list)
            {
                infotermninal.UserId = _ufInfo.UserId ?? "";
                infotermninal.PlatformCode = _ufInfo.PlatformCode ?? "";
                infotermninal.OrgId = _ufInfo.OrgId ?? "";
                infotermninal.ClassId = _ufInfo.ClassId ?? "";
                infotermninal.ClassType = _ufInfo.ClassType ?? "";
                infotermninal.CourseId = _ufInfo.CourseNum ?? "";

            }
            return list;
        }
        #endregion

        #region[HttpHelper]
        /// <summary>
        /// Posts the body and wraps the parsed JSON response; an empty response throws
        /// NetResultException with the response text, and text that is not JSON makes JObject.Parse
        /// throw.
        /// </summary>
        private static JsonResultAgent HttpPostAgent(string Url, string postDataStr, int timeout = 10000, string contentType = "application/json;charset=utf-8")
        {
            string responseText = string.Empty;
            responseText = HttpHelper.HttpPost(Url, postDataStr, timeout, contentType, false);
            if (!string.IsNullOrEmpty(responseText))
            {
                JObject jo = JObject.Parse(responseText);
                if (jo != null)
                {
                    return new JsonResultAgent(jo, Url, postDataStr);
                }
            }
            throw new NetResultException("接口返回失败!\r\n" + responseText);
        }
        #endregion
    }
}
