/*
 * Takes encoded screen frames and decodes them locally through FfmpegwrapperDll on a background
 * thread. Frames given to PostData are also numbered and handed to a ScreenSender for sending over
 * UDP. Init must first set up the decoder from the codec extradata, or neither Start overload does
 * anything; Start launches the decode loop, and Stop ends it, stops the sender and releases the
 * decoder. innerSynlock serializes the public calls and guards the frame counters, and
 * decodeSynlock keeps Release from running during a Decode call. Decoded images reach subscribers
 * through StudentShowerScreenDecoded.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace MireRa.NetTask
{
    /// <summary>
    /// 学生-屏幕发送
    /// </summary>
    public class NewStudentScreenShower
    {
        /// <summary>
        /// Encoded frames waiting for the decode thread: PostData and ReceiveDataForDevice enqueue
        /// them, and ProcessDecodedData dequeues them.
        /// </summary>
        private MultiQueue<byte[]> toDecodedDataCache = new MultiQueue<byte[]>(20);
        private bool isRunning = false;
        private bool isInited = false;
        private int decodeImageWidth = 0;
        private int decodeImageHeight = 0;
        private ScreenSender screenSender;
        /// <summary>
        /// Output buffer reused for every decode. It starts at one byte, and only Start enlarges it
        /// to the requested size.
        /// </summary>
        private byte[] decodeCacheData;
        private object innerSynlock = new object();
        private object decodeSynlock = new object();

        /// <summary>
        /// Frame numbering shared by PostData and ReceiveDataForDevice. Each frame takes
        /// currentFrameUid + 1, so numbering starts at 0 after Start, and currentDifferFrameIndex
        /// counts delta frames since the last key frame.
        /// </summary>
        private int currentFrameUid = -1;
        private int currentBelongtoKeyFrameUid = -1;
        private byte currentDifferFrameIndex = 255;

        public NewStudentScreenShower()
        {
            screenSender = new ScreenSender();
            decodeCacheData = new byte[1];
        }

        public bool Init(int width, int height, byte[] extradata)
        {
            lock (innerSynlock)
            {
                if (isInited)
                {
                    return true;
                }

                if (extradata == null || extradata.Length == 0)
                {
                    return false;
                }

                // The decoder's dimensions are stored only when InitDecoder returns 0, and the
                // decoded event reports those values for every image.
                if (FfmpegwrapperDll.InitDecoder(width, height, extradata.Length, extradata) == 0)
                {
                    decodeImageWidth = width;
                    decodeImageHeight = height;
                    isInited = true;
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Needs a successful Init first, and a second call while running is ignored. The frame
        /// counters are reset, so ids start from 0 again.
        /// </summary>
        public void Start(string playIp, UInt16 palyPort, string fixIP, UInt16 fixPort, int decodeBufferSize)
        {
            lock (innerSynlock)
            {
                if (!isInited)
                {
                    return;
                }

                if (isRunning)
                {
                    return;
                }

                // The buffer only grows: a smaller decodeBufferSize keeps the existing larger
                // buffer.
                if (decodeBufferSize > decodeCacheData.Length)
                {
                    decodeCacheData = new byte[decodeBufferSize];
                }

                currentFrameUid = -1;
                currentBelongtoKeyFrameUid = -1;
                currentDifferFrameIndex = 255;

                isRunning = true;

                screenSender.Start(playIp, palyPort, fixIP, fixPort);
                ProcessDecodedData();
            }
        }


        /// <summary>
        /// Starts decoding only, with no ScreenSender started. On this path PostData still calls
        /// ScreenSender.PostData, which ignores frames while the sender is not started.
        /// </summary>
        public void Start(int decodeBufferSize)
        {
            lock (innerSynlock)
            {
                if (!isInited)
                {
                    return;
                }

                if (isRunning)
                {
                    return;
                }

                if (decodeBufferSize > decodeCacheData.Length)
                {
                    decodeCacheData = new byte[decodeBufferSize];
                }

                currentFrameUid = -1;
                currentBelongtoKeyFrameUid = -1;
                currentDifferFrameIndex = 255;

                isRunning = true;

                ProcessDecodedData();
            }
        }


        /// <summary>
        /// Runs until isRunning is cleared, sleeping 3 ms on an empty queue or empty entry. Each
        /// decode runs under decodeSynlock after checking isInited, so once Stop has released the
        /// decoder the loop exits instead of calling Decode. Failed decodes are logged and skipped,
        /// and exceptions are swallowed so one bad frame does not end the thread.
        /// </summary>
        private void ProcessDecodedData()
        {
            new Thread(() =>
            {
                while (isRunning)
                {
                    byte[] toDecodedData = null;
                    if (!this.toDecodedDataCache.TryDequeue(out toDecodedData))
                    {
                        Thread.Sleep(3);
                        continue;
                    }

                    if (toDecodedData == null || toDecodedData.Length == 0)
                    {
                        Thread.Sleep(3);
                        continue;
                    }

                    try
                    {
                        int decodedDataLength = 0;
                        int resCode;
                        lock (decodeSynlock)
                        {
                            if (!isInited)
                            {
                                break;
                            }
                            resCode = FfmpegwrapperDll.Decode(toDecodedData, toDecodedData.Length, decodeCacheData, ref decodedDataLength);
                        }
                        if (resCode == 0)
                        {
                            // Subscribers receive decodeCacheData itself, the same array given to
                            // every Decode call, so a handler that keeps the image should copy it
                            // before returning.
                            OnStudentShowerScreenDecoded(decodeCacheData, decodedDataLength);
                        }
                        else
                        {

                            Log.Write("Module:NewStudentShow, Ffmpeg Decode the Image Fails");
                            continue;
                        }
                    }
                    catch
                    {
                        continue;
                    }
                }
            })
            { IsBackground = true }.Start();
        }

        public event Action<byte[], int, int, int, int> StudentShowerScreenDecoded;
        private void OnStudentShowerScreenDecoded(byte[] decodedData, int decodedDataLength)
        {
            if (decodedData == null || decodedData.Length == 0 || decodedDataLength <= 0)
            {
                return;
            }

            // Copying the delegate first keeps a concurrent unsubscribe from making it null
            // between the check and the call.
            Action<byte[], int, int, int, int> tempCall = StudentShowerScreenDecoded;
            if (tempCall != null)
            {
                tempCall(decodedData, 0, decodedDataLength, decodeImageWidth, decodeImageHeight);
            }
        }

        public void PostData(byte[] toDecodedData, bool isKeyFrame)
        {
            lock (innerSynlock)
            {
                if (toDecodedData == null || toDecodedData.Length == 0)
                {
                    return;
                }

                // Example: a key frame numbered 10 sets BelongToKeyId 10 and IndexOfDiff 255. The
                // next two delta frames get ids 11 and 12 with IndexOfDiff 0 and 1, because the
                // byte wraps from 255 to 0. Delta frames before any key frame carry BelongToKeyId
                // 4294967295, the uint cast of -1.
                this.currentFrameUid++;
                if (isKeyFrame)
                {
                    this.currentBelongtoKeyFrameUid = this.currentFrameUid;
                    this.currentDifferFrameIndex = 255;
                }
                else
                {
                    this.currentDifferFrameIndex++;
                }

                // The same array goes both to the local decode queue and, inside ScreenFrameInfo,
                // to the sender.
                this.toDecodedDataCache.Enqueue(toDecodedData);


                var sendData = new ScreenFrameInfo()
                {
                    Id = (uint)this.currentFrameUid,
                    IsKey = isKeyFrame,
                    BelongToKeyId = (uint)this.currentBelongtoKeyFrameUid,
                    IndexOfDiff = this.currentDifferFrameIndex,
                    DataContent = toDecodedData
                };
                screenSender.PostData(sendData);
            }
        }

        /// <summary>
        /// Numbers frames exactly like PostData but sends them only to the local decoder; both
        /// methods advance the same counters.
        /// </summary>
        public void ReceiveDataForDevice(byte[] toDecodedData, bool isKeyFrame)
        {
            lock (innerSynlock)
            {
                if (toDecodedData == null || toDecodedData.Length == 0)
                {
                    return;
                }

                this.currentFrameUid++;
                if (isKeyFrame)
                {
                    this.currentBelongtoKeyFrameUid = this.currentFrameUid;
                    this.currentDifferFrameIndex = 255;
                }
                else
                {
                    this.currentDifferFrameIndex++;
                }

                this.toDecodedDataCache.Enqueue(toDecodedData);
            }
        }

        /// <summary>
        /// Clearing isRunning lets the decode thread leave its loop, but Stop does not wait for it.
        /// Release runs under decodeSynlock so it cannot overlap a Decode call, and Init must be
        /// called again before the next Start.
        /// </summary>
        public void Stop()
        {
            lock (innerSynlock)
            {               
                if (isRunning)
                {
                    isRunning = false;
                    screenSender.Stop();
                }

                if (isInited)
                {
                    lock (decodeSynlock)
                    {
                        FfmpegwrapperDll.Release();
                        isInited = false;
                    }
                }

                this.toDecodedDataCache.Clear();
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
