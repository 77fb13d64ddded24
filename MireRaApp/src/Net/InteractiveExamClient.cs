/*
 * Runs an interactive exam as a singleton. It announces the exam to terminals, multicasts one exam
 * package through an ExamSender, and collects raw answer data on a UDP receiver. Start takes the
 * package's MD5 id from the directory next to the package file, starts the sender, opens the
 * answer receiver, sends EXAM_BEGIN and begins the send. Sender events then report progress,
 * completion and a NOTIFY_PAPER_SEND_FINISHED command. GatherExamAnswers sends TIME_UP, and Stop
 * sends EXAM_FINISH_NO_GATHER and tears everything down. A separate path pre-sends a list of
 * packages on alternate groups through the shared teacher command data.
 */
using MireRa.CommonUtils;
using MireRa.CommonUtils.Logger;
using MireRa.Model.More;
using MireRa.NetTask;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using BelraTro.MireRa.Communication.Data;
using BelraTro.MireRa.Communication.Data.Command;
using BelraTro.MireRa.Communication.Toolkit.IO;

namespace MireRa.Net
{
    /// <summary>
    /// 交互练习
    /// </summary>
    public class InteractiveExamClient
    {
        /// <summary>
        /// Created lazily under instanceSyncRoot. Dispose resets it so the next Instance call
        /// builds a new client.
        /// </summary>
        private static InteractiveExamClient _instance = null;
        private static object instanceSyncRoot = new object();
        public static InteractiveExamClient Instance
        {
            get
            {
                lock (instanceSyncRoot)
                {
                    if (_instance == null)
                    {
                        _instance = new InteractiveExamClient();
                    }

                    return _instance;
                }
            }
        }//end Instance
        /// <summary>
        /// The constructor is public, so objects other than the singleton can also be created.
        /// </summary>
        public InteractiveExamClient()
        { }//end constructor
        /// <summary>
        /// One sender per client, reused across every Start and Stop pair.
        /// </summary>
        private ExamSender examSender = new ExamSender();
        /// <summary>
        /// Set only at the end of Start. It guards GatherExamAnswers, Stop and the all-data-sent
        /// handler.
        /// </summary>
        private bool isStarted = false;
        private DataReceiver dataReceiver = null;
        private object syncRoot = new object();
        /// <summary>
        /// Separate lock so that ExamFileSendFinished handlers run one at a time, independent of
        /// syncRoot.
        /// </summary>
        private object synObjectForExamSendFinishedDelegate = new object();
        /// <summary>
        /// Raised on the receiver's thread with the raw datagram bytes; empty payloads never reach
        /// it.
        /// </summary>
        public event Action<byte[]> AnswerHanded;
        protected void OnAnswerHanded(byte[] answerData)
        {
            var handler = AnswerHanded;
            if (handler != null)
            {
                handler(answerData);
            }
        }//end OnAnswerHanded

        /// <summary>
        /// True from StartSendExamFile until StopSendExamFile. Stop uses it to detach the sender
        /// handlers only if they are still attached.
        /// </summary>
        private bool isStartFileSend = false;
        /// <summary>
        /// BuildParameter reads this package's path, MD5 and title, so it must be set before any
        /// command is built.
        /// </summary>
        private ExamFileSendDataInfo sendingExamFileInfo = null;
        public event Action<double> ExamFileSendProgressUpdate;
        protected void OnExamFileSendProgressUpdate(double p)
        {
            var handler = ExamFileSendProgressUpdate;
            if (handler != null)
            {
                handler(p);
            }
        }//end OnExamFileSendProgressUpdate

        public event Action ExamFileSendFinished;
        protected void OnExamFileSendFinished()
        {
            Log.Info("交互测验->试卷发送完成");
            lock (this.synObjectForExamSendFinishedDelegate)
            {
                var handler = ExamFileSendFinished;
                if (handler != null)
                {
                    handler();
                }
            }
        }//end OnExamFileSendFinished
        /// <summary>
        /// Kept from Start so that NOTIFY_PAPER_SEND_FINISHED repeats the duration and exam type
        /// sent with EXAM_BEGIN.
        /// </summary>
        int sendDuration = 0;
        ClassTestExamType classTestExamType;
        #region Instance_AllDataSendFinished 告知文件发送完成

        /// <summary>
        /// Handles the sender's all-data-sent event while the exam is running. Parameters are
        /// rebuilt with the current answer port and fixed ports, so the notice carries the same
        /// network details as EXAM_BEGIN.
        /// </summary>
        void Instance_AllDataSendFinished(object sender, EventArgs e)
        {
            if (this.isStarted)
            {
                MutexInteractiveCommand cmd = new MutexInteractiveCommand
                {
                    CommandHeader = MutexInteractiveStatus.INTERACTION_COMMON,
                    CommandTargetType = CommandTargetType.DEVICE,
                    CommandContent = BuildParameter(ClassTestSubCommand.NOTIFY_PAPER_SEND_FINISHED, classTestExamType, sendDuration)
                };
                UdpCommandSender.Instance.Send(cmd);
            }
        }
        #endregion

        /// <summary>
        /// 开始交互练习
        /// </summary>
        /// <param name="examFilePath">试卷包</param>
        /// <param name="examTpye">考试类型</param>
        /// <param name="duration">考试倒计时</param>
        public void Start(string examFilePath, ClassTestExamType examTpye, int duration = 0)
        {
            // A blank or missing package path returns silently, before the lock is taken.
            if (string.IsNullOrWhiteSpace(examFilePath) || !File.Exists(examFilePath))
            {
                return;
            }

            lock (this.syncRoot)
            {
                if (this.isStarted)
                {
                    Log.Info("交互检测已开始");
                    return;
                }

                ExamFileSendDataInfo examFileInfo = new ExamFileSendDataInfo(examFilePath);

                FileInfo fInfo = new FileInfo(examFilePath);
                // Strips the extension from the full path. Example: exams/p1.zip gives exams/p1,
                // and the MD5 of that directory becomes the package id sent to terminals.
                string dirName = fInfo.FullName.Remove(fInfo.FullName.Length - fInfo.Extension.Length);
                examFileInfo.MD5InHex = DirectoryHelper.GetDirectoryMD5InHex(dirName);

                // A package whose FilePath is blank is rejected before any network work starts.
                if (examFileInfo == null || string.IsNullOrWhiteSpace(examFileInfo.FilePath))
                {
                    Log.Info("交互检测参数不合法");
                    return;
                }

                Log.Info("交互检测->开始");
                // Starts the sender on the exam groups before FixRecvPorts and FeedbackPort are
                // read in BuildParameter.
                this.examSender.Start(
                    NetAddress.InteractiveExamFileSendNormalGroupIp,
                    NetAddress.InteractiveExamFileSendNormalGroupPort,
                    NetAddress.InteractiveExamFileSendFixGroupIp,
                    NetAddress.InteractiveExamFileSendFixGroupPort,
                    4,
                    4);
                // These three fields and the receiver below must be set before BuildParameter,
                // which reads all of them.
                this.sendingExamFileInfo = examFileInfo;
                this.sendDuration = duration;
                this.classTestExamType = examTpye;
                // A new receiver is made on every Start and disposed in Stop. Its local port goes
                // to terminals as ReceiveExamAnswerPort.
                this.dataReceiver = new DataReceiver(CommandProtocolType.UDP, 0, 0, 200);
                this.dataReceiver.ReceiveData += new EventHandler<DataReceiveEventArgs>(dataReceiver_ReceiveData);

                // The begin command carries the exam type, duration, answer port and a
                // READY_RECEIVE file command for the package.
                MutexInteractiveCommand cmd = new MutexInteractiveCommand
                {
                    CommandHeader = MutexInteractiveStatus.INTERACTION_COMMON,
                    CommandTargetType = CommandTargetType.DEVICE,
                    CommandContent = BuildParameter(ClassTestSubCommand.EXAM_BEGIN, examTpye, duration)
                };
                UdpCommandSender.Instance.Send(cmd);

                // Set before the send starts, so the all-data-sent handler, which checks this
                // flag, can act.
                this.isStarted = true;

                //开始传输试卷
                StartSendExamFile(this.sendingExamFileInfo);



            }//end lock this.syncRoot
        }//end Start

        /// <summary>
        /// Sends TIME_UP with no other parameters and leaves the exam running. It is ignored when
        /// no exam is started.
        /// </summary>
        public void GatherExamAnswers()
        {
            lock (this.syncRoot)
            {
                if (!this.isStarted)
                {
                    return;
                }
                Log.Info("交互测验->GatherExamAnswers");

                MutexInteractiveCommand cmd = new MutexInteractiveCommand
                {
                    CommandHeader = MutexInteractiveStatus.INTERACTION_COMMON,
                    CommandTargetType = CommandTargetType.DEVICE,
                    CommandContent = new ClassTestCommandParams() { ClassTestSubCommand = ClassTestSubCommand.TIME_UP }
                };
                UdpCommandSender.Instance.Send(cmd);
            }//end lock
        }//end GatherExamAnswers

        /// <summary>
        /// 停止当前互动测验
        /// </summary>
        public void Stop()
        {
            // Clears isStarted first and tells terminals EXAM_FINISH_NO_GATHER. It then releases
            // the answer receiver, stops the sender and detaches the send handlers if the package
            // was still in transit.
            lock (this.syncRoot)
            {
                if (!this.isStarted)
                {
                    Log.Info("交互测验->已停止");
                    return;
                }
                Log.Info("交互测验->停止");
                this.isStarted = false;

                MutexInteractiveCommand cmd = new MutexInteractiveCommand
                {
                    CommandHeader = MutexInteractiveStatus.INTERACTION_COMMON,
                    CommandTargetType = CommandTargetType.DEVICE,
                    CommandContent = new ClassTestCommandParams
                    {
                        ClassTestSubCommand = ClassTestSubCommand.EXAM_FINISH_NO_GATHER
                    }
                };
                UdpCommandSender.Instance.Send(cmd);

                if (this.dataReceiver != null)
                {
                    // The handler is removed before disposal so that no answer is delivered from a
                    // receiver being torn down.
                    this.dataReceiver.ReceiveData -= dataReceiver_ReceiveData;
                    this.dataReceiver.Dispose();
                    this.dataReceiver = null;
                }

                this.examSender.Stop();
                // After a completed send, OnFileSendFinished has already detached the handlers, so
                // this step is skipped.
                if (isStartFileSend)
                {
                    StopSendExamFile();
                }
                
            }
        }//end Stop
        #region dataReceiver_ReceiveData 接收答案数据

        /// <summary>
        /// Runs on the receiver's thread. The bytes are forwarded unparsed.
        /// </summary>
        private void dataReceiver_ReceiveData(object sender, DataReceiveEventArgs e)
        {
            var data = e.Data;
            if (data == null || data.Length == 0)
            {
                return;
            }
            OnAnswerHanded(data);
        }//end dataReceiver_ReceiveData
        #endregion

        #region StartSendExamFile 启动试卷包发送

        /// <summary>
        /// Each handler is removed before it is added, so calling this again never leaves a handler
        /// attached twice. The package is sent as a one-item list, which is why progress slot 0 is
        /// the only one read.
        /// </summary>
        private void StartSendExamFile(ExamFileSendDataInfo examFileInfo)
        {
            this.isStartFileSend = true;
            this.examSender.FileSendProgressUpdated -= OnFileSendProgressUpdated;
            this.examSender.FileSendProgressUpdated += OnFileSendProgressUpdated;
            //MEMO:发送试卷->试卷处理逻辑(发送端)注意了！
            this.examSender.FileSendFinished -= OnFileSendFinished;
            this.examSender.FileSendFinished += OnFileSendFinished;
            this.examSender.AllDataSendFinished -= Instance_AllDataSendFinished;
            this.examSender.AllDataSendFinished += Instance_AllDataSendFinished;
            this.examSender.IntervalOfUpdate = 400;
            List<ExamFileSendDataInfo> sendFile = new List<ExamFileSendDataInfo> 
            {
              examFileInfo
            };
            this.examSender.Send(sendFile);
        }//end StartSendExamFile

        /// <summary>
        /// The title argument is not used. Handlers are detached first and then
        /// ExamFileSendFinished is raised, so subscribers already see the send as stopped.
        /// </summary>
        void OnFileSendFinished(string mockFileTitle)
        {
            StopSendExamFile();
            OnExamFileSendFinished();
        }//end OnFileSendFinished

        #endregion

        #region StopSendExamFile 停止发送文件

        /// <summary>
        /// Only detaches handlers and clears the flag; the sender itself is stopped in Stop.
        /// </summary>
        private void StopSendExamFile()
        {
            this.examSender.FileSendProgressUpdated -= OnFileSendProgressUpdated;
            this.examSender.FileSendFinished -= OnFileSendFinished;
            this.examSender.AllDataSendFinished -= Instance_AllDataSendFinished;

            this.isStartFileSend = false;
        }//end StopSendExamFile

        #endregion

        #region OnFileSendProgressUpdated 进度信息回传UI
        /// <summary>
        /// Reads slot 0 only, the single package sent by StartSendExamFile, and forwards its value
        /// unchanged. Updates without that slot are ignored.
        /// </summary>
        private void OnFileSendProgressUpdated(Dictionary<byte, double> dicProgress)
        {
            if (dicProgress == null)
            {
                return;
            }
            if (dicProgress.ContainsKey(0))
            {
                OnExamFileSendProgressUpdate(dicProgress[0]);
            }
        }//end OnFileSendProgressUpdated
        #endregion

        #region BuildParameter 创建交互参数
        /// <summary>
        /// Needs dataReceiver and sendingExamFileInfo to be set. The package length is read from
        /// disk on every call. The file is announced with its MD5 as Id and its title as Name, with
        /// a snapshot of the sender's fixed receive ports.
        /// </summary>
        private ClassTestCommandParams BuildParameter(ClassTestSubCommand cmd, ClassTestExamType examType, int duration = 0)
        {
            List<ushort> ports = new List<ushort>(this.examSender.FixRecvPorts);
            FileInfo examFile = new FileInfo(sendingExamFileInfo.FilePath);
            long sendSize = examFile.Length;
            return new ClassTestCommandParams()
            {
                ClassTestSubCommand = cmd,
                ClassTestExamType = examType,
                ClassTestduration = duration,
                ProtocolType = CommandProtocolType.UDP,
                ReceiveExamAnswerPort = (ushort)this.dataReceiver.LocalEndPoint.Port,
                PaperSendCommand = new FileSendCommand()
                {
                    CommandTargetType = CommandTargetType.DEVICE,
                    FileSendSubCommand = FileSendSubCommand.READY_RECEIVE,
                    NetworkParam = new ReliableMultiUdpWithFeedbackCommandData()
                    {
                        NormalGroupIp = NetAddress.InteractiveExamFileSendNormalGroupIp,
                        NormalGroupPort = NetAddress.InteractiveExamFileSendNormalGroupPort,
                        FixGroupIp = NetAddress.InteractiveExamFileSendFixGroupIp,
                        FixGroupPort = NetAddress.InteractiveExamFileSendFixGroupPort,
                        ReceiveFixPortList = ports,
                        ListenFeedbackPort = examSender.FeedbackPort
                    },
                    FilesInfo =
                        new List<FileSendItem>()
                        {
                            new FileSendItem() 
                            {
                                Id = sendingExamFileInfo.MD5InHex,
                                Name = sendingExamFileInfo.Title,
                                Size = sendSize
                            }
                        }
                }
            };
        }
        #endregion
        #region Dispose

        /// <summary>
        /// Ends both the exam and any background transfer, then drops the singleton.
        /// </summary>
        public static void Dispose()
        {
            lock (instanceSyncRoot)
            {
                if (_instance != null)
                {
                    _instance.Stop();
                    _instance.StopTransferInBackground();
                }
                _instance = null;
            }
        }
        #endregion

        #region 后台传输互动测验试卷

        /// <summary>
        /// 获取或设置一个布尔值，表示是否已开始后台传输
        /// </summary>
        private bool isStartTransferInBackground = false;

        /// <summary>
        /// 后台传输互动测验试卷的发送器对象
        /// </summary>
        private NetTask.FileSender fileSenderInBackground = null;

        /// <summary>
        /// 获取或设置同步后台传输的对象
        /// </summary>
        private object innerSynlockInBackground = new object();


        /// <summary>
        /// 开始后台传输指定列表的互动测验试卷
        /// </summary>
        /// <param name="examFilePathList">指定的一系列互动测验试卷路径</param>
        public void StartTransferInBackground(List<string> examFilePathList)
        {
            // Uses its own lock, separate from syncRoot, so the background transfer runs
            // independently of a running exam. A second call while a transfer is active returns at
            // once.
            lock (this.innerSynlockInBackground)
            {
                //如果已启动后台传输，就直接退出
                if (this.isStartTransferInBackground)
                {
                    return;
                }

                if (examFilePathList == null || examFilePathList.Count <= 0)
                {
                    return;
                }

                //用于发送的互动测试试卷文件内容列表
                List<ExamFileSendDataInfo> toSendExamFileDataInfos = new List<ExamFileSendDataInfo>();
                // Removes duplicates by MD5. Example: two paths whose directories hash the same
                // are sent once, under the first path.
                List<string> existMD5InHexes = new List<string>();
                foreach (var examFilePath in examFilePathList)
                {

                    //读取传输的试卷文本
                    ExamFileSendDataInfo examFileDataInfo = null;
                    // A path that fails to load or hash is skipped instead of ending the batch.
                    try
                    {
                        examFileDataInfo = new ExamFileSendDataInfo(examFilePath);

                        FileInfo fInfo = new FileInfo(examFilePath);
                        string dirName = fInfo.FullName.Remove(fInfo.FullName.Length - fInfo.Extension.Length);
                        examFileDataInfo.MD5InHex = DirectoryHelper.GetDirectoryMD5InHex(dirName);
                    }
                    catch
                    {
                        examFileDataInfo = null;
                    }
                    if (examFileDataInfo != null
                        && !existMD5InHexes.Contains(examFileDataInfo.MD5InHex))
                    {
                        toSendExamFileDataInfos.Add(examFileDataInfo);
                        existMD5InHexes.Add(examFileDataInfo.MD5InHex);
                    }
                }
                // If no path survives, nothing is started and the flag stays false.
                if (toSendExamFileDataInfos.Count <= 0)
                {
                    return;
                }

                // The background sender uses the X groups, not the exam groups.
                // StopTransferInBackground nulls it, so the next batch creates and starts a new
                // one.
                if (this.fileSenderInBackground == null)
                {
                    this.fileSenderInBackground = new NetTask.FileSender();
                    this.fileSenderInBackground.Start(
                        NetAddress.InteractiveExamFileSendNormalGroupIpX,
                        NetAddress.InteractiveExamFileSendNormalGroupPortX,
                        NetAddress.InteractiveExamFileSendFixGroupIpX,
                        NetAddress.InteractiveExamFileSendFixGroupPortX,
                        4,
                        4);
                }
                // The sequence number starts at 1. The finish step and StopTransferInBackground
                // each raise it when they change the command.
                var fileSendCommand = new FileSendCommand()
                {
                    CommandSequentialNumber = 1,
                    FileSendSubCommand = FileSendSubCommand.READY_RECEIVE,
                    CommandTargetType = CommandTargetType.DEVICE,
                    NetworkParam = new ReliableMultiUdpWithFeedbackCommandData()
                    {
                        NormalGroupIp = NetAddress.InteractiveExamFileSendNormalGroupIpX,
                        NormalGroupPort = NetAddress.InteractiveExamFileSendNormalGroupPortX,
                        FixGroupIp = NetAddress.InteractiveExamFileSendFixGroupIpX,
                        FixGroupPort = NetAddress.InteractiveExamFileSendFixGroupPortX,

                        ReceiveFixPortList = this.fileSenderInBackground.FixRecvPorts.ToList(),
                    },
                    FilesInfo = new List<FileSendItem>(),
                };

                // Posts each package's data and adds a matching item with its MD5 id, file name
                // and length.
                foreach (var examFileDataInfo in toSendExamFileDataInfos)
                {
                    this.fileSenderInBackground.PostData(examFileDataInfo.FilePath);

                    FileInfo fileInfo = new FileInfo(examFileDataInfo.FilePath);

                    fileSendCommand.FilesInfo.Add(
                        new FileSendItem()
                        {
                            Id = examFileDataInfo.MD5InHex,
                            Name = fileInfo.Name,
                            Size = fileInfo.Length,
                        }
                    );
                }

                //通知终端准备接收后台文件传输包了
                UdpCommandSender.Instance.TeacherCommandData.FileTransferInBackgroundCommand = fileSendCommand;
                // The command is stored on the shared teacher command data, and an immediate
                // refresh is requested for that data.
                UdpCommandSender.Instance.RefreshCommandSendImmediately();

                // The flag stays true after the polling thread exits, so later calls return early
                // until StopTransferInBackground runs.
                this.isStartTransferInBackground = true;

                //持续发送
                int countOfToSendFilesInBuffer = toSendExamFileDataInfos.Count;
                // Polls every 500 ms until it finishes or the flag is cleared. Sending counts as
                // finished when the progress table has at least as many entries as queued files
                // and each value is within 0.001 of 1. Example: three files at 1, 0.9995 and 1 are
                // finished; a value of 0.998 is not.
                new Thread(() =>
               {
                   //持续侦测当前任务是否可断掉
                   while (this.isStartTransferInBackground)
                   {
                       try
                       {
                           if (this.fileSenderInBackground != null)
                           {
                               //获取进度
                               var process = this.fileSenderInBackground.DicFileProcess;

                               bool isSendFinishedFlag = false;
                               var processValues = process.ValueList;
                               if (processValues.Count >= countOfToSendFilesInBuffer)
                               {
                                   isSendFinishedFlag = true;

                                   foreach (var proc in processValues)
                                   {
                                       if (Math.Abs(1 - proc) > 1e-3)
                                       {
                                           isSendFinishedFlag = false;
                                           break;
                                       }
                                   }
                               }

                               //全部发送完毕，告知关闭当前发送任务，后续整个程序睡眠不妨碍发送
                               if (isSendFinishedFlag)
                               {
                                   // Changes the stored command in place to FINISH_RECEIVE with a
                                   // higher sequence number, refreshes it once and ends the
                                   // thread.
                                   var cmd = UdpCommandSender.Instance.TeacherCommandData.FileTransferInBackgroundCommand;
                                   if (cmd != null)
                                   {
                                       cmd.CommandSequentialNumber++;
                                       cmd.FileSendSubCommand = FileSendSubCommand.FINISH_RECEIVE;
                                       UdpCommandSender.Instance.RefreshCommandSendImmediately();
                                   }

                                   break;
                               }
                           }
                       }
                       catch
                       {
                           //nothing to do
                       }
                       // The pause also applies after a swallowed error, so failures retry at the
                       // same 500 ms rate.
                       Thread.Sleep(500);
                   }
               })
               {
                   IsBackground = true
               }.Start();
            }//end lock
        }//end StartTransferInBackground

        /// <summary>
        /// 停止后台文件传输（可断断续续的文件）
        /// </summary>
        public void StopTransferInBackground()
        {
            // Clearing the flag ends the polling thread within one sleep. The sender is stopped
            // and dropped, and the stored command is replaced with STOP_RECEIVE.
            lock (this.innerSynlockInBackground)
            {
                if (!this.isStartTransferInBackground)
                {
                    return;
                }

                //取消后台传输标志
                this.isStartTransferInBackground = false;

                if (this.fileSenderInBackground != null)
                {
                    this.fileSenderInBackground.Stop();
                    this.fileSenderInBackground = null;
                }

                //通知终端停止接收后台传输文件
                var preCommand = UdpCommandSender.Instance.TeacherCommandData.FileTransferInBackgroundCommand;
                // The sequence continues from the previous command. Example: 2 after
                // FINISH_RECEIVE becomes 3, and with no previous command it becomes 1.
                UdpCommandSender.Instance.TeacherCommandData.FileTransferInBackgroundCommand = new FileSendCommand()
                {
                    CommandSequentialNumber = (preCommand == null) ? 1 : (preCommand.CommandSequentialNumber + 1),
                    CommandTargetType = CommandTargetType.DEVICE,
                    FileSendSubCommand = FileSendSubCommand.STOP_RECEIVE
                };
                UdpCommandSender.Instance.RefreshCommandSendImmediately();
            }
        }//end StopTransferInBackground

        #endregion
    }
}
