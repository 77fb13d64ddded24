/*
 * Receives a student's shared screen and passes decoded frames on through ShareScreenDecoded.
 * Start opens a DataReceiver whose handler only queues raw packets into pkgDataCache, and starts a
 * background thread running DoWork. Under Ver2018, DoWork polls that queue, gunzips each packet,
 * deserializes it as TerminalShowerScreenData and dispatches on DataProtocol. The start packet
 * goes to ProcessStart, which initializes NewStudentScreenShower and subscribes to its decoded
 * event; info and data packets are fed to the shower unless sharing is paused. Stop tears down the
 * receiver and the shower session and clears the queue, and clearing isStarted ends the worker
 * loop.
 */
using MireRa.CommonUtils.Logger;
using MireRa.Core;
using MireRa.NetTask;
using System;
using System.IO;
using System.Threading;
using BelraTro.MireRa.Communication.Data;
using BelraTro.MireRa.Communication.Data.ModuleData;
using BelraTro.MireRa.Communication.Toolkit.Extension;
using BelraTro.MireRa.Communication.Toolkit.Serialize;
using BelraTro.MireRa.Communication.Toolkit.Synchronization;

namespace MireRa.Net
{
    public class ShareScreen
    {
        /// <summary>
        /// Created on first access to Instance and cleared by Dispose.
        /// </summary>
        private static ShareScreen instance = null;
        private static object instanceSyncRoot = new object();

        public static ShareScreen Instance
        {
            get
            {
                lock (instanceSyncRoot)
                {
                    if (instance == null)
                    {
                        instance = new ShareScreen();
                    }

                    return instance;
                }
            }
        }

        /// <summary>
        /// 获取一个值，表示共享屏幕服务是否启动
        /// </summary>
        public bool Running { get { return isStarted; } }

        /// <summary>
        /// Read by the worker loop without syncRoot; the loop exits on its next check after Stop
        /// clears it.
        /// </summary>
        private bool isStarted = false;
        /// <summary>
        /// Image size, frame rate and decoder bytes are filled from the start packet by
        /// ProcessStart; width and height also size the buffer given to the shower's Start.
        /// </summary>
        private ushort imageWidth;
        private ushort imageHeight;
        private byte fps;
        private int lengthOfDecodeParams;
        private byte[] decodeParams;
        /// <summary>
        /// True once the shower accepted the decode parameters; Stop resets it, so the next session
        /// needs a new start packet.
        /// </summary>
        private bool hasValidParam = false;
        private ushort listenPort;
        /// <summary>
        /// True while the shower is started and subscribed; ProcessStart ignores further start
        /// packets while it is set.
        /// </summary>
        private bool isStartShareScreen = false;
        private DataReceiver dataReceiver;
        private bool isPauseShare = false;
        private NewStudentScreenShower netStudentScreenShower;
        /// <summary>
        /// 多队列数据接收器
        /// </summary>
        private MultiQueue<byte[]> pkgDataCache = new MultiQueue<byte[]>(5);

        private object syncRoot = new object();

        private ShareScreen()
        {
            netStudentScreenShower = new NewStudentScreenShower();
        }
        /// <summary>
        /// 屏幕共享端数据解码完成事件
        /// </summary>
        public event Action<byte[], int, int, int, int> ShareScreenDecoded;
        /// <summary>
        /// Forwards decoded frames from the shower to subscribers; null or empty buffers are not
        /// forwarded.
        /// </summary>
        private void OnShareScreenDecoded(byte[] dataCache, int decodeDataStart, int decodeDataLength, int decodeWidth, int decodeHeight)
        {
            if (dataCache == null || dataCache.Length == 0) { return; }
            var handler = ShareScreenDecoded;
            if (handler != null) { handler(dataCache, decodeDataStart, decodeDataLength, decodeWidth, decodeHeight); }
        }


        /// <summary>
        /// 启动屏幕共享监听
        /// </summary>
        public void Start()
        {
            lock (syncRoot)
            {
                if (isStarted) { return; }
                isStarted = true;
                // Reset so a new listening session does not inherit an earlier pause.
                isPauseShare = false;
                dataReceiver = new DataReceiver(AppConfig.StudentShowerProtocolType);
                dataReceiver.ReceiveData += dataReceiver_ReceiveData;

                // A background thread, so it does not keep the process alive; it runs until
                // isStarted is cleared or the shower is gone.
                Thread workThread = new Thread(() => { DoWork(); }) { IsBackground = true };
                workThread.Start();
            }
        }

        /// <summary>
        /// 停止屏幕共享监听
        /// </summary>
        public void Stop()
        {
            lock (syncRoot)
            {
                if (isStarted)
                {
                    isStarted = false;
                    if (dataReceiver != null)
                    {
                        dataReceiver.ReceiveData -= dataReceiver_ReceiveData;
                        dataReceiver.Dispose(); dataReceiver = null;
                    }

                    //如果服务正在处理共享，则停止屏幕共享
                    if (isStartShareScreen)
                    {
                        // The decoder is stopped only if a share had started, and hasValidParam is
                        // then cleared as well.
                        StopShareScreen();
                        hasValidParam = false;
                    }
                    // Queued packets from the stopped session are dropped.
                    pkgDataCache.Clear();
                }
            }
        }

        /// <summary>
        /// 获取共享数据包的端口
        /// </summary>
        public ushort ListenPort
        {
            get
            {
                // The last port read is kept in listenPort, so after Stop the property still
                // returns the previous receiver's port, or 0 if none was opened.
                if (dataReceiver != null && dataReceiver.LocalEndPoint != null) { listenPort = (ushort)dataReceiver.LocalEndPoint.Port; }
                return listenPort;
            }
        }

        /// <summary>
        /// 获取和设置是否暂停屏幕学生屏幕共享
        /// </summary>
        public bool IsPauseShare
        {
            get { return isPauseShare; }
            set { isPauseShare = value; }
        }

        private void dataReceiver_ReceiveData(object sender, DataReceiveEventArgs e)
        {
            byte[] dataBytes = e.Data;
            if (dataBytes == null || dataBytes.Length == 0) { return; }
            // Only queues the packet; parsing and decoding happen on the worker thread, not in the
            // receive callback.
            pkgDataCache.Enqueue(dataBytes);
        }

        private void DoWork()
        {
            while (isStarted)
            {
                // While parameters are valid but the share has not started, packets are left in
                // the queue rather than consumed.
                if (hasValidParam && !isStartShareScreen)//已有设备的解码参数但尚未开始屏幕共享
                {
                    Thread.Sleep(3); continue;
                }

                // Each empty or failed step sleeps 3 ms before polling again.
                if (pkgDataCache.Count <= 0) { Thread.Sleep(3); continue; }

                byte[] dataBytes = null;
                // Dequeued packets are parsed only under Ver2018; under any other version they are
                // dropped.
                if (!pkgDataCache.TryDequeue(out dataBytes)) { Thread.Sleep(3); continue; }
                //处理数据
                if (AppConfig.CommunicationProtocolVersion == CommunicationProtocolVersion.Ver2018)
                {
                    TerminalShowerScreenData screenShow = null;
                    if (dataBytes == null || dataBytes.Length == 0) { Thread.Sleep(3); continue; }
                    // Packets that fail to decompress or deserialize are skipped without logging.
                    try
                    {
                        byte[] gzipDecompressData = dataBytes.GZipDeCompress2M();
                        if (gzipDecompressData != null)
                        {
                            screenShow = ProtobufSerializer.Deserialize<TerminalShowerScreenData>(gzipDecompressData);
                        }
                    }
                    catch
                    {
                    }
                    if (screenShow == null) { Thread.Sleep(3); continue; }

                    if (screenShow.DataContent == null || screenShow.DataContent.Length == 0) { Thread.Sleep(3); continue; }
                    NewStudentScreenShower shower = netStudentScreenShower;
                    // A null shower, as after Dispose, ends the worker loop instead of skipping
                    // the packet.
                    if (shower == null) { break; }
                    using (MemoryStream netTask = new MemoryStream(screenShow.DataContent, 0, screenShow.DataContent.Length))
                    {
                        // Info and data payloads are copied out with ToArray and fed to the
                        // shower, flagged true for info and false for data; while paused they are
                        // dequeued and dropped, and the stop code is ignored like any unknown
                        // code.
                        switch (screenShow.DataProtocol)
                        {
                            case 2012://开始学生屏幕共享
                                ProcessStart(netTask);
                                break;
                            case 1007://学生屏幕信息
                                if (isPauseShare) { break; }
                                shower.ReceiveDataForDevice(netTask.ToArray(), true);
                                break;
                            case 1009://学生屏幕数据
                                if (isPauseShare) { break; }
                                shower.ReceiveDataForDevice(netTask.ToArray(), false);
                                break;
                            case 1008://停止学生屏幕共享
                            default:
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parses the start packet: a 7-byte little-endian header of width, height (ushort each),
        /// fps (byte) and parameter length (ushort), followed by exactly that many parameter bytes.
        /// </summary>
        private void ProcessStart(Stream packetStream)
        {
            // Needs more than the 7 header bytes, and ignores start packets while a share is
            // running.
            if (!isStartShareScreen && packetStream != null && packetStream.Length > 7)
            {
                using (BinaryReader reader = new BinaryReader(packetStream))
                {
                    imageWidth = reader.ReadUInt16();
                    imageHeight = reader.ReadUInt16();
                    fps = reader.ReadByte();
                    lengthOfDecodeParams = reader.ReadUInt16();//读取解码参数长度
                    // The whole packet must equal header plus parameters: with a parameter length
                    // of 20 it must be 27 bytes, otherwise nothing is started.
                    if (packetStream.Length != 7 + lengthOfDecodeParams)
                    {
                        Log.Info(@"Module:ShareScreen,The parameters from device is invalid!");

                        return;
                    }
                    decodeParams = reader.ReadBytes(lengthOfDecodeParams);

                    Log.Info("Start ShareScreen with Init Params,DecodeWidth:" + imageWidth + ",DecodeWidth:" + imageHeight + ",Fps:" + fps);
                    NewStudentScreenShower shower = netStudentScreenShower;
                    if (shower == null) { return; }
                    // hasValidParam ends up true only when the shower's Init succeeds and the
                    // parameters were read.
                    hasValidParam = shower.Init(imageWidth, imageHeight, decodeParams);

                    hasValidParam = hasValidParam && decodeParams != null;

                    if (hasValidParam)
                    {
                        Log.Info(@"Module:ShareScreen,Ffmpeg Decoder Inits Successfully and ShareScreen Startups!");
                        StartShareScreen();
                    }
                    else
                    {
                        Log.Info(@"Module:ShareScreen,Ffmpeg Decoder Inits Failed!");
                    }
                }
            }
        }

        private void StartShareScreen()
        {
            NewStudentScreenShower shower = netStudentScreenShower;
            if (shower == null) { return; }
            // Removing before adding keeps exactly one subscription of OnShareScreenDecoded, even
            // if StartShareScreen runs again.
            shower.StudentShowerScreenDecoded -= OnShareScreenDecoded;
            shower.StudentShowerScreenDecoded += OnShareScreenDecoded;
            // The size passed is width times height times four: a 1280 by 720 image gives
            // 3,686,400.
            shower.Start(imageWidth * imageHeight * 4);
            isStartShareScreen = true;
        }

        private void StopShareScreen()
        {
            // Cleared before stopping the shower, so a new start packet is accepted even if the
            // shower's Stop throws; such an exception is only logged.
            isStartShareScreen = false;
            try
            {
                //以下解决，点击离开班级出现的Bug
                netStudentScreenShower.StudentShowerScreenDecoded -= OnShareScreenDecoded;

                netStudentScreenShower.Stop();
            }
            catch (Exception ex)
            {
                Log.Error("停止共享屏幕失败" + ex.ToString());
            }
        }

        /// <summary>
        /// Stops the session and drops the shower, which makes a still-running worker loop exit;
        /// the next Instance access builds a new ShareScreen.
        /// </summary>
        public static void Dispose()
        {
            lock (instanceSyncRoot)
            {
                if (instance != null)
                {
                    instance.Stop();
                    instance.netStudentScreenShower = null;
                }

                instance = null;
            }
        }
    }
}
