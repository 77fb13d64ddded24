/*
 * Runs the PC side of phone-driven remote control. A main TCP listener accepts one controlling
 * phone, and a receive thread reads length-prefixed frames from it. Those frames either set the
 * encryption mode or carry JSON commands, which are dispatched to every controllable WPF window.
 * Replies go back through SendData, and two 2-second timers push board snapshots and class roster
 * changes while a 10-second monitor checks the link. Side listeners accept file uploads and
 * compare each peer's IP address with the controlling phone's. The shared flags isStarted,
 * isRemoteConnected, isRemoteOperating, isAlive and encryptMode coordinate the background threads,
 * and StopRemoteControl is the only place a session is ended.
 */
using System;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using MireRa.CommonUtils;
using System.Diagnostics;
using MireRa.CommonUtils.Logger;
using SocketProxy;
using System.Threading.Tasks;
using SocketProxy.ColaSocket.Client;
using MireRa.Net;
using MireRa.RemoteControl.Mark;
using System.IO;
using MireRa.RemoteControl.RemoteFile;
using BelraTro.MireRa.Communication.Toolkit.Net;
using BelraTro.MireRa.Communication.Toolkit.Encrypt;
using MireRa.Model;
using MireRa.NetTask;
using Newtonsoft.Json;
using MireRa.Core;

namespace MireRa.RemoteControl
{
    /// <summary>
    /// 移动讲台远程控制控制器
    /// </summary>
    public class MobilePlatformController
    {
        /// <summary>
        /// 单例
        /// </summary>
        private static MobilePlatformController _instance = null;

        /// <summary>
        /// 是否已经启动远程功能
        /// </summary>
        private bool isStarted = false;

        /// <summary>
        /// 是否可以连接到移动讲台
        /// </summary>
        private bool canConnectMobilePlatform = true;

        /// <summary>
        /// 当前已经连接的移动讲台的手机信息
        /// </summary>
        private MobilePhoneInfo remotingPhoneInfo = null;

        /// <summary>
        /// 与其他手机端作为远程控制端成功建立连接后
        /// 是否正在控制截屏
        /// </summary>
        private bool isRemoteConnected = false;

        /// <summary>
        /// Heartbeat flag: set to true by any full frame header from the phone and by each
        /// successful send, and cleared by every network monitor tick. A tick that finds it still
        /// false probes the link.
        /// </summary>
        private bool isAlive = false;

        /// <summary>
        /// 是否正在远程操作
        /// </summary>
        private bool isRemoteOperating = false;

        /// <summary>
        /// 加密方式
        /// </summary>
        private EncryptMode encryptMode = EncryptMode.None;

        #region 监听器资源
        /// <summary>
        /// 主线程
        /// </summary>
        private System.Threading.Thread mainListenThread = null;
        /// <summary>
        /// 主监听器
        /// </summary>
        private TcpListener mainListener = null;

        /// <summary>
        /// 大文件监听线程
        /// </summary>
        private System.Threading.Thread bigFileUploadListenerThread = null;
        /// <summary>
        /// 大文件监听器
        /// </summary>
        private TcpListener bigFileUploadListener = null;
        /// <summary>
        /// 大文件接收器
        /// </summary>
        private BigFileReceiver bigFileReceiver = null;

        /// <summary>
        /// 标准文件监听器
        /// </summary>
        private TcpReceiveServer standFileUploadListener;
        /// <summary>
        /// 标准文件接收器
        /// </summary>
        private FileReceiver standFileReceiver = null;

        /// <summary>
        /// 多文件监听器
        /// </summary>
        private TcpReceiveServer multiBigFileUploadListener;
        /// <summary>
        /// 多文件接收器
        /// </summary>
        private FileReceiver multiBigFileReceiver = null;
        #endregion 监听器资源

        #region Tcp连接
        /// <summary>
        /// 控制者连接
        /// </summary>
        private System.Net.Sockets.TcpClient remoteControlClient = null;
        #endregion Tcp连接


        /// <summary>
        /// 单例
        /// </summary> 
        public static MobilePlatformController Instance
        {
            // Built on first read and kept until the static Dispose clears it. A read after
            // Dispose creates a fresh controller with every flag back at its default.
            get
            {
                if (_instance == null)
                {
                    _instance = new MobilePlatformController();
                }
                return _instance;
            }
        }

        /// <summary>
        /// 监听端口
        /// </summary>
        public ushort ListenerPort
        {
            get
            {
                if (mainListener != null)
                {
                    // Reports the port the main listener actually bound, so the phone can be told
                    // where to connect. It is 0 before StartListen runs and after StopMainListen
                    // drops the listener.
                    return (ushort)((IPEndPoint)mainListener.LocalEndpoint).Port;
                }
                return 0;
            }
        }

        /// <summary>
        /// 监听端口
        /// </summary>
        public ushort StandFileListenerPort
        {
            get
            {
                // Reports 0 unless the standard-file server exists and reports itself started. A
                // stopped listener is set to null, so it also reports 0.
                if (standFileUploadListener != null && standFileUploadListener.IsStart)
                {
                    return (ushort)standFileUploadListener.LocalEndPoint.Port;
                }
                return 0;
            }
        }

        /// <summary>
        /// 允许移动讲台连接
        /// </summary>
        public bool CanConnectMobilePlatform
        {
            get { return canConnectMobilePlatform; }
            set
            {
                // Only a real change does anything, so setting the same value again does not kick
                // the phone a second time.
                if (value != canConnectMobilePlatform)
                {
                    canConnectMobilePlatform = value;
                    if (!value)
                    {
                        // Turning connections off ends the current session at once.
                        // KickOutRemoteConnecter notifies the phone, stops remote control and
                        // kicks the standard-file uploader.
                        KickOutRemoteConnecter();
                    }
                }
            }
        }

        /// <summary>
        /// 移动讲台控制是否启动
        /// </summary>
        public bool IsStart
        {
            get { return isStarted; }
        }

        /// <summary>
        /// 当前已经连接的移动讲台的手机信息
        /// </summary>
        public MobilePhoneInfo RemotingPhoneInfo
        {
            get { return remotingPhoneInfo; }
            set
            {
                // The comparison is by reference. Assigning a new object with equal contents still
                // raises RemotingPhoneInfoUpdated, and assigning the same object does not.
                if (remotingPhoneInfo != value)
                {
                    remotingPhoneInfo = value;
                    if (RemotingPhoneInfoUpdated != null)
                    {
                        RemotingPhoneInfoUpdated(value);
                    }
                }
            }
        }

        /// <summary>
        /// 远程屏幕打开协同绘制控制器
        /// </summary>
        public MarkControler MarkControlerClient { get; private set; }
        /// <summary>
        /// 是否远程操作
        /// </summary> 
        public bool IsRemoteConnected
        {
            get { return isRemoteConnected; }
        }

        /// <summary>
        /// 手机端TcpClient
        /// </summary>
        public System.Net.Sockets.TcpClient RemoteControlClient
        {
            get { return remoteControlClient; }
        }

        #region Tcp监听
        /// <summary>
        /// 开始监听
        /// </summary>
        private void StartListen()
        {
            // Guarded by isStarted, so a second Start call leaves the existing listeners and
            // threads alone.
            if (isStarted)
            {
                return;
            }
            // Set before any thread is created, because the accept loops and the receive loop run
            // only while this flag is true.
            isStarted = true;
            // The main listener is started first, and it also starts the receive thread. The file
            // listeners follow, then the collaboration controller is created.
            StartMainListen();
            StartBigFileListen();
            StartStandFileListen();
            StartMultiBigFileListen();
            StartAssistReceiveListen();
        }

        /// <summary>
        /// 开始主监听
        /// </summary>
        private void StartMainListen()
        {
            if (mainListener == null)
            {
                // Bound to IPAddress.Any through NetClientHelper. The listener is reused if it
                // already exists, so the port stays the same until StopMainListen clears it.
                mainListener = NetClientHelper.CreateTcpListener(IPAddress.Any);
                if (mainListener != null)
                {
                    // Allows a backlog of up to 10 pending connections.
                    mainListener.Start(10);
                }
            }
            // Accept loop: it runs until StopListen clears isStarted and stops the listener, which
            // unblocks the pending AcceptTcpClient with a SocketException.
            mainListenThread = new Thread(
                delegate()
                {
                    while (isStarted)
                    {
                        try
                        {
                            // Blocks this background thread until a phone connects.
                            System.Net.Sockets.TcpClient tcpClient = mainListener.AcceptTcpClient();
                            tcpClient.NoDelay = true;
                            // NoDelay sends small command frames without batching. DontLinger lets
                            // Close return without waiting for unsent data.
                            tcpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontLinger, true);
                            // When connections are disabled, the phone receives a failure notice
                            // and is disconnected without becoming the controller.
                            if (!CanConnectMobilePlatform)
                            {
                                // NotifyFailureAndClose already closes the socket. The Close and
                                // continue that follow only make sure the loop moves on to the
                                // next accept.
                                OnReceiveLaterTcpConnect(new LaterClient() { TcpClient = tcpClient ,EncryptMode = encryptMode}, "当前已禁止移动讲台连接");
                                tcpClient.Close();
                                continue;
                            }
                            Report(string.Format("MobilePlatformController文件 => 接收到Tcp连接,来源:{0}", ((IPEndPoint)tcpClient.Client.RemoteEndPoint).Address));
                            if (tcpClient != null && tcpClient.Connected)
                            {
                                // Every accepted connection is counted for statistics, whether it
                                // becomes the controller or is rejected below.
                                App.Statistics.Behavior(MireRa.Interface.ICModuleEnum.MobilePlatform);
                                MireRa.Core.ModuleStatisticsManager._RemoteCounts = 1;
                                // No session is active, so the new phone becomes the controller.
                                if (!isRemoteConnected)
                                {
                                    // isAlive is marked true so the next monitor tick does not
                                    // treat the new link as dead before its first frame.
                                    isAlive = true;
                                    remoteControlClient = tcpClient;
                                    isRemoteConnected = true;
                                    isRemoteOperating = false;
                                    // Passing false only announces the session and starts the RTMP
                                    // server. Initial data is sent later, when the receive thread
                                    // sees the encryption handshake header.
                                    StartRemoteControl(false);
                                }
                                else
                                {
                                    // A second connection from the controlling phone's IP address
                                    // is treated as a reconnect, and it replaces the old socket.
                                    if (IsTheSameTcpClient(remoteControlClient, tcpClient))
                                    {
                                        isAlive = true;
                                        System.Net.Sockets.TcpClient oldClient = remoteControlClient;
                                        remoteControlClient = tcpClient;
                                        // Closing the old client makes its pending Receive throw
                                        // on the receive thread. Because that thread's saved
                                        // client no longer equals remoteControlClient, the error
                                        // does not stop the new session.
                                        oldClient.Close();
                                        isRemoteConnected = true;
                                        isRemoteOperating = false;
                                        // Passing true resets the board baseline and sends the
                                        // initial data straight away, without waiting for a
                                        // handshake.
                                        StartRemoteControl(true);
                                    }
                                    else
                                    {
                                        // A phone from any other IP address is refused while a
                                        // session is active.
                                        OnReceiveLaterTcpConnect(new LaterClient() { TcpClient = tcpClient, EncryptMode = encryptMode }, "PC已被控制，当前不允许连接");
                                    }
                                }
                            }
                        }
                        catch (SocketException exSocket)
                        {
                            // Socket errors with code 10004 are not logged. All other socket
                            // errors are logged, and the loop keeps accepting.
                            if (exSocket.ErrorCode != 10004)
                            {
                                Report(string.Format("MobilePlatformController文件 => 与移动端建立连接时候发生套接字异常：{0}", exSocket.Message), exSocket);
                            }
                        }
                        catch (Exception ex)
                        {
                            Report(string.Format("MobilePlatformController文件 => 与移动端建立连接时候发生异常：{0}", ex.Message), ex);
                        }
                    }
                });
            // A background thread, so it does not keep the process alive at exit.
            mainListenThread.IsBackground = true;
            mainListenThread.Start();
            // The single receive thread is started together with the main listener. It idles until
            // a session exists.
            StartDataReceive();
        }

        /// <summary>
        /// 开始大文件监听
        /// </summary>
        private void StartBigFileListen()
        {
            if (bigFileUploadListener == null)
            {
                bigFileUploadListener = NetClientHelper.CreateTcpListener(IPAddress.Any);
                if (bigFileUploadListener != null)
                {
                    // Big-file uploads are accepted with a backlog of 2.
                    bigFileUploadListener.Start(2);
                }
            }
            bigFileUploadListenerThread = new Thread(
                delegate()
                {
                    while (isStarted)
                    {
                        try
                        {
                            System.Net.Sockets.TcpClient tcpClient = bigFileUploadListener.AcceptTcpClient();
                            tcpClient.NoDelay = true;
                            // Only accepted from the controlling phone's IP address.
                            // IsTheSameTcpClient returns false when no phone is connected, so
                            // every big-file connection is then closed.
                            if (IsTheSameTcpClient(tcpClient, remoteControlClient))
                            {
                                // One receiver is created and kept for reuse. Its update event is
                                // wired only once, here, and StopRemoteControl unwires it again.
                                if (bigFileReceiver == null)
                                {
                                    bigFileReceiver = new BigFileReceiver();
                                    bigFileReceiver.BigFileInfoUpdated += OnBigFileInfoUpdated;
                                }
                                // Any transfer still in progress is stopped before the receiver
                                // takes the new connection.
                                bigFileReceiver.Stop();
                                // The receiver uses whichever encryption mode the main channel
                                // last negotiated, plus the shared DES key and IV.
                                bigFileReceiver.Start(tcpClient,encryptMode,keyBytes,ivBytes);
                            }
                            else if (tcpClient != null)
                            {
                                tcpClient.Close();
                                tcpClient = null;
                            }
                        }
                        catch (SocketException exSocket)
                        {
                            if (exSocket.ErrorCode != 10004)
                            {
                                Report(string.Format("MobilePlatformController文件 => 与大文件发送端建立连接时候发生套接字异常：{0}", exSocket.Message), exSocket);
                            }
                        }
                        catch (Exception ex)
                        {
                            Report(string.Format("MobilePlatformController文件 => 与大文件发送端建立连接时候发生异常：{0}", ex.Message), ex);
                        }
                    }
                });
            bigFileUploadListenerThread.IsBackground = true;
            bigFileUploadListenerThread.Start();
        }

        /// <summary>
        /// 开始多文件监听
        /// </summary>
        private void StartMultiBigFileListen()
        {
            if (multiBigFileUploadListener == null)
            {
                // The multi-file server listens on fixed port 8881. Its port is reported to the
                // phone in NotifyBigDataListenPort.
                multiBigFileUploadListener = new TcpReceiveServer();
                multiBigFileUploadListener.Connected += MultiBigFileUploadListener_Connected;
                multiBigFileUploadListener.Disconnected += MultiBigFileUploadListener_Disconnected;
                multiBigFileUploadListener.OnReceived += MultiBigFileUploadListener_OnReceived;
                multiBigFileUploadListener.StartReceive(8881);
            }
        }

        /// <summary>
        /// Frames are passed to the current multi-file receiver with their tag. They are dropped
        /// when no receiver exists.
        /// </summary>
        private void MultiBigFileUploadListener_OnReceived(SocketSession session, int tag, byte[] data)
        {
            if (multiBigFileReceiver != null)
            {
                multiBigFileReceiver.Receive(tag, data);
            }
        }

        private void MultiBigFileUploadListener_Disconnected(SocketSession session)
        {
            // Only the session that owns the receiver clears it. A later upload can start only
            // after this runs, because Connected refuses while a receiver exists.
            if (multiBigFileReceiver != null && multiBigFileReceiver.SocketSession == session)
            {
                multiBigFileReceiver.DownloadListProgressChanged -= MultiBigFileReceiver_DownloadListProgressChanged;
                multiBigFileReceiver.DownloadListCompleted -= OnMultiBigFileReceiver_DownloadListCompleted;
                multiBigFileReceiver = null;
                Log.Info("MultiBigFile:{0}已断开", session.RemoteEndPoint.ToString());
            }
            else
                Log.Warning("MultiBigFile:{0}非法连接已断开", session.RemoteEndPoint.ToString());
        }

        /// <summary>
        /// 多文件监听器有新的链接
        /// </summary>
        /// <param name="session"></param>
        private void MultiBigFileUploadListener_Connected(SocketSession session)
        {
            // Starts as true, so when no phone controls the PC, a connection from any address is
            // accepted.
            bool isSameClient = true;
            try
            {
                if (remoteControlClient != null)
                {
                    var remoteEndPoint = remoteControlClient.Client.RemoteEndPoint as IPEndPoint;
                    var newClientEndPoint = session.Client.RemoteEndPoint as IPEndPoint;
                    // Only IP addresses are compared, because the upload socket always uses a
                    // different port from the control socket.
                    isSameClient = remoteEndPoint != null && newClientEndPoint != null
                        && remoteEndPoint.Address.ToString() == newClientEndPoint.Address.ToString();
                }
            }
            catch (Exception ex)
            {
                // Errors while reading endpoints are only logged. isSameClient keeps its last
                // value, which is still true if the exception happened before the assignment.
                Log.Warning(ex.ToString());
            }
            // Only one multi-file upload runs at a time. It must come from the controlling phone
            // while connections are allowed.
            if (multiBigFileReceiver == null && CanConnectMobilePlatform && isSameClient)
            {
                // Multi-file uploads use the same encryption mode and key as the control channel.
                multiBigFileReceiver = new FileReceiver(session, encryptMode, keyBytes, ivBytes);
                multiBigFileReceiver.DownloadListProgressChanged += MultiBigFileReceiver_DownloadListProgressChanged;
                multiBigFileReceiver.DownloadListCompleted += OnMultiBigFileReceiver_DownloadListCompleted;
                Log.Info("MultiBigFile:{0}已连接", session.RemoteEndPoint.ToString());
                return;
            }
            // A rejected session is sent a result object with tag 3 and the code and text shown,
            // then closed at once.
            session.SendDataObj<MireRa.RemoteControl.RemoteFile.RemoteDefaultResult>(3, new RemoteDefaultResult("000002", "当前不允许连接"));
            session.Close(SocketCloseReason.None, 0);
            Log.Info("MultiBigFile:当前连接{0}未关闭，阻止其他连接{1}",
                multiBigFileReceiver != null ? multiBigFileReceiver.SocketSession.RemoteEndPoint.ToString() : string.Empty,
                session.RemoteEndPoint.ToString());
        }

        /// <summary>
        /// 多文件下载进度更新（单个mp4文件）
        /// </summary>
        /// <param name="fileList"></param>
        private void MultiBigFileReceiver_DownloadListProgressChanged(StandFileProgressInfoList fileList)
        {
            // Progress is forwarded as standard-file progress only when exactly one file is in the
            // list and its extension, without a leading dot and in any case, is mp4. For example,
            // ".MP4" becomes "mp4" and matches.
            if (fileList.Files != null && fileList.Files.Count == 1
                && fileList.Files.All(r => r.FileExt.TrimStart('.').ToLower() == "mp4"))
            {
                StandFileProgressInfo file = fileList.Files.FirstOrDefault();
                if (StandFileDownloadPorgessChanged != null)
                {
                    StandFileDownloadPorgessChanged(new StandFileMetadata()
                    {
                        Source = StandFileMetadata.StandFileSource.None,
                        FileExt = file.FileExt,
                        FileName = file.FileName,
                        FilePath = file.FullName,
                        Progress = fileList.Progress,
                        IsCancelled = fileList.IsCancelled,
                        IsError = fileList.IsError
                    });
                }
            }
        }

        /// <summary>
        /// 多文件接收完成
        /// 单个视频按标准文件处理，图片作为上传图片指令处理
        /// </summary>
        /// <param name="fileList"></param>
        private void OnMultiBigFileReceiver_DownloadListCompleted(StandFileProgressInfoList fileList)
        {
            // A single video is reported through StandFileDownloadCompleted, just like a
            // standard-file upload. The video test here is Utils.IsVideoByExt, not the mp4 check
            // used for progress.
            if (fileList.Files != null && fileList.Files.Count == 1
                && fileList.Files.All(r => Utils.IsVideoByExt(r.FileExt)))
            {
                StandFileProgressInfo file = fileList.Files.FirstOrDefault();
                if (StandFileDownloadCompleted != null)
                {
                    StandFileDownloadCompleted(new StandFileMetadata()
                    {
                        Source = StandFileMetadata.StandFileSource.None,
                        FileExt = file.FileExt,
                        FileName = file.FileName,
                        FilePath = file.FullName,
                        Progress = fileList.Progress,
                        IsCancelled = fileList.IsCancelled,
                        IsError = fileList.IsError
                    });
                }
                return;
            }
            // If nothing was cancelled or failed and every file has an image extension, the images
            // become one UploadImageData command. All returns true for an empty list, so an empty
            // list yields a command with no images.
            if (!fileList.IsError && !fileList.IsCancelled
                && fileList.Files.All(r => Utils.IsImageByExt(r.FileExt)))
            {
                MobilePlatformRemoteControlCommand command = new MobilePlatformRemoteControlCommand();
                command.Command = MobilePlatformRemoteOperType.UploadImageData;
                List<byte[]> imageDatas = new List<byte[]>();
                foreach (StandFileProgressInfo file in fileList.Files)
                {
                    // Each image file is read completely into memory before the command is built.
                    imageDatas.Add(System.IO.File.ReadAllBytes(file.FullName));
                }
                command.CommandParams = new { ImageDatas = imageDatas };
                // The command goes through the same window dispatch as commands received from the
                // phone.
                OnRemoteControlCommandReceived(command.RemoteControlCommand2LocalCommands());
            }
        }

        /// <summary>
        /// 开始标准文件监听
        /// </summary>
        private void StartStandFileListen()
        {
            if (standFileUploadListener == null)
            {
                // The standard-file server listens on fixed port 8880. StandFileListenerPort
                // reports its bound port.
                standFileUploadListener = new TcpReceiveServer();
                standFileUploadListener.Connected += StandFileUploadListener_Connected;
                standFileUploadListener.Disconnected += StandFileUploadListener_Disconnected;
                standFileUploadListener.OnReceived += StandFileUploadListener_OnReceived;
                standFileUploadListener.StartReceive(8880);
            }
        }

        private void StandFileUploadListener_OnReceived(SocketSession session, int tag, byte[] data)
        {
            if (standFileReceiver != null)
            {
                // Frames are passed to the current standard-file receiver. They are dropped when
                // no receiver is attached.
                standFileReceiver.Receive(tag, data);
            }
        }
       
        

        private void StandFileUploadListener_Disconnected(SocketSession session)
        {
            // Only the owning session detaches the receiver. Disconnects of rejected sessions are
            // just logged.
            if (standFileReceiver != null && standFileReceiver.SocketSession == session)
            {
                standFileReceiver.DownloadCompleted -= OnStandFileReceiver_DownloadCompleted; 
                standFileReceiver.DownloadProgressChanged -= OnStandFileReceiver_DownloadPorgessChanged;
                standFileReceiver = null;
                Log.Info("{0}已断开", session.RemoteEndPoint.ToString());
            }
            else
                Log.Warning("{0}非法连接已断开", session.RemoteEndPoint.ToString());
        }

        /// <summary>
        /// 标准文件监听器有新的链接
        /// </summary>
        /// <param name="session"></param>
        private void StandFileUploadListener_Connected(SocketSession session)
        {
            // Same address check as for multi-file uploads: with no controlling phone, any address
            // passes.
            bool isSameClient = true;
            try
            {
                if (remoteControlClient != null)
                {
                    var remoteEndPoint = remoteControlClient.Client.RemoteEndPoint as IPEndPoint;
                    var newClientEndPoint = session.Client.RemoteEndPoint as IPEndPoint;
                    isSameClient = remoteEndPoint != null && newClientEndPoint != null
                        && remoteEndPoint.Address.ToString() == newClientEndPoint.Address.ToString();
                }
            }
            catch (Exception ex)
            {
                Log.Warning(ex.ToString());
            }
            // Only one standard-file upload at a time, from the controlling phone, while
            // connections are allowed.
            if (standFileReceiver == null && CanConnectMobilePlatform && isSameClient)
            {
                // Standard-file uploads always use no encryption and no key, whatever mode the
                // control channel uses.
                standFileReceiver = new FileReceiver(session, EncryptMode.None, null, null);
                standFileReceiver.DownloadCompleted += OnStandFileReceiver_DownloadCompleted;
                standFileReceiver.DownloadProgressChanged += OnStandFileReceiver_DownloadPorgessChanged;
                Log.Info("{0}已连接", session.RemoteEndPoint.ToString());
                return;
            }
            // Rejection uses the same tag 3 result and immediate close as the multi-file server.
            session.SendDataObj<MireRa.RemoteControl.RemoteFile.RemoteDefaultResult>(3, new RemoteDefaultResult("000002", "当前不允许连接"));
            session.Close(SocketCloseReason.None, 0);
            Log.Info("当前连接{0}未关闭，阻止其他连接{1}",
                standFileReceiver != null ? standFileReceiver.SocketSession.RemoteEndPoint.ToString() : string.Empty,
                session.RemoteEndPoint.ToString());
        }

        /// <summary>
        /// 标准文件接收完成
        /// </summary>
        public event Action<StandFileMetadata> StandFileDownloadCompleted;
        /// <summary>
        /// Relays the standard receiver's completion to subscribers, on the receiver's calling
        /// thread.
        /// </summary>
        private void OnStandFileReceiver_DownloadCompleted(StandFileMetadata metadata)
        {
            if (StandFileDownloadCompleted != null)
            {
                StandFileDownloadCompleted(metadata);
            }
        }

        /// <summary>
        /// 标准文件下载进度更新
        /// </summary>
        public event Action<StandFileMetadata> StandFileDownloadPorgessChanged;
        /// <summary>
        /// Relays standard-file progress to subscribers, on the receiver's calling thread.
        /// </summary>
        private void OnStandFileReceiver_DownloadPorgessChanged(StandFileMetadata metadata)
        {
            if (StandFileDownloadPorgessChanged != null)
            {
                StandFileDownloadPorgessChanged(metadata);
            }
        }

        /// <summary>
        /// 取消标准文件下载
        /// </summary>
        public void CancelStandFileReceiver()
        {
            if (standFileReceiver != null)
            {
                // Has no effect when no standard upload is attached.
                standFileReceiver.CancelDownload();
            }
        }

        /// <summary>
        /// 关闭当前监听器
        /// </summary>
        public void CloseFileReceiverIfConnected()
        {
            // Both upload sessions, if still open, are closed with ConnectionReset. Each is
            // checked separately, so either one or both may be closed.
            if (standFileReceiver != null && !standFileReceiver.SocketSession.IsClosed)
            {
                Log.Info("手机取消上传");
                standFileReceiver.SocketSession.Close(SocketCloseReason.ConnectionReset, 0);
            }
            if (multiBigFileReceiver != null && !multiBigFileReceiver.SocketSession.IsClosed)
            {
                Log.Info("手机取消上传");
                multiBigFileReceiver.SocketSession.Close(SocketCloseReason.ConnectionReset, 0);
            }
        }

        /// <summary>
        /// 开始外协作监听
        /// </summary>
        private void StartAssistReceiveListen()
        {
            // The collaboration controller is only created here. StopRemoteControl stops it if it
            // was started, and StopAssistReceiveListen discards it.
            if (MarkControlerClient == null)
            {
                MarkControlerClient = new MarkControler();
            }
        }

        /// <summary>
        /// 判断是不是相同的TCPClient
        /// </summary>
        /// <param name="tcpClient1"></param>
        /// <param name="tcpClient2"></param>
        /// <returns></returns>
        private bool IsTheSameTcpClient(System.Net.Sockets.TcpClient tcpClient1, System.Net.Sockets.TcpClient tcpClient2)
        {
            // Any missing client or socket counts as different. The big-file listener relies on
            // this to refuse uploads when no phone is connected.
            if (tcpClient1 == null || tcpClient1.Client == null
                || tcpClient2 == null || tcpClient2.Client == null)
            {
                return false;
            }
            IPEndPoint ipEndPoint1 = (IPEndPoint)(tcpClient1.Client.RemoteEndPoint);
            IPEndPoint ipEndPoint2 = (IPEndPoint)(tcpClient2.Client.RemoteEndPoint);
            // Addresses are compared as strings, and ports are ignored. Two connections from one
            // address therefore always match.
            return ipEndPoint1 != null && ipEndPoint2 != null
                && ipEndPoint1.Address.ToString() == ipEndPoint2.Address.ToString();
        }

        /// <summary>
        /// 踢掉连接者
        /// </summary>
        public void KickOutRemoteConnecter()
        {
            // The phone is told first, because SendData refuses to send once isRemoteConnected is
            // false.
            NotifyClient(TeacherNotifyOperType.KickOutRemoteControl);
            if (isRemoteConnected)
            {
                StopRemoteControl();
            }
            // Uses the same lock as StopRemoteControl, so the kick does not overlap a session
            // teardown on another thread.
            lock (stopLock)
            {
                if (standFileReceiver != null)
                {
                    standFileReceiver.KickOutConnecter();
                }
            }
        }

        /// <summary>
        /// 通知退出远程控制模式
        /// </summary>
        public void NotifyExitRemoteControl()
        {
            // Sent with force, so it goes out even while the phone is operating.
            NotifyClient(TeacherNotifyOperType.ExitRemoteControl);
        }

        /// <summary>
        /// 停止监听
        /// </summary>
        private void StopListen()
        {
            // Returns early if already stopped, so Stop and StopNetWork can both run safely in a
            // row.
            if (!isStarted)
            {
                return;
            }
            // Cleared first, so the accept loops and the receive loop exit once their blocking
            // calls return or throw.
            isStarted = false;
            // The exit notice must go out before StopRemoteControl closes the socket.
            if (isRemoteConnected)
            {
                NotifyExitRemoteControl();
                StopRemoteControl();
            }
            StopMainListen();
            StopBigFileListen();
            StopStandFileListen();
            StopMultiBigFileListen();
            StopAssistReceiveListen();
        }


        /// <summary>
        /// 停止主监听
        /// </summary>
        private void StopMainListen()
        {
            if (mainListener != null)
            {
                try
                {
                    // Stopping the listener makes the blocked AcceptTcpClient throw, which ends
                    // the accept loop.
                    mainListener.Stop();
                }
                catch (System.Exception ex)
                {
                    Report("MobilePlatformController文件 => 关闭主监听时候发生异常：" + ex.Message, ex);
                }
                // Dropping the listener means the next StartMainListen binds a new one, possibly
                // on a different port.
                mainListener = null;
            }
            // Only the reference is dropped. The thread ends by itself once isStarted is false.
            mainListenThread = null;
        }

        /// <summary>
        /// 停止标准文件监听
        /// </summary>
        private void StopStandFileListen()
        {
            if (standFileReceiver != null)
            {
                // The active standard upload, if any, is stopped before its server goes away.
                standFileReceiver.StopConnecter();
            }

            if (standFileUploadListener != null)
            {
                // Receiving stops first, then the handlers are unwired, so a restart wires a fresh
                // server without duplicate handlers.
                standFileUploadListener.StopReceive();

                standFileUploadListener.Connected -= StandFileUploadListener_Connected;
                standFileUploadListener.Disconnected -= StandFileUploadListener_Disconnected;
                standFileUploadListener.OnReceived -= StandFileUploadListener_OnReceived;
                standFileUploadListener = null;
            }
          
            Log.Info("StopStandFileListen");
        }

        /// <summary>
        /// 停止大文件监听
        /// </summary>
        private void StopBigFileListen()
        {
            if (bigFileUploadListener != null)
            {
                try
                {
                    // Stopping the listener unblocks the big-file accept loop, which then exits
                    // because isStarted is false.
                    bigFileUploadListener.Stop();
                }
                catch (System.Exception ex)
                {
                    Report("MobilePlatformController文件 => 关闭大文件上传监听时候发生异常：" + ex.Message, ex);
                }
                bigFileUploadListener = null;
            }
            bigFileUploadListenerThread = null;
        }

        /// <summary>
        /// 停止多文件监听
        /// </summary>
        private void StopMultiBigFileListen()
        {
            if (multiBigFileUploadListener != null)
            {
                // Mirrors StopStandFileListen: stop receiving, unwire the three handlers, then
                // drop the server.
                multiBigFileUploadListener.StopReceive();

                multiBigFileUploadListener.Connected -= MultiBigFileUploadListener_Connected;
                multiBigFileUploadListener.Disconnected -= MultiBigFileUploadListener_Disconnected;
                multiBigFileUploadListener.OnReceived -= MultiBigFileUploadListener_OnReceived;
                multiBigFileUploadListener = null;
            }

            Log.Info("StopMultiBigFileListen");
        }

        /// <summary>
        /// 停止外协作监听
        /// </summary>
        private void StopAssistReceiveListen()
        {
            // Stopped and discarded. Only the next StartListen recreates it.
            if (MarkControlerClient != null)
            {
                MarkControlerClient.Stop();
                MarkControlerClient = null;
            }
            Log.Info("StopMarkControler");
        }

        /// <summary>
        /// 关闭TcpClient
        /// </summary>
        private void CloseTcpClient()
        {
            // Closes the raw socket, then the TcpClient wrapper, and clears the field. Only
            // StopRemoteControl calls this.
            if (remoteControlClient.Client != null)
            {
                remoteControlClient.Client.Close();
            }
            remoteControlClient.Close();
            remoteControlClient = null;
        }

        /// <summary>
        /// 收到稍后的Tcp连接
        /// </summary>
        /// <param name="laterClient"></param>
        private void OnReceiveLaterTcpConnect(LaterClient laterClient, string msg)
        {
            // Ignores a missing wrapper or client.
            if (laterClient != null && laterClient.TcpClient != null)
            {
                // Sends the failure notice and closes the rejected connection, then logs the
                // reason.
                NotifyFailureAndClose(laterClient, msg);
                Report("MobilePlatformController文件 => 关闭当前控制者以外的连接:" + msg);
            }
        }
        #endregion Tcp监听

        #region 远程控制
        /// <summary>
        /// 开始远程控制
        /// </summary>
        /// <param name="sameAsPreviousEndPoint">是否与之前连接的终端相同</param>
        private void StartRemoteControl(bool sameAsPreviousEndPoint)
        {
            // A new phone only gets the RemoteControll message. A reconnecting phone skips that
            // message and gets all initial data again.
            if (!sameAsPreviousEndPoint)
            {
                OnRemoteControlMessgaeUpdate(ClassMessageType.RemoteControll, "移动讲台控制");
            }
            else
            {
                Log.Info("重新连接移动讲台");
                // A null baseline makes the next GetBoardUpdate send every board as newly added.
                latestReservedBoardDataModel = null;
                StartSendInitInfo();
            }
            // The RTMP server is started on a pool thread, so the accept loop is not delayed.
            Task.Factory.StartNew(() =>
            {
                RtmpLiveHelper.StartupServer();
            });
        }

        public event Action<ClassMessageType, string> RemoteControlMessgaeUpdate;
        /// <summary>
        /// The delegate is copied once, and the call runs synchronously on the UI thread. The
        /// calling background thread waits until every handler returns.
        /// </summary>
        private void OnRemoteControlMessgaeUpdate(ClassMessageType messageType, string messageContent)
        {
            var MessageUpdate = RemoteControlMessgaeUpdate;
            if (MessageUpdate != null)
            {
                Application.Current.Dispatcher.Invoke((Action)(
                    () =>
                    {
                        MessageUpdate(messageType, messageContent);
                    }));
            }
        }

        public event Action<BigFileInfo> BigFileInfoUpdated;
        /// <summary>
        /// Relays the big-file receiver's updates on the receiver's thread.
        /// </summary>
        private void OnBigFileInfoUpdated(BigFileInfo bigFileInfo)
        {
            if (BigFileInfoUpdated != null)
            {
                BigFileInfoUpdated(bigFileInfo);
            }
        }

        public event Action<MobilePhoneInfo> RemotingPhoneInfoUpdated;
        private RemotePenControler remotePenControler = null;

        /// <summary>
        /// 开始远程笔控制
        /// </summary>
        public void StartRemotePen()
        {
            // Safe to call repeatedly: the pen controller is created and started only once, until
            // StopRemotePen.
            if (remotePenControler == null)
            {
                remotePenControler = new RemotePenControler();
                remotePenControler.ReceiveCommand += remotePenControler_ReceiveCommand;
                remotePenControler.Start();
            }
        }

        /// <summary>
        /// 停止远程笔控制
        /// </summary>
        public void StopRemotePen()
        {
            // The handler is unwired before Stop, so no command arrives during or after shutdown.
            if (remotePenControler != null)
            {
                remotePenControler.ReceiveCommand -= remotePenControler_ReceiveCommand;
                remotePenControler.Stop();
                remotePenControler = null;
            }
        }

        private void remotePenControler_ReceiveCommand(object sender, CommandEventArgs e)
        {
            // Pen events with no operations are ignored. The rest go through the same window
            // dispatch as phone commands.
            if (e == null || e.Operations == null || e.Operations.Count <= 0)
            {
                return;
            }
            OnRemoteControlCommandReceived(e.Operations);
        }

        /// <summary>
        /// 告诉远程控制者切换到本地控制
        /// </summary>
        private void NotifySwitch2LocalOperation()
        {
            // Forced, so the notice is queued even while the phone is in the middle of operating.
            TeacherNotifyCommandData notifyInfo = new TeacherNotifyCommandData() { Command = TeacherNotifyOperType.StartLocalControl };
            NotifyRemoteController(System.Text.Encoding.UTF8.GetBytes(JsonHelper.Serialize(notifyInfo)), true);
        }

        /// <summary>
        /// 通知移动端大文件监听端口
        /// </summary>
        /// <returns></returns>
        private bool NotifyBigDataListenPort()
        {
            // Requires both upload listeners to exist, so it works only after StartListen. The
            // ports and RTMP stream settings go to the phone in one NotifyInitialInfo frame.
            TeacherNotifyCommandData notifyInfo = new TeacherNotifyCommandData()
            {
                Command = TeacherNotifyOperType.NotifyInitialInfo,
                CommandParams = new
                { 
                    FileTransferListenPort = multiBigFileUploadListener.LocalEndPoint.Port,
                    BigDataListenPort = (bigFileUploadListener.LocalEndpoint as IPEndPoint).Port,
                    RtmpServerPort = RtmpLiveHelper.RtmpServerPort,
                    LiveApplicationName = RtmpLiveHelper.LiveApplicationName,
                    LiveStreamName = RtmpLiveHelper.LiveStreamName
                }
            };

            // Sent synchronously, so the result shows whether the frame was written to the socket.
            bool result = SynNotifyRemoteController(System.Text.Encoding.UTF8.GetBytes(JsonHelper.Serialize(notifyInfo)), true);
            Log.Info("MobilePlatformController文件 => NotifyBigDataListenPort:" + result);
            return result;
        }
        
        /// <summary>
        /// 通知给移动端锁定学生机
        /// </summary>
        public void NotifyLockStudents()
        {
            // Like the other Notify* helpers, this is forced and synchronous. It does nothing
            // unless a session is active.
            TeacherNotifyCommandData notifyInfo = new TeacherNotifyCommandData() { Command = TeacherNotifyOperType.LockStudentScreen };
            SynNotifyRemoteController(System.Text.Encoding.UTF8.GetBytes(JsonHelper.Serialize(notifyInfo)), true);
        }

        /// <summary>
        /// 通知给移动端解锁学生机
        /// </summary>
        public void NotifyUnlockStudents()
        {
            TeacherNotifyCommandData notifyInfo = new TeacherNotifyCommandData() { Command = TeacherNotifyOperType.UnlockStudentScreen };
            SynNotifyRemoteController(System.Text.Encoding.UTF8.GetBytes(JsonHelper.Serialize(notifyInfo)), true);
        }

        /// <summary>
        /// 通知给移动端停掉课节计时
        /// </summary>
        public void NotifyStopTiming()
        {
            TeacherNotifyCommandData notifyInfo = new TeacherNotifyCommandData() { Command = TeacherNotifyOperType.NotifyStopTiming };
            SynNotifyRemoteController(System.Text.Encoding.UTF8.GetBytes(JsonHelper.Serialize(notifyInfo)), true);
        }

        /// <summary>
        /// 通知对方操作
        /// </summary>
        /// <param name="type"></param>
        public void NotifyClient(TeacherNotifyOperType type)
        {
            // Generic forced, synchronous notice. KickOutRemoteConnecter uses it to warn the phone
            // before the socket is closed.
            TeacherNotifyCommandData notifyInfo = new TeacherNotifyCommandData() { Command = type };
            SynNotifyRemoteController(System.Text.Encoding.UTF8.GetBytes(JsonHelper.Serialize(notifyInfo)), true);
        }

        /// <summary>
        /// 通知监听远程屏幕服务
        /// </summary>
        public void NotifyShareScreenListenPort()
        {
            // The phone is told which port the shared-screen service is listening on.
            TeacherNotifyCommandData notifyInfo = new TeacherNotifyCommandData()
            {
                Command = TeacherNotifyOperType.NotifyShareScreenListenPort,
                CommandParams = new { Port = ShareScreen.Instance.ListenPort }
            };

            SynNotifyRemoteController(System.Text.Encoding.UTF8.GetBytes(JsonHelper.Serialize(notifyInfo)), true);
        }

        /// <summary>
        /// 通知停止远程监听屏幕服务
        /// </summary>
        public void NotifyStopShareScreen()
        {
            TeacherNotifyCommandData notifyInfo = new TeacherNotifyCommandData()
            {
                Command = TeacherNotifyOperType.NotifyStopShareScreen
            };

            SynNotifyRemoteController(System.Text.Encoding.UTF8.GetBytes(JsonHelper.Serialize(notifyInfo)), true);
        }

        /// <summary>
        /// 鼠标按键被hook
        /// </summary>
        public void OnMouseButtonStatusHooked()
        {
            // Local mouse input takes control back. The phone is told once, and clearing the flag
            // lets unforced notifications through again.
            if (isRemoteOperating)
            {
                NotifySwitch2LocalOperation();
                isRemoteOperating = false;
                Log.Info("MobilePlatformController文件 => 切换到本地操作");
            }
        }

        /// <summary>
        /// 通知连接失败并关闭等待后的连接
        /// </summary>
        private void NotifyFailureAndClose(LaterClient laterClient, string content)
        {
            // The failure notice carries the reason text as Message.
            TeacherNotifyCommandData notifyInfo = new TeacherNotifyCommandData()
            {
                Command = TeacherNotifyOperType.NotifyRemoteControlFail,
                CommandParams = new { Message = content }
            };
            byte[] data = System.Text.Encoding.UTF8.GetBytes(JsonHelper.Serialize(notifyInfo));
            // Skips the notice when there is no message or no socket to send it on.
            if (data != null && laterClient != null && laterClient.TcpClient != null && laterClient.TcpClient.Client != null)
            {
                try
                {
                    byte[] encryptBytes = null;
                    // The notice is written three times, each with its own 4-byte length prefix:
                    // plain, XOR-encrypted and DES-encrypted with the shared key. The EncryptMode
                    // on laterClient is not used. BitConverter writes the length in machine byte
                    // order, for example 300 becomes 2C 01 00 00 on little-endian hardware.
                    laterClient.TcpClient.Client.Send(
                        BitConverter.GetBytes(data.Length));
                    laterClient.TcpClient.Client.Send(data);
                    encryptBytes = XOREncryptAndDecryptHelper.Encrypt(data);
                    laterClient.TcpClient.Client.Send(
                        BitConverter.GetBytes(encryptBytes.Length));
                    laterClient.TcpClient.Client.Send(encryptBytes);
                    encryptBytes = DESEncryptAndDecryptHelper.Encrypt(data, keyBytes, ivBytes);
                    laterClient.TcpClient.Client.Send(
                        BitConverter.GetBytes(encryptBytes.Length));
                    laterClient.TcpClient.Client.Send(encryptBytes);
                }
                catch (Exception ex)
                {
                    Report(string.Format("MobilePlatformController文件 => 通知连接失败异常:{0}", ex.Message), ex);
                }
                finally
                {
                    // The connection is closed even when sending fails, so a rejected phone never
                    // keeps a socket open.
                    laterClient.TcpClient.Client.Close();
                    laterClient.TcpClient.Close();
                    laterClient.TcpClient = null;
                    laterClient = null;
                }
            }
        }

        /// <summary>
        /// 发送数据(可设置超时时间,超时则关闭当前Client)
        /// </summary>
        /// <param name="data"></param>
        /// <param name="timeOut">超时时间，默认永久等</param>
        /// <returns></returns>
        private bool SendData(byte[] data, int timeOut = -1)
        {
            // The lock keeps each length prefix next to its own payload. Without it, two threads
            // could interleave their prefixes and payloads and corrupt the framing.
            lock (sendLock)
            {
                if (data == null)
                {
                    Report("MobilePlatformController文件 => 待发送的数据为空");
                    return false;
                }
                // Returns false with nothing sent when no socket exists or the session has already
                // ended.
                if (remoteControlClient == null || remoteControlClient.Client == null)
                {
                    return false;
                }
                if (!isRemoteConnected)
                {
                    return false;
                }
                try
                {
                    // The default -1 means no send timeout, so a stalled peer can block the sender
                    // indefinitely.
                    remoteControlClient.Client.SendTimeout = timeOut;

                    byte[] encryptBytes = null;
                    // Each frame is a 4-byte length followed by the payload, encoded with the mode
                    // from the phone's handshake. For encrypted modes the length is that of the
                    // encrypted bytes, not the original JSON.
                    switch (encryptMode)
                    {
                        case EncryptMode.None:
                            remoteControlClient.Client.Send(BitConverter.GetBytes(data.Length));
                            remoteControlClient.Client.Send(data);
                            break;
                        case EncryptMode.XOREncrypt:
                            encryptBytes = XOREncryptAndDecryptHelper.Encrypt(data);
                            remoteControlClient.Client.Send(BitConverter.GetBytes(encryptBytes.Length));
                            remoteControlClient.Client.Send(encryptBytes);
                            break;
                        case EncryptMode.DESEncrypt:
                            encryptBytes = DESEncryptAndDecryptHelper.Encrypt(data,keyBytes,ivBytes);
                            remoteControlClient.Client.Send(BitConverter.GetBytes(encryptBytes.Length));
                            remoteControlClient.Client.Send(encryptBytes);
                            break;
                    }
                    return true;
                    
                }
                catch (System.Net.Sockets.SocketException exSocket)
                {
                    // Socket errors with code 10053 are not logged. Every socket error ends the
                    // session, though.
                    if (exSocket.ErrorCode != 10053)
                    {
                        Report(string.Format("MobilePlatformController文件 => 数据发送不成功:{0},错误码:{1}", exSocket.Message, exSocket.ErrorCode), exSocket);
                    }
                    StopRemoteControl();
                    return false;
                }
                catch (System.Exception ex)
                {
                    // If the session ended on another thread meanwhile, the failure is dropped
                    // without logging or a second stop.
                    if (!isRemoteConnected)
                    {
                        return false;
                    }
                    Report(string.Format("MobilePlatformController文件 => 数据发送不成功:{0}", ex.Message), ex);
                    StopRemoteControl();
                    return false;
                }
            }
        }

        /// <summary>
        /// 告诉远程控制者——教师正在请求使用NotifyRemoteController
        /// 因为还有远程操作指令的通信所以不能让此操作同步执行
        /// 防止阻断指令线程的工作(造成对方指令到达延迟)
        /// </summary>
        /// <param name="data">请求</param>
        public void NotifyRemoteController(byte[] data, bool isForcedSend = false)
        {
            // Unforced notices are dropped while the phone is operating, so commands are not
            // delayed. Forced ones always go out while connected.
            if (isRemoteConnected)
            {
                if (isForcedSend || !isRemoteOperating)
                {
                    // Each notice is sent on the thread pool, so two quick calls may reach the
                    // phone in either order.
                    ThreadPool.QueueUserWorkItem(state =>
                    {
                        if (SendData(data))
                        {
                            isAlive = true;
                        }
                    });

                }
            }
        }

        /// <summary>
        /// 告诉远程控制者——教师正在请求使用NotifyRemoteController(同步)
        /// </summary>
        /// <param name="data">请求</param>
        public bool SynNotifyRemoteController(byte[] data, bool isForcedSend = false)
        {
            // Runs on the caller's thread and waits for sendLock. It returns false when no session
            // exists, when an unforced notice is suppressed, or when sending fails.
            if (isRemoteConnected)
            {
                if (isForcedSend || !isRemoteOperating)
                {
                    if (SendData(data))
                    {
                        isAlive = true;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return false;
        }

        #endregion 远程控制

        #region 启动与停止
        /// <summary>
        /// 启动
        /// </summary>
        public void Start()
        {
            // Starts the heartbeat monitor, the listeners and the remote pen, then the RTMP server
            // if it is not already up.
            try
            {
                StartNetworkMonitor();
                StartListen();
                StartRemotePen();
                if (!RtmpLiveHelper.IsStartupServer)
                {
                    RtmpLiveHelper.StartupServer();
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged. Anything started before the failure keeps running.
                Report("移动讲台启动失败：", ex);
            }
        }

        /// <summary>
        /// 停止
        /// </summary>
        public void Stop()
        {
            try
            {
                // Listeners are stopped first, which also ends any session, then the monitor and
                // the RTMP server.
                StopListen();
                StopNetworkMonitor();
                RtmpLiveHelper.StopServer();
            }
            catch (Exception ex)
            {
                Report("移动讲台停止失败：", ex);
            }
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public static void Dispose()
        {
            // Static teardown of the singleton: it stops everything, including the remote pen,
            // which Stop leaves running.
            if (_instance != null)
            {
                _instance.Stop();
                _instance.StopRemotePen();
            }
            // Clearing the instance makes the next Instance read build a new controller.
            _instance = null;
        }

        /// <summary>
        /// 停止网络监听
        /// </summary>
        public void StopNetWork()
        {
            // Unlike Stop, this leaves the RTMP server and the remote pen running.
            StopListen();
            StopNetworkMonitor();
        }
        #endregion 启动与停止

        #region 心跳机制
        #region 远程控制模式
        /// <summary>
        /// 触发指令中心的指令接收事件
        /// </summary>
        /// <param name="commands"></param>
        private void OnRemoteControlCommandReceived(List<LocalWindowOperCommandData> commands)
        {
            // Null or empty command lists are ignored.
            if (commands == null || commands.Count <= 0)
            {
                return;
            }

            // Each command is delivered with a separate synchronous Invoke, so windows get
            // commands in order. The receive thread waits for every window to handle one before
            // the next.
            foreach (LocalWindowOperCommandData command in commands)
            {
                Application.Current.Dispatcher.Invoke(
                    (Action)
                    (
                        () =>
                        {
                            // Every open window that implements IWindowControllable receives the
                            // command, not just the active one.
                            foreach (var win in Application.Current.Windows)
                            {
                                if (win is IWindowControllable)
                                {
                                    (win as IWindowControllable).ResponseToControl(command);
                                }
                            }
                            return;
                        }
                    )
                );
            }
        }

        /// <summary>
        /// 处理远程指令数据
        /// </summary>
        /// <param name="cmdData"></param>
        private void ProcessRemoteControlCmdData(byte[] cmdData)
        {
            if (cmdData == null || cmdData.Length == 0)
            {
                return;
            }
            // Any command marks the phone as operating. From then on, unforced notices are
            // suppressed until local mouse input clears the flag.
            if (!isRemoteOperating)
            {
                isRemoteOperating = true;
            }
            string cmd = "";
            // Decoding follows the mode from the last handshake. Any mode other than None or XOR
            // is treated as DES.
            switch (encryptMode)
            {

                case EncryptMode.None:
                    cmd = Encoding.UTF8.GetString(cmdData);
                    break;
                case EncryptMode.XOREncrypt:
                    cmd = Encoding.UTF8.GetString(XOREncryptAndDecryptHelper.Decrypt(cmdData));
                    break;
                default:
                    cmd = Encoding.UTF8.GetString(
                       DESEncryptAndDecryptHelper.Decrypt(cmdData, keyBytes, ivBytes));
                    break;
            }
            // Blank or whitespace payloads are dropped.
            if (!string.IsNullOrWhiteSpace(cmd))
            {
                Log.Debug(cmd);
                // The JSON becomes a phone command, then a list of local window commands. If
                // deserialisation returns null, the frame is dropped.
                MobilePlatformRemoteControlCommand command = JsonHelper.DeSerialize<MobilePlatformRemoteControlCommand>(cmd);
                if (command != null)
                {
                    Report(string.Format("MobilePlatformController文件 => 接收到远程指令:{0},Length:{1}", command.Command.ToString(), cmdData.Length));
                    OnRemoteControlCommandReceived(command.RemoteControlCommand2LocalCommands());
                }
            }
        }
        #endregion 远程控制模式

        #region 报告
        private void Report(string message)
        {
            Log.Info(message);
        }

        private void Report(string message, Exception ex)
        {
            Log.Error(message, ex);
        }
        #endregion 报告
        #endregion 心跳机制

        #region 解析连接信息
        /// <summary>
        /// 用于指定思类程序解密的字符串
        /// 此字符串用于判断收到的指令是否格式正确
        /// </summary>
        private static readonly string secretKey = "YOUR_KEY";
        private static readonly string initialVector = "YOUR_IV_";
        /// <summary>
        /// The DES key and IV are the UTF-8 bytes of the two static strings. The same pair is used
        /// for control traffic, rejection notices and the big-file and multi-file receivers.
        /// </summary>
        private readonly byte[] keyBytes = Encoding.UTF8.GetBytes(secretKey);
        private readonly byte[] ivBytes = Encoding.UTF8.GetBytes(initialVector);
        #endregion


        /// <summary>
        /// 远程操作锁
        /// </summary>
        private object stopLock = new object();

        /// <summary>
        /// Taken only in SendData, to serialise frames on the control socket.
        /// </summary>
        private object sendLock = new object();
        /// <summary>
        /// 包头大小
        /// </summary>
        private const int packageHeadLength = 4;

        #region 推送间隔
        /// <summary>
        /// 推送画板内容的间隔
        /// </summary>
        private SingleThreadTimer pushUpdatedBoardTimer = null;
        /// <summary>
        /// Last board snapshot sent to the phone, used for diffing. Null means the next push sends
        /// every board as added.
        /// </summary>
        private BoardDataModel latestReservedBoardDataModel = null;

        /// <summary>
        /// 推送详细班级信息的间隔
        /// </summary>
        private SingleThreadTimer pushDetailedClassInfoTimer = null;
        /// <summary>
        /// Last roster pushed. Null means the next push goes out whatever it contains.
        /// </summary>
        private DetailedClassInfo latestReservedDetailedClassInfo = null;
        #endregion



        #region 计时器
        #region 网络监视
        /// <summary>
        /// 网络监视（用于解决远程过程中的网络断线）
        /// </summary>
        private SingleThreadTimer networkMonitorSingleThreadTimer = null;

        /// <summary>
        /// 开始网络监听
        /// </summary>
        private void StartNetworkMonitor()
        {
            // Created once, and ticks every 10000 ms until StopNetworkMonitor.
            if (networkMonitorSingleThreadTimer == null)
            {
                networkMonitorSingleThreadTimer = new SingleThreadTimer();
                networkMonitorSingleThreadTimer.Interval = 10000;

                networkMonitorSingleThreadTimer.Elapsed += NetworkMonitorSingleThreadTimer_Elapsed;

                networkMonitorSingleThreadTimer.Start();
            }
        }

        /// <summary>
        /// Heartbeat: tick A clears isAlive, and if no frame arrives and no send succeeds before
        /// tick B, B sends a zero-length frame. For example, frames at 3 s keep the link, while
        /// silence from 10 s to 20 s triggers the probe at 20 s. Only a failed probe, or a missing
        /// socket, ends the session.
        /// </summary>
        private void NetworkMonitorSingleThreadTimer_Elapsed()
        {
            if (isRemoteConnected)
            {
                if (!isAlive)
                {
                    Report("10秒等待时间到，没有收到移动端的空包");
                    if (remoteControlClient != null && remoteControlClient.Client != null)
                    {
                        try
                        {
                            // Four zero bytes form an empty frame: the phone's receiver sees
                            // length 0, and this side's own receive loop also treats a zero header
                            // as a heartbeat.
                            remoteControlClient.Client.Send(BitConverter.GetBytes(0));
                        }
                        catch (System.Net.Sockets.SocketException exSocket)
                        {
                            if (exSocket.ErrorCode != 10053)
                            {
                                Report(
                                    string.Format("连接已经异常:{0}，即将关闭", exSocket.ErrorCode == 10053 ? string.Empty : exSocket.Message)
                                    , exSocket);
                            }
                            // A failed probe ends the session. Returning skips clearing isAlive,
                            // which StopRemoteControl has made irrelevant.
                            StopRemoteControl();
                            return;
                        }
                        catch (System.Exception ex)
                        {
                            Report(string.Format("探测到空包无法发送:{0}，即将关闭连接", ex.Message), ex);
                            StopRemoteControl();
                        }
                    }
                    else
                    {
                        // The session flag says connected, but no socket exists, so the session is
                        // ended.
                        StopRemoteControl();
                    }
                }
                // Cleared on every tick while connected, so the next tick tests only what happened
                // in the 10 seconds between.
                isAlive = false;
            }
        }


        /// <summary>
        /// 停止网络监听
        /// </summary>
        private void StopNetworkMonitor()
        {
            if (networkMonitorSingleThreadTimer != null)
            {
                // The handler is removed before Stop, so no tick runs after the timer is released.
                networkMonitorSingleThreadTimer.Elapsed -= NetworkMonitorSingleThreadTimer_Elapsed;
                networkMonitorSingleThreadTimer.Stop();
                networkMonitorSingleThreadTimer = null;
            }
        }
        #endregion
        #endregion


        /// <summary>
        /// 接收数据
        /// </summary>
        private void StartDataReceive()
        {
            // One receive thread for the lifetime of the listeners. While started, it polls every
            // 5 ms for a session, then reads frames until the session ends.
            Thread thread = new Thread(delegate()
            {
                while (isStarted)
                {
                    Thread.Sleep(5);
                    while (isRemoteConnected)
                    {
                        if (remoteControlClient == null)
                        {
                            break;
                        }
                        // The client is saved locally, so the catch can tell whether it failed on
                        // a socket that a reconnect has since replaced.
                        System.Net.Sockets.TcpClient currentClient = remoteControlClient;
                        try
                        {
                            #region 接收到空的数据包与非空包处理
                            byte[] headBytes = new byte[packageHeadLength];
                            // Reads the 4-byte length header. Zero bytes read means the phone
                            // closed the connection. A full header both marks the link alive and
                            // is interpreted below.
                            int haveGotLength = currentClient.Client.Receive(headBytes
                                , 0
                                , packageHeadLength
                                , SocketFlags.None);
                            if (haveGotLength == 0)
                            {
                                Report("MobilePlatformController文件 => 移动端主动关闭了连接");
                                StopRemoteControl();
                                break;
                            }
                            if (packageHeadLength == haveGotLength)
                            {
                                isAlive = true;
                                //收到远程操作请求
                                int bytesLength = BitConverter.ToInt32(headBytes, 0);
                                // Header values: 0 selects plain text, -1 selects XOR and -2
                                // selects DES. -3 is only logged, other negative values end the
                                // session, and positive values give the payload length. For
                                // example, bytes FE FF FF FF read as -2 and select DES.
                                if (bytesLength == 0)
                                {
                                    //加密方式
                                    encryptMode = EncryptMode.None;
                                    // Initial data is sent only while the board timer is not
                                    // running. Later zero headers act as heartbeats that refresh
                                    // isAlive and reset the mode to plain.
                                    if (pushUpdatedBoardTimer == null && isRemoteConnected)
                                    {
                                        StartSendInitInfo();
                                        Report("MobilePlatformController文件 => 移动端要求以明文方式进行通讯");
                                    }
                                    continue;
                                }
                                else if (bytesLength == -1)
                                {
                                    encryptMode = EncryptMode.XOREncrypt;
                                    if (pushUpdatedBoardTimer == null && isRemoteConnected)
                                    {
                                        StartSendInitInfo();
                                        Report("MobilePlatformController文件 => 移动端要求以异或加密方式进行通讯");
                                    }
                                    continue;
                                }
                                else if (bytesLength == -2)
                                {
                                    encryptMode = EncryptMode.DESEncrypt;
                                    if (pushUpdatedBoardTimer == null && isRemoteConnected)
                                    {
                                        StartSendInitInfo();
                                        Report("MobilePlatformController文件 => 移动端要求以DES加密方式进行通讯");
                                    }
                                    continue;
                                }
                                else if (bytesLength == -3)
                                {
                                    // This value is only logged. Neither the mode nor the session
                                    // changes.
                                    Report("MobilePlatformController文件 => 移动端要求以新传输模式加密方式进行通讯");
                                    continue;
                                }
                                else if (bytesLength < 0)
                                {
                                    // A negative length other than the handshake values cannot be
                                    // framed, so the session ends.
                                    Report(string.Format("MobilePlatformController文件 => 收到无效的数据包长度:{0}", bytesLength));
                                    StopRemoteControl();
                                    break;
                                }
                                else
                                {
                                    // The payload is read in pieces until bytesLength bytes
                                    // arrive. A null result means the phone closed the connection
                                    // mid-frame.
                                    byte[] cmdBytes = ReceiveCommandBytes(currentClient.Client, bytesLength);
                                    if (cmdBytes == null)
                                    {
                                        Report("MobilePlatformController文件 => 移动端主动关闭了连接");
                                        StopRemoteControl();
                                        break;
                                    }
                                    // Decoding uses the current mode, then the commands are
                                    // dispatched to the windows on the UI thread.
                                    ProcessRemoteControlCmdData(cmdBytes);
                                }
                            }
                            #endregion 接收到空的数据包与非空包处理
                        }
                        catch (SocketException exSocket)
                        {
                            if (exSocket.ErrorCode != 10053)
                            {
                                //SocketException (0x80004005): 您的主机中的软件中止了一个已建立的连接
                                Report(string.Format("MobilePlatformController文件 => 接收数据失败:{0}, 错误码:{1}", exSocket.Message, exSocket.ErrorCode));
                            }
                            // Only an error on the current socket stops the session. An error on a
                            // socket replaced by a reconnect is ignored.
                            if (currentClient == remoteControlClient)
                            {
                                StopRemoteControl();
                            }
                        }
                        catch (Exception ex)
                        {
                            Report(string.Format("MobilePlatformController文件 => 接收数据失败:{0}", ex.Message));
                            if (currentClient == remoteControlClient)
                            {
                                StopRemoteControl();
                            }
                        }
                    }
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// 按实际到达的数据分段接收指令内容，连接关闭时返回null
        /// </summary>
        private byte[] ReceiveCommandBytes(Socket socket, int bytesLength)
        {
            // Buffers the payload through a scratch array of at most 8192 bytes. A 20000-byte
            // payload arrives in reads of up to 8192, 8192 and 3616 bytes. The loop also ends
            // early if the session stops, returning what was read so far.
            using (MemoryStream stream = new MemoryStream())
            {
                byte[] buffer = new byte[Math.Min(bytesLength, 8192)];
                int haveGotCmdBytesLength = 0;
                while (isRemoteConnected && haveGotCmdBytesLength < bytesLength)
                {
                    int count = socket.Receive(buffer, 0,
                        Math.Min(buffer.Length, bytesLength - haveGotCmdBytesLength), SocketFlags.None);
                    if (count == 0)
                    {
                        return null;
                    }
                    stream.Write(buffer, 0, count);
                    haveGotCmdBytesLength += count;
                }
                return stream.ToArray();
            }
        }

        /// <summary>
        /// 发送教师初始化信息
        /// </summary>
        /// <returns></returns>
        private bool SendTeacherInitInfo()
        {
            // Listener ports go out first. The phone then learns whether student screens are
            // currently locked, and the result reflects only the ports message.
            bool result = NotifyBigDataListenPort();
            if (ClassStatusInfoRecorder.CurrentRecorder.IsLockStudentScreen)
            {
                NotifyLockStudents();
            }
            else
            {
                NotifyUnlockStudents();
            }
            return result;
        }

        /// <summary>
        /// 停止远程
        /// </summary>
        private void StopRemoteControl()
        {
            // The lock and the isRemoteConnected check make concurrent or repeated stops run the
            // teardown once.
            lock (stopLock)
            {
                if (!isRemoteConnected)
                {
                    return;
                }
                Report(string.Format("MobilePlatformController文件 => 结束远程控制，远程端IP：{0}", ((IPEndPoint)remoteControlClient.Client.RemoteEndPoint).Address));
                #region 停止推送
                // The push timers are stopped before the socket closes, so they do not send on a
                // closed connection.
                StopPushUpdatedBoard();
                StopPushClassDetailedInfo();
                #endregion 停止推送
                if (remoteControlClient != null)
                {
                    CloseTcpClient();
                }
                // Cleared only after the socket is closed. SendData and the receive loop test this
                // flag to stop using the connection.
                isRemoteConnected = false;
                OnRemoteControlMessgaeUpdate(ClassMessageType.LostRemoteControl, "");
                // The big-file receiver is fully released here, and a new one is created on the
                // next big-file connection.
                if (bigFileReceiver != null)
                {
                    bigFileReceiver.Stop();
                    bigFileReceiver.BigFileInfoUpdated -= OnBigFileInfoUpdated;
                    bigFileReceiver = null;
                }

                // Open upload sessions are closed, but both file servers keep listening for the
                // next session.
                if (standFileUploadListener != null)
                {
                    standFileUploadListener.CloseAllSocketSession();
                }

                if (multiBigFileUploadListener != null)
                {
                    multiBigFileUploadListener.CloseAllSocketSession();
                }

                //外协作关闭
                if (MarkControlerClient != null)
                {
                    // Collaboration is stopped only if it was running. The controller object stays
                    // for reuse.
                    if (MarkControlerClient.IsStart)
                    {
                        MarkControlerClient.Stop();
                    }
                }
            }
        }

        /// <summary>
        /// 开始发送初始化信息
        /// </summary>
        private void StartSendInitInfo()
        {
            // Sends ports, lock state, all boards and the roster once, synchronously, then
            // restarts both timers. The restart clears both baselines, so the first tick of each
            // timer sends the full board set and the roster again.
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            Log.Debug("StartSendInitInfo:"+DateTime.Now.ToString("HH:mm:ss.ffff"));

            SendTeacherInitInfo();

            InnerPushUpdatedBoard();

            PushDetailedClassInfo();

            stopwatch.Stop();
            Log.Debug("StartSendInitInfo End:" + DateTime.Now.ToString("HH:mm:ss.ffff")+"   "+stopwatch.ElapsedMilliseconds);
            StopPushClassDetailedInfo();
            StartPushDetailedClassInfo();
            StopPushUpdatedBoard();
            StartPushUpdatedBoard();
        }


        #region 推送间隔
        /// <summary>
        /// 启动推送画板内容
        /// </summary>
        private void StartPushUpdatedBoard()
        {
            // Board pushes every 2000 ms. The baseline is cleared even when the timer already
            // exists.
            if (pushUpdatedBoardTimer == null)
            {
                pushUpdatedBoardTimer = new SingleThreadTimer();
                pushUpdatedBoardTimer.Interval = 2000;
                pushUpdatedBoardTimer.Elapsed += PushUpdatedBoardTimer_Elapsed;
                pushUpdatedBoardTimer.Start();
            }
            latestReservedBoardDataModel = null;
        }




        /// <summary>
        /// 停止推送画板内容
        /// </summary>
        private void StopPushUpdatedBoard()
        {
            // Clearing the baseline here means the next push after a restart resends everything.
            if (pushUpdatedBoardTimer != null)
            {
                pushUpdatedBoardTimer.Elapsed -= PushUpdatedBoardTimer_Elapsed;
                pushUpdatedBoardTimer.Stop();
                pushUpdatedBoardTimer = null;
            }
            latestReservedBoardDataModel = null;
        }

        private void PushUpdatedBoardTimer_Elapsed()
        {
            InnerPushUpdatedBoard();
        }

        /// <summary>
        /// 推送画板
        /// </summary>
        public void AsyncPushUpdatedBoard()
        {
            // Runs on the thread pool, so UI-side callers do not wait for the socket.
            Task.Factory.StartNew(() =>
            {
                InnerPushUpdatedBoard();
            });
        }
        private bool isPushingUpdatedBoard = false;
        private void InnerPushUpdatedBoard()
        {
            try
            {
                // Skips the push when one is already in progress, so the timer and
                // AsyncPushUpdatedBoard do not interleave board frames.
                if (!isPushingUpdatedBoard)
                {
                    isPushingUpdatedBoard = true;
                    if (isRemoteConnected)
                    {
                        OnPushUpdatedBoard();
                    }
                }
            }
            finally
            {
                isPushingUpdatedBoard = false;
            }
        }

        private void OnPushUpdatedBoard()
        {
            #region 推送画笔内容
            // The importing state goes out on every push. While importing, board diffs are skipped
            // until a push runs after the import finishes.
            bool isImporting = GlobalConstant.IsImporting;
            TeacherNotifyCommandData importdata = new TeacherNotifyCommandData
            {
                Command = TeacherNotifyOperType.NotifyBoardImporting,
                CommandParams = new { IsImporting = isImporting ? 1 : 0 }
            };
            SynNotifyRemoteController(Encoding.UTF8.GetBytes(JsonHelper.Serialize(importdata)), true);
            if (isImporting)
            {
                return;
            }
            // Null means there is no board snapshot or nothing changed. The additional content
            // below is still sent either way.
            BoardUpdateDataModel boardUpdateData = GetBoardUpdate();
            if (boardUpdateData != null)
            {
                // All deletions go in one frame together with the current index and board count.
                if (boardUpdateData.DeleteIdList != null && boardUpdateData.DeleteIdList.Count > 0)
                {
                    BoardUpdateDataModelForAndroid androidBoardUpdateData = new BoardUpdateDataModelForAndroid()
                    {
                        DeleteIdList = boardUpdateData.DeleteIdList,
                        CurrentBoardIndex = boardUpdateData.CurrentBoardIndex,
                        BoardCount = boardUpdateData.BoardCount
                    };
                    TeacherNotifyCommandData pushData = new TeacherNotifyCommandData
                    {
                        Command = TeacherNotifyOperType.UpdateBoard,
                        CommandParams = androidBoardUpdateData
                    };
                    SynNotifyRemoteController(Encoding.UTF8.GetBytes(JsonHelper.Serialize(pushData)), true);
                }

                if (boardUpdateData.AddList != null && boardUpdateData.AddList.Count > 0)
                {
                    // Each added board gets its own UpdateBoard frame, built with only its id,
                    // index and current-board flag and a null second argument. A
                    // NotifyAddBoardFinished frame then carries the current index.
                    foreach (var item in boardUpdateData.AddList)
                    {
                        BoardUpdateItem bui = new BoardUpdateItem(item.BoardId,null, item.IsCurrentBoard);
                        bui.Index = item.Index;
                        BoardUpdateDataModelForAndroid androidBoardUpdateData = new BoardUpdateDataModelForAndroid()
                        {
                            AddList = new List<BoardUpdateItem>() { bui },
                            CurrentBoardIndex = boardUpdateData.CurrentBoardIndex,
                            BoardCount = boardUpdateData.BoardCount
                        };
                        TeacherNotifyCommandData pushData = new TeacherNotifyCommandData
                        {
                            Command = TeacherNotifyOperType.UpdateBoard,
                            CommandParams = androidBoardUpdateData
                        };
                        SynNotifyRemoteController(Encoding.UTF8.GetBytes(JsonHelper.Serialize(pushData)), true);
                    }

                    TeacherNotifyCommandData jsonBoardUpdateOver = new TeacherNotifyCommandData
                    {
                        Command = TeacherNotifyOperType.NotifyAddBoardFinished,
                        CommandParams = new { BoardIndex = boardUpdateData.CurrentBoardIndex }
                    };
                    SynNotifyRemoteController(Encoding.UTF8.GetBytes(JsonHelper.Serialize(jsonBoardUpdateOver)), true);
                }

                // Modified boards are sent one per frame, with the same item layout as additions.
                foreach (var item in boardUpdateData.ModifyList)
                {
                    BoardUpdateItem bui = new BoardUpdateItem(item.BoardId, null, item.IsCurrentBoard);
                    bui.Index = item.Index;
                    BoardUpdateDataModelForAndroid androidBoardUpdateData = new BoardUpdateDataModelForAndroid()
                    {
                        ModifyList = new List<BoardUpdateItem>() { bui },
                        CurrentBoardIndex = boardUpdateData.CurrentBoardIndex,
                        BoardCount = boardUpdateData.BoardCount
                    };
                    TeacherNotifyCommandData pushData = new TeacherNotifyCommandData
                    {
                        Command = TeacherNotifyOperType.UpdateBoard,
                        CommandParams = androidBoardUpdateData
                    };
                    SynNotifyRemoteController(Encoding.UTF8.GetBytes(JsonHelper.Serialize(pushData)), true);
                }
                {
                    // Closing frame with the current board id. The index is -1 when it has not
                    // changed: for example, previous 2 and current 2 give -1, while previous 2 and
                    // current 3 give 3.
                    BoardUpdateDataModelForAndroid androidBoardUpdateData = new BoardUpdateDataModelForAndroid()
                    {
                        CurrentBoardIndex = boardUpdateData.CurrentBoardIndex == boardUpdateData.PreviousBoardIndex ? -1 : boardUpdateData.CurrentBoardIndex,
                        CurrentBoardId = boardUpdateData.CurrentBoardId,
                        BoardCount = boardUpdateData.BoardCount
                    };
                    TeacherNotifyCommandData pushData = new TeacherNotifyCommandData
                    {
                        Command = TeacherNotifyOperType.UpdateBoard,
                        CommandParams = androidBoardUpdateData
                    };
                    SynNotifyRemoteController(Encoding.UTF8.GetBytes(JsonHelper.Serialize(pushData)), true);
                }
            }
            #endregion 推送画笔内容
            #region 推送附加信息
            object boardDesignItemModelList = null;
            // The designer item list is read on the UI thread, then serialised and sent from this
            // thread.
            Application.Current.Dispatcher.Invoke((Action)delegate ()
            {
                boardDesignItemModelList = BoardDesignItemModel.GetBoardDesignItemModelList();
            }, null);
            TeacherNotifyCommandData notifyInfo = new TeacherNotifyCommandData
            {
                Command = TeacherNotifyOperType.NotifyBoardAdditionlContent,
                CommandParams = new { BoardDesignItemModelList = boardDesignItemModelList }
            };

            string json = JsonHelper.Serialize(notifyInfo);
            SynNotifyRemoteController(Encoding.UTF8.GetBytes(json), true);
            #endregion 推送附加信息
        }

        /// <summary>
        /// 获取画笔更新内容
        /// </summary>
        /// <returns></returns>
        private BoardUpdateDataModel GetBoardUpdate()
        {
            BoardUpdateDataModel result = null;
            BoardDataModel currentBoardDataModel = null;
            // The snapshot is taken on the UI thread. Create gets true when there is no baseline,
            // meaning a full snapshot for the first send.
            WpfHelperHacks.InvokeSafety(System.Windows.Application.Current.Dispatcher, () =>
                {
                    currentBoardDataModel = BoardDataModel.Create(latestReservedBoardDataModel == null);
                    return;
                });
            if (currentBoardDataModel == null)
            {
                return result;
            }
            // No baseline: every board is reported as added, and the snapshot becomes the
            // baseline.
            if (latestReservedBoardDataModel == null)
            {
                result = new BoardUpdateDataModel() { CurrentBoardIndex = currentBoardDataModel.CurrentBoardIndex, CurrentBoardId = currentBoardDataModel.CurrentBoardId, BoardCount = currentBoardDataModel.BoardDataDic.Count };
                foreach (var pair in currentBoardDataModel.BoardDataDic)
                {
                    result.AddList.Add(pair.Value);
                }
                latestReservedBoardDataModel = currentBoardDataModel;
                return result;
            }

            BoardUpdateDataModel resultTemp = new BoardUpdateDataModel()
            {
                CurrentBoardIndex = currentBoardDataModel.CurrentBoardIndex
                ,
                PreviousBoardIndex = latestReservedBoardDataModel.CurrentBoardIndex
                ,
                CurrentBoardId = currentBoardDataModel.CurrentBoardId
                ,
                BoardCount = currentBoardDataModel.BoardDataDic.Count
            };

            // Boards missing from the baseline are added. Other boards with image data are
            // modified: the current board only when its bytes differ from the baseline, any other
            // board every time.
            foreach (var pair in currentBoardDataModel.BoardDataDic)
            {
                var boardId = pair.Key;
                var updatedBoard = pair.Value;
                if (!latestReservedBoardDataModel.BoardDataDic.ContainsKey(boardId))
                {
                    resultTemp.AddList.Add(updatedBoard);
                }
                else if (pair.Value.JpegData != null)
                {
                    if (pair.Value.IsCurrentBoard)
                    {
                        var latestReservedBoard = latestReservedBoardDataModel.BoardDataDic[boardId];
                        if (updatedBoard != null && latestReservedBoard != null)
                        {
                            bool compareResult = Utils.CompareImageBytes(latestReservedBoard.JpegData, updatedBoard.JpegData);
                            if(compareResult==false)
                                resultTemp.ModifyList.Add(updatedBoard);
                        }
                    }
                    else
                    {
                        resultTemp.ModifyList.Add(pair.Value);
                    }
                }
            }
            // Boards in the baseline but missing now are reported by id for deletion.
            foreach (var pair in latestReservedBoardDataModel.BoardDataDic)
            {
                var boardId = pair.Key;
                if (!currentBoardDataModel.BoardDataDic.ContainsKey(boardId))
                {
                    resultTemp.DeleteIdList.Add(boardId);
                }
            }
            // A diff is returned, and the baseline advanced, only when boards were added, modified
            // or deleted, or the current board id changed. Otherwise null, with the baseline kept.
            if(resultTemp.AddList.Count != 0 ||
                resultTemp.ModifyList.Count != 0 ||
                resultTemp.DeleteIdList.Count != 0 ||
                resultTemp.CurrentBoardId != latestReservedBoardDataModel.CurrentBoardId)
            {
                result = resultTemp;
                latestReservedBoardDataModel = currentBoardDataModel;
            }
            return result;
        }

        /// <summary>
        /// 启动推送详细班级信息
        /// </summary>
        private void StartPushDetailedClassInfo()
        {
            // Roster pushes every 2000 ms. The baseline is cleared so the first tick always sends.
            if (pushDetailedClassInfoTimer == null)
            {
                pushDetailedClassInfoTimer = new SingleThreadTimer();
                pushDetailedClassInfoTimer.Interval = 2000;
                pushDetailedClassInfoTimer.Elapsed += PushDetailedClassInfoTimer_Elapsed;
                pushDetailedClassInfoTimer.Start();
            }
            latestReservedDetailedClassInfo = null;
        }

        /// <summary>
        /// 停止推送详细班级信息
        /// </summary>
        private void StopPushClassDetailedInfo()
        {
            if (pushDetailedClassInfoTimer != null)
            {
                pushDetailedClassInfoTimer.Elapsed -= PushDetailedClassInfoTimer_Elapsed;
                pushDetailedClassInfoTimer.Stop();
                pushDetailedClassInfoTimer = null;
            }
            latestReservedDetailedClassInfo = null;
        }

        private void PushDetailedClassInfoTimer_Elapsed()
        {
            PushDetailedClassInfo();
        }

        /// <summary>
        /// 推送详细班级信息（有变化时才推送）
        /// </summary>
        private void PushDetailedClassInfo()
        {
            // Nothing is built or sent without an active session.
            if (isRemoteConnected)
            {
                DetailedClassInfo detailedClassInfo = GetDetailedClassInfo();
                // Sent only when the roster is available and differs from the last one pushed. A
                // null baseline never counts as the same.
                if (detailedClassInfo != null && !detailedClassInfo.IsTheSameAs(latestReservedDetailedClassInfo))
                {
                    TeacherNotifyCommandData notifyInfo = new TeacherNotifyCommandData
                    {
                        Command = TeacherNotifyOperType.PushDetailedClassInfo,
                        CommandParams = new { DetailedClassInfo = detailedClassInfo }
                    };
                    SynNotifyRemoteController(Encoding.UTF8.GetBytes(JsonHelper.Serialize(notifyInfo)), true);
                    // The baseline moves forward even if the send failed, so an unchanged roster
                    // is not retried.
                    latestReservedDetailedClassInfo = detailedClassInfo;
                }
            }
        }

        /// <summary>
        /// 获取详细班级信息
        /// </summary>
        /// <returns></returns>
        private DetailedClassInfo GetDetailedClassInfo()
        {
            ObservableCollection<StudentModel> students = null;
            try
            {
                // Any exception on the way to the student collection, such as no current class,
                // means there is no roster.
                students = ClassModel.CurrentClass.StudentCollectionModel.StudentInfo;
            }
            catch
            {
                return null;
            }
            if (students == null)
            {
                return null;
            }
            StudentInfoList studentInfoList = new StudentInfoList();
            foreach (StudentModel student in students)
            {
                // Each student is copied with group data. IndirectOnline gets the shown marker
                // string when the student is active and null otherwise.
                studentInfoList.Add(new StudentInfo()
                {
                    StudentId = student.Id,
                    StudentName = student.Name,
                    GroupId = student.BelongToGroup.Id,
                    GroupName = student.BelongToGroup.Name,
                    IsOnline = student.IsActived,
                    IndirectOnline = student.IsActived ? "aaaaa" : null,
                    InstalledService = student.InstalledService
                });
            }
            return new DetailedClassInfo() { StudentInfoList = studentInfoList };
        }
        #endregion 推送间隔

        /// <summary>
        /// 详细班级信息
        /// </summary>
        public class DetailedClassInfo
        {
            private StudentInfoList studentInfoList = new StudentInfoList();
            /// <summary>
            /// 学生信息
            /// </summary>
            public StudentInfoList StudentInfoList
            {
                get { return studentInfoList; }
                set { studentInfoList = value; }
            }

            /// <summary>
            /// 获取组信息列表字典
            /// </summary>
            /// <returns></returns>
            public Dictionary<string, StudentInfoList> GetGroupInfoListDictionary()
            {
                // Groups students by GroupId, keeping their list order within each group.
                Dictionary<string, StudentInfoList> result = new Dictionary<string, StudentInfoList>();
                foreach (var studentInfo in studentInfoList)
                {
                    if (!result.ContainsKey(studentInfo.GroupId))
                    {
                        result[studentInfo.GroupId] = new StudentInfoList();
                    }
                    result[studentInfo.GroupId].Add(studentInfo);
                }
                return result;
            }

            /// <summary>
            /// 是否与另一个实例相同
            /// </summary>
            /// <param name="toBeComparedInstance"></param>
            /// <returns></returns>
            public bool IsTheSameAs(DetailedClassInfo toBeComparedInstance)
            {
                // A null instance or a null list never counts as the same, so the first push
                // always goes out.
                if (toBeComparedInstance == null)
                {
                    return false;
                }
                StudentInfoList otherStudentInfoList = toBeComparedInstance.StudentInfoList;
                if (otherStudentInfoList == null)
                {
                    return false;
                }
                return otherStudentInfoList.IsTheSameAs(studentInfoList);
            }
        }

        /// <summary>
        /// 组信息
        /// </summary>
        public class GroupInfo
        {

            /// <summary>
            /// ID
            /// </summary>
            [Newtonsoft.Json.JsonProperty("gId")]
            public string GroupId { get; set; }
            /// <summary>
            /// 名称
            /// </summary>
            [Newtonsoft.Json.JsonProperty("gName")]
            public string GroupName { get; set; }
            /// <summary>
            /// 学生信息
            /// </summary>
            [Newtonsoft.Json.JsonProperty("studentInfoList")]
            public StudentInfoList StudentInfoList { get; set; }
        }

        /// <summary>
        /// 学生信息
        /// </summary>
        public class StudentInfo
        {
            /// <summary>
            /// ID
            /// </summary>
            [Newtonsoft.Json.JsonProperty("sId")]
            public string StudentId { get; set; }
            /// <summary>
            /// 名称
            /// </summary>
            [Newtonsoft.Json.JsonProperty("sName")]
            public string StudentName { get; set; }


            /// <summary>
            /// ID
            /// </summary>
            [Newtonsoft.Json.JsonProperty("gId")]
            public string GroupId { get; set; }

            /// <summary>
            /// 名称
            /// </summary>
            [Newtonsoft.Json.JsonProperty("gName")]
            public string GroupName { get; set; }
            /// <summary>
            /// 是否在线
            /// </summary>
            [Newtonsoft.Json.JsonProperty("online")]
            public bool IsOnline { get; set; }
            /// <summary>
            /// 间接同学信息
            /// 设置不为空字符串:表示他的下一位同学是间接在线
            /// </summary>
            [Newtonsoft.Json.JsonProperty("tId")]
            public string IndirectOnline { get; set; }

            /// <summary>
            /// 是否安装了助手
            /// </summary>
            [Newtonsoft.Json.JsonProperty("installedService")]
            public bool InstalledService { get; set; }

            /// <summary>
            /// 是否与另一个实例相同
            /// </summary>
            /// <param name="studentInfo"></param>
            /// <returns></returns>
            public bool IsTheSameAs(StudentInfo studentInfo)
            {
                // Only name, group id, group name and online state are compared. A change in
                // InstalledService or IndirectOnline alone does not trigger a roster push. The
                // caller matches StudentId.
                return StudentName == studentInfo.StudentName
                    && GroupId == studentInfo.GroupId
                    && GroupName == studentInfo.GroupName
                    && IsOnline == studentInfo.IsOnline;
            }
        }

        /// <summary>
        /// 学生信息数组
        /// </summary>
        public class StudentInfoList : List<StudentInfo>
        {
            /// <summary>
            /// 是否与另一个实例相同
            /// </summary>
            /// <param name="studentInfoList"></param>
            /// <returns></returns>
            public bool IsTheSameAs(StudentInfoList studentInfoList)
            {
                // Lists of different length differ at once. Otherwise each student is looked up in
                // the other list by id.
                if (studentInfoList == null)
                {
                    return false;
                }
                if (Count != studentInfoList.Count)
                {
                    return false;
                }
                bool result = true;
                foreach (var studentInfo in this)
                {
                    var studentId = studentInfo.StudentId;
                    // A student without an id makes the lists count as different, so such a roster
                    // is pushed every time.
                    if (string.IsNullOrWhiteSpace(studentId))
                    {
                        result = false;
                        break;
                    }
                    // Find returns the first student with the same id. Equal counts plus a match
                    // for every id means the rosters are treated as equal.
                    var findStudentInfo = studentInfoList.Find(s => { return s.StudentId == studentId; });
                    if (findStudentInfo == null || !findStudentInfo.IsTheSameAs(studentInfo))
                    {
                        result = false;
                        break;
                    }
                }
                return result;
            }
        }
    }
}
