/*
 * Sends board content to student terminals through one shared NetTask.BoardSender. Start opens
 * that sender on the configured normal and fix multicast addresses. It then hands UdpCommandSender
 * an init command carrying those addresses and the sender's fix receive ports; Stop closes the
 * sender again. The two public PostData overloads serialize board content by the configured
 * protocol version and post it through the private PostData. Each then resends the teacher's
 * MultiSendBoardCommand with an updated count of sent boards. Start must run first, since both
 * overloads return early while the sender is not started.
 */
using MireRa.CommonUtils;
using MireRa.CommonUtils.Logger;
using MireRa.Core;
using MireRa.NetTask;
using MireRa.NetTask.Protocol;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BelraTro.MireRa.Communication.Data;
using BelraTro.MireRa.Communication.Data.Command;
using BelraTro.MireRa.Communication.Data.ModuleData;
using BelraTro.MireRa.Communication.Toolkit.Extension;
using BelraTro.MireRa.Communication.Toolkit.Serialize;

namespace MireRa.Net
{
    public class BoardSender
    {
        /// <summary>
        /// Created lazily by Instance and cleared by Dispose, so the next Instance access after
        /// Dispose builds a new sender.
        /// </summary>
        private static BoardSender _instance = null;
        private static object instanceSyncRoot = new object();
        /// <summary>
        /// 板书数据发送器
        /// </summary>
        private NetTask.BoardSender netBoardSender;
        /// <summary>
        /// Set only after the network sender has started and the init command has been handed over,
        /// and cleared only after the network sender has stopped.
        /// </summary>
        private bool isStarted = false;

        public static BoardSender Instance
        {
            get
            {
                lock (instanceSyncRoot)
                {
                    if (_instance == null)
                    {
                        _instance = new BoardSender();
                    }
                    return _instance;
                }
            }
        }

        /// <summary>
        /// Serializes Start, Stop and the posting work, so a post and a Stop never run at the same
        /// time.
        /// </summary>
        private object syncRoot = new object();

        private BoardSender()
        {
            netBoardSender = new NetTask.BoardSender();
        }

        public void Start()
        {
            lock (syncRoot)
            {
                if (isStarted)
                {
                    Log.Info("板书->已开始，不需要多次开始");
                    return;
                }
                Log.Info("板书->开始");
                ushort normalPort = NetAddress.ABoardPlayPort;
                ushort fixPort = NetAddress.ABoardFixPort;

                // The fix receive ports are read from the sender only after it has been started
                // with these addresses, and are copied into a new list for the init command.
                netBoardSender.Start(NetAddress.ABoardPlayIp, normalPort, NetAddress.ABoardFixIp, fixPort);

                List<ushort> fixPortList = new List<ushort>(netBoardSender.FixRecvPorts);

                MultiSendBoardCommand cmd = new MultiSendBoardCommand()
                {
                    SwitchStatus = InteractiveSwitch.On,
                    NetworkParam = new ReliableMultiUdpCommandDataBase()
                    {
                        NormalGroupIp = NetAddress.ABoardPlayIp,
                        NormalGroupPort = normalPort,
                        FixGroupIp = NetAddress.ABoardFixIp,
                        FixGroupPort = fixPort,
                        ReceiveFixPortList = fixPortList
                    },
                    CommandTargetType = CommandTargetType.ALL_STUDENT
                };
                // Handed over as the init command rather than sent here; the posting methods later
                // read a MultiSendBoardCommand back from TeacherCommandData and resend it with a
                // new board count.
                UdpCommandSender.Instance.SetInitCommand(cmd);

                isStarted = true;
            }
        }

        /// <summary>
        /// 停止板书数据发送
        /// </summary>
        /// <param name="isClearDataCache">是否清空可靠数据发送缓存</param>
        public void Stop(bool isClearDataCache = true)
        {
            lock (syncRoot)
            {
                if (!isStarted)
                {
                    Log.Info("板书->已停止，不用多次停止");
                    return;
                }
                Log.Info("板书->停止");
                netBoardSender.Stop(isClearDataCache);
                // Cleared only after the network sender has stopped, and a concurrent Start waits
                // on syncRoot until then.
                isStarted = false;
            }
        }

        #region "数据发送"

        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="dataInfo">要发送的数据信息</param>
        /// <returns></returns>
        private int PostData(BoardDataInfo dataInfo)
        {
            // Rejects a missing or empty payload with -1, the same value the public overload uses
            // for a failed post; otherwise it returns what the network sender returns, which the
            // callers treat as the sent board id.
            if (dataInfo == null || dataInfo.DataContent == null || dataInfo.DataContent.Length == 0) { return -1; }
            return netBoardSender.PostData(dataInfo);
        }

        /// <summary>
        /// 发送板书数据
        /// </summary>
        /// <param name="boardData">要发送的数据</param>
        /// <param name="boardType">要发送的数据类型（ProductType）</param>
        /// <param name="isUnlockScreen">演示或上传板书时默认解锁终端</param>
        public int PostData(byte[] boardData, BoardType boardType, string boardBgColor, bool isUnlockScreen)
        {
            lock (syncRoot)
            {
                int sentBoardId = -1;

                // Returns -1 without serializing anything when the sender is stopped or there is
                // no content.
                if (!isStarted || boardData == null || boardData.Length == 0) { return sentBoardId; }

                byte[] dataBytes = null;
                // IsAll is true here, while the batch overload sets it false and lists target
                // interactive ids instead.
                BoardData businessData = new BoardData()
                {
                    IsAll = true,
                    BoardBackgroundColor = boardBgColor,
                    BoardContent = boardData
                };
                // Ver2016 sends UTF-8 JSON and Ver2018 sends gzip-compressed protobuf; for any
                // other version dataBytes stays null, nothing is posted and -1 is returned.
                if (AppConfig.CommunicationProtocolVersion == CommunicationProtocolVersion.Ver2016)
                {
                    //采用JsonSerialize的方式
                    string boardDataJson = MireRa.CommonUtils.JsonHelper.Serialize<BoardData>(businessData);
                    dataBytes = Encoding.UTF8.GetBytes(boardDataJson);
                }
                else if (AppConfig.CommunicationProtocolVersion == CommunicationProtocolVersion.Ver2018)
                {
                    dataBytes = ProtobufSerializer.Serialize(businessData).GZipCompress2M();
                }

                if (dataBytes != null)
                {
                    sentBoardId = PostData(new BoardDataInfo() { BoardType = boardType, DataContent = dataBytes });
                    // The screen is restored after the post, and only when dataBytes was produced.
                    if (isUnlockScreen)
                    {
                        //演示或上传板书时解锁终端
                        RemoteController.RestoreScreen();
                    }

                    MultiSendBoardCommand cmd = UdpCommandSender.Instance.TeacherCommandData.MultiSendBoardCommand;
                    if (cmd != null)
                    {
                        // The count is one more than the returned id: an id of 4 gives 5, and a
                        // failed post returning -1 gives 0.
                        cmd.CountOfSentBoards = sentBoardId + 1;
                    }
                    UdpCommandSender.Instance.Send(cmd);
                }
                return sentBoardId;
            }
        }

        /// <summary>
        /// 批量上传板书数据
        /// </summary>
        /// <param name="boardList">板书数据</param>
        /// <param name="studentList">目标学生列表</param>
        /// <param name="boardType">要发送的数据类型（ProductType）</param>
        /// <param name="isUnlockScreen">演示或上传板书时默认解锁终端</param>
        public void PostData(List<BoardBusinessData> boardList, List<string> studentList,
            BoardType boardType, bool isUnlockScreen = true)
        {
            // Returns without posting while stopped, or when there are no boards or no target
            // students.
            if (!isStarted || boardList == null || boardList.Count <= 0) { return; }

            if (studentList == null || studentList.Count <= 0) { return; }

            // Students are turned into interactive ids by reverse lookup in the class dictionary;
            // students without an entry are skipped, and if none match nothing is sent.
            List<string> sendList = new List<string>();
            var stuIdDic = ClassManager.Instance.StudentInteractiveIdDic;
            foreach (var stu in studentList)
            {
                string interactiveId = string.Empty;
                if (stuIdDic.TryGetKey(stu, out interactiveId))
                {
                    sendList.Add(interactiveId);
                }
            }
            if (sendList.Count <= 0) { return; }

            lock (syncRoot)
            {
                // Unlike the single-board overload, the screen is restored before any board is
                // posted.
                if (isUnlockScreen)
                {
                    //演示或上传板书时解锁终端
                    RemoteController.RestoreScreen();
                }
                // Holds only the id of the last posted board; if no board in the list is posted,
                // it stays 0.
                int result = 0;
                foreach (var item in boardList)
                {
                    if (item != null)
                    {
                        byte[] dataBytes = null;
                        // Every board carries the same interactive id list collected above, plus
                        // its own content and background color.
                        BoardData businessData = new BoardData()
                        {
                            IsAll = false,
                            TerminalInteractiveIdList = sendList,
                            BoardContent = item.BoardData,
                            BoardBackgroundColor = item.BackgroundColor
                        };
                        // Same version switch as the single-board overload; a null item or an
                        // unsupported version just skips that board.
                        if (AppConfig.CommunicationProtocolVersion == CommunicationProtocolVersion.Ver2016)
                        {
                            //采用JsonSerialize的方式
                            string boardDataJson = MireRa.CommonUtils.JsonHelper.Serialize<BoardData>(businessData);
                            dataBytes = Encoding.UTF8.GetBytes(boardDataJson);
                        }
                        else if (AppConfig.CommunicationProtocolVersion == CommunicationProtocolVersion.Ver2018)
                        {
                            dataBytes = ProtobufSerializer.Serialize(businessData).GZipCompress2M();
                        }

                        if (dataBytes != null)
                        {
                            result = PostData(new BoardDataInfo() { BoardType = boardType, DataContent = dataBytes });
                        }
                    }
                }

                MultiSendBoardCommand cmd = UdpCommandSender.Instance.TeacherCommandData.MultiSendBoardCommand;
                if (cmd != null)
                {
                    // The count follows the last posted id: if boards are posted as ids 7, 8 and
                    // 9, the count becomes 10.
                    cmd.CountOfSentBoards = result + 1;
                }
                UdpCommandSender.Instance.Send(cmd);
            }
        }

        #endregion

        /// <summary>
        /// Stops the current instance and drops its network sender; the next Instance access
        /// creates a new BoardSender with a new network sender.
        /// </summary>
        public static void Dispose()
        {
            lock (instanceSyncRoot)
            {
                if (_instance != null)
                {
                    _instance.Stop();
                    _instance.netBoardSender = null;
                }
                _instance = null;
            }
        }
    }

    /// <summary>
    /// Input item for the batch PostData; each one becomes its own BoardData with this background
    /// color and content.
    /// </summary>
    public class BoardBusinessData
    {
        /// <summary>
        /// 板书的背景色
        /// </summary>
        public string BackgroundColor { get; set; }

        /// <summary>
        /// 板书的二进制数据
        /// </summary>
        public byte[] BoardData { get; set; }
    }


}
