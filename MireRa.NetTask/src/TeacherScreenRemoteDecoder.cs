/*
 * Pulls an already encoded screen stream through RtmpTools and sends its frames on through a
 * ScreenSender. Init starts the receiver and waits up to 10 seconds for the callback to supply the
 * codec extradata, width and height. Frames that arrive before Start are queued with PrePostData,
 * and the queue survives Start because PreCacheData is set. Start brings up the UDP sender, and
 * Stop shuts it down, stops the receiver and clears the codec state.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.InteropServices;

namespace MireRa.NetTask
{
    public class TeacherScreenRemoteDecoder : ITeacherScreenShower
    {
        private ManualResetEvent screenEvent = new ManualResetEvent(true);
        private bool isStarted = false;
        private uint belongTo = 0;
        private byte index_From = 0;
        private uint frameUid = 0;
        //编码参数及初始化参数
        private bool isInited = false;
        private int codecWidth = 0;
        private int codecHeight = 0;
        private byte[] codecParams;
        private byte[] encodeCacheData;
        private ScreenSender screenSender;
        private bool isFirstSend = false;
        //同步锁
        private object innersynLock = new object();

        /// <summary>
        /// Held in a field so the delegate given to RtmpRecv_start stays referenced while the
        /// receiver may still call it.
        /// </summary>
        private RtmpTools.OnRecvData onRecvData;

        public IEnumerable<UInt16> FixRecvPorts
        {
            get
            {
                return this.screenSender.FixRecvPorts;
            }
        }

        public TeacherScreenRemoteDecoder()
        {
            screenSender = new ScreenSender();
            // Keeps frames queued by PrePostData when the sender starts.
            screenSender.PreCacheData = true;
        }
        /// <summary>
        /// 初始化编码和截图位图大小
        /// </summary>
        /// <param name="extradata_size"></param>
        /// <param name="extradata">编码参数，用于编码初始化</param>
        /// <param name="actualEncodeWidth">实际编码的宽高可能与指定的编码宽高不一致</param>
        public bool Init(
                         string url,
                         out int extradata_size,
                         out byte[] extradata,
                         out int actualEncodeWidth,
                         out int actualEncodeHeight)
        {
            lock (this.innersynLock)
            {
                // A repeat call returns the stored parameters without starting another receiver.
                if (isInited)
                {
                    extradata_size = this.codecParams.Length;
                    extradata = this.codecParams;
                    actualEncodeWidth = this.codecWidth;
                    actualEncodeHeight = this.codecHeight;
                    return true;
                }
                else
                {
                    extradata_size = 0;
                    extradata = null;
                    actualEncodeWidth = 0;
                    actualEncodeHeight = 0;
                }

                onRecvData = new RtmpTools.OnRecvData(OnRecvData);
                if (RtmpTools.RtmpRecv_start(url, onRecvData) == 0)
                {
                    // Polls every 10 ms for up to 10 s until OnRecvData has delivered the
                    // extradata and both dimensions. On timeout the receiver is stopped and the
                    // partial values are cleared, so a later Init starts fresh.
                    if (SpinWait.SpinUntil(() =>
                    {
                        Thread.Sleep(10);
                        return this.codecParams != null
                        && this.codecWidth != 0
                        && this.codecHeight != 0;

                    }, 10000))
                    {
                        extradata_size = this.codecParams.Length;
                        extradata = this.codecParams;
                        actualEncodeWidth = this.codecWidth;
                        actualEncodeHeight = this.codecHeight;
                        isInited = true;
                        return true;
                    }
                    else
                    {
                        RtmpTools.RtmpRecv_stop();
                        this.codecParams = null;
                        this.codecWidth = 0;
                        this.codecHeight = 0;
                        isInited = false;
                        return false;
                    }
                }
                // If RtmpRecv_start returns nonzero, Init fails with the out values left at zero
                // and null.
                isInited = false;
                return false;
            }
        }

        /// <summary>
        /// Type 0xff reuses its arguments: keyframe carries the width and length the height, and no
        /// buffer is read. Every other type first copies length bytes from buff into a managed
        /// array. Type 0 stores that array as codec extradata, type 2 is a media frame, and other
        /// types are dropped after the copy.
        /// </summary>
        private void OnRecvData(int type, int keyframe, IntPtr buff, int length)
        {
            if (type == 0xff)
            {
                this.codecWidth = keyframe;
                this.codecHeight = length;
                return;
            }

            byte[] bytes = new byte[length];
            Marshal.Copy(buff, bytes, 0, bytes.Length);

            Console.WriteLine(string.Format("type:{0}  keyframe:{1} length:{2}", type, keyframe, length));

            switch (type)
            {
                case 0:
                    this.codecParams = bytes;
                    break;
                case 2:
                    int isKeyframe = keyframe;
                    //auto reset keyframe
                    if (isKeyframe == 1)
                    {
                        // Same grouping as the encoder side: the key frame's id becomes
                        // BelongToKeyId, and 255 makes the next delta's IndexOfDiff wrap to 0.
                        belongTo = frameUid;
                        index_From = 255;
                    }
                    else
                    {
                        index_From++;
                    }
                    var frameInfo = new ScreenFrameInfo
                    {
                        Id = frameUid,
                        BelongToKeyId = belongTo,
                        IsKey = isKeyframe == 1 ? true : false,
                        IndexOfDiff = index_From,
                        DataContent = bytes
                    };
                    // Before Start, ScreenSender.PostData would drop the frame, so it is queued
                    // with PrePostData instead.
                    if (isStarted)
                    {
                        screenSender.PostData(frameInfo);
                    }
                    else
                    {
                        screenSender.PrePostData(frameInfo);
                    }
                    frameUid++;
                    break;
            }
        }

        /// <summary>
        /// 开始服务
        /// </summary>
        public void Start(string playIp, ushort palyPort, string fixIP, ushort fixPort, int cutscreen = 10)
        {
            lock (this.innersynLock)
            {
                if (!isInited)
                {
                    return;
                }

                if (isStarted)
                {
                    return;
                }

                // Frame numbering restarts at 0 with each Start.
                isStarted = true;
                belongTo = 0;
                index_From = 0;
                frameUid = 0;
                screenSender.Start(playIp, palyPort, fixIP, fixPort);
            }
        }

        /// <summary>
        /// 停止服务
        /// </summary>
        public void Stop()
        {
            // Stops the sender first, then the receiver. After Stop, Init must run again before
            // Start does anything.
            lock (this.innersynLock)
            {
                if (isStarted)
                {
                    isStarted = false;
                    screenEvent.WaitOne(5000);
                    screenSender.Stop();
                }

                if (isInited)
                {
                    this.codecParams = null;
                    this.codecWidth = 0;
                    this.codecHeight = 0;
                    RtmpTools.RtmpRecv_stop();
                    isInited = false;
                }
            }
        }
    }
}
