/*
 * Receives one large file, a video or a picture, over an already connected TcpClient whose
 * messages are each a 4-byte length header followed by that many bytes. Start reads one command
 * message, decrypts it by the chosen mode and parses its JSON to learn the file kind, total size
 * and chunk size. It then loops in ReceiveFile, passing each chunk to BigFileInfoUpdated
 * subscribers through a shared BigFileInfo. A 5-second timer watches the isAlive flag that
 * successful reads set, probing an idle peer. Stop is the common shutdown path: it ends the timer,
 * closes the socket and reports an unfinished file as cancelled.
 */
using MireRa.NetTask;
using BelraTro.MireRa.Communication.Toolkit.Encrypt;
using MireRa.RemoteControl;

using System;
using System.Net.Sockets;
using System.Text;
using MireRa.CommonUtils.Logger;
using MireRa.CommonUtils;

namespace MireRa.RemoteControl
{
    /// <summary>
    /// Start does not return until StartReceive, and the ReceiveFile loop it calls, have finished,
    /// so the whole transfer runs on the thread that calls Start.
    /// </summary>
    public class BigFileReceiver
    {
        /// <summary>
        /// TCP套接字
        /// </summary>
        private TcpClient tcpReceiver;


        /// <summary>
        /// 监听状态是否已
        /// </summary>
        private bool isStarted;

        /// <summary>
        /// TCP数据包包头长度
        /// </summary>
        private const int tcpPackageHeaderLength = 4;


        /// <summary>
        /// 接收缓存
        /// </summary>
        private byte[] contentBuffer;

        /// <summary>
        /// 大文件信息
        /// </summary>
        private BigFileInfo fileInfo;

        /// <summary>
        /// 指示网络是否处于存活状态
        /// </summary>
        private bool isAlive;


        /// <summary>
        /// 数据加密模式
        /// </summary>
        private EncryptMode encryptMode;

        /// <summary>
        /// 加密密钥
        /// </summary>
        private byte[] keyBytes;

        /// <summary>
        /// 加密的初始化向量
        /// </summary>
        private byte[] ivBytes;

        /// <summary>
        /// 监控网络状态的时钟
        /// </summary>
        private SingleThreadTimer networkMonitorSingleThreadTimer;

        /// <summary>
        /// 启动文件接收
        /// </summary>
        /// <param name="tcpClient">Tcp套接字</param>
        /// <param name="encryptMode">数据加密模式</param>
        /// <param name="keyBytes">加密密钥</param>
        /// <param name="ivBytes">加密的初始化向量</param>
        public void Start(TcpClient tcpClient, EncryptMode encryptMode = EncryptMode.None, byte[] keyBytes = null, byte[] ivBytes = null)
        {
            // A second Start while running is ignored; isAlive starts true so the first timer tick
            // does not probe straight away.
            if (isStarted) return;
            isStarted = true;
            isAlive = true;
            this.tcpReceiver = tcpClient;
            this.encryptMode = encryptMode;
            this.keyBytes = keyBytes;
            this.ivBytes = ivBytes;
            // The monitor starts before the first read so that a peer which never sends its
            // command is still probed and, if the probe fails, stopped.
            StartNetworkStatusMonitor();
            StartReceive();
        }

        /// <summary>
        /// 停止文件接收
        /// </summary>
        public void Stop()
        {
            // Makes repeated Stop calls harmless; Stop is reached from the timer handler, from
            // every error path and from normal completion.
            if (!isStarted) return;
            this.isStarted = false;
            StopNetworkStatusMonitor();
            StopReceive();
            if (this.fileInfo != null && this.fileInfo.FileType != BigFileType.None)
            {
                // Subscribers get one last update with IsCancelled set only when the byte counts
                // differ and no error was already reported; a complete file, for example 500000 of
                // 500000 bytes, gets no extra event, nor does one whose handler set IsError.
                this.fileInfo.IsCancelled = true;
                if (this.fileInfo.TotalByteCount != this.fileInfo.FinishedByteCount && !this.fileInfo.IsError)
                {
                    OnBigFileInfoUpdated(this.fileInfo);
                }
            }
            // Clearing fileInfo lets the exception path in ReceiveFile tell that the transfer has
            // already been shut down.
            this.fileInfo = null;
        }

        /// <summary>
        /// 开启网络状态监控时钟
        /// </summary>
        private void StartNetworkStatusMonitor()
        {
            // The timer is created only when none exists; StopNetworkStatusMonitor unhooks it and
            // nulls the field so a later Start can build a new one.
            if (this.networkMonitorSingleThreadTimer == null)
            {
                this.networkMonitorSingleThreadTimer = new SingleThreadTimer();
                // With isAlive cleared on each tick, an idle peer is probed on the second tick
                // after its last data, so after between 5 and 10 seconds of silence.
                this.networkMonitorSingleThreadTimer.Interval = 5000;
                this.networkMonitorSingleThreadTimer.Elapsed += NetworkMonitorSingleThreadTimer_Elapsed;
                this.networkMonitorSingleThreadTimer.Start();
            }
        }

        /// <summary>
        /// 网络监控定时器
        /// </summary>
        private void NetworkMonitorSingleThreadTimer_Elapsed()
        {
            // isAlive false means no successful Receive happened since the previous tick.
            if (!isAlive)
            {
                Report("BigFileReceiver文件 => 5秒等待时间到，没有收到移动端的数据");
                if (this.tcpReceiver != null && this.tcpReceiver.Client != null)
                {
                    try
                    {
                        // Sends a 4-byte zero header as an empty package; only an exception from
                        // Send counts as a dead connection, and a successful send leaves the
                        // transfer running.
                        this.tcpReceiver.Client.Send(BitConverter.GetBytes(0));
                    }
                    catch (Exception ex)
                    {
                        Report(string.Format("BigFileReceiver文件 => 探测到空包无法发送，连接已经异常:{0}", ex.Message), ex);
                        this.Stop();
                    }
                }
                else
                {
                    // tcpReceiver is only set to null in StopReceive, so this branch means the
                    // socket is already closed.
                    Report("BigFileReceiver文件 => 套接字已被置空, 连接中断");
                    this.Stop();
                }
            }
            // Cleared on every tick so the next tick can tell whether any data arrived in between.
            isAlive = false;
        }

        /// <summary>
        /// 关闭网络状态监控时钟
        /// </summary>
        private void StopNetworkStatusMonitor()
        {
            if (this.networkMonitorSingleThreadTimer != null)
            {
                this.networkMonitorSingleThreadTimer.Elapsed -= NetworkMonitorSingleThreadTimer_Elapsed;
                this.networkMonitorSingleThreadTimer.Stop();
                this.networkMonitorSingleThreadTimer = null;
            }
        }

        /// <summary>
        /// 开启接收
        /// </summary>
        private void StartReceive()
        {
            try
            {
                byte[] packageHeader = new byte[tcpPackageHeaderLength];
                // The command header must arrive in a single Receive; any count other than 4,
                // including 0 for a closed connection, stops without a retry, unlike the chunk
                // headers in ReceiveFile.
                int receivePackageHeaderByteCount = this.tcpReceiver.Client.Receive(packageHeader, 0, tcpPackageHeaderLength, SocketFlags.None);
                if (receivePackageHeaderByteCount != tcpPackageHeaderLength)
                {
                    Stop();
                    return;
                }
                this.isAlive = true;
                // BitConverter reads the length in the machine's byte order; for example bytes 2C
                // 01 00 00 give 300 on a little-endian host.
                int packageLength = BitConverter.ToInt32(packageHeader, 0);
                // Zero or negative lengths are rejected before allocating, since new byte[n]
                // throws on a negative n.
                if (packageLength <= 0)
                {
                    Report(string.Format("BigFileReceiver文件 => 命令包长无效：{0}，连接中断", packageLength));
                    Stop();
                    return;
                }
                byte[] packageBytes = new byte[packageLength];
                //已接收的字符数
                int alreadyReceivedLength = 0;
                // Receive may return fewer bytes than asked, so this loop reads into the remaining
                // part of the array until the whole command has arrived; a 0 return means the peer
                // closed the connection.
                while (alreadyReceivedLength < packageLength)
                {
                    int receivedLength = this.tcpReceiver.Client.Receive(packageBytes, alreadyReceivedLength, packageLength - alreadyReceivedLength, SocketFlags.None);
                    if (receivedLength == 0)
                    {
                        Stop();
                        return;
                    }
                    alreadyReceivedLength += receivedLength;
                }
                byte[] commandContentBytes = packageBytes;
                // Only the command is decrypted: None keeps the bytes, XOREncrypt uses the XOR
                // helper without a key, and any other mode falls to DES with the key and IV given
                // to Start.
                switch (encryptMode)
                {
                    case MireRa.RemoteControl.EncryptMode.None:
                        break;
                    case MireRa.RemoteControl.EncryptMode.XOREncrypt:
                        commandContentBytes = XOREncryptAndDecryptHelper.Decrypt(packageBytes);
                        break;
                    default:
                        commandContentBytes = DESEncryptAndDecryptHelper.Decrypt(packageBytes, keyBytes, ivBytes);
                        break;
                }
                string jsonText = Encoding.UTF8.GetString(commandContentBytes); 
                MobilePlatformRemoteControlCommand command = JsonHelper.DeSerialize<MobilePlatformRemoteControlCommand>(jsonText);
                if (command != null && command.CommandParams != null)
                {
                    // Only SendVideo and SendPicture start a transfer; another command with
                    // parameters leaves the receiver started without reading further.
                    if (command.Command == MobilePlatformRemoteOperType.SendVideo)
                    {
                        //负责存储视频
                        string videoInfoJsonText = command.CommandParams.ToString();
                        // The anonymous template fixes the expected JSON field names and types;
                        // int.MinValue only shapes the int fields.
                        var videoByteCountTemplate = new
                        {
                            fileName = string.Empty,
                            totalByteCount = int.MinValue,
                            onceByteCount = int.MinValue
                        };
                        var videoByteCount = JsonHelper.DeSerializeAnonymousType(videoInfoJsonText, videoByteCountTemplate);
                        // onceByteCount is the largest chunk the sender may use and sizes
                        // contentBuffer, so it must be positive; totalByteCount is not checked
                        // here.
                        if (videoByteCount != null && videoByteCount.onceByteCount > 0)
                        {
                            this.fileInfo = new BigFileInfo()
                            {
                                FileType = BigFileType.Video,
                                FileName = videoByteCount.fileName,
                                TotalByteCount = videoByteCount.totalByteCount
                            };
                            // A buffer from an earlier transfer is reused when its size matches,
                            // otherwise a new one is allocated, for example 65536 bytes for
                            // onceByteCount 65536.
                            if (this.contentBuffer == null || this.contentBuffer.Length != videoByteCount.onceByteCount)
                            {
                                this.contentBuffer = new byte[videoByteCount.onceByteCount];
                            }
                            // This first event, with FinishedByteCount 0 and no Content, lets
                            // subscribers prepare storage; a subscriber refuses by setting IsError
                            // and ErrorMessage, checked right after.
                            OnBigFileInfoUpdated(this.fileInfo);
                            if (this.fileInfo.IsError)
                            {
                                Report(string.Format("BigFileReceiver文件 => 开启视频存储发生错误：{0}", this.fileInfo.ErrorMessage));
                                Stop();
                            }
                            else
                            {
                                // Chunk reception runs inside this call, so StartReceive returns
                                // only when the whole file has been handled.
                                this.ReceiveFile();
                            }
                        }
                        else
                        {
                            Report("BigFileReceiver文件 => 解析命令参数失败，连接中断");
                            Stop();
                        }
                    }
                    else if (command.Command == MobilePlatformRemoteOperType.SendPicture)
                    {
                        //负责存储图片
                        string pictureInfoJsonText = command.CommandParams.ToString(); 
                        // The picture command carries no file name, so FileName stays null for
                        // pictures.
                        var pictureByteCountTemplate = new
                        {
                            totalByteCount = int.MinValue,
                            onceByteCount = int.MinValue
                        };
                        var pictureByteCount = JsonHelper.DeSerializeAnonymousType(pictureInfoJsonText, pictureByteCountTemplate);
                        if (pictureByteCount != null && pictureByteCount.onceByteCount > 0)
                        {
                            this.fileInfo = new BigFileInfo()
                            {
                                FileType = BigFileType.Picture,
                                TotalByteCount = pictureByteCount.totalByteCount
                            };
                            if (this.contentBuffer == null || this.contentBuffer.Length != pictureByteCount.onceByteCount)
                            {
                                this.contentBuffer = new byte[pictureByteCount.onceByteCount];
                            }
                            // Same start handshake as the video branch: subscribers may veto the
                            // transfer through IsError.
                            OnBigFileInfoUpdated(this.fileInfo);
                            if (this.fileInfo.IsError)
                            {
                                Report(string.Format("BigFileReceiver文件 => 开启图片存储发生错误：{0}", this.fileInfo.ErrorMessage));
                                Stop();
                            }
                            else
                            {
                                this.ReceiveFile();
                            }
                        }
                        else
                        {
                            Report("BigFileReceiver文件 => 解析命令参数失败，连接中断");
                            Stop();
                        }
                    }
                }
                else
                {
                    Report("BigFileReceiver文件 => 命令格式有误，连接中断");
                    Stop();
                }
            }
            catch (Exception ex)
            {
                // Any exception from the socket, decryption or JSON parsing is logged with its
                // details and ends the receiver.
                Report(string.Format("BigFileReceiver文件 => 接收命令发生错误：{0}，连接中断", ex.Message), ex);
                Stop();
            }
        }

        /// <summary>
        /// 接收文件
        /// </summary>
        private void ReceiveFile()
        {
            // Environment.TickCount is in milliseconds; differences from this start give the
            // transfer time in the log lines.
            int operationStartTickCount = Environment.TickCount;
            int retryCount = 0; //接收重试次数
            // Stop clears isStarted, so the loop ends after completion, a stop header, an error or
            // a Stop from the timer.
            while (this.isStarted)
            {
                try
                {
                    byte[] packageHeader = new byte[tcpPackageHeaderLength];
                    int receiveUnitLength = this.tcpReceiver.Client.Receive(packageHeader, 0, tcpPackageHeaderLength, SocketFlags.None);
                    // A 0 return on the first header read means the peer closed the connection
                    // between chunks.
                    if (receiveUnitLength == 0)
                    {
                        this.Report(string.Format("BigFileReceiver文件 => 移动端主动关闭了连接，本次传输时间为{0}s, 应发字节总数：{1}kb，实发字节数：{2}kb", (Environment.TickCount - operationStartTickCount) / 1000, this.fileInfo.TotalByteCount / 1024, this.fileInfo.FinishedByteCount / 1024));
                        this.Stop();
                        break;
                    }
                    // A header split across TCP segments is completed here; a 0 return leaves it
                    // short and the check below ends the loop.
                    while (receiveUnitLength < tcpPackageHeaderLength)
                    {
                        retryCount++;
                        int headerReceivedLength = this.tcpReceiver.Client.Receive(packageHeader, receiveUnitLength, tcpPackageHeaderLength - receiveUnitLength, SocketFlags.None);
                        if (headerReceivedLength == 0)
                        {
                            break;
                        }
                        receiveUnitLength += headerReceivedLength;
                    }
                    // A header still short after the peer closed is logged and ends the loop with
                    // break.
                    if (receiveUnitLength != tcpPackageHeaderLength)
                    {
                        Report(string.Format("BigFileReceiver文件 => Tcp数据格式错误, 发送包头长度为:{0}", receiveUnitLength));
                        break;
                    }
                    // Setting isAlive on each header and each body read keeps the monitor from
                    // probing during a steady transfer.
                    this.isAlive = true;
                    // The header is a control code as well as a length: -1 or 0 means the sender
                    // stopped, below -1 is invalid, larger than contentBuffer cannot fit, anything
                    // else is a body length; with onceByteCount 65536 a header of 70000 stops the
                    // transfer.
                    int packageLength = BitConverter.ToInt32(packageHeader, 0);
                    //包头接收正确以后，检查是否需要停止接收
                    if (packageLength == -1 || packageLength == 0)
                    {
                        Report(string.Format("BigFileReceiver文件 => 移动端停止视频发送，本次传输时间为{0}s, 应发字节总数：{1}kb，实发字节数：{2}kb", (Environment.TickCount - operationStartTickCount) / 1000, this.fileInfo.TotalByteCount / 1024, this.fileInfo.FinishedByteCount / 1024));
                        this.Stop();
                        break;
                    }
                    else if (packageLength < -1)
                    {
                        Report(string.Format("BigFileReceiver文件 => 解析包长小于0，无法进行后续接收，即将关闭连接，本次传输时间为{0}s, 应发字节数：{1}kb，实发字节数：{2}kb", (Environment.TickCount - operationStartTickCount) / 1000, this.fileInfo.TotalByteCount / 1024, this.fileInfo.FinishedByteCount / 1024));
                        this.Stop();
                        break;
                    }
                    else if (contentBuffer == null || packageLength > contentBuffer.Length)
                    {
                        Report(string.Format("BigFileReceiver文件 => 解析包长{0}超出接收缓存长度，无法进行后续接收，即将关闭连接，本次传输时间为{1}s, 应发字节数：{2}kb，实发字节数：{3}kb", packageLength, (Environment.TickCount - operationStartTickCount) / 1000, this.fileInfo.TotalByteCount / 1024, this.fileInfo.FinishedByteCount / 1024));
                        this.Stop();
                        break;
                    }
                    else
                    {
                        #region 接收可变长度内容

                        int alreadyReceivedLength = 0;//已接收的字符数
                        // The body is read into the start of contentBuffer; only the first
                        // packageLength bytes belong to this chunk and the rest may hold older
                        // data.
                        while (alreadyReceivedLength < packageLength)
                        {
                            int receivedLength = this.tcpReceiver.Client.Receive(contentBuffer, alreadyReceivedLength, packageLength - alreadyReceivedLength, SocketFlags.None);
                            this.isAlive = true;
                            if (receivedLength == 0)
                            {
                                // The peer closed mid-chunk, so this partial chunk is neither
                                // counted nor passed to subscribers; Stop then sends the
                                // cancellation event.
                                int operationInterval = Environment.TickCount - operationStartTickCount;
                                string ssidInUse = MireRa.NetTask.GlobalNetworkParameter.HostSsidInUse;
                                // An empty SSID is logged as a wired connection.
                                if (string.IsNullOrEmpty(ssidInUse))
                                {
                                    ssidInUse = "有线网";
                                }
                                // Speed is bytes per millisecond divided by 1.024, which gives
                                // KB/s; the first division is integer, so 2048500 bytes over 2000
                                // ms gives 1024 / 1.024 = 1000.
                                this.Report(string.Format("BigFileReceiver文件 => 移动端取消视频发送，本次传输时间为{0}s, 应发字节数：{1}kb，实发字节数：{2}kb，平均速度：{3}KB/s，运行网络：{4}",
                                    operationInterval / 1000,
                                    this.fileInfo.TotalByteCount / 1024,
                                    this.fileInfo.FinishedByteCount,
                                    this.fileInfo.FinishedByteCount / Math.Max(operationInterval, 1) / 1.024,
                                    ssidInUse
                                    ));
                                this.Stop();
                                return;
                            }
                            alreadyReceivedLength += receivedLength;
                            retryCount++;
                        }
                        // Progress advances by the header length, however many reads the body
                        // took.
                        this.fileInfo.FinishedByteCount += packageLength;
                        // Content points at the shared buffer, which the next chunk overwrites, so
                        // subscribers must use the data during the event.
                        this.fileInfo.Content = contentBuffer;
                        OnBigFileInfoUpdated(this.fileInfo);
                        // Subscribers report write failures through IsError, which stops the
                        // receiver after this chunk.
                        if (this.fileInfo.IsError)
                        {
                            this.Report(string.Format("BigFileReceiver文件 => 文件操作发生错误：{0}", this.fileInfo.ErrorMessage));
                            this.Stop();
                            return;
                        }
                        // Only an exact match ends the transfer here; for example total 200000
                        // with chunks of 65536 finishes on a fourth chunk of 3392 bytes.
                        if (this.fileInfo.FinishedByteCount == this.fileInfo.TotalByteCount)
                        {
                            //发送完毕
                            //最后一次通知文件接收情况
                            int operationInterval = Environment.TickCount - operationStartTickCount;
                            string ssidInUse = MireRa.NetTask.GlobalNetworkParameter.HostSsidInUse;
                            if (string.IsNullOrEmpty(ssidInUse))
                            {
                                ssidInUse = "有线网";
                            }
                            this.Report(string.Format("BigFileReceiver文件 => 接收文件完毕，本次传输时间为{0}s, 视频大小：{1}kb，平均速度：{2}KB/s，运行网络：{3}",
                                operationInterval / 1000, 
                                this.fileInfo.TotalByteCount / 1024,
                                this.fileInfo.FinishedByteCount / Math.Max(operationInterval, 1) / 1.024,
                                ssidInUse
                                ));
                            // Stop clears isStarted, so the while condition ends the loop on its
                            // next check.
                            this.Stop();
                        }

                        #endregion
                    }
                }
                catch (Exception ex)
                {
                    // Stop sets fileInfo to null, so a local copy is taken first; null means Stop
                    // already ran, for example when the monitor closed the socket under a pending
                    // Receive, and the loop ends without another log.
                    BigFileInfo currentFileInfo = this.fileInfo;
                    if (currentFileInfo == null)
                    {
                        break;
                    }
                    int operationInterval = Environment.TickCount - operationStartTickCount;
                    string ssidInUse = MireRa.NetTask.GlobalNetworkParameter.HostSsidInUse;
                    if (string.IsNullOrEmpty(ssidInUse))
                    {
                        ssidInUse = "有线网";
                    }
                    Report(string.Format("BigFileReceiver文件 => 接收文件终止：{0}，本次传输时间为{1}s, 应发字节总数：{2}kb，实发字节数：{3}kb，平均速度：{4}KB/s，运行网络：{5}", 
                        ex.Message, 
                        operationInterval / 1000,
                        currentFileInfo.TotalByteCount / 1024, 
                        currentFileInfo.FinishedByteCount / 1024,
                        currentFileInfo.FinishedByteCount / Math.Max(operationInterval, 1) / 1.024,
                        ssidInUse
                        ), ex);
                    Stop();
                }
            }
        }

        /// <summary>
        /// 停止接收
        /// </summary>
        private void StopReceive()
        {
            // The lock keeps two Stop paths from closing and nulling the socket at the same time.
            lock (stopSynLock)
            {
                if (this.tcpReceiver != null)
                {
                    // Closing the TcpClient makes a pending Receive on it end with an exception,
                    // which is how a Stop from the timer ends ReceiveFile.
                    this.tcpReceiver.Close();
                    this.tcpReceiver = null;
                }
            }
        }

        /// <summary>
        /// 文件接收状态通知
        /// </summary>
        public event Action<BigFileInfo> BigFileInfoUpdated;
        /// <summary>
        /// 触发文件接收状态通知
        /// </summary>
        /// <param name="bigFileInfo">文件存储类型</param>
        public void OnBigFileInfoUpdated(BigFileInfo bigFileInfo)
        {
            // The lock serializes notifications, so Stop's final cancel event cannot overlap a
            // chunk event; handlers run while the lock is held.
            lock (this.bigFileInfoUpdatedSynLock)
            {
                if (BigFileInfoUpdated != null)
                {
                    BigFileInfoUpdated(bigFileInfo);
                }
            }
        }

        /// <summary>
        /// 发送错误信息
        /// </summary>
        /// <param name="message">错误信息</param>
        private void Report(string message)
        {
            // Informational messages go to the info log; the overload taking an exception logs at
            // error level.
            Log.Info(message);
        }

        /// <summary>
        /// 发送错误信息
        /// </summary>
        /// <param name="message">错误信息</param>
        /// <param name="ex">异常对象</param>
        void Report(string message, Exception ex)
        {
            // Used where an exception is at hand so its details reach the log.
            Log.Error(message, ex);
        }

        /// <summary>
        /// 停止同步锁
        /// </summary>
        private object stopSynLock = new object();

        

        /// <summary>
        /// 文件接收状态通知同步锁
        /// </summary>
        object bigFileInfoUpdatedSynLock = new object();
    }


}
