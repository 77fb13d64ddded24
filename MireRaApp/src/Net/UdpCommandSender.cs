/*
 * Keeps one shared snapshot of the latest teacher command of each type and hands it to a
 * PulseClient, which broadcasts it repeatedly to a group address and port. Each typed Send
 * overload takes cmdSendInnerSynlock, stamps the incoming command with that type's own sequence
 * number, increments the snapshot's overall sequence number, and replaces that type's slot. It
 * then calls the private Send, which serializes the whole snapshot into the pulse. Start must run
 * first; until it does, the private Send skips serialization and only performs the optional sleep.
 * Lock order is cmdSendInnerSynlock, then syncroot.
 */
using System;
using System.Text;
using System.Threading;
using MireRa.CommonUtils;
using MireRa.Core;
using MireRa.NetTask;
using MireRa.Common;
using MireRa.Framework;
using MireRa.Framework.Events;
using BelraTro.MireRa.Communication.Toolkit.Encrypt;
using BelraTro.MireRa.Communication.Data;
using BelraTro.MireRa.Communication.Data.Command;
using BelraTro.MireRa.Communication.Toolkit.Serialize;
using BelraTro.MireRa.Communication.Toolkit.Extension;


namespace MireRa.Net
{
    /// <summary>
    /// 推送指令发送器
    /// </summary>
    public class UdpCommandSender
    {
        #region Field
        /// <summary>
        /// Singleton created lazily by Instance and cleared by Dispose; a fresh instance starts
        /// with a new snapshot and every counter back at 1.
        /// </summary>
        private static UdpCommandSender _instance = null;

        /// <summary>
        /// Guards only creation and disposal of the singleton, so Dispose can take syncroot inside
        /// it through Stop without reusing the same lock.
        /// </summary>
        private static object instanceSyncroot = new object();

        /// <summary>
        /// Guards pulseClient and its interval; taken by Start, Stop, the private Send and
        /// SendInterval, often while the caller already holds cmdSendInnerSynlock.
        /// </summary>
        private object syncroot = new object();

        /// <summary>
        /// Null until Start and again after Stop; while null, command updates change only the
        /// in-memory snapshot.
        /// </summary>
        private PulseClient pulseClient;

        private string teacherStatusInfo = string.Empty;       

        /// <summary>
        /// Every pulse carries this whole object, so a slot keeps its last command until an
        /// overload replaces it. Set slots start as None or Cancel aimed at SpecifiedGroups, and
        /// the overall sequence starts at 0.
        /// </summary>
        private TeacherCommandData teacherCommandData = new TeacherCommandData()
        {
            CommandSequentialNumber = 0,                     
            LockScreenCommand = new LockScreenCommand()
            {
                SwitchStatus = InteractiveSwitch.None,
                CommandTargetType = CommandTargetType.SpecifiedGroups
            },
            MultiSendBoardCommand = new MultiSendBoardCommand()
            {
                SwitchStatus = InteractiveSwitch.None,
                CommandTargetType = CommandTargetType.SpecifiedGroups
            },
            FileSendCommand = new FileSendCommand()
            {
                FileSendSubCommand = FileSendSubCommand.Cancel,
                CommandTargetType = CommandTargetType.SpecifiedGroups
            },
            StudentWritingCollectCommand = new StudentWritingCollectCommand()
            {
                SwitchStatus = InteractiveSwitch.None,
                CommandTargetType = CommandTargetType.SpecifiedGroups
            },
            MutexInteractiveCommand = new MutexInteractiveCommand()
            {
                CommandHeader = MutexInteractiveStatus.None,
                CommandTargetType = CommandTargetType.SpecifiedGroups
            },
            FileTransferCommand = new FileTransferCommand()
            {
                FileTransferSubCommand = FileSendSubCommand.Cancel,
                CommandTargetType = CommandTargetType.SpecifiedGroups
            },
            WebsitePushCommand = new WebsitePushCommand()
            {
                SwitchStatus = InteractiveSwitch.None,
                CommandTargetType = CommandTargetType.SpecifiedGroups
            }
        };

        private object cmdSendInnerSynlock = new object();    //发送指令的时候进行一次锁定再发送，防止多条指令发出的时候，互相不知情，使指令中互相包含指令
        /// <summary>
        /// Per-type counters are read and then incremented, so the first lock screen command gets 1
        /// and the next gets 2, independent of the snapshot's overall CommandSequentialNumber.
        /// </summary>
        private long multiSendBoardCommandSeq = 1;

        private long lockScreenCommandSeq = 1;

        private long sendFileCommandSeq = 1;

        private long studentWritingCollectCommandSeq = 1;

        private long mutexInteractiveCommandSeq = 1;

        private long messageCommandSeq = 1;

        private long pickStudentCommandSeq = 1;

        private long groupAwardCommandSeq = 1;

        private long fileTransferCommandSeq = 1;

        private long websitePushCommandSeq = 1;

        private long desktopControlCommandSeq = 1;

        private long appManageCommandSeq = 1;
        #endregion

        #region instance
        /// <summary>
        /// Every read takes instanceSyncroot, including reads after the instance already exists.
        /// </summary>
        public static UdpCommandSender Instance
        {
            get
            {
                lock (instanceSyncroot)
                {
                    if (_instance == null)
                    {
                        _instance = new UdpCommandSender();
                    }
                    return _instance;
                }
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Only the first call creates and starts a client; a later call with a different groupIp
        /// or port keeps the existing client. Every call still pushes the current snapshot into the
        /// pulse without raising the sequence number, because this Send does not increment it.
        /// </summary>
        public void Start(string groupIp, ushort groupPort, uint sendInterval)
        {
            lock (syncroot)
            {
                if (pulseClient == null)
                {
                    pulseClient = new PulseClient(groupIp, groupPort);
                    // The handler is attached before Start, so it is already in place when the
                    // client begins sending.
                    pulseClient.PulseDataSended += PulseClient_PulseDataSended;
                    pulseClient.SendInterval = sendInterval;
                    pulseClient.Start();
                }
            }
            //主动发送指令
            this.Send(teacherCommandData, 0);
        }

        /// <summary>
        /// Serializes an anonymous object to JSON and publishes it through TeacherCommandDataEvent.
        /// The object holds the first pulse buffer, the host IP in use and the reported local port.
        /// If the event facade returns no event, nothing is published.
        /// </summary>
        void PulseClient_PulseDataSended(byte[] pulseData1, byte[] pulseData2,ushort localPort)
        {
            TeacherCommandDataEvent teacherCommandDataEvent = MireRa.Framework.AppContext.EventFacade.GetEvent<TeacherCommandDataEvent>();
            if (teacherCommandDataEvent != null)
            {
                var pulseInfo = new
                {
                    pulsedata = pulseData1,
                    m_HostIp = NetTask.GlobalNetworkParameter.HostIpInUse,
                    m_CurrentMulitCastUdpPort = localPort
                };
                teacherCommandDataEvent.Publish(JsonHelper.Serialize(pulseInfo));
            }
        }

        /// <summary>
        /// Detaches the handler before stopping the client, then clears it. Later sends therefore
        /// only update the snapshot, and a later Start builds a new client. The snapshot and
        /// counters are kept, so numbering continues after a restart.
        /// </summary>
        public void Stop()
        {
            lock (syncroot)
            {
                if (pulseClient != null)
                {
                    //脉冲发送时的回调处理
                    pulseClient.PulseDataSended -= PulseClient_PulseDataSended;

                    pulseClient.Stop();
                    pulseClient = null;
                }
            }
        }

        /// <summary>
        /// Returns the live snapshot reference. Changes made through it skip cmdSendInnerSynlock
        /// and the sequence increments, and reach the wire only at the next private Send.
        /// </summary>
        public TeacherCommandData TeacherCommandData
        {
            get { return teacherCommandData; }
        }

        /// <summary>
        /// 立即刷新指令发送（为了保证老师主动点击按钮的灵敏度较高，在点击按钮的时候应该要主动发送）
        /// </summary>
        public void RefreshCommandSendImmediately()
        {
            lock (cmdSendInnerSynlock)
            {               
                this.teacherCommandData.CommandSequentialNumber++;//必须将指令序列号改大，否则学生机程序对相同序列号的指令不会解析执行

                // Blocking time is 0, so this returns as soon as the pulse payload is replaced.
                this.Send(teacherCommandData, 0);
            }
        }
        //设置基础命令
        public void SetInitCommand(MultiSendBoardCommand multiSendBoardCommand)
        {
            // Unlike Send(MultiSendBoardCommand), this updates the board slot and the overall
            // sequence number but does not serialize. The change goes out only with the next Send,
            // Refresh or Start.
            lock (cmdSendInnerSynlock)
            {
                #region 电子白板打开广播
                if (multiSendBoardCommand != null)
                {
                    // A null command is allowed; it clears the slot and consumes no per-type
                    // number.
                    multiSendBoardCommand.CommandSequentialNumber = this.multiSendBoardCommandSeq++;
                }
                #endregion

                if (teacherCommandData != null)
                {
                    this.teacherCommandData.CommandSequentialNumber++;

                    teacherCommandData.MultiSendBoardCommand = multiSendBoardCommand;
                }
            }
        }

        #region 一键屏控（等于对整个屏幕的广播）
        /// <summary>
        /// 屏控指令发送
        /// </summary>
        /// <param name="lockScreenCommand"></param>
        /// <param name="blockingTime">单位:毫秒</param>
        public void Send(LockScreenCommand lockScreenCommand, uint blockingTime = 0)
        {
            // Example: on the first call with the snapshot at 0, the command gets
            // lockScreenCommandSeq 1 and the snapshot becomes 1. Both counters then advance by one
            // on each call.
            lock (cmdSendInnerSynlock)
            {
                if (lockScreenCommand != null)
                {
                    lockScreenCommand.CommandSequentialNumber = this.lockScreenCommandSeq++;
                }

                // Incremented even when the command is null, so clearing a slot still produces a
                // new overall sequence number.
                this.teacherCommandData.CommandSequentialNumber++;

                teacherCommandData.LockScreenCommand = lockScreenCommand;
                //发送指令
                this.Send(teacherCommandData, blockingTime);
            }
        } 
        #endregion

        /// <summary>
        /// 多端电子白板指令发送
        /// </summary>
        /// <param name="multiSendBoardCommand"></param>
        public void Send(MultiSendBoardCommand multiSendBoardCommand, uint blockingTime = 0)
        {
            lock (cmdSendInnerSynlock)
            {
                if (multiSendBoardCommand != null)
                {
                    // Shares multiSendBoardCommandSeq with SetInitCommand, so numbers from both
                    // paths form a single run.
                    multiSendBoardCommand.CommandSequentialNumber = this.multiSendBoardCommandSeq++;
                }

                this.teacherCommandData.CommandSequentialNumber++;

                teacherCommandData.MultiSendBoardCommand = multiSendBoardCommand;
                //发送指令
                this.Send(teacherCommandData, blockingTime);
            }
        }

        #region 文件发送指令
        /// <summary>
        /// 文件发送指令
        /// </summary>
        /// <param name="fileSendCommand"></param>
        /// <param name="blockingTime">单位:毫秒</param>
        public void Send(FileSendCommand fileSendCommand, uint blockingTime = 0)
        {
            lock (cmdSendInnerSynlock)
            {
                if (fileSendCommand != null)
                {
                    // Uses sendFileCommandSeq, which is separate from fileTransferCommandSeq used
                    // for FileTransferCommand.
                    fileSendCommand.CommandSequentialNumber = sendFileCommandSeq++;
                }

                this.teacherCommandData.CommandSequentialNumber++;

                teacherCommandData.FileSendCommand = fileSendCommand;                
                //发送指令
                this.Send(teacherCommandData, blockingTime);
            }
        }
        #endregion

        #region　交互学案书写指令
        /// <summary>
        /// 交互学案书写指令
        /// </summary>
        /// <param name="studentWritingCollectCommand"></param>
        /// <param name="blockingTime">单位:毫秒</param>
        public void Send(StudentWritingCollectCommand studentWritingCollectCommand, uint blockingTime = 0)
        {
            lock (cmdSendInnerSynlock)
            {
                if (studentWritingCollectCommand != null)
                {
                    // A null command clears the writing-collect slot; the overall number still
                    // rises and the pulse is rebuilt.
                    studentWritingCollectCommand.CommandSequentialNumber = this.studentWritingCollectCommandSeq++;
                }

                this.teacherCommandData.CommandSequentialNumber++;

                teacherCommandData.StudentWritingCollectCommand = studentWritingCollectCommand;

                //发送指令
                this.Send(teacherCommandData, blockingTime);
            }
        } 
        #endregion

        #region 互动性指令
        /// <summary>
        /// 互斥性指令发送
        /// </summary>
        /// <param name="mutexInteractiveCommand"></param>
        /// <param name="blockingTime">单位:毫秒</param>
        /// <param name="sendInterval">单位:毫秒 指令发送周期（设置成大于心跳周期，能保证脉冲只带一条指令，而不是一次带两条一模一样的指令）</param>
        public void Send(MutexInteractiveCommand mutexInteractiveCommand, uint blockingTime, int sendInterval)
        {
            // Swaps the pulse interval to sendInterval for the duration of this send. The finally
            // block restores it even if serialization throws.
            lock (cmdSendInnerSynlock)
            {
                if (mutexInteractiveCommand != null)
                {
                    mutexInteractiveCommand.CommandSequentialNumber = this.mutexInteractiveCommandSeq++;

                    //协议1传出的指令是已经序列化过的对象，所以这里要进行指令体序列化
                    if (AppConfig.CommunicationProtocolVersion == CommunicationProtocolVersion.LastTerminalPlatform
                        && mutexInteractiveCommand.CommandContent != null)
                    {
                        // Under the LastTerminalPlatform protocol, the command body is converted
                        // to protobuf bytes before the snapshot is serialized. Under other
                        // protocol versions, CommandContentBytes is left as it was.
                        mutexInteractiveCommand.CommandContentBytes = ProtobufSerializer.Serialize(mutexInteractiveCommand.CommandContent);
                    }
                }

                #region 当涉及到带时长的发送时，进行一次发送间隔修改，将发送间隔修改为指令块发送时长，可保证成功发送一次指令。在发送完成后再恢复默认发送间隔
                // With no pulse client, this reads 0 and the setter below does nothing, so the
                // swap and restore have no effect.
                uint temp = this.SendInterval;
                try
                {
                    this.SendInterval = (uint)sendInterval;
                    this.teacherCommandData.CommandSequentialNumber++;
                    teacherCommandData.MutexInteractiveCommand = mutexInteractiveCommand;
                    //发送指令
                    this.Send(teacherCommandData, blockingTime);
                }
                finally   
                {
                    // The restore runs only after the private Send returns, which is after its
                    // sleep. Example: with a 500 ms interval, sendInterval 1000 and blockingTime
                    // 1000, the client runs at 1000 ms for about one second and then returns to
                    // 500.
                    this.SendInterval = temp;                    
                } 
                #endregion
            }
        }

        /// <summary>
        /// 互斥性指令发送
        /// </summary>
        /// <param name="mutexInteractiveCommand"></param>
        public void Send(MutexInteractiveCommand mutexInteractiveCommand)
        {
            // Same stamping and protobuf step as the overload above, but with no interval change
            // and no blocking.
            lock (cmdSendInnerSynlock)
            {
                if (mutexInteractiveCommand != null)
                {
                    mutexInteractiveCommand.CommandSequentialNumber = this.mutexInteractiveCommandSeq++;

                    //协议1传出的指令是已经序列化过的对象，所以这里要进行指令体序列化
                    if (AppConfig.CommunicationProtocolVersion == CommunicationProtocolVersion.LastTerminalPlatform
                        && mutexInteractiveCommand.CommandContent != null)
                    {
                        mutexInteractiveCommand.CommandContentBytes = ProtobufSerializer.Serialize(mutexInteractiveCommand.CommandContent);
                    }
                }

                this.teacherCommandData.CommandSequentialNumber++;

                teacherCommandData.MutexInteractiveCommand = mutexInteractiveCommand;
                //发送指令
                this.Send(teacherCommandData, 0);
            }
        }
        #endregion       

        #region 消息指令
        /// <param name="msgCommand"></param>
        /// <param name="blockingTime">单位:毫秒</param>
        public void Send(MessageCommand msgCommand, uint blockingTime = 0)
        {
            // Message commands get the same protobuf body conversion as mutex commands when the
            // protocol is LastTerminalPlatform.
            lock (cmdSendInnerSynlock)
            {
                if (msgCommand != null)
                {
                    msgCommand.CommandSequentialNumber = this.messageCommandSeq++;

                    //协议1传出的指令是已经序列化过的对象，所以这里要进行指令体序列化
                    if (AppConfig.CommunicationProtocolVersion == CommunicationProtocolVersion.LastTerminalPlatform
                        && msgCommand.CommandContent != null)
                    {
                        msgCommand.CommandContentBytes = ProtobufSerializer.Serialize(msgCommand.CommandContent);
                    }
                }

                this.teacherCommandData.CommandSequentialNumber++;

                teacherCommandData.MessageCommand = msgCommand;
                //发送指令
                this.Send(teacherCommandData, blockingTime);
            }
        } 
        #endregion

        #region 抽人答题
        /// <summary>
        /// 抽人答题指令
        /// </summary>
        /// <param name="responderCommand"></param>
        /// <param name="blockingTime">单位:毫秒</param>
        public void Send(PickStudentCommand responderCommand, uint blockingTime = 0)
        {
            // The parameter is named responderCommand but fills the PickStudentCommand slot and
            // uses pickStudentCommandSeq.
            lock (cmdSendInnerSynlock)
            {
                if (responderCommand != null)
                {
                    responderCommand.CommandSequentialNumber = this.pickStudentCommandSeq++;
                }

                this.teacherCommandData.CommandSequentialNumber++;

                teacherCommandData.PickStudentCommand = responderCommand;
                //发送指令
                this.Send(teacherCommandData, blockingTime);
            }
        } 
        #endregion

        #region 演讲比赛指令
        /// <summary>
        /// 演讲比赛指令
        /// </summary>
        /// <param name="groupCommand"></param>
        public void Send(GroupCommand groupCommand, uint blockingTime = 0)
        {
            // GroupCommand is numbered from groupAwardCommandSeq.
            lock (cmdSendInnerSynlock)
            {
                if (groupCommand != null)
                {
                    groupCommand.CommandSequentialNumber = this.groupAwardCommandSeq++;
                }

                this.teacherCommandData.CommandSequentialNumber++;

                teacherCommandData.GroupCommand = groupCommand;
                //发送指令
                this.Send(teacherCommandData, blockingTime);
            }
        }
        #endregion

        #region 文件传播指令
        /// <summary>
        /// 文件传播指令
        /// </summary>
        /// <param name="filetransferCommand"></param>
        /// <param name="blockingTime">单位:毫秒</param>
        public void Send(FileTransferCommand filetransferCommand, uint blockingTime = 0)
        {
            // Fills the FileTransferCommand slot, which is separate from the FileSendCommand slot
            // set by Send(FileSendCommand).
            lock (cmdSendInnerSynlock)
            {
                if (filetransferCommand != null)
                {
                    filetransferCommand.CommandSequentialNumber = this.fileTransferCommandSeq++;
                }

                this.teacherCommandData.CommandSequentialNumber++;

                teacherCommandData.FileTransferCommand = filetransferCommand;
                //发送指令
                this.Send(teacherCommandData, blockingTime);
            }
        }
        #endregion

        #region 网址推送指令
        /// <summary>
        /// 网址推送指令
        /// </summary>
        /// <param name="websitePushCommand"></param>
        /// <param name="blockingTime">单位：毫秒</param>
        public void Send(WebsitePushCommand websitePushCommand, uint blockingTime = 0)
        {
            // A null push command clears the slot; otherwise it is numbered from
            // websitePushCommandSeq.
            lock (cmdSendInnerSynlock)
            {
                if (websitePushCommand != null)
                {
                    websitePushCommand.CommandSequentialNumber = this.websitePushCommandSeq++;
                }

                this.teacherCommandData.CommandSequentialNumber++;

                teacherCommandData.WebsitePushCommand = websitePushCommand;
                //发送指令
                this.Send(teacherCommandData, blockingTime);
            }
        } 
        #endregion

        #region 桌面控制指令
        /// <summary>
        /// 桌面控制指令发送
        /// </summary>
        /// <param name="desktopControlCommand"></param>
        /// <param name="blockingTime">单位:毫秒</param>
        public void Send(DesktopControlCommand desktopControlCommand, uint blockingTime = 0)
        {
            // Numbered from desktopControlCommandSeq; replaces only the DesktopControlCommand
            // slot.
            lock (cmdSendInnerSynlock)
            {
                if (desktopControlCommand != null)
                {
                    desktopControlCommand.CommandSequentialNumber = this.desktopControlCommandSeq++;
                }

                this.teacherCommandData.CommandSequentialNumber++;

                teacherCommandData.DesktopControlCommand = desktopControlCommand;
                //发送指令
                this.Send(teacherCommandData, blockingTime);
            }
        }
        #endregion
       
        #region 终端应用管理指令
        /// <summary>
        /// 终端应用管理指令发送
        /// </summary>
        /// <param name="terminalAppManageCommand"></param>
        /// <param name="blockingTime"></param>
        public void Send(TerminalAppManageCommand terminalAppManageCommand, uint blockingTime = 0)
        {
            // Numbered from appManageCommandSeq; replaces only the TerminalAppManageCommand slot.
            lock (cmdSendInnerSynlock)
            {
                if (terminalAppManageCommand != null)
                {
                    terminalAppManageCommand.CommandSequentialNumber = this.appManageCommandSeq++;
                }

                this.teacherCommandData.CommandSequentialNumber++;

                teacherCommandData.TerminalAppManageCommand = terminalAppManageCommand;
                //发送指令
                this.Send(teacherCommandData, blockingTime);
            }
        } 
        #endregion

        #endregion

        #region Private Methods
        /// <param name="commandData"></param>
        /// <param name="blockingTime">单位:毫秒</param>
        private void Send(TeacherCommandData commandData, uint blockingTime)
        {            
            // A null snapshot returns at once, without updating the pulse and without sleeping.
            if (commandData == null)
            {
                return;
            }

            // Holding syncroot while serializing keeps Stop from clearing the client between the
            // null check and SetPulseInfo.
            lock (syncroot)
            {
                if (pulseClient != null)
                {
                    byte[] commandBuff = null;
                    byte[] commandBuffEncrypt = null;

                    // Experiment protocol: the snapshot becomes JSON, then GB2312 bytes, then an
                    // XOR-encrypted copy. Both the plain and encrypted buffers go to the pulse
                    // client.
                    if (AppConfig.CommunicationProtocolVersion == CommunicationProtocolVersion.CurrentExperimentVersion)
                    {
                        string commandJson = JsonHelper.Serialize(commandData);
                        commandBuff = Encoding.GetEncoding("GB2312").GetBytes(commandJson);
                        commandBuffEncrypt = EnXOREncryptAndDecryptHelper.Encrypt(commandBuff);
                    }
                    else if (AppConfig.CommunicationProtocolVersion == CommunicationProtocolVersion.LastTerminalPlatform)
                    {
                        commandBuff = ProtobufSerializer.Serialize(commandData).GZipCompress2M();
                        commandBuffEncrypt = null;
                    }

                    // If the configured protocol matches neither branch, both buffers stay null
                    // and are passed to the pulse client as null.
                    pulseClient.SetPulseInfo(commandBuff, commandBuffEncrypt);
                }
            }

            // The sleep happens outside syncroot, so Stop and SendInterval can run during it; only
            // callers waiting on cmdSendInnerSynlock are held back.
            if (blockingTime > 0)
            {
                Thread.Sleep((int)blockingTime);
            }
        }
        #endregion

        /// <summary>
        /// 释放
        /// </summary>
        public static void Dispose()
        {
            // Stops the client under instanceSyncroot and then syncroot. The next Instance access
            // builds a new sender whose snapshot restarts at sequence 0.
            lock (instanceSyncroot)
            {
                if (_instance != null)
                {
                    _instance.Stop();
                }
                _instance = null;
            }
        }

        #region 获取发送周期
        /// <summary>
        /// 获取发送周期
        /// </summary>
        /// <returns></returns>
        public uint SendInterval
        {
            // Returns 0 before Start or after Stop.
            get
            {
                lock (syncroot)
                {
                    if (pulseClient != null)
                    {
                        return pulseClient.SendInterval;
                    }
                    return 0;
                }
            }
            // Silently ignored before Start or after Stop, so the value is not kept for a later
            // client.
            set
            {
                lock (syncroot)
                {
                    if (pulseClient != null)
                    {
                        pulseClient.SendInterval = value;
                    }
                }
            }
        }
        #endregion
    }
}
