/*
 * Shares the teacher's screen by running a native capture-and-encode stream through RtmpTools and
 * forwarding its encoded frames to a ScreenSender. Init starts the native stream with OnRecvData
 * as its callback and waits until the callback has reported the codec parameters and the encoded
 * size. Start then resets frame numbering and starts the sender, after which each video frame from
 * the callback is wrapped in a ScreenFrameInfo and posted. Stop ends sending first and then the
 * native stream, and innersynLock keeps Init, Start and Stop from overlapping.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using MireRa.NetTask.Protocol;

namespace MireRa.NetTask
{
    public class TeacherScreenRemoteShower : ITeacherScreenShower
    {
        private bool isStarted = false;
        private uint belongTo = 0;
        private byte index_From = 0;
        private uint frameUid = 0;
        private bool isInited = false;
        private bool isTest = false;

        private int codecWidth;
        private int codecHeight;
        private byte[] codecParams = null;
        private byte[] encodeCacheData = null;
        /// <summary>
        /// Kept in a field so the delegate handed to native code stays reachable and is not
        /// collected while the stream can still call it.
        /// </summary>
        private RtmpTools.OnRecvData onRecvData;
       
        private ManualResetEvent screenEvent = new ManualResetEvent(true);
        private object innersynLock = new object();
        ScreenSender screenSender;
        /// <summary>
        /// Ports on which the ScreenSender receives fix requests.
        /// </summary>
        public IEnumerable<ushort> FixRecvPorts
        {
            get
            {
                return screenSender.FixRecvPorts;
            }
        }
        public TeacherScreenRemoteShower()
        {
            screenSender = new ScreenSender();
        }

        public bool Init(string url,int fps, int bitrate, int adjustWidth, int adjustHeight, out int extradata_size, out byte[] extradata, out int actualEncodeWidth, out int actualEncodeHeight)
        {
            lock (innersynLock)
            {
                // A repeated Init returns the cached parameters without restarting the stream and
                // ignores the new arguments.
                if (isInited)
                {
                    extradata_size = codecParams.Length;
                    extradata = codecParams;
                    actualEncodeWidth = codecWidth;
                    actualEncodeHeight = codecHeight;
                    return true;
                }
                else
                {
                    extradata_size = 0;
                    extradata = null;
                    actualEncodeWidth = 0;
                    actualEncodeHeight = 0;
                    onRecvData = new RtmpTools.OnRecvData(OnRecvData);

                    // A return of 0 means started; the codec data itself arrives later through the
                    // callback.
                    int StartFlag = RtmpTools.RecordStream_start(url, fps, adjustWidth, adjustHeight, bitrate, 1, 0, RtmpTools.IsWindow7Later(), onRecvData);
                    if (StartFlag == 0)
                    {
                        // Polls every 10 ms, for at most 10 seconds, until OnRecvData has set
                        // codecParams, codecWidth and codecHeight.
                        if (SpinWait.SpinUntil(()=>
                        {
                            Thread.Sleep(10);
                            return codecParams != null && codecWidth != 0 && codecHeight != 0;
                        },10*1000))
                        {
                            extradata_size = codecParams.Length;
                            extradata = codecParams;
                            actualEncodeWidth = codecWidth;
                            actualEncodeHeight = codecHeight;
                            isInited = true;
                            return true;
                        }
                        else
                        {
                            // On timeout the native stream is stopped and the partial codec state
                            // cleared, so a later Init starts from scratch.
                            RtmpTools.RecordStream_stop();
                            codecParams = null;
                            codecWidth = 0;
                            codecHeight = 0;
                            isInited = false;
                            return false;
                        }

                    }
                    else
                    {
                        isInited = false;
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Native callback. Type 0xFF reports the encoded width in keyframe and the height in
        /// length, with no buffer read. Type 0 carries codec parameters and type 2 an encoded video
        /// frame. Other types are copied and then ignored.
        /// </summary>
        private void OnRecvData(int type, int keyframe, IntPtr buff, int length)
        {
            DateTime a = DateTime.Now;
            Console.WriteLine(a.ToString("HHssmmffff"));

            if (type == 0xFF)
            {
                codecWidth = keyframe;
                codecHeight = length;
                return;
            }
            // The native buffer is copied into a new managed array so the frame owns its bytes.
            byte[] dataContent = new byte[length];

           Marshal.Copy(buff, dataContent, 0, dataContent.Length);
             Console.WriteLine(string.Format("type:{0}  keyframe:{1} length:{2}",type,keyframe,length));
            switch (type)
            {
                //编码参数
                case 0:
                    codecParams = dataContent;
                    break;

                //视频帧
                case 2:
                    //可以开始发送屏幕帧
                    if (isStarted)
                    {
                        
                        //关键帧
                        var isKeyFrame = keyframe == 1;
                        // A key frame starts a group: its uid becomes BelongToKeyId and its index
                        // is 0xFF. Each following frame increments the byte, which wraps to 0, so
                        // after a key frame at uid 10 the next frames get 0, 1, 2 with
                        // BelongToKeyId 10.
                        if (isKeyFrame)
                        {
                            belongTo = frameUid;
                            index_From = 0xFF;
                        }
                        else
                        {
                            index_From++;
                        }

                        var frame = new ScreenFrameInfo()
                        {
                            Id = frameUid,
                            BelongToKeyId = belongTo,
                            IsKey = isKeyFrame,
                            IndexOfDiff = index_From,
                            DataContent = dataContent
                        };
                        screenSender.PostData(frame);

                        // frameUid counts only frames actually posted, and Start resets it to 0.
                        frameUid++;
                    }
                    break;
            }
        }
        /// <summary>
        /// 开始共享屏幕
        /// </summary>
        public void Start(string playIp, ushort palyPort, string fixIP, ushort fixPort,int cutscreen = 10)
        {
            lock (innersynLock)
            {
                // Start needs a successful Init and is ignored while already started.
                if (!isInited)
                {
                    return;
                }

                if (isStarted)
                {
                    return;
                }
                isStarted = true;

                belongTo = 0;
                index_From = 0;
                frameUid = 0;

                screenSender.Start(playIp, palyPort, fixIP, fixPort);
            }
        }
        /// <summary>
        /// 停止共享
        /// </summary>
        public void Stop()
        {
            lock (innersynLock)
            {
                if (isStarted)
                {
                    isStarted = false;
                    screenEvent.WaitOne(5000);
                    screenSender.Stop();
                }
                // The native stream is stopped even when Start was never called, so Init can be
                // undone on its own.
                if (isInited)
                {
                    codecParams = null;
                    codecWidth = 0;
                    codecHeight = 0;
                    RtmpTools.RecordStream_stop();
                    isInited = false;
                }
            }
        }
    }

    /// <summary>
    /// P/Invoke declarations for the native rtmpTool.dll, plus the OnRecvData callback type it
    /// calls back with.
    /// </summary>
    static class RtmpTools
    {
        /// <summary>
        /// 开始推流
        /// </summary>
        [DllImport("rtmpTool.dll", CharSet = CharSet.Unicode)]
        public static extern int RecordStream_start(string url, int fps, int width, int height,int bitrate, int udpflag,int recordtype,
            int isWindows7Greater, OnRecvData callback);
        /// <summary>
        /// 结束推流
        /// </summary>
        [DllImport("rtmpTool.dll")]
        public static extern int RecordStream_stop();

        /// <summary>
        /// 获取当前的帧率
        /// </summary>
        [DllImport("rtmpTool.dll")]
        public static extern int RecordStream_getFps();
        //获取比特率
        [DllImport("rtmpTool.dll")]
        public static extern int RecordStream_getBitrate();

        /// <summary>
        /// 回调数据
        /// </summary>
        public delegate void OnRecvData(int type, int keyframe, IntPtr data, int length);
        /// <summary>
        /// 开始拉流
        /// </summary>
        [DllImport("rtmpTool.dll", CharSet = CharSet.Unicode)]
        public static extern int RtmpRecv_start(string url, OnRecvData onRecvData);
        /// <summary>
        /// 结束拉流
        /// </summary>
        [DllImport("rtmpTool.dll")]
        public static extern int RtmpRecv_stop();
        public static int IsWindow7Later()
        {
            // Returns 1 when Environment.OSVersion is 6.2 or higher and 0 otherwise, the int flag
            // form that RecordStream_start takes.
            return Environment.OSVersion.Version.CompareTo(new Version("6.2")) >= 0 ? 1 : 0;
        }
    }
}
