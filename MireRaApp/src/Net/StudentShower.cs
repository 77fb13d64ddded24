/*
 * Relays one student's screen to the class. Start looks up the student's server-side interactive
 * id, opens a DataReceiver and sends a UDP command telling the student which local port to stream
 * to. The receive callback only queues packets; a background worker drains the queue, keeps
 * packets that belong to this session and dispatches them on a protocol number. A start packet
 * with width, height and fps initialises the screen shower's encoder, and if that yields decode
 * parameters a second command announces the group addresses to receivers. Image packets are then
 * converted to BMP, posted to that shower and raised through BitmapShowEvent.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.IO;
using MireRa.Core;
using MireRa.NetTask;
using MireRa.CommonUtils;
using MireRa.CommonUtils.Logger;
using BelraTro.MireRa.Communication.Data;
using BelraTro.MireRa.Communication.Toolkit;
using BelraTro.MireRa.Communication.Toolkit.Synchronization;
using BelraTro.MireRa.Communication.Toolkit.Serialize;
using System.Windows;
using BelraTro.MireRa.Communication.Toolkit.Extension;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using Microsoft.Win32;
using BelraTro.MireRa.Communication.Data.Command;
using BelraTro.MireRa.Communication.Data.ModuleData;

namespace MireRa.Net
{
    /// <summary>
    /// 学生演示
    /// </summary>
    public class StudentShower
    {
        #region 包头定义
        /// <summary>
        /// Byte length of the zero-padded UTF-8 interactive id at the start of each V1 packet. The
        /// 2-byte packet id sits at this offset and the payload follows it: a 150-byte packet has
        /// its id at bytes 100–101 and a 48-byte payload.
        /// </summary>
        public const int PACKET_ID_HEAD_LENGTH = 100;
        #endregion

        #region 单例
        private static StudentShower instance = null;
        private static readonly object instanceSyncRoot = new object();
 
        /// <summary>
        /// Created on first access. The whole check runs inside the lock, so concurrent first calls
        /// share one instance; after Dispose the next access builds a fresh one.
        /// </summary>
        public static StudentShower Instance                    
        {
            get
            {         
                lock (instanceSyncRoot)
                {                   
                    if (instance == null)
                    {
                        instance = new StudentShower();
                    }

                    return instance;
                }  
            }
        }
        #endregion

        #region

        /// <summary>
        /// Set under syncRoot by Start and cleared by Stop. DoWork tests it on every iteration, so
        /// clearing it ends the worker loop.
        /// </summary>
        private bool isStarted = false;
        public bool Running { get { return isStarted; } }

        private string selectedStuId = string.Empty;
        /// <summary>
        /// These play and fix group addresses go to the screen shower in StartTeacherShow and are
        /// announced to receivers in the recipient command.
        /// </summary>
        private string playIp = NetAddress.APlayFrameGroupIp;
        private ushort playPort = NetAddress.APlayFrameGroupPort;
        private string fixIp = NetAddress.AFixFrameGroupIp;
        private ushort fixPort = NetAddress.AFixFrameGroupPort;


        #endregion

        #region 从编码器得到的参数（手动拉流模式）

        /// <summary>
        /// 图片宽度
        /// </summary>
        private ushort imageWidth;

        /// <summary>
        /// 图片高度
        /// </summary>
        private ushort imageHeight;

        /// <summary>
        /// 帧率
        /// </summary>
        private byte fps;

        /// <summary>
        /// 码率
        /// </summary>
        private const int bitrate = 1024 * 800;

        /// <summary>
        /// 解码参数长度
        /// </summary>
        private int lengthOfDecodeParams;

        /// <summary>
        /// 接收到的编码参数
        /// </summary>
        private byte[] decodeParams = null;

        /// <summary>
        /// 是否有可用的解码参数
        /// </summary>
        private bool hasValidParam = false;

        #endregion

        #region 学生演示控制指令数据

        /// <summary>
        /// 指令参数
        /// </summary>
        private BelraTro.MireRa.Communication.Data.Command.MutexInteractiveCommand command = new BelraTro.MireRa.Communication.Data.Command.MutexInteractiveCommand()
        {
            CommandHeader = MutexInteractiveStatus.ShortSwitchMutexInteractive,
            CommandTargetType = CommandTargetType.Standard,
            CommandContent = new StudentShowCommandData()
        };

        #endregion

        #region 图片数据

        /// <summary>
        /// 图片数据
        /// </summary>
        private byte[] bmpData;

        #endregion

        #region 是否收到/未收到学生演示开始命令

        /// <summary>
        /// True between StartTeacherShow and StopTeacherShow. While it is set, ProcessStart ignores
        /// further start packets, and Stop uses it to decide whether the recipient side must be
        /// shut down.
        /// </summary>
        bool isStartTeacherShow = false;

        #endregion

        //设置交互的Id
        private string showerInteractiveId = string.Empty;

        /// <summary>
        /// Serialises Start and Stop. The receive callback and the worker thread do not take this
        /// lock.
        /// </summary>
        private object syncRoot = new object();

        #region 网络传输

        /// <summary>
        /// 数据接收器
        /// </summary>
        DataReceiver dataReceiver;

        /// <summary>
        /// 数据处理线程
        /// </summary>
        Thread workThread;

        #endregion

        #region 数据包缓冲队列,预防发送或者接收中断

        /// <summary>
        /// 数据包队列
        /// </summary>
        private MultiQueue<byte[]> pkgDataCache = new MultiQueue<byte[]>(5);

        #endregion

        #region 是否暂停画面显示以及演示
        /// <summary>
        /// When true, the worker still dequeues and parses packets but drops image data instead of
        /// posting or raising it. Start resets it to false.
        /// </summary>
        bool isPauseShow = false;
        public bool IsPauseShow { get { return isPauseShow; } set { isPauseShow = value; } }

        #endregion

        #region 事件

        /// <summary>
        /// Raised on the worker thread, so handlers run there. It carries the undecoded payload of
        /// an image packet, and only when that image decoded and matched the size from the start
        /// packet.
        /// </summary>
        public event Action<byte[]> BitmapShowEvent;//bmp数据

        #endregion

        /// <summary>
        /// Holds the encoder and the group sending. It is initialised from start-packet parameters
        /// and started and stopped by StartTeacherShow and StopTeacherShow.
        /// </summary>
        private StudentScreenShower netStudentScreenShower;

        /// <summary>
        /// 构造函数，供单例模式调用
        /// StudentShower.Instance
        /// </summary>
        private StudentShower()
        {
            netStudentScreenShower = new StudentScreenShower();
        }

        /// <summary>
        /// Does nothing if already running or if ClassManager's map yields no key for showerId. The
        /// receiver is opened before the command is built because its bound port goes into the
        /// command; the worker thread is created only if none exists.
        /// </summary>
        public void Start(string showerId, bool isUnlockScreen = true)
        {
            lock (syncRoot)
            {
                if (isStarted)
                    return;

                string serverInteractiveId = string.Empty;
                // The key found for showerId becomes the interactive id that every incoming packet
                // is matched against.
                if (!ClassManager.Instance.StudentInteractiveIdDic.TryGetKey(showerId, out serverInteractiveId))
                {
                    return;
                }

                isStarted = true;
                isPauseShow = false;

                if (isUnlockScreen)
                {
                    RemoteController.RestoreScreen();
                }
                showerInteractiveId = serverInteractiveId;

                dataReceiver = new MireRa.NetTask.DataReceiver(AppConfig.StudentShowerProtocolType);
                dataReceiver.ReceiveData += dataReceiver_ReceiveData;

                //设置学生演示Start命令
                (command.CommandContent as StudentShowCommandData).ShowerSubCommand = new StudentShowSubCommandData()
                {
                    SwitchStatus = InteractiveSwitch.Enabled,
                    ShowerStudentId = serverInteractiveId,
                    ListenPort = (ushort)dataReceiver.LocalEndPoint.Port,
                    ProtocolType = AppConfig.StudentShowerProtocolType,
                };
                // The same command object is reused for every send. Only ShowerSubCommand is
                // replaced here, so any RecipientSubCommand set earlier stays in it.
                UdpCommandSender.Instance.Send(command);

                // Stop sets workThread to null, so each Start after a Stop gets a new thread.
                if (workThread == null)
                {
                    workThread = new Thread(() => DoWork());
                    workThread.IsBackground = true;
                    workThread.Start();//手动拉流
                }
            }
        }

        /// <summary>
        /// Acts only while running. It tells the student to stop sending, releases the receiver and
        /// its port, and shuts down the recipient side if it was started. It then stops the worker
        /// and empties the queue so old packets do not reach the next session.
        /// </summary>
        public void Stop()
        {
            lock (syncRoot)
            {
                if (isStarted)
                {
                    // Cleared first so that DoWork's loop condition already fails before the
                    // thread is stopped.
                    isStarted = false;
                    (command.CommandContent as StudentShowCommandData).ShowerSubCommand = new StudentShowSubCommandData
                    {
                        SwitchStatus = InteractiveSwitch.Disabled,
                        ShowerStudentId = showerInteractiveId,
                        ListenPort = (ushort)dataReceiver.LocalEndPoint.Port,

                    };
                    UdpCommandSender.Instance.Send(command);

                    #region 释放本端口资源

                    if (dataReceiver != null)
                    {
                        dataReceiver.ReceiveData -= dataReceiver_ReceiveData;
                        dataReceiver.Dispose();
                        dataReceiver = null;
                    }

                    #endregion

                    //配置发送
                    if (isStartTeacherShow)
                    {
                        StopTeacherShow();
                        // Without this reset, the next session's worker would find valid params
                        // with no running show and wait forever, never reading the start packet.
                        hasValidParam = false;
                    }

                    #region 关闭数据分析转发线程
                    // The worker is stopped through the NetTask utility and the reference dropped
                    // so the next Start creates a new thread.
                    MireRa.NetTask.Util.AbortThread(workThread);
                    workThread = null;
                    #endregion


                    pkgDataCache.Clear();
                }
            }
        }

        /// <summary>
        /// Runs on the receiver's thread. It drops null or empty payloads and queues everything
        /// else, leaving all parsing to the worker.
        /// </summary>
        void dataReceiver_ReceiveData(object sender, DataReceiveEventArgs e)
        {
            byte[] pkg = e.Data;

            //抛弃空包
            if (pkg == null || pkg.Length == 0)
            {
                return;
            }

            //数据包直接放缓冲队列
            pkgDataCache.Enqueue(pkg);
        }

        /// <summary>
        /// Polls the queue in a loop while running. Each iteration takes one packet, checks that it
        /// belongs to this session and dispatches it by protocol number. V1 packets carry a fixed
        /// binary header, while V2 packets are compressed serialised objects with the id and
        /// protocol inside. A packet that fails a check is dropped and the loop sleeps 3 ms.
        /// </summary>
        void DoWork()
        {
            byte[] data;
            while (isStarted)
            {
                #region hasValidParam 是否有可用的解码参数
                // While decode params are set but the recipient show is not running, the worker
                // waits without consuming any packets.
                if (hasValidParam && !isStartTeacherShow)
                {
                    Thread.Sleep(3);
                    continue;
                }
                #endregion

                #region 包队列是否为空，预防发送或者接收中断
                if (pkgDataCache.Count <= 0)
                {
                    Thread.Sleep(3);
                    continue;
                }
                #endregion

                data = null;
                // Stop's Clear can empty the queue between the count check and this call, so a
                // failed dequeue just waits and retries.
                if (!pkgDataCache.TryDequeue(out data))
                {
                    Thread.Sleep(3);
                    continue;
                }

                // The configured protocol version picks the packet layout. Under any other version
                // the packet is dequeued and discarded.
                if (AppConfig.CommunicationProtocolVersion == CommunicationProtocolVersion.V1)
                {
                    #region 包判断

                    // The packet must hold the 100-byte id field and the 2-byte packet id.
                    if (data == null || data.Length < PACKET_ID_HEAD_LENGTH + 2)
                    {
                        Thread.Sleep(3);
                        continue;
                    }

                    //判断数据是否是本交互转发
                    string studendIntId = System.Text.Encoding.UTF8.GetString(data, 0, PACKET_ID_HEAD_LENGTH);
                    // The id field is padded with NUL bytes to 100 bytes; removing them leaves the
                    // bare id. For example, "abc" followed by 97 zero bytes becomes "abc".
                    studendIntId = studendIntId.Replace("\0", "");
                    if (!showerInteractiveId.Equals(studendIntId))
                    {
                        Thread.Sleep(3);
                        continue;
                    }

                    #endregion

                    //获取协议号
                    ushort packetId = BitConverter.ToUInt16(data, PACKET_ID_HEAD_LENGTH);

                    // The payload starts at byte 102, after the id field and the 2-byte packet id.
                    // The stream is a view over that segment of data, so its Length is the payload
                    // length.
                    int dataContentIndex = PACKET_ID_HEAD_LENGTH + 2;
                    using (MemoryStream packetStream = new MemoryStream(data, dataContentIndex, data.Length - dataContentIndex))
                    {
                        // Packet ids other than the three handled here are ignored.
                        switch (packetId)
                        {
                            case 2012:                               //开始
                                ProcessStart(packetStream);
                                break;
                            case 1007:                    //传输JPG图片数据
                                if (!isPauseShow)
                                {
                                    ProcessPicData(packetStream);
                                }
                                break;
                            case 1008:                         //传输bmp数据
                                if (!isPauseShow)
                                {
                                    // Posts whatever BMP ProcessPicData last stored; this packet's
                                    // own payload is not read.
                                    netStudentScreenShower.PostData(bmpData);
                                }
                                break;
                        }
                    }
                }
                else if (AppConfig.CommunicationProtocolVersion == CommunicationProtocolVersion.V2)
                {
                    #region 数据解析
                    if (data == null || data.Length == 0)
                    {
                        Thread.Sleep(3);
                        continue;
                    }

                    TerminalShowerScreenData teacherScreenData = null;
                    try
                    {
                        // Decompression or deserialisation failures are swallowed and leave
                        // teacherScreenData null, so a corrupt packet is simply dropped by the
                        // check below.
                        byte[] infoBytes = data.GZipDeCompress2M();//先解压
                        if (infoBytes != null)
                        {
                            teacherScreenData = ProtobufSerializer.Deserialize<TerminalShowerScreenData>(infoBytes);                //还原数据
                        }
                    }
                    catch { }
                    #region 包判断

                    if (teacherScreenData == null)
                    {
                        Thread.Sleep(3);
                        continue;
                    }

                    //判断数据是否是本交互转发
                    if (!showerInteractiveId.Equals(teacherScreenData.TerminalShowerInteractiveId))
                    {
                        Thread.Sleep(3);
                        continue;
                    }
                    // A packet whose content is empty has nothing to dispatch, so it is dropped.
                    if (teacherScreenData.DataContent == null || teacherScreenData.DataContent.Length == 0)
                    {
                        Thread.Sleep(3);
                        continue;
                    }

                    #endregion
                    // Dispatch matches the V1 branch, but the protocol number comes from the
                    // deserialised object instead of a header.
                    using (MemoryStream packetStream = new MemoryStream(teacherScreenData.DataContent, 0, teacherScreenData.DataContent.Length))
                    {
                        switch (teacherScreenData.DataProtocol)
                        {
                            case 2012:                               //开始
                                ProcessStart(packetStream);
                                break;
                            case 1007:                    //传输JPG图片数据
                                if (!isPauseShow)
                                {
                                    ProcessPicData(packetStream);
                                }
                                break;
                            case 1008:                         //传输bmp数据
                                if (!isPauseShow)
                                {
                                    netStudentScreenShower.PostData(bmpData);
                                }
                                break;
                        }
                    }
                    #endregion
                }
            }
        }

        /// <summary>
        /// Acts only before the show has started, and only on a 5-byte payload: two little-endian
        /// UInt16 values for width and height, then one byte for fps. For example, 80 07 38 04 0F
        /// gives 1920, 1080 and 15. If Init fails, hasValidParam stays false and the next start
        /// packet tries again.
        /// </summary>
        private void ProcessStart(Stream packetStream)
        {
            if (isStartTeacherShow == false)
            {
                #region 处理开始命令

                //如果包命令正确
                if (packetStream != null && packetStream.Length == 5)
                {
                    using (BinaryReader reader = new BinaryReader(packetStream))
                    {
                        imageWidth = reader.ReadUInt16();
                        imageHeight = reader.ReadUInt16();
                        fps = reader.ReadByte();
                        Logger.Log.Info("Start StudentShow with Init Params,EncodeWidth:" + imageWidth + ",EncodeWidth:" + imageHeight + ",Fps:" + fps);

                        #region 初始化编码器

                        // Init returns the decode parameters that receivers need; the result sets
                        // whether the worker treats the session as having valid params.
                        hasValidParam = netStudentScreenShower.Init(fps, bitrate, imageWidth, imageHeight, out lengthOfDecodeParams, out decodeParams);

                        // A successful Init that returns no params still counts as a failure,
                        // because receivers are sent decodeParams to set up decoding.
                        hasValidParam = hasValidParam && decodeParams != null;

                        if (hasValidParam)
                        {
                            Logger.Log.Info("Module:StudentShow,Ffmpeg Encoder Inits Successfully and StudentShow Startups!");

                            StartTeacherShow();                                     //开始客户端演示
                        }
                        else
                        {
                            Logger.Log.Info("Module:StudentShow,Ffmpeg Encoder Inits Failed!");
                        }

                        #endregion
                    }
                }
                #endregion
            }
        }

        #region 0x03FB

        /// <summary>
        /// Decodes the payload image and re-encodes it as BMP. If its size matches the width and
        /// height from the start packet, the BMP is stored in bmpData and posted, and
        /// BitmapShowEvent gets the original bytes. On a size mismatch it logs and returns with
        /// nothing posted or raised; on a decode error bmpData is cleared and nothing is posted.
        /// </summary>
        private void ProcessPicData(MemoryStream packetStream)
        {
            // ToArray returns only the payload segment the stream was built over, so the raised
            // bytes are exactly the image.
            byte[] teacherBufferdata = packetStream.ToArray();
            try
            {
                using (MemoryStream tempStream = new MemoryStream())
                {
                    // Nothing has read packetStream yet, so Image.FromStream starts at the
                    // payload's first byte.
                    using (Image tempBitMap = Image.FromStream(packetStream))
                    {
                        tempBitMap.Save(tempStream, ImageFormat.Bmp);
                        // For example, if the start packet gave 1920x1080, a 1280x720 frame is
                        // logged and dropped.
                        if (tempBitMap.Width != imageWidth || tempBitMap.Height != imageHeight)
                        {
                            string warning = "Module:StudentShow,process the JpegImage From studentShower,its width:"
                                + tempBitMap.Width + ",height:" + tempBitMap.Height;

                            warning += "but,Init the Ffmpeg Encoder's width:" + imageWidth + ",height:" + imageHeight;

                            Logger.Log.Info(warning);
                            return;
                        }
                        bmpData = tempStream.ToArray();
                    }
                }
            }
            catch (Exception exc)
            {
                bmpData = null;
                teacherBufferdata = null;
                Logger.Log.Error("学生演示接收到的图片错误", exc);
            }

            if (bmpData != null)
            {
                netStudentScreenShower.PostData(bmpData);
            }
            if (teacherBufferdata != null)
            {
                OnBitmapShow(teacherBufferdata);
            }
        }

        /// <summary>
        /// Returns null for a null bmp. Otherwise it draws bmp onto a new bitmap of the same size
        /// that has been cleared to white, so transparent areas come out white, and encodes it in
        /// the given format. Any save error is swallowed and null is returned.
        /// </summary>
        private byte[] GetDataFromBmp(Bitmap bmp, ImageFormat format)
        {
            if (bmp == null)
                return null;

            byte[] result = null;

            using (Bitmap bitmap = new Bitmap(bmp.Width, bmp.Height))
            {
                Graphics g = Graphics.FromImage(bitmap);
                g.Clear(Color.White);
                g.DrawImage(bmp, 0, 0);
                g.Dispose();

                using (MemoryStream tempStream = new MemoryStream())
                {
                    try
                    {
                        bitmap.Save(tempStream, format);
                        result = new byte[tempStream.Length];
                        tempStream.Seek(0, SeekOrigin.Begin);
                        // The seek back to the start is needed because Save leaves the position at
                        // the end of the stream.
                        tempStream.Read(result, 0, (int)tempStream.Length);
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            return result;
        }

        private void OnBitmapShow(byte[] data)
        {
            // Copying the delegate to a local means a handler unsubscribing between the null check
            // and the call cannot cause a null invoke.
            Action<byte[]> invoker = this.BitmapShowEvent;
            if (invoker != null)
            {
                invoker(data);
            }
        }

        #endregion

        #region 0x03F9          10681

        /// <summary>
        /// 开始广播演示
        /// </summary>
        private void StartTeacherShow()
        {              
            // The shower is started first so that its fix receive ports exist and can be put into
            // the command.
            netStudentScreenShower.Start(playIp, playPort, fixIp, fixPort);

            List<ushort> receiveFixPorts = new List<ushort>(netStudentScreenShower.FixRecvPorts);

            #region 终端屏幕共享数据协议2014-03-18
            (command.CommandContent as StudentShowCommandData).RecipientSubCommand = new TeacherShowCommandData()
            {
                SwitchStatus = InteractiveSwitch.Enabled,
                CommandTargetType = CommandTargetType.Standard,
                NormalGroupIp = playIp,
                NormalGroupPort = playPort,
                FixGroupIp = fixIp,
                FixGroupPort = fixPort,
                ReceiveFixPortList = receiveFixPorts,
                DecodeWith = imageWidth,
                DecodeHeight = imageHeight,
                Fps = fps,
                DecodeParams = decodeParams,
            };
            // The recipient sub-command carries the decode size, fps and params so receivers can
            // set up decoders. The ShowerSubCommand set by Start is still in the same object and
            // goes out again with it.
            UdpCommandSender.Instance.Send(command);
            #endregion
            isStartTeacherShow = true;
        }

        /// <summary>
        /// 结束老师演示
        /// </summary>
        private void StopTeacherShow()
        {
            // Cleared before stopping, so even if stopping throws, the show counts as stopped and
            // ProcessStart will accept a new start packet.
            isStartTeacherShow = false;
            try
            {
                netStudentScreenShower.Stop();

                #region 终端屏幕共享数据协议2014-03-18
                (command.CommandContent as StudentShowCommandData).RecipientSubCommand = new TeacherShowCommandData()
                {
                    SwitchStatus = InteractiveSwitch.Disabled,
                    CommandTargetType = CommandTargetType.Standard
                };
                UdpCommandSender.Instance.Send(command);
                #endregion
            }
            catch (Exception err)
            {
                // Errors are logged rather than thrown, so Stop goes on to release the worker and
                // the queue.
                Logger.Log.Error("结束学生演示失败" + err.ToString());
            }
        }

        #endregion

        /// <summary>
        /// 释放资源
        /// </summary>
        public static void Dispose()
        {
            // Stops the instance and drops it, so the next Instance access builds a fresh object
            // with a new screen shower. Stop takes syncRoot while this lock is held.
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
