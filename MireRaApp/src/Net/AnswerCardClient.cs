/*
 * Runs one answer-card session as a process-wide singleton. Start broadcasts a start command to
 * all terminals and hands the compressed card content to the exam sender; the command carries the
 * local answer-receiving port and the multicast parameters. Terminal replies come in through
 * DataReceiver_ReceiveData, which decodes them and maps each interactive id to a student id, then
 * raises AnswerCardDataReceived. Sender callbacks report progress and completion, and an
 * all-data-finished callback re-announces the file with SendDataComplete while the session runs.
 * Start, Stop and GatherAnswers share syncRoot and are gated by isStarted, so repeated or
 * out-of-order calls do nothing.
 */
using MireRa.CommonUtils;
using MireRa.Core;
using MireRa.NetTask;
using BelraTro.MireRa.Communication.Data;
using BelraTro.MireRa.Communication.Data.Command;
using BelraTro.MireRa.Communication.Data.Heartbeat;
using BelraTro.MireRa.Communication.Data.ModuleData;
using BelraTro.MireRa.Communication.Toolkit.Extension;
using BelraTro.MireRa.Communication.Toolkit.Serialize;
using BelraTro.MireRa.Communication.Toolkit.Synchronization;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Windows;

namespace MireRa.Net
{
    /// <summary>
    /// 答题卡客户端
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public class AnswerCardClient
    {
        /// <summary>
        /// 同步对象
        /// </summary>
        private object syncRoot = new object();

        /// <summary>
        /// 发送端
        /// </summary>
        private ExamSender examSender = new ExamSender();

        /// <summary>
        /// 当前考试数据
        /// </summary>
        private ExamData sendingData = new ExamData();

        /// <summary>
        /// 答题卡发送完成委托的同步对象
        /// </summary>
        private object synObjectForAnswerCardSendFinishedDelegate = new object();

        /// <summary>
        /// 答题卡客户端对象
        /// </summary>
        private static AnswerCardClient _instance = null;

        /// <summary>
        /// 创建唯一实例的线程安全控制对象
        /// </summary>
        private static object instanceSyncRoot = new object();

        /// <summary>
        /// 获取考试客户端的唯一实例
        /// </summary>
        public static AnswerCardClient Instance
        {
            get
            {
                // The lock keeps the lazily created instance unique when several threads read
                // Instance for the first time; Dispose clears it under the same lock, so the next
                // read builds a fresh client.
                lock (instanceSyncRoot)
                {
                    if (_instance == null)
                    {
                        _instance = new AnswerCardClient();
                    }

                    return _instance;
                }
            }
        }

        /// <summary>
        /// Snapshot taken from ClassManager at each Start; the receive handler looks it up by
        /// interactive id to get the student id, so keys are interactive ids and values are student
        /// ids.
        /// </summary>
        private TwoOrientationDictionary<string, string> studentInteractiveIdDic;

        /// <summary>
        /// 数据接收端
        /// </summary>
        private DataReceiver dataReceiver;

        /// <summary>
        /// 标记是否已开始
        /// </summary>
        private bool isStarted;

        /// <summary>
        /// 标记是否已开始答题卡文件发送
        /// </summary>
        private bool isStartFileSend;

        /// <summary>
        /// 获取是否考试已开始
        /// </summary>
        public bool IsStarted
        {
            get
            {
                return isStarted;
            }
        }

        #region 公开方法
        /// <summary>
        /// 开始考试
        /// </summary>
        /// <param name="cardContent">答题卡内容</param>
        /// <param name="isUnlockScreen">是否解除锁屏</param>
        public void Start(string cardContent, bool isUnlockScreen = true)
        {
            lock (syncRoot)
            {
                // A second Start while running returns at once, so no second receiver, sender
                // start or start command is produced.
                if (isStarted)
                {
                    return;
                }

                if (isUnlockScreen)
                {
                    RemoteController.RestoreScreen(true, null, BelraTro.MireRa.Communication.Data.Command.LockScreenType.Normal);
                }

                isStarted = true;

                studentInteractiveIdDic = ClassManager.Instance.StudentInteractiveIdDic.Copy();

                // The receiver has to exist before the command is built, because its local port is
                // sent to terminals as ReceiveAnswerPort.
                dataReceiver = new DataReceiver(AppConfig.AnswerCardProtocolType, 0, 0, 200);
                dataReceiver.ReceiveData += DataReceiver_ReceiveData;

                // The sender is started before its FixRecvPorts and FeedbackPort are read into the
                // command below.
                examSender.Start(NetAddress.MockFileSendNormalGroupIp, NetAddress.MockFileSendNomalGroupPort, NetAddress.MockFileSendFixGroupIp, NetAddress.MockFileSendFixGroupPort, 10, 10);

                ExamData examData = new ExamData();

                if (AppConfig.CommunicationProtocolVersion == CommunicationProtocolVersion.V1)
                {                    
                    examData.DataTitle = "答题卡";
                    // Only the V1 path fills the payload: the card text is encoded as UTF-8 and
                    // then compressed with GZipCompress2M, and the file item below reports the
                    // compressed length as the size.
                    byte[] encodingData = Encoding.UTF8.GetBytes(cardContent).GZipCompress2M();
                    examData.DataContent = encodingData;
                }

                //1、设置发送的数据
                sendingData = examData;

                //2、通知终端准备接收数据  
                
                var dataPorts = new List<ushort>(examSender.FixRecvPorts);
                // Start command for all targets: protocol type, answer port, normal and fixed
                // group endpoints, fixed receive ports and feedback port, plus one file item whose
                // id, name and size match sendingData. Terminals can then recognise the data that
                // follows.
                MutexInteractiveCommand oneTimeInteractiveCommand = new  MutexInteractiveCommand()
                {
                    CommandHeader = BelraTro.MireRa.Communication.Data.Command.MutexInteractiveStatus.AnswerCardSwitch,
                    CommandTargetType = CommandTargetType.All,
                    CommandContent = new AnswerCardCommandParams
                    {
                        ProtocolType = AppConfig.AnswerCardProtocolType,
                        AnswerCardSubCommand = AnswerCardSubCommand.Start,
                        ReceiveAnswerPort = (ushort)dataReceiver.LocalEndPoint.Port,
                        AnswerCardSendCommand = new FileSendCommand
                        {
                            CommandTargetType = CommandTargetType.All,
                            FileSendSubCommand = FileSendSubCommand.Start,
                            NetworkParam = new ReliableMultiUdpWithFeedbackCommandData
                            {
                                NormalGroupIp = NetAddress.MockFileSendNormalGroupIp,
                                NormalGroupPort = NetAddress.MockFileSendNomalGroupPort,
                                FixGroupIp = NetAddress.MockFileSendFixGroupIp,
                                FixGroupPort = NetAddress.MockFileSendFixGroupPort,
                                ReceiveFixPortList = dataPorts,
                                ListenFeedbackPort = examSender.FeedbackPort,
                            },
                            FilesInfo = new List<FileSendItem>()
                            {
                                new FileSendItem
                                {
                                    Id = sendingData.Id,
                                    Name = sendingData.DataTitle,
                                    Size = sendingData.DataContent.Length,
                                }
                            }
                        }
                    }
                };

                // Sent before StartSendExamFile so terminals are told what to expect before the
                // data starts flowing.
                UdpCommandSender.Instance.Send(oneTimeInteractiveCommand);

                //3、启动数据发送
                StartSendExamFile(examData);
            }

        }

        /// <summary>
        /// 关闭考试端
        /// </summary>
        public void Stop()
        {
            lock (syncRoot)
            {
                if (!isStarted)
                {
                    return;
                }

                // Cleared first, so an all-data-finished callback that arrives later does not
                // re-broadcast the start parameters.
                isStarted = false;

                MutexInteractiveCommand udpCommandSend = new MutexInteractiveCommand()
                {
                    CommandHeader = BelraTro.MireRa.Communication.Data.Command.MutexInteractiveStatus.AnswerCardSwitch,
                    CommandTargetType = CommandTargetType.All,
                    CommandContent = new AnswerCardCommandParams
                    {
                        AnswerCardSubCommand = AnswerCardSubCommand.Stop,
                    }
                };

                UdpCommandSender.Instance.Send(udpCommandSend);

                if (dataReceiver != null)
                {
                    // Unsubscribing before Dispose stops further answers from being raised;
                    // nulling the field lets the next Start create a new receiver.
                    dataReceiver.ReceiveData -= DataReceiver_ReceiveData;
                    dataReceiver.Dispose();
                    dataReceiver = null;
                }

                examSender.Stop();

                // Sender handlers are detached here only if OnFileSendFinished has not already
                // done it.
                if (isStartFileSend)
                {
                    StopSendAnswerCardFile();
                }
            }
        }

        /// <summary>
        /// 获取答题卡答案
        /// </summary>
        public void GatherAnswers()
        {
            lock (syncRoot)
            {
                if (!isStarted)
                {
                    return;
                }

                // Only asks terminals to submit their answers; the answers arrive later and
                // asynchronously through DataReceiver_ReceiveData.
                MutexInteractiveCommand interactiveCommand = new MutexInteractiveCommand()
                {
                    CommandHeader = BelraTro.MireRa.Communication.Data.Command.MutexInteractiveStatus.AnswerCardSwitch,
                    CommandTargetType = CommandTargetType.All,
                    CommandContent = new AnswerCardCommandParams
                    {
                        AnswerCardSubCommand = AnswerCardSubCommand.SendStudentAnswer,
                    }
                };

                UdpCommandSender.Instance.Send(interactiveCommand);
            }
        }

        /// <summary>
        /// 接收到数据时触发
        /// </summary>
        public event Action<string, StudentTerminalType, CommitDataType, string> AnswerCardDataReceived;

        /// <summary>
        /// 接收到数据时触发
        /// </summary>
        /// <param name="studentId">学生Id</param>
        /// <param name="studentTerminalType">终端类型</param>
        /// <param name="dataType">数据类型</param>
        /// <param name="answerData">答案数据</param>
        public void OnAnswerCardDataReceived(string studentId, StudentTerminalType studentTerminalType, CommitDataType dataType, string answerData)
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // handler list, even if a handler unsubscribes between them.
            Action<string, StudentTerminalType, CommitDataType, string> temp = AnswerCardDataReceived;
            if (temp != null)
            {
                temp(studentId, studentTerminalType, dataType, answerData);
            }
        }

        #endregion

        #region 数据接收相关

        /// <summary>
        /// 数据接收端接收处理
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="e">事件参数</param>
        private void DataReceiver_ReceiveData(object sender, DataReceiveEventArgs e)
        {
            byte[] dataReceived = e.Data;
            if (dataReceived == null || dataReceived.Length == 0)
            {
                return;
            }

            // Defaults for a packet. Under any protocol version other than V1, interactiveId stays
            // empty, so the check below drops every packet.
            string interactiveId = string.Empty;
            StudentTerminalType terminalType = StudentTerminalType.Windows;
            string answerData = string.Empty;
            CommitDataType dataType = CommitDataType.SurveyAnswer;

            if (AppConfig.CommunicationProtocolVersion == CommunicationProtocolVersion.V1)
            {
                TerminalAnswerCardData terminalAnswerCardData = null;
                // A decompression or deserialization failure is swallowed; the packet is then
                // treated as unreadable and dropped by the null check.
                try
                {

                    byte[] decodeData = dataReceived.GZipDeCompress2M();
                    if (decodeData != null)
                    {
                        terminalAnswerCardData = ProtobufSerializer.Deserialize<TerminalAnswerCardData>(decodeData);
                    }
                }
                catch
                {
                }

                if (terminalAnswerCardData == null)
                {
                    return;
                }

                interactiveId = terminalAnswerCardData.TerminalInteractiveId;
                // The terminal's type is kept only when it is greater than Windows; Windows itself
                // or any lower value is reported as Windows.
                if (terminalAnswerCardData.TerminalType > StudentTerminalType.Windows)
                {
                    terminalType = terminalAnswerCardData.TerminalType;
                }

                answerData = terminalAnswerCardData.AnswerData;
                dataType = terminalAnswerCardData.DataType;
            }

            // Packets without an interactive id or answer text are ignored.
            if (string.IsNullOrWhiteSpace(interactiveId) || string.IsNullOrWhiteSpace(answerData))
            {
                return;
            }

            var key = interactiveId;
            var studentId = string.Empty;
            // Ids missing from the Start-time snapshot are dropped, so a terminal mapped after
            // Start is not reported in this session.
            bool isOK = studentInteractiveIdDic.TryGetValue(key, out studentId);
            if (!isOK)
            {
                return;
            }

            OnAnswerCardDataReceived(studentId, terminalType, dataType, answerData);
        }

        /// <summary>
        /// 开始发送考试文件
        /// </summary>
        /// <param name="fileData">文件数据</param>
        private void StartSendExamFile(ExamData fileData)
        {
            // Read by Stop to decide whether sender handlers still need detaching.
            isStartFileSend = true;

            // Removing before adding leaves exactly one subscription per handler, even though the
            // singleton reuses the same sender across sessions.
            examSender.FileSendProgressUpdated -= OnFileSendProgressUpdated;
            examSender.FileSendProgressUpdated += OnFileSendProgressUpdated;

            examSender.FileSendFinished -= OnFileSendFinished;
            examSender.FileSendFinished += OnFileSendFinished;

            examSender.AllDataSendFinished -= Instance_AllDataSendFinished;
            examSender.AllDataSendFinished += Instance_AllDataSendFinished;

            //上调数据更新间隔，避免过度频繁的数据更新发送
            examSender.IntervalOfUpdate = 400;

            List<ExamData> data = new List<ExamData>() { fileData };
            examSender.Send(data);
        }

        /// <summary>
        /// 接收发送进度在更新时触发
        /// </summary>
        public event Action<double> AnswerCardFileSendProgressUpdate;

        /// <summary>
        /// 触发AnswerCardFileSendProgressUpdate事件
        /// </summary>
        /// <param name="progress">发送进度</param>
        protected void OnExamFileSendProgressUpdate(double progress)
        {
            Action<double> temp = AnswerCardFileSendProgressUpdate;
            if (temp != null)
            {
                temp(progress);
            }
        }

        /// <summary>
        /// 文件发送进度回调
        /// </summary>
        /// <param name="dicProgress">进度字典</param>
        private void OnFileSendProgressUpdated(Dictionary<byte, double> dicProgress)
        {
            if (dicProgress == null)
            {
                return;
            }

            // Only the progress stored under key 0 is forwarded; for {0: 0.5, 1: 0.8} the event
            // receives 0.5, and a dictionary without key 0 raises nothing.
            if (dicProgress.ContainsKey(0))
            {
                OnExamFileSendProgressUpdate(dicProgress[0]);
            }
        }

        /// <summary>
        /// 文件发送完成回调
        /// </summary>
        /// <param name="mockFileTitle">文件名</param>
        private void OnFileSendFinished(string mockFileTitle)
        {
            // Handlers are detached before the finished event is raised, so no progress update
            // follows completion.
            StopSendAnswerCardFile();
            OnAnswerCardFileSendFinished();
        }

        /// <summary>
        /// 停止答题卡文件的发送
        /// </summary>
        private void StopSendAnswerCardFile()
        {
            examSender.FileSendProgressUpdated -= OnFileSendProgressUpdated;
            examSender.FileSendFinished -= OnFileSendFinished;
            examSender.AllDataSendFinished -= Instance_AllDataSendFinished;

            isStartFileSend = false;
        }

        /// <summary>
        /// 答题卡发送端的数据传输完成事件。文件传输完成时触发
        /// </summary>
        public event Action AnswerCardFileSendFinished;

        /// <summary>
        /// 触发AnswerCardSendFinished事件
        /// </summary>
        protected void OnAnswerCardFileSendFinished()
        {
            Logger.Log.Info("答题卡->试卷内容发送完成");
            // Subscribers run while the lock is held, so a second concurrent finish waits until
            // the first set of handlers returns.
            lock (synObjectForAnswerCardSendFinishedDelegate)
            {
                Action temp = AnswerCardFileSendFinished;
                if (temp != null)
                {
                    temp();
                }
            }
        }

        /// <summary>
        /// 所有数据发送完成后
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">参数</param>
        private void Instance_AllDataSendFinished(object sender, EventArgs e)
        {
            // Repeats the start command's network parameters and file item with sub-command
            // SendDataComplete, but only while the session is still running.
            if (isStarted)
            {
                var dataPorts = new List<ushort>(examSender.FixRecvPorts);
                MutexInteractiveCommand oneTimeInteractiveCommand = new MutexInteractiveCommand()
                {
                    CommandHeader = BelraTro.MireRa.Communication.Data.Command.MutexInteractiveStatus.AnswerCardSwitch,
                    CommandTargetType = CommandTargetType.All,
                    CommandContent = new AnswerCardCommandParams
                    {
                        ProtocolType = AppConfig.AnswerCardProtocolType,
                        AnswerCardSubCommand = AnswerCardSubCommand.SendDataComplete,
                        ReceiveAnswerPort = (ushort)dataReceiver.LocalEndPoint.Port,
                        AnswerCardSendCommand = new FileSendCommand
                        {
                            CommandTargetType = CommandTargetType.All,
                            FileSendSubCommand = FileSendSubCommand.Start,
                            NetworkParam = new ReliableMultiUdpWithFeedbackCommandData
                            {
                                NormalGroupIp = NetAddress.MockFileSendNormalGroupIp,
                                NormalGroupPort = NetAddress.MockFileSendNomalGroupPort,
                                FixGroupIp = NetAddress.MockFileSendFixGroupIp,
                                FixGroupPort = NetAddress.MockFileSendFixGroupPort,
                                ReceiveFixPortList = dataPorts,
                                ListenFeedbackPort = examSender.FeedbackPort,
                            },
                            FilesInfo = new List<FileSendItem>()
                            {
                                new FileSendItem
                                {
                                    Id = sendingData.Id,
                                    Name = sendingData.DataTitle,
                                    Size = sendingData.DataContent.Length,
                                }
                            }
                        }
                    }
                };

                UdpCommandSender.Instance.Send(oneTimeInteractiveCommand);
            }
        }

        #endregion

        #region IDisposable interface

        /// <summary>
        /// 释放资源
        /// </summary>
        public static void Dispose()
        {
            lock (instanceSyncRoot)
            {
                if (_instance != null)
                {
                    // Stop takes syncRoot while instanceSyncRoot is held, so a running session is
                    // ended before the singleton reference is cleared.
                    _instance.Stop();
                }

                _instance = null;
            }
        }

        #endregion
    }
}
