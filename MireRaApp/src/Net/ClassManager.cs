/*
 * Runs one classroom session on the teacher side. Start builds interactive IDs for groups and
 * students from the current class model (or an anonymous fallback), then starts the senders, the
 * answer-card server, a multicast pulse that carries the class description, and a one-second
 * timer. Student heartbeats arriving on the pulse client join, refresh or leave a terminal's
 * online state. The timer counts down per-terminal offline and quota-release timers and raises
 * StudentOnline/StudentOffline when a terminal changes state. Any change to associations or quotas
 * rebuilds the heartbeat payload through UpdateTeacherHeartBeat. A separate three-second timer
 * watches the host IP and raises LocalNetworkStateChangedNotify.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using MireRa.Common;
using MireRa.CommonUtils;
using MireRa.Device.AnswerCard;
using MireRa.Framework;
using AppContext = MireRa.Framework.AppContext;
using MireRa.Framework.Events;
using MireRa.Interface;
using MireRa.NetTask;
using MireRa.NetTask.Protocol;
using MireRa.NetTask.RequestResponse;
using MireRa.Model;
using MireRa.ClassManager.Model;
using BelraTro.MireRa.Communication.Toolkit.NetUtilities;
using MireRa.Core;
using BelraTro.MireRa.Communication.Data.Heartbeat;
using BelraTro.MireRa.Communication.Data.Command;
using Newtonsoft.Json;
using System.Linq;
using System.Text;
using MireRa.Modules.Login;
using BelraTro.MireRa.Communication.Toolkit.Synchronization;
using BelraTro.MireRa.Communication.Toolkit.Extension;
using BelraTro.MireRa.Communication.Data;
using BelraTro.MireRa.Communication.Toolkit.Serialize;
using MireRa.RemoteControl;

namespace MireRa.Net
{
    /// <summary>
    /// 班级管理器
    /// </summary>
    public class ClassManager
    {
        /// <summary>
        /// Lazily created singleton, guarded by instanceSyncRoot. Dispose resets it to null, so the
        /// next Instance access builds a fresh manager.
        /// </summary>
        private static ClassManager _instance = null;
        private static readonly object instanceSyncRoot = new object();

        //上课类型
        BelraTro.MireRa.Communication.Data.Heartbeat.StudentJoinClassType studentJoinClassType;

        //班级终端绑定的交互号信息
        private BelraTro.MireRa.Communication.Data.TerminalInteractiveInfos terminalInteractiveInfos = new BelraTro.MireRa.Communication.Data.TerminalInteractiveInfos();

        //班级信息
        private ClassModel classModel;

        #region 教师信息
        //教师Id
        private string teacherID = "f3131d30f8b746dea1d8695a2ae2e868";
        //教师名字
        private string teacherName = "示范教师";
        //教师用户名
        private string teacherloginName = "示范教师";
        #endregion

        //班级名字
        private string className = "演示课堂";

        //同步锁
        private object syncRoot = new object();

        /// <summary>
        /// Guarded by syncRoot in Start and Stop, so each of them runs its body at most once per
        /// state change.
        /// </summary>
        private bool isStarted = false;

        //在线心跳数据
        private PulseClient pulseClientForClassOnline;

        /// <summary>
        /// Null before Start and after Stop, because StartPulse and StopPulse create and clear the
        /// underlying client.
        /// </summary>
        public PulseClient PulseClientForClassOnline
        {
            get
            {
                return this.pulseClientForClassOnline;
            }
        }

        /// <summary>
        /// 学生在线状态数据
        /// </summary>
        internal class StudentOnlineData
        {
            /// <summary>
            /// Bit flags of the terminal types currently counted online for this student. Bits are
            /// set with OR and removed with XOR by the pulse handler and the monitor.
            /// </summary>
            private BelraTro.MireRa.Communication.Data.Heartbeat.StudentTerminalType terminalTypeOnline = BelraTro.MireRa.Communication.Data.Heartbeat.StudentTerminalType.Unknown;
            private Object terminalTypeOnlineUpdateSynlock = new Object();
            /// <summary>
            /// Per terminal type, the number of monitor ticks left before that terminal is treated
            /// as offline. KeepOnline sets it to offLineTimeOut, each tick lowers it by one, and
            /// zero means offline.
            /// </summary>
            private MultiSortedList<BelraTro.MireRa.Communication.Data.Heartbeat.StudentTerminalType, int> studentTerminalOfflineDic = new MultiSortedList<BelraTro.MireRa.Communication.Data.Heartbeat.StudentTerminalType, int>();
            /// <summary>
            /// 各端是否离线计时器
            /// </summary>
            public MultiSortedList<BelraTro.MireRa.Communication.Data.Heartbeat.StudentTerminalType, int> StudentTerminalOfflineDic
            {
                get
                {
                    return this.studentTerminalOfflineDic;
                }
            }

            /// <summary>
            /// 学生在席端类型
            /// </summary>
            public BelraTro.MireRa.Communication.Data.Heartbeat.StudentTerminalType TerminalTypeOnline
            {
                get
                {
                    // Reads and writes share one lock because the pulse receive thread and the
                    // timer thread both update this value.
                    lock (this.terminalTypeOnlineUpdateSynlock)
                    {
                        return this.terminalTypeOnline;
                    }
                }
                set
                {
                    lock (this.terminalTypeOnlineUpdateSynlock)
                    {
                        this.terminalTypeOnline = value;
                    }
                }
            }

            /// <summary>
            /// Ticks left before the student's quota (terminal association) is released. Zero means
            /// no release is pending.
            /// </summary>
            private int quotaReleaseTimeout = 0;
            private Object quotaReleaseTimeoutSynLock = new Object();
            /// <summary>
            /// 配额释放超时计时器
            /// </summary>
            public int QuotaReleaseTimeout
            {
                get
                {
                    lock (this.quotaReleaseTimeoutSynLock)
                    {
                        return this.quotaReleaseTimeout;
                    }
                }
                set
                {
                    lock (this.quotaReleaseTimeoutSynLock)
                    {
                        if (value != this.quotaReleaseTimeout)
                        {
                            this.quotaReleaseTimeout = value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Interval of the online-detect timer. The countdown constants below are decremented once
        /// per tick, so 60 ticks at this interval is the offline window that the field comments
        /// count in seconds.
        /// </summary>
        private int timerInterval = 1000;

        /// <summary>
        /// 学生在线状态检测定时器
        /// </summary>
        private SingleThreadTimer timerForStudentOnlineDetect = null;

        /// <summary>
        /// 学生在线状态数据状态字典
        /// </summary>
        private Dictionary<string, StudentOnlineData> stuOnlineStatusDic = new Dictionary<string, StudentOnlineData>();

        /// <summary>
        /// Maps interactive ID (key) to student account ID (value). ActiveStudent looks up by key
        /// and ResetStudent looks up by value. Under the original protocol both sides are equal.
        /// </summary>
        private TwoOrientationDictionary<string, string> studentInteractiveIdDic = new TwoOrientationDictionary<string, string>();
        public TwoOrientationDictionary<string, string> StudentInteractiveIdDic
        {
            get
            {
                return this.studentInteractiveIdDic;
            }
        }

        /// <summary>
        /// Maps the group ID sent on the wire (key) to the group ID from the class model (value).
        /// Under the two's-complement protocol the key is a renumbered "1", "2", and so on.
        /// </summary>
        private TwoOrientationDictionary<string, string> groupIdDic = new TwoOrientationDictionary<string, string>();
        public TwoOrientationDictionary<string, string> GroupIdDic
        {
            get
            {
                return this.groupIdDic;
            }
        }

        //学生配额释放超时秒数
        private const int studentQuotaReleaseTimeOut = 60;

        //学生掉线秒数
        private const int offLineTimeOut = 60;

        #region "上课服务器完善"

        //设备特征值
        private string classInteractiveId = Guid.NewGuid().ToString();

        /// <summary>
        /// 重置指定学生（关闭重开）
        /// </summary>
        /// <param name="studentIDs">学生账号ID</param>
        public void ResetStudent(List<string> studentIDs)
        {
            // A null or empty list does nothing and does not rebuild the heartbeat.
            if (studentIDs == null || studentIDs.Count <= 0)
            {
                return;
            }

            foreach (var item in studentIDs)
            {
                if (!string.IsNullOrWhiteSpace(item))
                {
                    string interactiveId = string.Empty;

                    // Looks up the student account ID as a value to find its interactive ID.
                    // Accounts that are not in the class are skipped.
                    if (this.studentInteractiveIdDic.TryGetKey(item, out interactiveId))
                    {
                        BelraTro.MireRa.Communication.Data.TerminalInteractiveInfo terminalInteractiveInfo = this.terminalInteractiveInfos.Get(interactiveId);
                        // Only a student whose online flags equal exactly WritingClientCom is
                        // reset. A student with no terminal online, or with a mix of terminal
                        // types, is left alone.
                        if (terminalInteractiveInfo != null && terminalInteractiveInfo.TerminalTyppeOnline == BelraTro.MireRa.Communication.Data.Heartbeat.StudentTerminalType.WritingClientCom)
                        {
                            // Because the flags equal WritingClientCom here, the XOR inside
                            // ActiveStudent clears that flag to Unknown and raises StudentOffline.
                            this.ActiveStudent(interactiveId, terminalInteractiveInfo.TerminalTyppeOnline, false);
                            this.classInteractiveInfo.Reuse(interactiveId);
                            this.classInteractiveInfo.ReleaseStudentQuota(interactiveId);
                            this.studentJoinClassInfoList.ReleaseStudentQuota(interactiveId);
                            if (this.stuOnlineStatusDic.ContainsKey(interactiveId))
                            {
                                StudentOnlineData data = this.stuOnlineStatusDic[interactiveId];
                                if (data != null)
                                {
                                    // The keys are copied to a list first, because the loop writes
                                    // into the same collection while iterating.
                                    foreach (var key in data.StudentTerminalOfflineDic.KeyList.ToList())
                                    {
                                        // Zeroing every countdown makes the next KeepOnline from
                                        // any terminal type count as a fresh login, so it raises
                                        // StudentOnline again.
                                        data.StudentTerminalOfflineDic.Add(key, 0);
                                    }
                                    data.QuotaReleaseTimeout = 0;
                                    data.TerminalTypeOnline = BelraTro.MireRa.Communication.Data.Heartbeat.StudentTerminalType.Unknown;
                                }
                            }
                        }
                    }
                }
            }

            // Rebuilt once after the loop, so every released quota shows up in a single heartbeat
            // update.
            this.UpdateTeacherHeartBeat();
        }
        #endregion

        /// <summary>
        /// Protected, so outside code obtains the manager only through Instance.
        /// </summary>
        protected ClassManager()
        {

        }

        /// <summary>
        /// 课堂管理器单实例
        /// </summary>
        public static ClassManager Instance
        {
            get
            {
                // The check and the creation happen together under the lock, so two threads can't
                // each create a manager.
                lock (ClassManager.instanceSyncRoot)
                {
                    if (_instance == null)
                    {
                        _instance = new ClassManager();
                    }
                    return _instance;
                }
            }
        }

        /// <summary>
        /// 学生上课类型
        /// </summary>
        public BelraTro.MireRa.Communication.Data.Heartbeat.StudentJoinClassType StudentJoinClassType
        {
            get
            {
                return this.studentJoinClassType;
            }
            set
            {
                // Only a real change persists the preference and rebuilds the heartbeat, so
                // setting the same value again sends no update.
                if (value != this.studentJoinClassType)
                {
                    this.studentJoinClassType = value;
                    //保存用户配置信息
                    NetworkSettingPreferencesConfiguration.StudentJoinClassType = this.studentJoinClassType;
                    UpdateTeacherHeartBeat();
                }
            }
        }

        /// <summary>
        /// Exposes the live collection that ConfigClass fills with one entry per student. Entries
        /// hold each student's online terminal flags.
        /// </summary>
        public BelraTro.MireRa.Communication.Data.TerminalInteractiveInfos TerminalInteractiveInfos
        {
            get { return this.terminalInteractiveInfos; }
        }

        /// <summary>
        /// 启动
        /// </summary>
        public void Start()
        {
            // A second Start while running returns at once. Stop takes the same lock, so the two
            // never interleave.
            lock (this.syncRoot)
            {
                if (this.isStarted)
                {
                    return;
                }

                // Must run first: it fills the ID maps, the join list and
                // terminalInteractiveInfos, which StartTimers and the heartbeat build depend on.
                this.ConfigClass(ClassModel.CurrentClass);

                // Sets the field directly instead of the property, so the preference is not
                // written back and no heartbeat is built before the pulse client exists.
                this.studentJoinClassType = NetworkSettingPreferencesConfiguration.StudentJoinClassType;

                // StartTimers creates one online-state entry for each student that ConfigClass
                // placed in terminalInteractiveInfos.
                this.StartTimers();

                BoardSender.Instance.Start();

                //启动udp数据发送服务器
                UdpCommandSender.Instance.TeacherCommandData.InteractiveId = this.classInteractiveId = Guid.NewGuid().ToString();
                // Just before this, a new classInteractiveId is generated and given to the command
                // sender. The heartbeat built afterwards carries the same value, so each Start
                // gets a new class identity.
                UdpCommandSender.Instance.Start(NetAddress.CommandGroupIp, NetAddress.CommandGroupPort, 1000);

                // Stop removes this handler, so a restart does not register it twice.
                AnswerCardServer.GetInstance().DeviceArrived += new EventHandler<CardReceiverEventArgs>(ClassManager_DeviceArrived);
                AnswerCardServer.GetInstance().Start();
                AnswerCardServer.GetInstance().EnableMatch(false);

                this.StartClassDetailInfoServer();

                // StartPulse has to come before UpdateTeacherHeartBeat. That method returns at
                // once while the pulse client is null, and it reads the client's listen port into
                // the payload.
                this.StartPulse();
                this.UpdateTeacherHeartBeat();
                this.StartClassInfoUnicastResponse();

                // Set last, so PostBoard refuses data until every service above has started.
                this.isStarted = true;
            }
        }

        /// <summary>
        /// 配置班级,Start方法之前调用
        /// </summary>
        /// <param name="classModel"></param>
        private void ConfigClass(ClassModel classModel)
        {
            // Uses the supplied class only when it has a teacher and a subject. Anything else
            // falls back to an anonymous public class with no groups.
            if (classModel != null && classModel.Teacher != null && classModel.Subject != null)
            {
                this.classModel = classModel;
            }
            else
            {
                //通过用户名、班级名称、学科信息检索班级信息数据并加载后直接启动
                this.teacherID = "f3131d30f8b746dea1d8695a2ae2e868";
                this.teacherName = "匿名登录用户";
                this.teacherloginName = "匿名登录用户";

                this.className = "匿名登录班级";

                // The fallback class is built from the teacher and class name fields assigned just
                // above, with a fixed subject.
                this.classModel = new ClassModel(new TeacherModel(this.teacherID, this.teacherName, this.teacherloginName), this.className, ClassType.Public, new SubjectModel()
                {
                    Id = "jcsub99",
                    FullName = "公开课"
                });

                this.classModel.Groups.Clear();
                // Publishes the fallback as the current class and rebinds the parameter, so the
                // code below works from the same model.
                ClassModel.CurrentClass = this.classModel;
                classModel = this.classModel;
            }

            // Builds the group and student interactive structure from the class groups. The ID
            // maps, join list and terminal list below are all derived from it.
            this.classInteractiveInfo = ClassManagerHelper.FromClassGroups(classModel.Groups);

            // The compact protocol replaces IDs with small numbers. Groups are numbered from 1 as
            // a byte and students from 1 as a ushort across all groups. For example, groups of 3
            // and 2 students become groups "1" and "2" and students "1" to "5".
            if (AppConfig.CommunicationProtocolVersion == CommunicationProtocolVersion.TwosComplementVersion)
            {
            #region "交互号调整"
                //交互号转换
                byte groupInteractiveId = 1;
                ushort studentInteractiveId = 1;
                // Null groups are skipped and don't use up a number.
                foreach (var groupInteractiveInfo in this.classInteractiveInfo)
                {
                    if (groupInteractiveInfo != null)
                    {
                        string groupId = groupInteractiveId.ToString();

                        // Records the wire ID against the original group ID before the original is
                        // overwritten on the next line.
                        this.groupIdDic.Add(groupId, groupInteractiveInfo.GroupId);
                        groupInteractiveInfo.GroupId = groupId;
                        groupInteractiveId++;

                        if (groupInteractiveInfo.Students != null)
                        {
                            foreach (var studentInteractiveInfo in groupInteractiveInfo.Students)
                            {
                                string stuInteractiveId = studentInteractiveId.ToString();

                                // Same idea for students: the wire ID maps to the account ID, and
                                // the wire ID replaces it in the structure.
                                this.studentInteractiveIdDic.Add(stuInteractiveId, studentInteractiveInfo.StudentId);
                                studentInteractiveInfo.StudentId = stuInteractiveId;
                                studentInteractiveId++;
                            }
                        }
                    }
                }

            #endregion
            }
            else if (AppConfig.CommunicationProtocolVersion == CommunicationProtocolVersion.OriginalVersion)
            {
                // The original protocol keeps IDs unchanged and maps each one to itself, so
                // lookups work the same way under both protocols.
                foreach (var groupInteractiveInfo in this.classInteractiveInfo)
                {
                    if (groupInteractiveInfo != null)
                    {
                        this.groupIdDic.Add(groupInteractiveInfo.GroupId, groupInteractiveInfo.GroupId);

                        if (groupInteractiveInfo.Students != null)
                        {
                            foreach (var studentInteractiveInfo in groupInteractiveInfo.Students)
                            {
                                this.studentInteractiveIdDic.Add(studentInteractiveInfo.StudentId, studentInteractiveInfo.StudentId);
                            }
                        }
                    }
                }
            }

            // Built after renumbering, so each StudentJoinClassInfo carries the wire IDs used by
            // heartbeats and quota calls.
            this.studentJoinClassInfoList = new StudentJoinClassInfoList();

            foreach (var groupInteractiveInfo in this.classInteractiveInfo)
            {
                if (groupInteractiveInfo != null && groupInteractiveInfo.Students != null)
                {
                    foreach (var studentInteractiveInfo in groupInteractiveInfo.Students)
                    {
                        this.studentJoinClassInfoList.Add(new StudentJoinClassInfo()
                        {
                            StudentId = studentInteractiveInfo.StudentId,
                            StudentName = studentInteractiveInfo.StudentName,
                            AssociatedTerminalId = studentInteractiveInfo.AssociatedTerminalId,
                            GroupId = groupInteractiveInfo.GroupId,
                            GroupName = groupInteractiveInfo.GroupName
                        });
                    }
                }
            }

            // Cleared and refilled, one Unknown entry per student. InteractiveID is the wire
            // student ID.
            this.terminalInteractiveInfos.Clear();

            foreach (var studentJoinClassInfo in this.studentJoinClassInfoList)
            {
                // TerminalTyppeOnline starts at Unknown, so the first flag set by ActiveStudent
                // comes from the OR alone.
                this.terminalInteractiveInfos.Add(new BelraTro.MireRa.Communication.Data.TerminalInteractiveInfo()
                {
                    InteractiveID = studentJoinClassInfo.StudentId,
                    TerminalTyppeOnline = BelraTro.MireRa.Communication.Data.Heartbeat.StudentTerminalType.Unknown
                });
            }
        }

        /// <summary>
        /// Runs when a card receiver device appears. It records the rescan for statistics, then
        /// installs every student's answer-card number on the device.
        /// </summary>
        private void ClassManager_DeviceArrived(object sender, CardReceiverEventArgs e)
        {
            ModuleStatisticsEvent moduleStatisticsEvent = AppContext.EventFacade.GetEvent<ModuleStatisticsEvent>();
            if (moduleStatisticsEvent != null)
            {
                moduleStatisticsEvent.Behavior(ICModuleEnum.RescanningAnswerCard);
            }
            // When the batch install reports failure, card acceptance is switched off instead of
            // leaving a partly installed device accepting answers.
            if (!AnswerCardServer.GetInstance().BatchInstallAccept(this.ForeachStudent()))
            {
                AnswerCardServer.GetInstance().TurnOffAccept();
            }
        }

        /// <summary>
        /// Lazy iterator: the class model's students are read only when BatchInstallAccept
        /// enumerates it.
        /// </summary>
        private IEnumerable<long> ForeachStudent()
        {
            foreach (StudentModel stu in classModel.StudentCollectionModel.StudentInfo)
            {
                yield return stu.AnswerCardNumber;
            }
        }

        /// <summary>
        /// 停止
        /// </summary>
        public void Stop(bool isNeedSendQuitClassCmd = false)
        {
            // Runs at most once per Start, because the flag is cleared at once under syncRoot.
            lock (this.syncRoot)
            {
                if (!this.isStarted)
                {
                    return;
                }

                // Cleared before teardown, so PostBoard rejects data during shutdown.
                this.isStarted = false;

                this.StopClassDetailInfoServer();
                this.StopClassInfoUnicastResponse();


                Logger.Log.Info("Stop BoardSender");
                BoardSender.Instance.Stop(true);

                Logger.Log.Info("Stop HeatBit");
                this.StopTimers();

                Logger.Log.Info("Stop Pulse");
                this.StopPulse();

                if (isNeedSendQuitClassCmd)
                {
                    // The end-class notice goes out as two commands to all terminals. The first
                    // carries an EndClass sub-command, and the second uses the EndClassCommand
                    // header.
                    MutexInteractiveCommand mutexInteractiveCommand = new MutexInteractiveCommand()
                    {
                        CommandHeader = MutexInteractiveStatus.NoStatus,
                        CommandTargetType = CommandTargetType.All,
                        CommandContent = new ClassOperCommandParams()
                        {
                            ClassRoomOperSubCommand = ClassRoomOper.EndClass
                        }
                    };
                    // These sends must happen before UdpCommandSender.Instance.Stop below, which
                    // ends the sender.
                    UdpCommandSender.Instance.Send(mutexInteractiveCommand, 1000, 100);

                    UdpCommandSender.Instance.Send(new MutexInteractiveCommand()
                    {
                        CommandHeader = MutexInteractiveStatus.EndClassCommand,//发送结束班级命令
                        CommandTargetType = CommandTargetType.All
                    });
                }
                // Always stopped, whether or not the quit commands were sent.
                UdpCommandSender.Instance.Stop();

                AnswerCardServer.GetInstance().Stop();
                AnswerCardServer.GetInstance().DeviceArrived -= this.ClassManager_DeviceArrived;

                Logger.Log.Info("Stop FileSender");
                // Only the file sender that matches the configured protocol version is shut down.
                if (MireRa.Core.AppConfig.CommunicationProtocolVersion == BelraTro.MireRa.Communication.Data.CommunicationProtocolVersion.OriginalVersion)
                {
                    FileSender.Instance.Stop();
                }
                else if (MireRa.Core.AppConfig.CommunicationProtocolVersion == BelraTro.MireRa.Communication.Data.CommunicationProtocolVersion.TwosComplementVersion)
                {
                    NewFileSender.DisposeEx();
                }
            }
        }

        /// <summary>
        /// Static teardown of the whole session. It disposes the feature clients, stops the
        /// singleton (sending the end-class commands) and its network monitor, clears it, and then
        /// disposes the UDP sender.
        /// </summary>
        public static void Dispose()
        {
            ExamClient.Dispose();
            InteractiveExamClient.Dispose();
            BoardSender.Dispose();
            ClassAnswerAllVoteClient.Dispose();
            ClassAnswerUniqueVoteClient.Dispose();
            if (MireRa.Core.AppConfig.CommunicationProtocolVersion == CommunicationProtocolVersion.OriginalVersion)
            {
                FileSender.Dispose();
            }
            else if (MireRa.Core.AppConfig.CommunicationProtocolVersion == CommunicationProtocolVersion.TwosComplementVersion)
            {
                NewFileSender.DisposeEx();
            }
            StudentScreenMonitor.Dispose();
            StudentShower.Dispose();
            NewStudentShower.Dispose();
            TeacherShower.Dispose();
            WritingCollector.Dispose();
            MessageClient.Dispose();
            PickStudentClient.Dispose();
            // Stop(true) runs here while UdpCommandSender is still alive, since it sends through
            // it. UdpCommandSender is disposed only afterwards.
            lock (ClassManager.instanceSyncRoot)
            {
                if (_instance != null)
                {
                    _instance.Stop(true);
                    _instance.StopLocalNetMonitor();
                }
                _instance = null;
            }
            UdpCommandSender.Dispose();
            Logger.Log.Info("关闭WIFI热点");
            // The hotspot is closed on a thread-pool thread, so Dispose returns without waiting
            // for it.
            ThreadPool.QueueUserWorkItem(o =>
            {
                WiFiHotspot.CloseWiFiHotspot();
                WiFiHotspot.IsOpenWifiHotspot = false;
            });
        }

        /// <summary>
        /// 发布板书数据
        /// </summary>
        /// <param name="boardData"></param>
        /// <returns></returns>
        public int PostBoard(byte[] boardData, string bgColor = null, bool isUnlockScreen = false)
        {
            // Returns -1 before Start or after Stop, and also for null or empty data. Otherwise it
            // returns whatever BoardSender.PostData returns for a full-page post.
            if (!this.isStarted)
            {
                return -1;
            }

            if (boardData == null || boardData.Length == 0)
            {
                return -1;
            }

            return BoardSender.Instance.PostData(boardData, BoardType.FullPage, bgColor, isUnlockScreen);
        }

        /// <summary>
        /// 获取上课的Json命令内容
        /// </summary>
        /// <returns></returns>
        private ClassBasicInfoCommandData GetJoinClassCmd(StudentJoinClassType joinClassType, TernimalGetInfoType ternimalGetInfoType)
        {
            // Returns null unless the class model has a teacher, a subject and groups. Callers
            // then serialize that null.
            ClassBasicInfoCommandData commandData = null;
            if (this.classModel != null && this.classModel.Teacher != null && this.classModel.Subject != null && this.classModel.Groups != null)
            {
                // The ports stay 0 when the mobile platform is not started or when reading its
                // ports throws. The exception is logged and the command is still built.
                ushort teacherRCListenPort = 0;
                ushort teacherSFListenPort = 0;
                try
                {
                    teacherRCListenPort = MobilePlatformController.Instance.IsStart ? MobilePlatformController.Instance.ListenerPort : (ushort)0;
                    teacherSFListenPort = MobilePlatformController.Instance.IsStart ? MobilePlatformController.Instance.StandFileListenerPort : (ushort)0;
                }
                catch (Exception e)
                {
                    Logger.Log.Error("无法获取移动讲台监听端口,异常信息如下:" + e.ToString());
                }
                commandData = new ClassBasicInfoCommandData()
                {
                    StudentJoinClassType = joinClassType,
                    TeacherSoftwareVersion = AppConfig.SoftwareVersion,
                    InteractiveId = this.classInteractiveId,
                    ClassId = this.classModel.ClassID,
                    ClassName = this.classModel.ClassName,
                    TeacherId = this.classModel.Teacher.Id,
                    TeacherName = this.classModel.Teacher.Name,
                    SubjectId = this.classModel.Subject.Id,
                    SubjectFullName = this.classModel.Subject.FullName,
                    ChapterName = this.classModel.ChapterName,
                    CommandGroupIp = NetAddress.CommandGroupIp,
                    ComandGroupPort = NetAddress.CommandGroupPort,
                    TernimalHeartBeatListenPort = this.pulseClientForClassOnline == null ? (ushort)0 : this.pulseClientForClassOnline.ListenPort,
                    RemoteControlCommandListenPort = teacherRCListenPort,
                    ReservedListenPort1 = teacherSFListenPort
                };
                commandData.IsAuthorized = AppConfig.IsActive;
                // Clamps a negative configured maximum to 0 before the uint cast, so -5 becomes 0
                // instead of a huge unsigned value.
                commandData.MaxClientCount = (uint)Math.Max(AppConfig.MaxClientCount, 0);
                commandData.TeacherLoginType = MireRa.App.IsLogin ? LoginType.Old : LoginType.New;
                // SendImmediately puts the full student list in the payload. Compress sends only
                // the port of the class detail server, and terminals fetch the list from there.
                if (ternimalGetInfoType == TernimalGetInfoType.SendImmediately)
                {
                    commandData.StudentList = this.studentJoinClassInfoList;
                    commandData.TernimalGetClassDetailInfoType = TernimalGetInfoType.SendImmediately;
                }
                else if (ternimalGetInfoType == TernimalGetInfoType.Compress)
                {
                    // Compress requires the detail server to be running. Otherwise
                    // ClassDetailInfoServerEp is null and reading Port fails.
                    commandData.TernimalRequestClassDetailInfoPort = (ushort)ClassDetailInfoServerEp.Port;
                    commandData.TernimalGetClassDetailInfoType = TernimalGetInfoType.Compress;
                }
                commandData.ClassInteractiveInfo = this.classInteractiveInfo;
            }

            return commandData;
        }

        object updateTeacherHeartBeatSynLock = new object();
        /// <summary>
        /// 更新教师在线心跳信息
        /// </summary>
        private void UpdateTeacherHeartBeat()
        {
            // Does nothing before StartPulse or after StopPulse, because the payload only lives
            // inside the pulse client.
            if (this.pulseClientForClassOnline == null)
            {
                return;
            }

            // Rebuilds can come from the property setter, the pulse receive thread and the monitor
            // timer. The lock keeps them from interleaving on SetPulseInfo.
            lock (updateTeacherHeartBeatSynLock)
            {
                var lstJoinClassType = this.StudentJoinClassType;
                ClassBasicInfoCommandData cmdData = this.GetJoinClassCmd(lstJoinClassType, TernimalGetInfoType.SendImmediately);
                byte[] bytesData = null;
                // The original protocol sends the command as JSON encoded in GB2312.
                if (AppConfig.CommunicationProtocolVersion == CommunicationProtocolVersion.OriginalVersion)
                {
                    string jsonJoinClassCmdData = JsonHelper.Serialize(cmdData);
                    bytesData = Encoding.GetEncoding("GB2312").GetBytes(jsonJoinClassCmdData);
                }
                else if (AppConfig.CommunicationProtocolVersion == CommunicationProtocolVersion.TwosComplementVersion)
                {
                    //将数据压缩加入版本处理
                    byte[] versionBytes = BitConverter.GetBytes((ulong)AppConfig.CommunicationProtocolVersion);
                    // The compact protocol serializes with protobuf and gzips the result. Extend
                    // then combines it with the 8 bytes of the protocol version as a ulong in
                    // machine byte order.
                    byte[] compressBytes = ProtobufSerializer.Serialize<ClassBasicInfoCommandData>(cmdData).GZipCompress2M();
                    bytesData = compressBytes.Extend(-1, versionBytes);
                }
                byte[] pulseData2 = null;

                // The second pulse slot is always set to null here.
                pulseClientForClassOnline.SetPulseInfo(bytesData, pulseData2);
            }
        }

        /// <summary>
        /// 指定设备进入答题状态
        /// </summary>
        /// <param name="interactiveId"></param>
        private void ActiveStudent(string interactiveId, BelraTro.MireRa.Communication.Data.Heartbeat.StudentTerminalType studentTerminalType, bool isActive, bool isInstallBackgroundService = false)
        {
            // Does nothing for an interactive ID that is not in terminalInteractiveInfos.
            BelraTro.MireRa.Communication.Data.TerminalInteractiveInfo terminalInteractiveInfo = terminalInteractiveInfos.Get(interactiveId);
            if (terminalInteractiveInfo == null)
            {
                return;
            }

            // Going online ORs in the terminal type's flag.
            if (isActive)
            {
                terminalInteractiveInfo.TerminalTyppeOnline |= studentTerminalType;
            }
            else
            {
                // Going offline flips the flag with XOR. Each caller invokes this only when that
                // terminal was counted online, so the flip clears the bit.
                terminalInteractiveInfo.TerminalTyppeOnline ^= studentTerminalType;
            }

            string studentId = String.Empty;
            // Wire ID to account ID. Without a mapping the flags are still updated, but no UI
            // change or event follows.
            if (!this.studentInteractiveIdDic.TryGetValue(interactiveId, out studentId))
            {
                return;
            }

            // The student model is updated on the WPF dispatcher thread and asynchronously. The
            // lambda reads the flags when it runs, so it may see later changes.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (ClassModel.CurrentClass != null && ClassModel.CurrentClass.StudentCollectionModel != null)
                {
                    StudentModel student = ClassModel.CurrentClass.StudentCollectionModel.GetStudent(studentId);
                    if (student != null)
                    {
                        student.TerminalTyppeOnline = terminalInteractiveInfo.TerminalTyppeOnline;
                        student.IsActived = isActive;
                        student.InstalledService = isInstallBackgroundService;
                    }
                }
            }));

            // Events carry the student account ID, not the wire ID. They are raised on the calling
            // thread and may fire before the dispatcher update has run.
            StudentEventArgs studentEventArgs = new StudentEventArgs(studentId);

            if (isActive)
            {
                OnStudentOnline(studentEventArgs);
            }
            else
            {
                OnStudentOffline(studentEventArgs);
            }
        }

        /// <summary>
        /// 刷新在线课堂信息
        /// </summary>
        public void RefreshTeacherHeartBeat()
        {
            this.UpdateTeacherHeartBeat();
        }

        //************消息响应相关***********start
        private ClassInfoUnicastResponsor classInfoUnicastResponsor = null;

        /// <summary>
        /// 启动课堂信息响应器
        /// </summary>
        private void StartClassInfoUnicastResponse()
        {
            // Created once. Its only job is to answer a request with the current heartbeat bytes.
            if (this.classInfoUnicastResponsor == null)
            {
                this.classInfoUnicastResponsor = new ClassInfoUnicastResponsor(NetAddress.MobileIp, NetAddress.MobilePort);
                this.classInfoUnicastResponsor.GetTeacherHeartbeatInfo += ClassInfoUnicastResponsor_GetTeacherHeartbeatInfo;
            }
        }

        /// <summary>
        /// 关闭课堂信息响应器
        /// </summary>
        private void StopClassInfoUnicastResponse()
        {
            if (this.classInfoUnicastResponsor != null)
            {
                this.classInfoUnicastResponsor.GetTeacherHeartbeatInfo -= ClassInfoUnicastResponsor_GetTeacherHeartbeatInfo;
                this.classInfoUnicastResponsor.Dispose();
                this.classInfoUnicastResponsor = null;
            }
        }

        /// <summary>
        /// 获取教师心跳信息
        /// </summary>
        /// <returns></returns>
        private byte[] ClassInfoUnicastResponsor_GetTeacherHeartbeatInfo()
        {
            // Returns the exact bytes last set by UpdateTeacherHeartBeat, or null while no pulse
            // client exists.
            if (this.pulseClientForClassOnline != null && this.pulseClientForClassOnline.PulseInfo != null)
            {
                return this.pulseClientForClassOnline.PulseInfo;
            }
            return null;
        }
        //************消息响应相关***********end

        //************教师上课广播相关***********start
        /// <summary>
        /// 启动课堂信息脉动服务器
        /// </summary>
        private void StartPulse()
        {
            // The client multicasts the class payload at the configured interval and also receives
            // terminal heartbeats through PulseReceived.
            if (this.pulseClientForClassOnline == null)
            {
                this.pulseClientForClassOnline = new PulseClient(NetAddress.AInitialGroupIp, NetAddress.AInitialGroupPort);
                this.pulseClientForClassOnline.PulseDataSended += PulseClientForClassOnline_PulseDataSended;
                this.pulseClientForClassOnline.SendInterval = 1000;
                // Starts with an empty payload. UpdateTeacherHeartBeat fills it right after, in
                // Start.
                this.pulseClientForClassOnline.SetPulseInfo(null, null);
                this.pulseClientForClassOnline.PulseReceived += this.OnTernimalPulseRecieved;
                this.pulseClientForClassOnline.Start();
            }
        }

        /// <summary>
        /// After each send, publishes a JSON tuple of the payload, the host IP in use and the local
        /// port for other modules.
        /// </summary>
        void PulseClientForClassOnline_PulseDataSended(byte[] pulseData1, byte[] pulseData2, ushort localPort)
        {
            TeacherHeartbeatDataEvent teacherHeartbeatDataEvent = AppContext.EventFacade.GetEvent<TeacherHeartbeatDataEvent>();
            if (teacherHeartbeatDataEvent != null)
            {
                Tuple<byte[], string, ushort> arg = new Tuple<byte[], string, ushort>(pulseData1, GlobalNetworkParameter.HostIpInUse, localPort);
                teacherHeartbeatDataEvent.Publish(JsonHelper.Serialize(arg));
            }
        }

        /// <summary>
        /// 停止课堂信息心跳服务器
        /// </summary>
        private void StopPulse()
        {
            // Unsubscribes before stopping, so no handler runs on a stopped client, and clears the
            // field so UpdateTeacherHeartBeat becomes a no-op.
            if (this.pulseClientForClassOnline != null)
            {
                this.pulseClientForClassOnline.PulseDataSended -= PulseClientForClassOnline_PulseDataSended;
                this.pulseClientForClassOnline.PulseReceived -= this.OnTernimalPulseRecieved;
                this.pulseClientForClassOnline.Stop();
                this.pulseClientForClassOnline = null;
            }
        }

        #region UDP数据过滤
        /// <summary>
        /// 终端在线心跳包接收处理程序
        /// </summary>
        /// <param name="data"></param>
        /// <param name="e"></param>
        private void OnTernimalPulseRecieved(byte[] data, IPEndPoint e)
        {
            // Heartbeats are UTF-8 JSON. Empty packets are ignored.
            string pulseString = System.Text.Encoding.UTF8.GetString(data);

            if (pulseString == null || pulseString.Length <= 0)
            {
                return;
            }

            TerminalCommandDataBase cmdData = null;
            try
            {
                // Malformed JSON is logged and the packet dropped. It does not reach the
                // online-state logic.
                cmdData = JsonHelper.DeSerialize<TerminalCommandDataBase>(pulseString);
            }
            catch (Exception e1)
            {
                cmdData = null;
                Logger.Log.Error(string.Format("ClassManager->OnTernimalPulseRecieved Json Parse Error, JsonString {0}", pulseString), e1);
            }

            if (cmdData == null)
            {
                return;
            }

            TerminalType terminalType = cmdData.TerminalType;
            object paramsObj = cmdData.Params;
            // Only heartbeats from student terminals are handled. All other terminal types are
            // ignored.
            if (terminalType == TerminalType.Student)
            {
                StudentClassOperCommand studentClassOperCommand = StudentClassOperCommand.Unknown;
                string studentId = null;
                StudentTerminalType studentTerminalType = StudentTerminalType.WritingClientCom;
                string terminalId = null;//学生终端机的唯一标示
                bool isHandup = false;
                bool isNoInstallBackgroundService = false;

                // The anonymous object serves as a template for deserializing Params. Its defaults
                // are the Unknown command and WritingClientCom.
                var anonymousClass = new { studentId = studentId, studentTerminalType = studentTerminalType, studentClassOperCommand = studentClassOperCommand, terminalId = terminalId, isHandup = isHandup, isNoInstallBackgroundService = isNoInstallBackgroundService };
                var result = anonymousClass;
                try
                {
                    // Any failure here, including a null Params, is swallowed. studentId stays
                    // null and the packet is dropped below.
                    result = JsonHelper.DeSerializeAnonymousType(paramsObj.ToString(), anonymousClass);
                    if (result != null)
                    {
                        studentId = result.studentId;
                        // Unknown or lower terminal types are treated as WritingClientCom, so
                        // every heartbeat maps to a real flag bit.
                        if (result.studentTerminalType > StudentTerminalType.Unknown)
                        {
                            studentTerminalType = result.studentTerminalType;
                        }
                        else
                        {
                            studentTerminalType = StudentTerminalType.WritingClientCom;
                        }
                        studentClassOperCommand = result.studentClassOperCommand;
                        terminalId = result.terminalId;
                        isHandup = result.isHandup;
                        isNoInstallBackgroundService = result.isNoInstallBackgroundService;
                    }
                }
                catch
                {
                }

                // The studentId here is the wire interactive ID. It keys stuOnlineStatusDic and
                // the ActiveStudent calls.
                if (String.IsNullOrWhiteSpace(studentId))
                {
                    return;
                }

                // JoinClass binds a student to a physical terminal ID. The association lock
                // serializes this against quota releases and against building the detail response.
                if (studentClassOperCommand == StudentClassOperCommand.JoinClass && !string.IsNullOrWhiteSpace(terminalId))
                {
                    lock (this.updateTerminalAssociateSynLock)
                    {
                        if (!this.studentJoinClassInfoList.StudentIsAssociatedTerminal(studentId))
                        {
                            // A student already bound is ignored. New bindings are refused once
                            // the count reaches MaxClientCount, so with a limit of 30 and 30
                            // bound, a 31st join has no effect.
                            if (this.studentJoinClassInfoList.AssociatedTerminalCount < AppConfig.MaxClientCount)
                            {
                                this.studentJoinClassInfoList.SetTerminalAssociate(studentId, terminalId);
                                this.classInteractiveInfo.SetTerminalAssociate(studentId, terminalId);
                                this.UpdateTeacherHeartBeat();

                                StudentOnlineData studentOnlineData = null;
                                if (this.stuOnlineStatusDic.TryGetValue(studentId, out studentOnlineData) && studentOnlineData != null)
                                {
                                    // Starts the quota countdown. Unless KeepOnline heartbeats
                                    // keep refreshing it, the binding is released after 60 ticks.
                                    studentOnlineData.QuotaReleaseTimeout = studentQuotaReleaseTimeOut;
                                }
                            }
                        }
                    }
                }
                else if (studentClassOperCommand == StudentClassOperCommand.KeepOnline)
                {
                    bool isStudentExist = false;
                    List<StudentInteractiveInfo> students = classInteractiveInfo.GetAllStudents();
                    // Only students whose quota is Allowed are tracked. Heartbeats from students
                    // without a granted quota are ignored.
                    if (students != null && students.FirstOrDefault<StudentInteractiveInfo>(s => s.StudentId.Equals(studentId) && s.StudentQuotaStatusType == StudentQuotaStatusType.Allowed) != null)
                    {
                        isStudentExist = true;
                    }
                    if (isStudentExist && this.stuOnlineStatusDic.ContainsKey(studentId))
                    {
                        StudentOnlineData studentOnlineData = this.stuOnlineStatusDic[studentId];
                        if (studentOnlineData != null)
                        {
                            // A countdown at zero means this terminal was offline. The first
                            // heartbeat after that marks it online and raises StudentOnline.
                            if (studentOnlineData.StudentTerminalOfflineDic[studentTerminalType] <= 0)
                            {
                                this.ActiveStudent(studentId, studentTerminalType, true, !isNoInstallBackgroundService);
                                studentOnlineData.TerminalTypeOnline |= studentTerminalType;
                            }
                            // Each KeepOnline restarts both countdowns at 60. A terminal that
                            // keeps sending stays online and keeps its quota.
                            studentOnlineData.StudentTerminalOfflineDic.Add(studentTerminalType, offLineTimeOut);
                            studentOnlineData.QuotaReleaseTimeout = studentQuotaReleaseTimeOut;
                        }
                    }
                }
                else if (studentClassOperCommand == StudentClassOperCommand.ExitClass)
                {
                    if (this.stuOnlineStatusDic.ContainsKey(studentId))
                    {
                        StudentOnlineData studentOnlineData = this.stuOnlineStatusDic[studentId];
                        if (studentOnlineData != null)
                        {
                            // Only a terminal still counted online is taken offline. A repeated
                            // ExitClass finds the countdown at 0 and changes nothing.
                            if (studentOnlineData.StudentTerminalOfflineDic[studentTerminalType] > 0)
                            {
                                this.ActiveStudent(studentId, studentTerminalType, false);
                                studentOnlineData.TerminalTypeOnline ^= studentTerminalType;
                                studentOnlineData.StudentTerminalOfflineDic.Add(studentTerminalType, 0);

                            }
                            // Once no terminal type remains online, the quota is released at once
                            // instead of waiting for the countdown, and the heartbeat is rebuilt.
                            if (studentOnlineData.TerminalTypeOnline == BelraTro.MireRa.Communication.Data.Heartbeat.StudentTerminalType.Unknown)
                            {
                                studentOnlineData.QuotaReleaseTimeout = 0;
                                lock (this.updateTerminalAssociateSynLock)
                                {
                                    this.studentJoinClassInfoList.ReleaseStudentQuota(studentId);
                                    this.classInteractiveInfo.ReleaseStudentQuota(studentId);
                                    this.UpdateTeacherHeartBeat();
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        //************教师上课广播相关***********end

        //************开启定时器监控学生在线相关***********start
        private void StartTimers()
        {
            // Created once per Start. The state dictionary is rebuilt with one entry per student
            // in terminalInteractiveInfos, keyed by wire ID.
            if (this.timerForStudentOnlineDetect == null)
            {
                this.timerForStudentOnlineDetect = new SingleThreadTimer();
                this.timerForStudentOnlineDetect.Interval = (uint)this.timerInterval;
                this.timerForStudentOnlineDetect.Elapsed += this.StudentOnlineStatusMonitor;
                this.stuOnlineStatusDic.Clear();
                // The callback returns true each time, so every entry is visited.
                this.terminalInteractiveInfos.Foreach(s =>
                {
                    this.stuOnlineStatusDic[s.InteractiveID] = new StudentOnlineData()
                    {
                        QuotaReleaseTimeout = 0,
                        TerminalTypeOnline = StudentTerminalType.Unknown
                    };
                    return true;
                });
                this.timerForStudentOnlineDetect.Start();
            }
        }

        /// <summary>
        /// Unsubscribes and stops the timer. Start creates a new one and reseeds the state.
        /// </summary>
        private void StopTimers()
        {
            if (this.timerForStudentOnlineDetect != null)
            {
                this.timerForStudentOnlineDetect.Elapsed -= this.StudentOnlineStatusMonitor;
                this.timerForStudentOnlineDetect.Stop();
                this.timerForStudentOnlineDetect = null;
            }
        }
        //************开启定时器监控学生在线相关***********end

        /// <summary>
        /// 学生在线监测 
        /// </summary>
        private void StudentOnlineStatusMonitor()
        {
            // Keys are copied first, so the loop walks a fixed list of students.
            List<string> stuKeyList = this.stuOnlineStatusDic.Keys.ToList<string>();

            if (stuKeyList == null)
            {
                return;
            }

            foreach (var key in stuKeyList)
            {
                StudentOnlineData data = null;
                if (this.stuOnlineStatusDic.TryGetValue(key, out data) && data != null)
                {
                    // Copies the terminal types because the loop writes new countdowns back into
                    // the same collection.
                    foreach (var terminalType in data.StudentTerminalOfflineDic.KeyList.ToList())
                    {
                        int remainingTime = data.StudentTerminalOfflineDic[terminalType];
                        // Zero means already offline, so only running countdowns are decremented.
                        // A countdown set to 60 by the last KeepOnline reaches 0 on the 60th tick
                        // with no new heartbeat.
                        if (remainingTime > 0)
                        {
                            --remainingTime;
                            data.StudentTerminalOfflineDic.Add(terminalType, remainingTime);

                            // When the countdown reaches zero, StudentOffline is raised and that
                            // terminal's flag is cleared from the student's online set.
                            if (remainingTime <= 0)
                            {
                                this.ActiveStudent(key, terminalType, false);
                                data.TerminalTypeOnline ^= terminalType;
                            }
                        }
                    }

                    // The quota countdown works the same way. Reaching zero releases the binding
                    // in both lists under the association lock and republishes the heartbeat.
                    int quotaReleaseTimeout = data.QuotaReleaseTimeout;
                    if (quotaReleaseTimeout > 0)
                    {
                        --quotaReleaseTimeout;
                        data.QuotaReleaseTimeout = quotaReleaseTimeout;
                        if (quotaReleaseTimeout <= 0)
                        {
                            lock (this.updateTerminalAssociateSynLock)
                            {
                                this.studentJoinClassInfoList.ReleaseStudentQuota(key);
                                this.classInteractiveInfo.ReleaseStudentQuota(key);
                                this.UpdateTeacherHeartBeat();
                            }
                        }
                    }
                }
            }
        }

        //************本机网络监控相关***********start
        #region "网络监控"
        /// <summary>
        /// 本机网络相关的服务应在本机网络状态改变（可用、不可用）是执行相应的处理
        /// </summary>
        /// <param name="changedType"></param>
        public event Action<LocalNetworkStateChangedType> LocalNetworkStateChangedNotify;

        /// <summary>
        /// 引发本机网络状态改变通知
        /// </summary>
        /// <param name="changedType"></param>
        protected void OnLocalNetworkStateChangedNotify(LocalNetworkStateChangedType changedType)
        {
            // Copies the delegate before invoking, so a handler removed on another thread between
            // check and call can't cause a null call.
            var handle = LocalNetworkStateChangedNotify;
            if (handle != null)
            {
                handle(changedType);
            }
        }

        /// <summary>
        /// Takes syncRoot, so starting the monitor does not overlap Start or Stop. It can be called
        /// independently of Start and is stopped only from Dispose.
        /// </summary>
        public void StartNetMonitor()
        {
            lock (syncRoot)
            {
                this.StartLocalNetMonitor();
            }
        }

        //监控本机IP地址变化的定时器
        SingleThreadTimer timerForHostNetworkMonitor = null;
        /// <summary>
        /// 启动本机网络监控
        /// </summary>
        private void StartLocalNetMonitor()
        {
            // Created once. It checks the host IP every 3000 interval units.
            if (this.timerForHostNetworkMonitor == null)
            {
                this.timerForHostNetworkMonitor = new SingleThreadTimer();
                this.timerForHostNetworkMonitor.Interval = 3000;
                this.timerForHostNetworkMonitor.Elapsed += this.timerForHostNetworkMonitor_Elapsed;
                this.timerForHostNetworkMonitor.Start();
            }
        }

        /// <summary>
        /// 停止本机网络监控
        /// </summary>
        private void StopLocalNetMonitor()
        {
            if (this.timerForHostNetworkMonitor != null)
            {
                this.timerForHostNetworkMonitor.Elapsed -= this.timerForHostNetworkMonitor_Elapsed;
                this.timerForHostNetworkMonitor.Stop();
                this.timerForHostNetworkMonitor = null;
            }
        }

        /// <summary>
        /// Marker value stored in HostIpInUse when no usable address is known.
        /// </summary>
        private string invalidIpAddress = "invalidIpAddress";

        //记录最近的本机网络状态
        private LocalNetworkStateChangedType currentLocalNetworkState = LocalNetworkStateChangedType.OnConnected;

        /// <summary>
        /// Each tick picks the host IP: the preferred adapter's address, otherwise the first
        /// address found, otherwise loopback (kept if it already was loopback) or the invalid
        /// marker. It raises a state change only when the IP or the connected state differs.
        /// </summary>
        private void timerForHostNetworkMonitor_Elapsed()
        {
            Dictionary<string, string> localIPAddressDic = null;
            LocalNetworkHelper.TryGetLocalIpAddressEx(out localIPAddressDic);
            if (localIPAddressDic != null)
            {
                //上次网络状态为网络未连接，则无需处理
                if (GlobalNetworkParameter.HostIpInUse.Equals(this.invalidIpAddress))
                {
                    // While the host IP is the invalid marker, every tick stops here and nothing
                    // is notified.
                    return;
                }

                // The previous IP is kept to classify the change below.
                string formerHostIp = GlobalNetworkParameter.HostIpInUse;
                if (localIPAddressDic.ContainsKey(NetworkSettingPreferencesConfiguration.NetworkCardIdPreference))
                {
                    GlobalNetworkParameter.HostIpInUse = localIPAddressDic[NetworkSettingPreferencesConfiguration.NetworkCardIdPreference];
                }
                else if (localIPAddressDic.Count > 0)
                {
                    GlobalNetworkParameter.HostIpInUse = localIPAddressDic.Values.ToList().First();
                }
                else
                {
                    // With no adapters, a loopback host stays loopback and any other host becomes
                    // the invalid marker. The code below then moves it to loopback and reports the
                    // disconnect.
                    GlobalNetworkParameter.HostIpInUse = GlobalNetworkParameter.HostIpInUse == IPAddress.Loopback.ToString() ? IPAddress.Loopback.ToString() : this.invalidIpAddress;
                }

                // Same IP and a consistent state means nothing to report. Addresses present while
                // not disconnected, or none while disconnected, both return.
                if (formerHostIp == GlobalNetworkParameter.HostIpInUse)
                {
                    if ((localIPAddressDic.Count > 0 && this.currentLocalNetworkState != LocalNetworkStateChangedType.OnDisconnected)
                        || (localIPAddressDic.Count <= 0 && this.currentLocalNetworkState == LocalNetworkStateChangedType.OnDisconnected))
                    {
                        /*值未发生变化*/
                        return;
                    }
                }

                // Losing all addresses reports OnDisconnected once, then parks the host IP on
                // loopback so later ticks stay quiet.
                if (localIPAddressDic.Count <= 0)
                {
                    if (string.IsNullOrWhiteSpace(GlobalNetworkParameter.HostIpInUse))
                    {
                        return;
                    }

                    // A host already on loopback produces no second disconnect notice.
                    if (!IPAddress.Loopback.ToString().Equals(GlobalNetworkParameter.HostIpInUse))
                    {
                        this.OnLocalNetworkStateChangedNotify(LocalNetworkStateChangedType.OnDisconnected);
                        GlobalNetworkParameter.HostIpInUse = IPAddress.Loopback.ToString();
                        this.currentLocalNetworkState = LocalNetworkStateChangedType.OnDisconnected;
                    }
                    //肯定是断网了
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(GlobalNetworkParameter.HostIpInUse))
                    {
                        return;
                    }

                    // Coming back from loopback reports OnConnected. Moving from one address to
                    // another, say from A to B, reports OnNetworkChanged.
                    LocalNetworkStateChangedType newState = LocalNetworkStateChangedType.OnConnected;

                    if (IPAddress.Loopback.ToString().Equals(formerHostIp))
                    {
                        newState = LocalNetworkStateChangedType.OnConnected;
                    }
                    else
                    {
                        newState = LocalNetworkStateChangedType.OnNetworkChanged;
                    }

                    this.OnLocalNetworkStateChangedNotify(newState);
                    this.currentLocalNetworkState = newState;
                }
            }
        }

        /// <summary>
        /// 检测本机网络状态
        /// </summary>
        /// <returns></returns>
        public LocalNetworkState CheckLocalNetworkState()
        {
            // Uses the overload that fills a plain list of IPs and returns only the state that the
            // helper computes.
            List<string> localIps = null;
            return LocalNetworkHelper.TryGetLocalIpAddressEx(out localIps);
        }
        #endregion

        #region "向Core抛出事件"

        #region 学生下线
        /// <summary>
        /// Raised from ActiveStudent when a terminal goes offline. Subscribers run on whatever
        /// thread triggered it: pulse receive, timer or caller.
        /// </summary>
        protected virtual void OnStudentOffline(StudentEventArgs e)
        {
            if (StudentOffline != null)
            {
                StudentOffline(this, e);
            }
        }
        /// <summary>
        /// 学生下线通知事件
        /// </summary>
        public event EventHandler<StudentEventArgs> StudentOffline;//学生下线通知事件
        #endregion

        #region 学生上线
        /// <summary>
        /// Raised from ActiveStudent when a terminal comes online, on the pulse receive thread.
        /// </summary>
        protected virtual void OnStudentOnline(StudentEventArgs e)
        {
            if (StudentOnline != null)
            {
                StudentOnline(this, e);
            }
        }
        /// <summary>
        /// 学生上线通知事件
        /// </summary>
        public event EventHandler<StudentEventArgs> StudentOnline;//学生上线通知事件
        #endregion

        #endregion

        private DataResponsor classDetailInfoResponsor = null;

        /// <summary>
        /// 启动班级详细信息服务器
        /// </summary>
        private void StartClassDetailInfoServer()
        {
            if (this.classDetailInfoResponsor == null)
            {
                // The detail server answers with XOR-encrypted data. Its endpoint port is
                // advertised in Compress-mode join commands.
                this.classDetailInfoResponsor = new DataResponsor(100);
                this.classDetailInfoResponsor.IsEnableEnXOREncrypt = true;
                this.classDetailInfoResponsor.DataRequested += this.ClassDetailInfoResponsor_DataRequested;
            }
        }

        /// <summary>
        /// Builds the response on request: the class interactive ID and the full student join list,
        /// as UTF-8 JSON.
        /// </summary>
        private byte[] ClassDetailInfoResponsor_DataRequested()
        {
            ClassDetailInfoCommandData classDetailInfoCommandData = null;
            // The lock covers only building the wrapper object. Serialization below reads the same
            // list object after the lock is released.
            lock (this.updateTerminalAssociateSynLock)
            {
                classDetailInfoCommandData = new ClassDetailInfoCommandData()
                {
                    InteractiveId = this.classInteractiveId,
                    StudentList = this.studentJoinClassInfoList
                };
            }
            // Unlike the heartbeat, this reply is always UTF-8 JSON, whatever the protocol
            // version.
            return Encoding.UTF8.GetBytes(JsonHelper.Serialize(classDetailInfoCommandData));
        }

        /// <summary>
        /// 停止班级详细信息服务器
        /// </summary>
        private void StopClassDetailInfoServer()
        {
            if (this.classDetailInfoResponsor != null)
            {
                this.classDetailInfoResponsor.DataRequested -= this.ClassDetailInfoResponsor_DataRequested;
                this.classDetailInfoResponsor.Dispose();
                this.classDetailInfoResponsor = null;
            }
        }

        /// <summary>
        /// Null while the detail server is stopped. GetJoinClassCmd reads its Port only in Compress
        /// mode.
        /// </summary>
        private IPEndPoint ClassDetailInfoServerEp
        {
            get
            {
                if (this.classDetailInfoResponsor != null)
                {
                    return this.classDetailInfoResponsor.LocalIPEndPoint;
                }
                return null;
            }
        }

        /// <summary>
        /// 是否已经启动
        /// </summary>
        public bool IsStarted
        {
            get { return this.isStarted; }
        }

        /// <summary>
        /// Group and student structure built by ConfigClass, holding wire IDs, terminal bindings
        /// and quota status. It is also embedded in every heartbeat.
        /// </summary>
        private ClassInteractiveInfo classInteractiveInfo;
        /// <summary>
        /// Per-student join entries sent to terminals directly in the heartbeat or through the
        /// detail server. Association and quota changes go through updateTerminalAssociateSynLock.
        /// </summary>
        private StudentJoinClassInfoList studentJoinClassInfoList;

        /// <summary>
        /// Serializes terminal binding, quota release and detail response building across the pulse
        /// receive thread, the timer and the request thread.
        /// </summary>
        private object updateTerminalAssociateSynLock = new object();

        private object remoteControlSynLock = new object();
    }
}
