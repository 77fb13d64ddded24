/*
 * Captures and encodes the teacher's screen through FfmpegwrapperDll on a timed background thread
 * and posts each encoded frame to a ScreenSender. The four-argument Start with PostData instead
 * forwards frames the caller has already encoded. Init sets up the encoder and a reusable output
 * buffer and returns the codec parameters; Start with cutscreen then starts the sender and a
 * thread that calls Send (or Test when isTest is set) cutscreen times per second. screenEvent is
 * reset while that thread runs and set when it exits, so Stop can wait for it before stopping the
 * sender and releasing the encoder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using MireRa.NetTask.Protocol;

namespace MireRa.NetTask
{
    public class TeacherScreenShower : ITeacherScreenShower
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
        private ManualResetEvent screenEvent = new ManualResetEvent(true);
        private object innersynLock = new object();
        /// <summary>
        /// Cleared after the first frame posted by Send and never set again, so only the first
        /// frame of this instance is posted twice.
        /// </summary>
        private bool isFirstSend = true;
        ScreenSender screenSender;
        public IEnumerable<ushort> FixRecvPorts
        {
            get
            {
                return screenSender.FixRecvPorts;
            }
        }
        public TeacherScreenShower()
        {
            screenSender = new ScreenSender();
        }

        public bool Init(int fps, int bitrate, int adjustWidth, int adjustHeight, out int extradata_size, out byte[] extradata, out int actualEncodeWidth, out int actualEncodeHeight)
        {
            lock (innersynLock)
            {
                // Once initialized, Init returns the cached encoder results and ignores its new
                // arguments.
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
                    //编码数据缓冲区
                    if (encodeCacheData == null)
                    {
                        // Room for one frame at 4 bytes per pixel: 1280 x 720 needs 3,686,400
                        // bytes. The buffer only grows, so a smaller later size reuses it.
                        int sizePerPixel = (adjustWidth) * (adjustHeight) * 4;
                        encodeCacheData = new byte[sizePerPixel];//#### 分配内存
                    }
                    else
                    {
                        int sizePerPixel = (adjustWidth) * (adjustHeight) * 4;
                        if (sizePerPixel > encodeCacheData.Length)
                        {
                            encodeCacheData = new byte[sizePerPixel];//#### 分配内存
                        }
                    }

                    int nRetParamLength = 0;
                    // InitEncoder writes the codec parameters into this 1024-byte scratch buffer
                    // and their length into nRetParamLength; only that many bytes are kept.
                    byte[] codecParamsPre = new byte[1024];
                    if (FfmpegwrapperDll.InitEncoder(fps, bitrate, adjustWidth, adjustHeight, out nRetParamLength, codecParamsPre,  out codecWidth, out codecHeight) == 0)
                    {
                        codecParams = new byte[nRetParamLength];
                        Array.Copy(codecParamsPre, 0, codecParams, 0, nRetParamLength);

                        // In test mode a decoder is set up with the same parameters so that Test
                        // can decode what it encodes.
                        if (isTest)
                        {
                            FfmpegwrapperDll.InitDecoder(codecWidth, codecHeight, codecParams.Length, codecParams);
                        }

                        extradata_size = codecParams.Length;
                        extradata = codecParams;
                        actualEncodeWidth = codecWidth;
                        actualEncodeHeight = codecHeight;
                        isInited = true;
                        return true;
                    }
                    else
                    {
                        extradata_size = 0;
                        extradata = null;
                        actualEncodeWidth = 0;
                        actualEncodeHeight = 0;
                        isInited = false;
                        return false;
                    }
                }
            }
        }
        /// <summary>
        /// 开始共享屏幕
        /// </summary>
        public void Start(string playIp, ushort palyPort, string fixIP, ushort fixPort, int cutscreen)
        {
            lock (innersynLock)
            {
                // Needs a successful Init; a second Start while running is ignored.
                if (!isInited)
                {
                    return;
                }

                if (isStarted)
                {
                    return;
                }
                isStarted = true;

                // Frame numbering restarts at 0 for each share session.
                belongTo = 0;
                index_From = 0;
                frameUid = 0;

                screenSender.Start(playIp, palyPort, fixIP, fixPort);
                StartShareScreen(cutscreen);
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
                    // isStarted is cleared first so the capture loop exits; Stop then waits up to
                    // 5 seconds for screenEvent before stopping the sender.
                    screenEvent.WaitOne(5000);
                    screenSender.Stop();
                }
                // The encoder is released even when sharing was never started.
                if (isInited)
                {
                    FfmpegwrapperDll.Release();
                    isInited = false;
                }
            }
        }

        /// <summary>
        /// 启动局域网屏幕共享线程，用于实时发送屏幕数据,只发送编码数据
        /// </summary>
        /// <param name="cutscreen">每秒多少帧</param>
        private void StartShareScreen(int cutscreen)
        {
            Action StartThreadFun = () =>
            {
                // Reset here and set when the loop ends, so Stop's wait lasts until the last pass
                // returns.
                screenEvent.Reset();
                while (isStarted)
                {
                    int currentTick = Environment.TickCount;
                    if (isTest  )
                    {
                        string tmpPath = AppDomain.CurrentDomain.BaseDirectory + "TmpImage/";
                        Test(tmpPath);
                    }
                    else
                    {
                        Send();
                    }
                    int usedTick = Environment.TickCount - currentTick;
                    // Paces the loop to cutscreen passes per second. With cutscreen 10 the budget
                    // is 100 ms, so a pass that took 30 ms sleeps 70 ms and one that took 120 ms
                    // does not sleep.
                    Thread.Sleep(1000 / cutscreen - usedTick > 0 ? 1000 / cutscreen - usedTick : 0);
                }
                screenEvent.Set();
            };
            Thread tickThread = new Thread(new ThreadStart(StartThreadFun));
            tickThread.IsBackground = true;
            tickThread.Start();
        }

        /// <summary>
        /// 发送被编码数据
        /// </summary>
        private void Send()
        {
            int nReqLength = 0;
            int keyFrameMask = 0;
            // CaptureEncode fills encodeCacheData and reports the encoded length and whether this
            // is a key frame; a non-zero result or an empty frame sends nothing.
            int nRet = FfmpegwrapperDll.CaptureEncode(encodeCacheData, out nReqLength, out keyFrameMask);
            if (nRet == 0)
            {
                if (nReqLength <= 0)
                {
                    return;
                }

                // A key frame's uid becomes BelongToKeyId with IndexOfDiff 0xFF; each following
                // frame increments the byte, so the diff frames count 0, 1, 2 after it wraps.
                if (keyFrameMask == 1)
                {
                    belongTo = frameUid;
                    index_From = 0xFF;
                }
                else
                {
                    index_From++;
                }


                // Only the encoded bytes are copied out, because encodeCacheData is reused for the
                // next capture.
                var data = new byte[nReqLength];//数据长度更长
                Array.Copy(encodeCacheData, 0, data, 0, nReqLength);
                var frame = new ScreenFrameInfo()
                {
                    Id = frameUid,
                    BelongToKeyId = belongTo,
                    IsKey = keyFrameMask == 1,
                    IndexOfDiff = index_From,
                    DataContent = data
                };
                screenSender.PostData(frame);
                if (isFirstSend)
                {
                    screenSender.PostData(frame);
                    isFirstSend = false;
                }
                frameUid++;

                // Listeners get an anonymous object with the frame fields and the content as
                // Base64 text, raised on the capture thread.
                OnRemoteDataSend(  new {
                    frame.Id, frame.BelongToKeyId, frame.IsKey,frame.IndexOfDiff, DataContent = Convert.ToBase64String(frame.DataContent)});
            }
        }
        /// <summary>
        /// 测试函数,输出到指定的文件中
        /// </summary>
        /// <param name="path">图片的输出目录</param>
        private unsafe void Test(string path)
        {
            // Test mode: encodes one capture, decodes it back to 4-byte pixels and saves it as a
            // BMP under path, named by uid and key-frame uid, with a diff index added for non-key
            // frames.
            byte[] data_encoder = new byte[1048576];
            int nTempLength = 0;
            int nTempKeyFrameMask = 0;
            int nRet = FfmpegwrapperDll.CaptureEncode(data_encoder, out nTempLength, out nTempKeyFrameMask);
            //只执行编码，BGRA到YUV的转化，再将YUV转化为BGRA显示出来
            if (nRet == 0)
            {
                if (data_encoder == null || nTempLength <= 0)
                {
                    return;
                }

                if (nTempKeyFrameMask == 1)
                {
                    belongTo = frameUid;
                    index_From = 0;
                }
                else
                {
                    index_From++;
                }

                var data_send = new byte[nTempLength];//数据长度更长
                Array.Copy(data_encoder, 0, data_send, 0, nTempLength);

                byte[] temp_decode = new byte[10485760];
                int tempDecodeLength = 0;
                FfmpegwrapperDll.Decode(data_send, data_send.Length, temp_decode, ref tempDecodeLength);
                using (var temp = new Bitmap(codecWidth, codecHeight, PixelFormat.Format32bppArgb))
                {
                    var rectangle = new System.Drawing.Rectangle(0, 0, codecWidth, codecHeight);
                    var bitmap = temp.LockBits(rectangle, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                    byte* pData_decout = (byte*)bitmap.Scan0.ToPointer();

                    // Pixel (j, i) starts at byte 4 * (j + i * codecWidth) of the decoded buffer;
                    // with width 1280, pixel (2, 1) starts at 4 * 1282 = 5128.
                    for (int i = 0; i < codecHeight; i++)
                    {
                        for (int j = 0; j < codecWidth; j++)
                        {
                            *pData_decout = temp_decode[4 * (j + i * codecWidth)];
                            *(pData_decout + 1) = temp_decode[4 * (j + i * codecWidth) + 1];
                            *(pData_decout + 2) = temp_decode[4 * (j + i * codecWidth) + 2];
                            *(pData_decout + 3) = temp_decode[4 * (j + i * codecWidth) + 3];
                            pData_decout = pData_decout + 4;
                        }
                    }
                    temp.UnlockBits(bitmap);

                    if (nTempKeyFrameMask == 1)
                    {
                        temp.Save(string.Format("{0}uid-{1:000}-belongto-{2:000}.bmp", path, frameUid, belongTo), ImageFormat.Bmp);
                    }
                    else
                    {
                        temp.Save(string.Format("{0}uid-{1:000}-belongto-{2:000}-diffindex-{3:00}.bmp", path, frameUid, belongTo, (index_From = (byte)(index_From - 1))), ImageFormat.Bmp);
                    }

                    // Test advances the same frameUid counter that Send uses.
                    frameUid++;
                }
            }
        }



        public event Action<object> RemoteDataSend;
        /// <summary>
        /// The event is copied to a local first, so a handler removed on another thread between the
        /// check and the call does not become a null call.
        /// </summary>
        void OnRemoteDataSend(object data)
        {
            var handler = RemoteDataSend;
            if (handler != null) handler(data);
        }

        /// <summary>
        /// 开始广播屏幕数据
        /// </summary>
        public void Start(string playIp, ushort palyPort, string fixIP, ushort fixPort)
        {
            // This Start only starts the sender. It needs no Init and starts no capture thread, so
            // frames come in through PostData.
            lock (innersynLock)
            {
                if (isStarted)
                {
                    return;
                }
                isStarted = true;

                screenSender.Start(playIp, palyPort, fixIP, fixPort);
            }
        }

        /// <summary>
        /// Wraps the caller's frame fields unchanged into a ScreenFrameInfo and posts it.
        /// </summary>
        public void PostData(uint id, uint belongToKeyId, bool isKey, byte indexOfDiff, byte[] dataContent)
        {
            var frame = new ScreenFrameInfo()
            {
                Id = id,
                BelongToKeyId = belongToKeyId,
                IsKey = isKey,
                IndexOfDiff = indexOfDiff,
                DataContent = dataContent
            };
            screenSender.PostData(frame);
        }
    }
}
