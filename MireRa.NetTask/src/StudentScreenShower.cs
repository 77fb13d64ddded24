/*
 * Encodes captured 24-bit bitmaps with FfmpegwrapperDll and sends the encoded frames through a
 * ScreenSender. Init sets up the encoder and returns its codec extradata, and Start launches the
 * sender and a worker thread. PostData queues bitmaps, and the worker encodes each one, numbers it
 * against the latest key frame and posts it. Stop waits up to five seconds for the worker to leave
 * its loop before stopping the sender and releasing the encoder.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace MireRa.NetTask
{
    public class StudentScreenShower
    {
        /// <summary>
        /// Set while no worker loop is running; the worker resets it on entry and sets it on exit,
        /// which is what Stop waits for.
        /// </summary>
        private ManualResetEvent screenEvent = new ManualResetEvent(true);
        private MultiQueue<byte[]> bitmapDataCache = new MultiQueue<byte[]>(20);
        private bool isRunning = false;
        private uint belongTo = 0;
        private byte index_From = 0;
        private uint frameUid = 0;
        private bool isInited = false;
        private byte[] codecParams;
        private ScreenSender screenSender;
        private bool isFirstSend = true;
        private byte[] encodeCacheData;
        /// <summary>
        /// Size of a BMP file header plus info header. Pixel data begins after it, so a bitmap no
        /// longer than this is rejected.
        /// </summary>
        private const int lengthOfBmpHead = 54;
        private int encodeFailedCount = 0;

        public StudentScreenShower()
        {
            screenSender = new ScreenSender();
            // Reusable 8 MiB output buffer for Encode; each result is copied out before it is
            // sent.
            encodeCacheData = new byte[8 * 1024 * 1024];
        }

        /// <summary>
        /// Repeat calls return the extradata from the first successful Init. Encoder parameters are
        /// received into a 1024-byte scratch array, and only the reported length is copied out.
        /// </summary>
        public bool Init(int fps, int bitrate, int width, int height, out int extradata_size, out byte[] extradata)
        {
            if (isInited)
            {
                extradata_size = this.codecParams.Length;
                extradata = this.codecParams;
                return true;
            }

            int codecParamsLength = 0;
            byte[] dataTmp = new byte[1024];
            if (FfmpegwrapperDll.InitEncoder(fps, bitrate, width, height, out codecParamsLength, dataTmp) == 0)
            {
                codecParams = new byte[codecParamsLength];
                System.Array.Copy(dataTmp, 0, codecParams, 0, codecParamsLength);
            }
            else
            {
                extradata_size = 0;
                extradata = null;
                isInited = false;
                return false;
            }
            extradata_size = this.codecParams.Length;
            extradata = this.codecParams;
            isInited = true;
            return true;
        }

        public void Start(string playIp, UInt16 palyPort, string fixIP, UInt16 fixPort)
        {
            if (!isInited)
            {
                return;
            }

            if (isRunning)
            {
                return;
            }

            isRunning = true;

            // Numbering restarts at 0 on every Start.
            this.belongTo = 0;
            this.index_From = 0;
            this.frameUid = 0;

            screenSender.Start(playIp, palyPort, fixIP, fixPort);
            StartWork();
        }
        public void PostData(byte[] bmpData)
        {
            if (bmpData == null || bmpData.Length <= StudentScreenShower.lengthOfBmpHead)
            {
                return;
            }
            this.bitmapDataCache.Enqueue(bmpData);
        }

        public void Stop()
        {
            if (isRunning)
            {
                isRunning = false;
                this.screenEvent.WaitOne(5000);
                screenSender.Stop();
            }

            if (isInited)
            {
                FfmpegwrapperDll.Release();
                isInited = false;
            }
            this.bitmapDataCache.Clear();
        }

        private void StartWork()
        {
            new Thread(() =>
            {
                this.screenEvent.Reset();
                while (isRunning)
                {
                    DoWork();
                }
                this.screenEvent.Set();
            })
            { IsBackground = true }.Start();
        }

        private void DoWork()
        {
            byte[] bmpData = null;
            if (!this.bitmapDataCache.TryDequeue(out bmpData))
            {
                Thread.Sleep(3);
                return;
            }

            if (bmpData == null || bmpData.Length <= lengthOfBmpHead)
            {
                Thread.Sleep(3);
                return;
            }

            int codedDatLen = 0;
            int keyFrame = 0;
            // The pixels start at offset 54 and run to the end of the array.
            if (FfmpegwrapperDll.Encode(bmpData, lengthOfBmpHead, bmpData.Length - lengthOfBmpHead, BppOfBitmap.Bpp24, encodeCacheData, ref codedDatLen, ref keyFrame))
            {
                encodeFailedCount = 0;
                if (codedDatLen <= 0)
                {
                    return;
                }

                //auto reset keyframe
                if (keyFrame == 1)
                {
                    // A key frame starts a new group: later frames name it as BelongToKeyId, and
                    // IndexOfDiff 255 makes the next delta wrap to 0. For example, key frame 40 is
                    // followed by deltas 41 and 42 with indices 0 and 1.
                    belongTo = frameUid;
                    index_From = 255;
                }
                else
                {
                    index_From++;
                }


                byte[] sendData = new byte[codedDatLen];
                Array.Copy(encodeCacheData, 0, sendData, 0, codedDatLen);

                var frame = new ScreenFrameInfo()
                {
                    Id = frameUid,
                    BelongToKeyId = belongTo,
                    IsKey = keyFrame == 1 ? true : false,
                    IndexOfDiff = index_From,
                    DataContent = sendData
                };

                screenSender.PostData(frame);

                // The first frame this instance encodes is queued twice. The flag is never set
                // back, so later Starts do not repeat it.
                if (isFirstSend)
                {
                    screenSender.PostData(frame);
                    isFirstSend = false;
                }

                // frameUid advances only for frames that were encoded and posted, so failed or
                // empty encodes leave no gap in the ids.
                frameUid++;
            }
            else
            {
                // Counts consecutive failures; a successful encode resets it to 0.
                this.encodeFailedCount++;
                Log.Write("Module:StudentShow,Ffmpeg Encode the Image Fails");
            }
        }

        public IEnumerable<UInt16> FixRecvPorts
        {
            get
            {
                return this.screenSender.FixRecvPorts;
            }
        }

    }
}
