/*
 * Multicasts files to terminals over reliable UDP and reports their progress. Files are keyed by
 * MD5, so several file-manager IDs that name the same content share one block transfer. A
 * FileTransferCommand carrying the full file list and the network parameters is re-sent through
 * UdpCommandSender after every change. A background thread collects per-student success feedback
 * on its own UDP port. A timer turns send rates and feedback into percentages, the
 * FileTransferProgressNotify event and the closing of transfers every online client has received.
 * Dispose tears these down and sends the command back as Undefined with no files.
 */
namespace MireRa.Net
{
    using MireRa.CommonUtils;
    using MireRa.Core;
    using MireRa.NetTask;
    using BelraTro.MireRa.Communication.Toolkit.Synchronization;
    using BelraTro.MireRa.Communication.Toolkit.Net;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;
    using BelraTro.MireRa.Communication.Data.Command;
    using BelraTro.MireRa.Communication.Data.Heartbeat;
    using BelraTro.MireRa.Communication.Toolkit.IO;

    /// <summary>
    /// Owns one multicast sender and one feedback socket for its lifetime; it can be built directly
    /// or through GetInstance, which keeps one shared object until DisposeEx releases it.
    /// </summary>
    public class NewFileSender : IDisposable
    {
        /// <summary>
        /// Taken by Dispose and by the public methods that change the sender or
        /// filetransferCommand.FilesInfo; the feedback thread and the timer callback do not take
        /// it.
        /// </summary>
        private object rootInnerSynlock = new object();

        /// <summary>
        /// Keyed by file MD5; each value lists every file-manager ID using that content, so content
        /// added twice is posted to the sender once.
        /// </summary>
        private MultiSortedList<string, FileSendInfo> fileSendInfoDic = new MultiSortedList<string, FileSendInfo>();
        /// <summary>
        /// Every send carries the whole current file list and network parameters, never just the
        /// change.
        /// </summary>
        private FileTransferCommand filetransferCommand = new FileTransferCommand { CommandTargetType = CommandTargetType.Student, FileTransferSubCommand = FileSendSubCommand.Undefined };
        private static NewFileSender instance = null;
        private bool isDisposed;
        private NewMultiUdpServer multiUdpSender;
        private UdpClient fileReceiveResultListener;
        private static object staticInnerSynlock = new object();
        /// <summary>
        /// Read during field initialisation, so ClassManager.Instance must be usable before
        /// construction.
        /// </summary>
        private BelraTro.MireRa.Communication.Data.TerminalInteractiveInfos terminals = ClassManager.Instance.TerminalInteractiveInfos;
        private SingleThreadTimer updateProgressTimer;

        public NewFileSender(string multicastTargetIp, ushort multicastTargetPort, string multicastRetransTargetIp, ushort retransTargetPort, string hostIp, uint countOfClientsInCritical)
        {
            this.multiUdpSender = new NewMultiUdpServer(multicastTargetIp, multicastTargetPort, multicastRetransTargetIp, retransTargetPort, hostIp, countOfClientsInCritical, ushort.MaxValue);
            this.multiUdpSender.BlockDataSendMode = BlockDataSendMode.Serialize;
            // The port this socket ends up bound to is read back and advertised below as
            // ListenFeedbackPort, which tells terminals where to send their receipt reports.
            this.fileReceiveResultListener = NetClientHelper.CreateUdpClient(IPAddress.Any.ToString());
            ushort listenFeedbackPort = (ushort)(this.fileReceiveResultListener.Client.LocalEndPoint as IPEndPoint).Port;
            // Receive blocks until a datagram arrives; when Dispose closes the socket, the pending
            // Receive throws. The empty catch swallows that and any other error, so the loop only
            // stops once isDisposed is true.
            new Thread(delegate () {
                while (!this.isDisposed)
                {
                    try
                    {
                        IPEndPoint remoteEp = null;
                        if (this.fileReceiveResultListener != null)
                        {
                            byte[] resultData = this.fileReceiveResultListener.Receive(ref remoteEp);
                            if ((resultData != null) && (resultData.Length > 0))
                            {
                                this.OnFeedBackReceived(remoteEp, resultData);
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }) { IsBackground = true }.Start();
            this.updateProgressTimer = new SingleThreadTimer();
            // UpdateSendprogress runs on each tick of this timer with an interval of 1000.
            this.updateProgressTimer.Interval = 0x3e8;
            this.updateProgressTimer.Elapsed += new Action(this.UpdateSendprogress);
            this.updateProgressTimer.Start();
            // The first announcement carries an empty file list, but it already gives terminals
            // the group addresses, the port where the sender takes retransmission requests and the
            // feedback port.
            this.filetransferCommand.FileTransferSubCommand = FileSendSubCommand.Filetransferring;
            this.filetransferCommand.FilesInfo = new List<FileSendItem2>();
            this.filetransferCommand.NetworkParam = new ReliableMultiUdpWithFeedbackCommandData2 { 
                GroupIp = multicastTargetIp,
                GroupPort = multicastTargetPort,
                RetransGroupIp = multicastRetransTargetIp,
                RetransDestPort = retransTargetPort,
                ReceiveRetransPortList = new List<ushort>(),
                ListenFeedbackPort = listenFeedbackPort
            };
            this.filetransferCommand.NetworkParam.ReceiveRetransPortList.Add(this.multiUdpSender.RecvRetransRequestPort);
            UdpCommandSender.Instance.Send(this.filetransferCommand, 0);
        }

        /// <summary>
        /// Shares the transfer of identical content: a new MD5 posts the file as new block data,
        /// and a known MD5 resumes the existing transfer. Resuming matters because
        /// RemoveFileDataFromSendBuffer pauses a transfer once its last ID is gone. The ID is then
        /// marked unpaused and announced. After Dispose the sender is null and the call does
        /// nothing.
        /// </summary>
        public void AddFileToSendBuffer(string fileManagerID, string filePath)
        {
            lock (this.rootInnerSynlock)
            {
                if (this.multiUdpSender != null)
                {
                    // The hash is computed while the lock is held, so a large file delays every
                    // other locked caller until hashing ends.
                    string fileMD5 = FileHelper.GetFileMD5Hex(filePath);
                    FileSendInfo info = this.fileSendInfoDic[fileMD5];
                    if (info == null)
                    {
                        ulong netDataID = this.multiUdpSender.PostFileBlockData(filePath);
                        info = new FileSendInfo(fileMD5, netDataID);
                        this.fileSendInfoDic.Add(fileMD5, info);
                    }
                    else
                    {
                        // Example: content added as ID "1", then removed, leaves a paused
                        // transfer; adding it again as ID "2" lands here and restarts that same
                        // network data ID.
                        this.multiUdpSender.ResumeBlockTransfer(info.FileNetDataID);
                    }
                    info.FileSendStatusDic.Add(fileManagerID, false);
                    FileInfo fi = new FileInfo(filePath);
                    this.filetransferCommand.FilesInfo.Add(new FileSendItem2 { Id = fileManagerID, IsPause = false, Name = fi.Name, Size = fi.Length, NetDataId = info.FileNetDataID, Md5 = info.FileMD5 });
                    UdpCommandSender.Instance.Send(this.filetransferCommand, 0);
                }
            }
        }

        /// <summary>
        /// Order of teardown: the sender, the timer, then the feedback socket; the closing
        /// announcement goes out last. isDisposed is set at the end and is what lets the receive
        /// thread leave its loop.
        /// </summary>
        public void Dispose()
        {
            lock (this.rootInnerSynlock)
            {
                if (!this.isDisposed)
                {
                    if (this.multiUdpSender != null)
                    {
                        this.multiUdpSender.Dispose();
                        this.multiUdpSender = null;
                    }
                    if (this.updateProgressTimer != null)
                    {
                        this.updateProgressTimer.Elapsed -= new Action(this.UpdateSendprogress);
                        this.updateProgressTimer.Stop();
                        this.updateProgressTimer = null;
                    }
                    if (this.fileReceiveResultListener != null)
                    {
                        try
                        {
                            this.fileReceiveResultListener.Close();
                        }
                        catch
                        {
                        }
                        this.fileReceiveResultListener = null;
                    }
                    // The Undefined sub-command with a null list and null parameters tells
                    // terminals this transfer session has ended.
                    this.filetransferCommand.FileTransferSubCommand = FileSendSubCommand.Undefined;
                    this.filetransferCommand.FilesInfo = null;
                    this.filetransferCommand.NetworkParam = null;
                    UdpCommandSender.Instance.Send(this.filetransferCommand, 0);
                    this.isDisposed = true;
                }
            }
        }

        /// <summary>
        /// Only the shared instance is disposed; objects built with the constructor are untouched.
        /// The next GetInstance builds a fresh one.
        /// </summary>
        public static void DisposeEx()
        {
            lock (staticInnerSynlock)
            {
                if (instance != null)
                {
                    instance.Dispose();
                    instance = null;
                }
            }
        }

        /// <summary>
        /// The addresses and host IP are read on every call but only used when no instance exists;
        /// later calls return the existing object even if those settings have changed.
        /// </summary>
        public static NewFileSender GetInstance()
        {
            string multicastTargetIp = NetAddress.FileTransferNormalSendGroupIp;
            ushort multicastTargetPort = NetAddress.FileTransferNormalSendGroupPort;
            string multicastRetransTargetIp = NetAddress.FileTransferRetransSendGroupIp;
            ushort retransTargetPort = NetAddress.FileTransferRetransSendDestPort;
            string hostIp = GlobalNetworkParameter.HostIpInUse;
            lock (staticInnerSynlock)
            {
                if (instance == null)
                {
                    instance = new NewFileSender(multicastTargetIp, multicastTargetPort, multicastRetransTargetIp, retransTargetPort, hostIp, (uint) AppConfig.CountOfClientsInCritical);
                }
                return instance;
            }
        }

        /// <summary>
        /// Runs on the receive thread and parses in three layers: UTF-8 JSON into
        /// TerminalCommandDataBase, its Params re-read as {studentId, fileStates}, then each state
        /// as {id, isFinish}. A parse failure at any layer is logged, and that layer is skipped.
        /// Only Succeed results are recorded; every other result is ignored.
        /// </summary>
        private void OnFeedBackReceived(IPEndPoint remoteEp, byte[] resultData)
        {
            if ((resultData != null) && (resultData.Length != 0))
            {
                TerminalCommandDataBase terminalCommandDatabase;
                string json = Encoding.UTF8.GetString(resultData, 0, resultData.Length);
                try
                {
                    terminalCommandDatabase = JsonHelper.DeSerialize<TerminalCommandDataBase>(json);
                }
                catch (Exception exception)
                {
                    Logger.Log.Error(string.Format("NewFileSender OnFeedbackReceived feedback Json Exception:{0}", json), exception);
                    terminalCommandDatabase = null;
                }
                if ((terminalCommandDatabase != null) && (terminalCommandDatabase.Params != null))
                {
                    var anyTypeObj = terminalCommandDatabase.Params;
                    var sss = new 
                    { 
                        studentId = (string)null,
                        fileStates = (List<object>)null
                    };
                    try
                    {
                        sss = JsonHelper.DeSerializeAnonymousType(anyTypeObj.ToString(), sss);
                    }
                    catch (Exception exception2)
                    {
                        Logger.Log.Error(string.Format("NewFileSender OnFeedbackReceived feedback Json Exception:{0}", anyTypeObj.ToString()), exception2);
                        sss = null;
                    }
                    if (sss != null)
                    {
                        string uID = sss.studentId;
                        List<object> fileStates = sss.fileStates;
                        if ((!string.IsNullOrWhiteSpace(uID) && (fileStates != null)) && (fileStates.Count > 0))
                        {
                            foreach (object info in fileStates)
                            {
                                var fileStateSSS = new 
                                { 
                                    id = string.Empty, 
                                    isFinish = unchecked((TerminalBehaviorResultType)(-1))
                                };
                                try
                                {
                                    fileStateSSS = JsonHelper.DeSerializeAnonymousType(info.ToString(), fileStateSSS);
                                }
                                catch (Exception exception3)
                                {
                                    Logger.Log.Error(string.Format("NewFileSender OnFeedbackReceived feedback Json Exception:{0}", info.ToString()), exception3);
                                    fileStateSSS = null;
                                }
                                if (fileStateSSS != null)
                                {
                                    string fileManageID = fileStateSSS.id;
                                    TerminalBehaviorResultType type = fileStateSSS.isFinish;
                                    if (type == TerminalBehaviorResultType.Succeed)
                                    {
                                        // When the reported id matches a key of fileSendInfoDic,
                                        // the student is added to that transfer's receiver set,
                                        // which UpdateSendprogress checks to decide completion.
                                        FileSendInfo fsInfo = this.fileSendInfoDic[fileManageID];
                                        if (fsInfo != null)
                                        {
                                            fsInfo.HasRecvFileTerminalIDs.Add(uID, uID);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// An unknown ID does nothing. The FileSendInfo stays in the dictionary after its last ID
        /// is removed, and the transfer is only paused, not closed, so AddFileToSendBuffer can
        /// resume it for the same content later.
        /// </summary>
        public void RemoveFileDataFromSendBuffer(string fileManagerID)
        {
            ulong fileNetDataID = 0L;
            // The owning transfer is looked up on a copy of the values before the lock is taken.
            FileSendInfo sendInfo = (from f in this.fileSendInfoDic.ValueList.ToList<FileSendInfo>() where (f != null) && f.FileSendStatusDic.IsExsit(fileManagerID) select f).FirstOrDefault<FileSendInfo>();
            if (sendInfo != null)
            {
                fileNetDataID = sendInfo.FileNetDataID;
                lock (this.rootInnerSynlock)
                {
                    if (this.multiUdpSender != null)
                    {
                        sendInfo.FileSendStatusDic.Remove(fileManagerID);
                        if (sendInfo.FileSendStatusDic.Count <= 0)
                        {
                            this.multiUdpSender.PauseBlockTransfer(fileNetDataID);
                        }
                        // The ID is dropped from the announced list and the whole list re-sent
                        // only if it was listed.
                        FileSendItem2 info = (from f in this.filetransferCommand.FilesInfo
                            where f.Id == fileManagerID
                            select f).FirstOrDefault<FileSendItem2>();
                        if (info != null)
                        {
                            this.filetransferCommand.FilesInfo.Remove(info);
                            UdpCommandSender.Instance.Send(this.filetransferCommand, 0);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stores the pause flag for one ID, then applies it to the shared transfer. Example: IDs
        /// "a" and "b" share one MD5; pausing "a" leaves the transfer running for "b", and only
        /// once "b" is paused too does All return true and pause it. Unpausing any one ID resumes
        /// it at once.
        /// </summary>
        public void SetFileTransferStatus(string fileManagerID, bool isPause)
        {
            ulong fileNetDataID = 0L;
            FileSendInfo sendInfo = (from f in this.fileSendInfoDic.ValueList.ToList<FileSendInfo>() where (f != null) && f.FileSendStatusDic.IsExsit(fileManagerID) select f).FirstOrDefault<FileSendInfo>();
            if (sendInfo != null)
            {
                // The flag is written before the lock is taken, and it is written even when the
                // sender is already disposed.
                sendInfo.FileSendStatusDic.Add(fileManagerID, isPause);
                fileNetDataID = sendInfo.FileNetDataID;
                lock (this.rootInnerSynlock)
                {
                    if (this.multiUdpSender != null)
                    {
                        if (!isPause)
                        {
                            this.multiUdpSender.ResumeBlockTransfer(fileNetDataID);
                        }
                        else if ((from v in sendInfo.FileSendStatusDic.ValueList.ToList<bool>() select v).All<bool>(v => v))
                        {
                            this.multiUdpSender.PauseBlockTransfer(fileNetDataID);
                        }
                        FileSendItem2 info = (from f in this.filetransferCommand.FilesInfo
                            where f.Id == fileManagerID
                            select f).FirstOrDefault<FileSendItem2>();
                        if (info != null)
                        {
                            info.IsPause = isPause;
                            UdpCommandSender.Instance.Send(this.filetransferCommand, 0);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the timer thread. Each transfer counts as finished when every terminal online as
        /// a Client appears in its receiver set. The Foreach callback returns false at the first
        /// terminal missing from the set, which ends the scan. With no client online, a transfer
        /// therefore counts as finished. Progress entries are made only for unpaused IDs.
        /// </summary>
        private void UpdateSendprogress()
        {
            List<string> fIDList = (from m in this.fileSendInfoDic.KeyList select m).ToList<string>();
            if ((fIDList != null) && (fIDList.Count > 0))
            {
                Dictionary<string, FileTransferProgressInfo> progressInfoDic = new Dictionary<string, FileTransferProgressInfo>();
                List<ulong> netDataIDList = new List<ulong>();
                foreach (string fileMD5 in fIDList)
                {
                    FileSendInfo sendInfo = this.fileSendInfoDic[fileMD5];
                    if (sendInfo != null)
                    {
                        // After Dispose the sender is null, so the rate reads as 0.
                        double sendRate = (this.multiUdpSender == null) ? 0.0 : this.multiUdpSender.GetBlockSendRate(sendInfo.FileNetDataID);
                        bool isFinishTransfer = true;

                        this.terminals.Foreach(t =>
                        {
                            if (t.TerminalTyppeOnline.HasFlag(StudentTerminalType.Client) && !sendInfo.HasRecvFileTerminalIDs.IsExsit(t.InteractiveID))                            
                            {
                                isFinishTransfer = false;
                                return false;
                            }

                            return true;
                        });
                        List<string> fileManagerIDs = new List<string>();
                        sendInfo.FileSendStatusDic.Foreach((id, isPause) =>
                        {
                            if (!isPause)
                            {
                                fileManagerIDs.Add(id);
                            }
                            return true;
                        });
                        foreach (string fileManageID in fileManagerIDs)
                        {
                            // Every unpaused ID sharing one MD5 gets the same rate and finished
                            // flag, since they share a single network transfer.
                            progressInfoDic[fileManageID] = new FileTransferProgressInfo(sendRate, isFinishTransfer);
                        }
                        if (isFinishTransfer)
                        {
                            netDataIDList.Add(sendInfo.FileNetDataID);
                        }
                    }
                }
                bool needSend = false;
                // Percentages are written into the command held by
                // UdpCommandSender.Instance.TeacherCommandData, and it is sent only when at least
                // one value changed.
                FileTransferCommand sendCommand =  UdpCommandSender.Instance.TeacherCommandData.FileTransferCommand;

                foreach (var item in progressInfoDic)
                {
                    string fileManageID = item.Key;
                    // The rate is scaled to a whole percent, rounded up and capped: a rate of
                    // 0.423 gives 42.3, which rounds up to 43, and a rate of 1.2 gives 120, which
                    // is capped at 100.
                    int progressValue = Math.Min((int) Math.Ceiling((double) (item.Value.TransferRate * 100.0)), 100);
                    if (((sendCommand != null) && (sendCommand.FilesInfo != null)))
                    {
                            FileSendItem2 info = sendCommand.FilesInfo.FirstOrDefault<FileSendItem2>(f => f.Id.Equals(fileManageID));
                            if ((info != null) && (info.HasSentRate != progressValue))
                            {
                                info.HasSentRate = (uint) progressValue;
                                needSend = true;
                            }
                    }
                }
                if (needSend)
                {
                    UdpCommandSender.Instance.Send(sendCommand, 0);
                }
                // The event is raised on every tick that has transfers, even when all IDs are
                // paused and the dictionary is empty.
                this.OnFileTransferProgressNotify(progressInfoDic);
                if ((this.multiUdpSender != null) && (netDataIDList.Count > 0))
                {
                    // Nothing here removes entries from fileSendInfoDic, so a finished transfer is
                    // reported and passed to ClosureBlockDatas again on later ticks.
                    this.multiUdpSender.ClosureBlockDatas(netDataIDList);
                }
            }
        }

        public event Action<Dictionary<string, FileTransferProgressInfo>> FileTransferProgressNotify;

        private void OnFileTransferProgressNotify(Dictionary<string, FileTransferProgressInfo> dic)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot turn the call into a null invocation.
            Action<Dictionary<string, FileTransferProgressInfo>> fileTransferProgressNotify = this.FileTransferProgressNotify;
            if (fileTransferProgressNotify != null)
            {
                fileTransferProgressNotify(dic);
            }
        }

        /// <summary>
        /// Per-content record: FileSendStatusDic maps each file-manager ID to its pause flag, and
        /// HasRecvFileTerminalIDs holds the student IDs that reported success, stored as both key
        /// and value.
        /// </summary>
        internal class FileSendInfo
        {
            public FileSendInfo(string fileMD5, ulong netDataID)
            {
                this.FileMD5 = fileMD5;
                this.FileNetDataID = netDataID;
                this.HasRecvFileTerminalIDs = new MultiSortedList<string, string>();
                this.FileSendStatusDic = new MultiSortedList<string, bool>();
            }

            public string FileMD5 { get; private set; }

            public MultiSortedList<string, bool> FileSendStatusDic { get; private set; }

            public ulong FileNetDataID { get; private set; }

            public MultiSortedList<string, string> HasRecvFileTerminalIDs { get; private set; }
        }
    }
}
