/*
 * Runs as a singleton that multicasts a batch of files to terminals and tracks both send progress
 * and per-student receipt feedback. Start sends a READY_RECEIVE command that describes the network
 * groups and the unfinished files. It then starts a background thread that posts each unfinished
 * file to the underlying sender, and a one-second timer. A second background thread receives UDP
 * feedback, decodes the JSON and records in fileEndDic which student confirmed which file id. Each
 * timer tick updates percent and speed on the UI dispatcher, sends FINISH_RECEIVE once all files
 * reach 100 percent, and marks a file finished when every online student has confirmed it.
 */
using MireRa.CommonUtils;
using MireRa.CommonUtils.Logger;
using MireRa.Model.More;
using MireRa.NetTask;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Windows;
using BelraTro.MireRa.Communication.Data;
using BelraTro.MireRa.Communication.Toolkit.Synchronization;
using BelraTro.MireRa.Communication.Data.Command;
using BelraTro.MireRa.Communication.Data.Heartbeat;


namespace MireRa.Net
{
    public class FileSender
    {
        /// <summary>
        /// Created lazily inside the lock in Instance. Dispose sets it back to null, so the next
        /// access to Instance builds a new sender.
        /// </summary>
        private static FileSender _instance = null;
        private static object instanceSyncRoot = new object();

        public static FileSender Instance
        {
            get
            {
                lock (instanceSyncRoot)
                {
                    if (_instance == null)
                    {
                        _instance = new FileSender();
                    }

                    return _instance;
                }
            }
        }
        /// <summary>
        /// Guards Start and Stop against repeated calls. It also keeps the feedback loop in
        /// StartListenFileSendResult running; clearing it in Stop lets that loop exit once its
        /// current Receive returns or throws.
        /// </summary>
        private bool isStarted = false;
        /// <summary>
        /// Keyed by file id. Each value holds the student ids that reported SUCCEED for that file,
        /// with the id stored as both key and value. Start rebuilds it with one empty entry per
        /// unfinished file, and OnFeedBackReceived only records ids that already have an entry
        /// here.
        /// </summary>
        private Dictionary<string/*file id*/, MultiSortedList<string, string>> fileEndDic =
            new Dictionary<string, MultiSortedList<string, string>>();
        private SingleThreadTimer updateProgressTimer = null;
        /// <summary>
        /// Timer period in milliseconds. The speed formula in UpdateSendprogress treats each tick
        /// as one second of sending.
        /// </summary>
        private const int intervalOfUpdate = 1000;
        private FileSendCollectionModel model = null;
        private object syncRoot = new object();
        private Thread postFileDataThread = null;
        /// <summary>
        /// Set on the dispatcher thread when the model reports all files finished; the next timer
        /// tick sees it and stops the timer.
        /// </summary>
        private bool isAllFileSendFinished = false;
        /// <summary>
        /// Created in Start when null. Its local port is read back and sent to terminals as
        /// ListenFeedbackPort, so terminals report to whichever port this socket got.
        /// </summary>
        private UdpClient fileReceiveResultListener = null;
        /// <summary>
        /// Ensures FINISH_RECEIVE is sent at most once per Start, even though every later tick
        /// still finds all percentages at 100.
        /// </summary>
        private bool isNotifyNormalSendFinished = false;
        /// <summary>
        /// Reference taken from ClassManager in Start. Each tick uses it to list the currently
        /// online students.
        /// </summary>
        private TerminalInteractiveInfos terminalInteractiveInfos = null;
        /// <summary>
        /// Raised on the dispatcher thread from UpdateSendprogress once the model reports every
        /// file finished.
        /// </summary>
        public event System.Action AllFileSendFinished;
        protected void OnAllFileSendFinished()
        {
            var handler = AllFileSendFinished;
            if (handler != null)
            {
                handler();
            }
        }
        public event System.Action<string> FileSendFinished;
        protected void OnFileSendFinished(string fileId)
        {
            var handler = FileSendFinished;
            if (handler != null)
            {
                handler(fileId);
            }
        }

        private NetTask.FileSender netFileSender = null;
        /// <summary>
        /// One command object is reused by Start, the timer ticks and Stop, and its fields are
        /// changed before each send. FINISH_RECEIVE therefore goes out with the NetworkParam and
        /// FilesInfo that Start set, while STOP_RECEIVE clears both.
        /// </summary>
        private BelraTro.MireRa.Communication.Data.Command.FileSendCommand fileSendCommand = new FileSendCommand()
        {
            CommandTargetType = CommandTargetType.DEVICE
        };
        private FileSender()
        {
            this.netFileSender = new NetTask.FileSender();
        }
        /// <summary>
        /// Does nothing if already started or if the model is null or empty. The whole setup runs
        /// under syncRoot, so a concurrent Stop waits until the command is sent and the threads and
        /// timer exist.
        /// </summary>
        public void Start(FileSendCollectionModel fileModel, bool isUnlockScreen = true)
        {
            lock (this.syncRoot)
            {
                if (this.isStarted)
                {
                    return;
                }
                if (fileModel == null || fileModel.Count <= 0)
                {
                    return;
                }

                this.isStarted = true;

                //解锁已锁定屏幕
                if (isUnlockScreen)
                {
                    // Restores locked terminal screens first, unless the caller passes false.
                    RemoteController.RestoreScreen();
                }

                //extend特有：本次电子白板当前状态还没有获取，需要在进行文件传输前自行获取
                this.terminalInteractiveInfos = ClassManager.Instance.TerminalInteractiveInfos;

                this.model = fileModel;
                //常规组组ip
                string normalGroupIp = NetAddress.AFileSendPlayGroupIp;
                //常规组组port
                ushort normalGroupPort = NetAddress.AFileSendPlayGroupPort;
                //固定组组ip
                string fixGroupIp = NetAddress.AFileSendFixGroupIp;
                //固定组组port
                ushort fixGroupPort = NetAddress.AFileSendFixGroupPort;

                // Starts the underlying multicast sender on the normal and fixed groups; this must
                // happen before its FixRecvPorts are copied into the command below.
                this.netFileSender.Start(normalGroupIp, normalGroupPort, fixGroupIp, fixGroupPort, 5, 5);

                //反馈监听的udp客户端
                if (this.fileReceiveResultListener == null)
                {
                    // Stop nulls this field, so every Start after a Stop creates a new listener
                    // and a new receive thread for it.
                    this.fileReceiveResultListener = BelraTro.MireRa.Communication.Toolkit.Net.NetClientHelper.CreateUdpClient(System.Net.IPAddress.Any.ToString());
                    new Thread(() =>
                        {
                            StartListenFileSendResult();
                        })
                    {
                        IsBackground = true
                    }.Start();
                }

                //反馈监听端口
                ushort listenFeedbackPort = (ushort)(this.fileReceiveResultListener.Client.LocalEndPoint as System.Net.IPEndPoint).Port;

                //MEMO:此参数记录只是为了教师端知道全部传输完毕后再跳到下一个页面,教师不等待学生反馈完全传送文件成功
                this.isNotifyNormalSendFinished = false;

                // Only files not yet finished are announced. A restart after partial completion
                // therefore offers terminals just the remainder.
                List<FileSendItem> sendFiles = new List<FileSendItem>();
                foreach (var f in this.model)
                {
                    if (!f.IsFinished)
                    {
                        sendFiles.Add(new FileSendItem()
                        {
                            Id = f.Id,
                            Name = f.FileName,
                            Size = f.FileSize
                        });
                    }
                }
                //订阅固定组的组port,这些port是用于发送可靠的大数据
                List<ushort> subScribeFixGroupPort = new List<ushort>(this.netFileSender.FixRecvPorts);

                //发送文件指令至终端
                this.fileSendCommand.FileSendSubCommand = FileSendSubCommand.READY_RECEIVE;
                // Tells terminals which groups to join, which fixed ports carry reliable data, and
                // where to send per-file feedback.
                this.fileSendCommand.NetworkParam = new ReliableMultiUdpWithFeedbackCommandData()
                {
                    NormalGroupIp = normalGroupIp,
                    NormalGroupPort = normalGroupPort,
                    FixGroupIp = fixGroupIp,
                    FixGroupPort = fixGroupPort,
                    ReceiveFixPortList = subScribeFixGroupPort,
                    ListenFeedbackPort = listenFeedbackPort
                };
                this.fileSendCommand.FilesInfo = sendFiles;
                // The command goes out before the feedback table is reset and before any data is
                // posted.
                UdpCommandSender.Instance.Send(this.fileSendCommand);

                //记录学生对文件传输反馈
                this.fileEndDic.Clear();

                // Adds one empty feedback set per unfinished file. Files already finished get no
                // entry, so ticks never re-evaluate them.
                foreach (var f in from f in this.model where !f.IsFinished select f)
                {
                    //记录学生对指定文件传输反馈
                    this.fileEndDic[f.Id] =
                        new MultiSortedList<string, string>();
                }
                this.isAllFileSendFinished = false;
                // Data posting starts on its own thread, and the progress timer starts after it.
                PostFileData(this.model);
                StartTimer();
            }
        }

        /// <summary>
        /// Stops the timer first so no new ticks are scheduled, and tells terminals STOP_RECEIVE.
        /// It then closes the feedback socket, stops the underlying sender and clears the feedback
        /// table, all under the same lock as Start.
        /// </summary>
        public void Stop()
        {
            lock (this.syncRoot)
            {
                if (!isStarted)
                {
                    return;
                }
                this.isStarted = false;

                StopTimer();

                this.fileSendCommand.FileSendSubCommand = FileSendSubCommand.STOP_RECEIVE;
                this.fileSendCommand.NetworkParam = null;
                this.fileSendCommand.FilesInfo = null;
                UdpCommandSender.Instance.Send(this.fileSendCommand);

                if (this.fileReceiveResultListener != null)
                {
                    try
                    {
                        // Closing the socket makes a blocking Receive on the listener thread
                        // throw. The loop swallows that error, sees isStarted false and exits.
                        this.fileReceiveResultListener.Close();
                    }
                    finally
                    {
                        this.fileReceiveResultListener = null;
                    }
                }

                this.netFileSender.Stop();

                if (this.postFileDataThread != null)
                {
                    // Only a live thread is aborted and its reference cleared; in any other state
                    // the field is left as is.
                    if (this.postFileDataThread.IsAlive)
                    {
                        this.postFileDataThread.Abort();
                        this.postFileDataThread = null;
                    }
                }

                // Any feedback gathered so far is discarded; the next Start builds a new table.
                this.fileEndDic.Clear();
            }
        }

        /// <summary>
        /// Creates a timer only when none exists. StopTimer nulls the field, so the next Start gets
        /// a fresh timer.
        /// </summary>
        private void StartTimer()
        {
            if (this.updateProgressTimer == null)
            {
                this.updateProgressTimer = new SingleThreadTimer();
                this.updateProgressTimer.Interval = intervalOfUpdate;
                this.updateProgressTimer.Elapsed += UpdateSendprogress;
                this.updateProgressTimer.Start();
            }
        }
        private void StopTimer()
        {
            if (this.updateProgressTimer != null)
            {
                this.updateProgressTimer.Elapsed -= UpdateSendprogress;
                this.updateProgressTimer.Stop();
                this.updateProgressTimer = null;
            }
        }

        /// <summary>
        /// Runs on the timer thread, but all model and feedback reads happen inside the dispatcher
        /// callback. The timer is stopped on the tick after isAllFileSendFinished is set, not in
        /// the same tick.
        /// </summary>
        private void UpdateSendprogress()
        {
            if (this.isAllFileSendFinished)
            {
                StopTimer();
                return;
            }
            Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                #region 更新界面发送进度
                try
                {
                    // When the model already reports every file finished, the flag is set and
                    // AllFileSendFinished is raised, with no progress or feedback work.
                    if (this.model.IsAllFileFinished)
                    {
                        this.isAllFileSendFinished = true;
                        OnAllFileSendFinished();
                        return;
                    }
                    //获取整体传输的进度
                    bool isAllFinished = true;
                    // The model index, cast to byte, is the key into the sender's progress table.
                    // A row with no entry is reset to zero percent and zero speed.
                    for (int index = 0; index < this.model.Count; index++)
                    {
                        if (this.netFileSender.DicFileProcess.IsExsit((byte)index))
                        {
                            // Converts the progress fraction to a percentage. Speed is the percent
                            // gained since the last tick, times FileSize over 100, divided by
                            // 1000. Example: FileSize 2,000,000, old Percent 40, fraction 0.45
                            // gives 45; then (5 × 2,000,000) / 100000 = 100, which is about 100
                            // thousand bytes in this one-second tick.
                            double process = this.netFileSender.DicFileProcess[(byte)index] * 100;
                            //MEMO:去传输大小除以传输时间得到传输速度
                            this.model[index].SendSpeed = System.Math.Round((((process - this.model[index].Percent) * this.model[index].FileSize) / 100000),2);
                            this.model[index].Percent = process;
                        }
                        else
                        {
                            this.model[index].SendSpeed = 0;
                            this.model[index].Percent = 0;
                        }
                        // Any row under 100 percent keeps isAllFinished false.
                        if (this.model[index].Percent < 100)
                        {
                            isAllFinished = false;
                        }
                    }

                    //确定文件已经传输完毕，告知学生接收端停止接收
                    if (isAllFinished && !this.isNotifyNormalSendFinished)
                    {
                        // Tells terminals that all data has been sent. This depends only on the
                        // sender's progress, not on student feedback.
                        this.fileSendCommand.FileSendSubCommand = FileSendSubCommand.FINISH_RECEIVE;
                        UdpCommandSender.Instance.Send(this.fileSendCommand);
                        this.isNotifyNormalSendFinished = true;
                    }

                    //确定学生端接收完成的文件，记录并传到演示界面中

                    //获取目前在线的学生交互ID列表
                    var onLineStuInteractiveIds = new List<string>();
                    // A student counts as online when the terminal's online type is anything other
                    // than UNKNOWN.
                    this.terminalInteractiveInfos.Foreach(t =>
                    {
                        if (t.TerminalTyppeOnline != StudentTerminalType.UNKNOWN)
                        {
                            onLineStuInteractiveIds.Add(t.InteractiveID);
                        }
                        return true;
                    });

                    // A file is marked finished only when every online student appears in its
                    // feedback set. Example: online {A, B} with responses {A} keeps it open. With
                    // nobody online, no file is marked finished.
                    foreach (var fileId in this.fileEndDic.Keys)
                    {
                        //确定当前文件发送是否已经全部反馈
                        bool isAccept = true;
                        var responseStuids = this.fileEndDic[fileId];
                        if (onLineStuInteractiveIds.Count > 0)
                        {
                            foreach (var stuId in onLineStuInteractiveIds)
                            {
                                if (!responseStuids.IsExsit(stuId))
                                {
                                    isAccept = false;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            isAccept = false;
                        }
                        if (isAccept)
                        {
                            this.model.SetFileFinished(fileId);
                        }
                    }
                }
                catch { }
                #endregion

            }));
        }

        /// <summary>
        /// Posts the path of each unfinished file, in model order, from a background thread. The
        /// thread is stored so that Stop can abort it while it is still posting.
        /// </summary>
        private void PostFileData(FileSendCollectionModel model)
        {
            this.postFileDataThread = new Thread(() =>
            {
                for (int i = 0; i < model.Count; i++)
                {
                    var file = model[i];
                    if (!file.IsFinished)
                    {
                        this.netFileSender.PostData(file.FilePath);
                    }
                }
            });
            postFileDataThread.IsBackground = true;
            this.postFileDataThread.Start();
        }
        /// <summary>
        /// Runs on the listener thread. The datagram is decoded as UTF-8 JSON into a command whose
        /// Params is parsed again as {studentId, fileStates}, and each state is parsed as {id,
        /// isFinish}. Example: student s1 reporting {id: f1, isFinish: SUCCEED} adds s1 to
        /// fileEndDic[f1]. Malformed layers are logged and skipped.
        /// </summary>
        private void OnFeedBackReceived(System.Net.IPEndPoint remoteEp, byte[] resultData)
        {
            if (resultData == null || resultData.Length <= 0)
            {
                return;
            }

            string strXml = System.Text.Encoding.UTF8.GetString(resultData, 0, resultData.Length);
            TerminalCommandDataBase resultInfo = null;
            try
            {
                resultInfo = JsonHelper.DeSerialize<TerminalCommandDataBase>(
                    strXml);
            }
            catch (System.Exception ex)
            {
                Log.Error(string.Format("FileSender OnFeedbackReceived feedback Json Exception:{0}", strXml), ex);
                resultInfo = null;
            }
            if (resultInfo == null || resultInfo.Params == null)
            {
                return;
            }
            object parames = resultInfo.Params;

            // Anonymous template that gives the deserializer the shape to fill. The same pattern
            // is used for each file state below.
            var feedback = new { studentId = "", fileStates = new List<object>() };
            string studentId;
            List<object> fileStates;
            try
            {
                feedback = JsonHelper.DeSerializeAnonymousType(parames.ToString(), feedback);
            }
            catch (System.Exception ex)
            {
                Log.Error(string.Format("FileSender OnFeedbackReceived feedback Json Exception:{0}", parames.ToString()), ex);
                feedback = null;
            }
            if (feedback == null)
            {
                return;
            }
            studentId = feedback.studentId;
            fileStates = feedback.fileStates;
            // Feedback without a student id or without any file states is ignored.
            if (string.IsNullOrWhiteSpace(studentId) ||
                fileStates == null || fileStates.Count <= 0)
            {
                return;
            }

            foreach (var f in fileStates)
            {
                var fileStat = new { id = (string)null, isFinish = TerminalBehaviorResultType.FAILED };
                try
                {
                    fileStat = JsonHelper.DeSerializeAnonymousType(f.ToString(), fileStat);
                }
                catch (System.Exception ex)
                {
                    Log.Error(string.Format("FileSender OnFeedbackReceived feedback Json Exception:{0}", f.ToString()), ex);
                    fileStat = null;
                }
                if (fileStat != null)
                {
                    string id = fileStat.id;
                    var isFinish = fileStat.isFinish;
                    // Only SUCCEED results for file ids announced in the current Start are
                    // recorded. Failed states and unknown ids are dropped.
                    if (this.fileEndDic.ContainsKey(id) && isFinish == TerminalBehaviorResultType.SUCCEED)
                    {
                        this.fileEndDic[id].Add(studentId, studentId);
                    }
                }
            }
        }

        /// <summary>
        /// 侦听文件发送是否成功
        /// </summary>
        private void StartListenFileSendResult()
        {
            // Receive blocks until a datagram arrives or the socket is closed, and every exception
            // is swallowed so the loop re-checks isStarted. The short sleep stops the loop from
            // spinning while the listener field is null.
            while (isStarted)
            {
                try
                {
                    if (this.fileReceiveResultListener != null)
                    {
                        System.Net.IPEndPoint stuIpPt = null;
                        var resultData = this.fileReceiveResultListener.Receive(ref stuIpPt);
                        if (resultData != null && resultData.Length > 0)
                        {
                            OnFeedBackReceived(stuIpPt, resultData);
                        }
                    }
                    else
                    {
                        Thread.Sleep(10);
                    }
                }
                catch (System.Exception)
                {
                    //nothing to do
                }
            }
        }

        /// <summary>
        /// Stops the current instance and drops it, so the next use of Instance constructs a new
        /// one.
        /// </summary>
        public static void Dispose()
        {
            lock (instanceSyncRoot)
            {
                if (_instance != null)
                {
                    _instance.Stop();
                    _instance.netFileSender = null;
                }
                _instance = null;
            }
        }
    }
}
