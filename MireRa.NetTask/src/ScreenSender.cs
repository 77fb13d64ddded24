/*
 * Splits each encoded screen frame into UDP slices with a 15-byte header, sends them through
 * MultiUdpServer and keeps each sent slice so that slices reported missing can be sent again.
 * Frames enter playFrameCache through PostData or PrePostData; the ProcessPlayData thread slices,
 * sends and backs them up, and records the id of the last frame sent. Fix requests from the UDP
 * server are parsed into fixInfoForGather. The ProcessFixReq thread periodically moves that set
 * into fixInfoForSend and resends cached slices for frames no more than 50 ids behind the last
 * sent frame. Start must come before PostData, and Stop ends both threads by clearing isStarted.
 */
using System;
using System.IO;
using System.Threading;

namespace MireRa.NetTask
{
    public class ScreenSender
    {
        /// <summary>
        /// Frames waiting to be sliced. The queue is kept across Start when PreCacheData is true,
        /// so frames queued early are still sent.
        /// </summary>
        private MultiQueue<ScreenFrameInfo> playFrameCache = new MultiQueue<ScreenFrameInfo>();
        /// <summary>
        /// Sent slices keyed by frame id, then by slice index, each holding the complete packet
        /// with its header so a resend is byte-for-byte the same.
        /// </summary>
        private MultiSortedList<uint, MultiSortedList<ushort, byte[]>> backupDataCache = new MultiSortedList<uint, MultiSortedList<ushort, byte[]>>(backupCacheCapacity);
        /// <summary>
        /// fixInfoForGather collects incoming requests while fixInfoForSend holds the batch being
        /// answered; the fix thread swaps between them.
        /// </summary>
        private MultiSortedList<uint, FixRequestInfo> fixInfoForGather = new MultiSortedList<uint, FixRequestInfo>();
        private MultiSortedList<uint, FixRequestInfo> fixInfoForSend = new MultiSortedList<uint, FixRequestInfo>();
        private const int backupCacheCapacity = 100;
        /// <summary>
        /// Payload bytes per slice, so that a datagram with its header comes to
        /// ConstantParam.udpMTU bytes.
        /// </summary>
        private int packageSize = (ConstantParam.udpMTU - packageHeadSize);
        private MultiUdpServer udpServer = new MultiUdpServer();
        /// <summary>
        /// Id of the last frame fully sent; old fix requests are measured against it.
        /// </summary>
        private uint curPlayFrameUid = 0;
        private bool isStarted = false;
        /// <summary>
        /// Fix requests for frames more than this many ids behind curPlayFrameUid are not answered.
        /// </summary>
        private const uint discardSize = 50;
        private const int packageHeadSize = 15;
        /// <summary>
        /// Milliseconds the fix thread spends gathering requests between send rounds. Start
        /// replaces it with NetTaskConfig.NetworkOptimizationParam when that value is not negative.
        /// </summary>
        private int IntervalOfProcessFixReq = 50;

        /// <summary>
        /// A second call while started does nothing. All request sets and the backup cache are
        /// emptied, and the frame queue is emptied too unless PreCacheData is set.
        /// </summary>
        public void Start(string playIp, UInt16 palyPort, string fixIP, UInt16 fixPort)
        {
            if (isStarted)
            {
                return;
            }

            isStarted = true;

            udpServer.IntervalOfPlay = 3;
            udpServer.IntervalOfFix = 3;
            udpServer.OnFixRequestRecieved += OnFixRequestRecieved;
            udpServer.Start(playIp, palyPort, fixIP, fixPort);

            if (!this.PreCacheData)
            {
                this.playFrameCache.Clear();
            }
            this.fixInfoForGather.Clear();
            this.fixInfoForSend.Clear();
            this.backupDataCache.Clear();


            if (NetTaskConfig.NetworkOptimizationParam >= 0)
            {
                this.IntervalOfProcessFixReq = NetTaskConfig.NetworkOptimizationParam;
            }
            else
            {
                this.IntervalOfProcessFixReq = 50;
            }

            new Thread(() => { this.ProcessPlayData(); }) { IsBackground = true }.Start();
            new Thread(() => { this.ProcessFixReq(); }) { IsBackground = true }.Start();
        }
        /// <summary>
        /// Clearing isStarted ends both worker loops at their next check; queued frames are dropped
        /// and fix requests are no longer handled. The backup cache stays until the next Start
        /// clears it.
        /// </summary>
        public void Stop()
        {
            if (!isStarted)
            {
                return;
            }

            isStarted = false;
            this.playFrameCache.Clear();
            udpServer.OnFixRequestRecieved -= OnFixRequestRecieved;
            udpServer.Stop();
        }


        /// <summary>
        /// Frames posted before Start, or without content, are ignored. A new ScreenFrameInfo is
        /// queued with the caller's field values, so later changes to the fields of the caller's
        /// own object do not reach the queue.
        /// </summary>
        public void PostData(ScreenFrameInfo frame)
        {
            if (!isStarted)
            {
                return;
            }
            if (frame == null || frame.DataContent == null || frame.DataContent.Length == 0)
            {
                return;
            }

            var frameInfo = new ScreenFrameInfo();
            frameInfo.Id = frame.Id;
            frameInfo.BelongToKeyId = frame.BelongToKeyId;
            frameInfo.IsKey = frame.IsKey;
            frameInfo.IndexOfDiff = frame.IndexOfDiff;
            frameInfo.DataContent = frame.DataContent;
            this.playFrameCache.Enqueue(frameInfo);
        }

        /// <summary>
        /// Queues the frame as given, with no started or content check; ProcessPlayData drops null
        /// or empty frames when it reaches them.
        /// </summary>
        public void PrePostData(ScreenFrameInfo frame)
        {
            this.playFrameCache.Enqueue(frame);
        }

        /// <summary>
        /// Sleeps 2 ms whenever nothing usable is queued.
        /// </summary>
        private void ProcessPlayData()
        {
            while (isStarted)
            {
                ScreenFrameInfo frame = null;
                if (!this.playFrameCache.TryDequeue(out frame))
                {
                    Thread.Sleep(2);
                    continue;
                }

                if (frame == null || frame.DataContent == null || frame.DataContent.Length == 0)
                {
                    Thread.Sleep(2);
                    continue;
                }

                byte[] toSendData = frame.DataContent;

                //切成小片
                //1. 5字节 固定头部
                //1.1 命令类型1字节
                //1.2 帧ID 4字节
                //2. 10字节 自定义头部
                //2.1 末块标志 1字节
                //2.2 总片数 2字节
                //2.3 索引 2字节
                //2.4 从属ID 4字节
                //2.5 当前帧与从属帧的差异索引 1字节
                //3. 实际内容

                int totalDataLength = toSendData.Length;
                ushort eachPackageMaxSize = (ushort)packageSize;
                // Ceiling division. If packageSize were 1000, a 2500-byte frame gives 2 + 1 = 3
                // slices: indices 0 and 1 carry 1000 bytes each and index 2 carries the last 500.
                // A 2000-byte frame gives exactly 2 slices, and its last slice is also full.
                ushort totalPackageNumber = (ushort)(totalDataLength / eachPackageMaxSize + ((totalDataLength % eachPackageMaxSize != 0) ? 1 : 0));
                using (MemoryStream sendDataStream = new MemoryStream(toSendData))
                {
                    sendDataStream.Seek(0, SeekOrigin.Begin);
                    //原始数据切片，最后一块大小需要通过尾部得到，故不在该循环中了
                    ushort i = 0;
                    // Every slice but the last has the same size. Each one is sent and then backed
                    // up under (frame id, index) so a later fix request can find it.
                    for (; i < totalPackageNumber - 1; i++)
                    {
                        byte[] tmpdata = new byte[eachPackageMaxSize + packageHeadSize];
                        FillPacketHead(tmpdata, (byte)PacketType.PT_MEDIA, frame.Id, frame.IsKey, totalPackageNumber, i, frame.BelongToKeyId, frame.IndexOfDiff);
                        sendDataStream.Read(tmpdata, packageHeadSize, eachPackageMaxSize);
                        udpServer.PostPlayData(tmpdata);
                        BackUp(frame.Id, i, tmpdata);
                    }

                    //最后一片 需要自己确定大小
                    byte[] finalData = new byte[sendDataStream.Length - sendDataStream.Position + packageHeadSize];
                    FillPacketHead(finalData, (byte)PacketType.PT_MEDIA, frame.Id, frame.IsKey, totalPackageNumber, i, frame.BelongToKeyId, frame.IndexOfDiff);
                    sendDataStream.Read(finalData, packageHeadSize, (int)(sendDataStream.Length - sendDataStream.Position));
                    udpServer.PostPlayData(finalData);
                    BackUp(frame.Id, i, finalData);
                    // curPlayFrameUid moves only after a frame's final slice is out, so fix
                    // requests are judged against the last completely sent frame.
                    curPlayFrameUid = frame.Id;

                }
            }
        }

        /// <summary>
        /// Header bytes: 0 is the command, 1-4 the frame id, 5 the key flag (1 or 0), 6-7 the slice
        /// count, 8-9 the slice index, 10-13 belongToKeyId and 14 the delta index. Multi-byte
        /// values are in host byte order through BitConverter.
        /// </summary>
        private void FillPacketHead(byte[] dataHeader, byte packetCommand, uint frameId, bool isKey, ushort sumOfIndex, ushort index, uint belongToKeyId, byte indexOfDiff)
        {
            dataHeader[0] = packetCommand;
            dataHeader[1] = BitConverter.GetBytes(frameId)[0];
            dataHeader[2] = BitConverter.GetBytes(frameId)[1];
            dataHeader[3] = BitConverter.GetBytes(frameId)[2];
            dataHeader[4] = BitConverter.GetBytes(frameId)[3];

            dataHeader[5] = (byte)(isKey ? 1 : 0);
            dataHeader[6] = BitConverter.GetBytes(sumOfIndex)[0];
            dataHeader[7] = BitConverter.GetBytes(sumOfIndex)[1];
            dataHeader[8] = BitConverter.GetBytes(index)[0];
            dataHeader[9] = BitConverter.GetBytes(index)[1];

            dataHeader[10] = BitConverter.GetBytes(belongToKeyId)[0];
            dataHeader[11] = BitConverter.GetBytes(belongToKeyId)[1];
            dataHeader[12] = BitConverter.GetBytes(belongToKeyId)[2];
            dataHeader[13] = BitConverter.GetBytes(belongToKeyId)[3];

            dataHeader[14] = indexOfDiff;
        }

        /// <summary>
        /// Request layout: one count byte, then for each entry a 4-byte frame id, a 2-byte count n
        /// and n 2-byte missing slice indices. On a little-endian host, 01 | 07 00 00 00 | 02 00 |
        /// 03 00 05 00 asks for slices 3 and 5 of frame 7. A short read stops parsing, and entries
        /// already handled stay in place. A frame id that is already being gathered has the new
        /// indices merged into its entry.
        /// </summary>
        private void ResolveFixReqData(byte[] reqData)
        {
            if (!isStarted)
            {
                return;
            }

            if (reqData == null || reqData.Length == 0)
            {
                return;
            }

            using (MemoryStream memStream = new MemoryStream(reqData))
            {
                memStream.Seek(0, SeekOrigin.Begin);

                //请求的包数量
                int totalReqPackageNumber = memStream.ReadByte();
                // ReadByte returns -1 on an empty stream, so no entry is read, and at most 255
                // entries fit in one request.
                for (int j = 0; j < totalReqPackageNumber; j++)
                {
                    //请求的帧Id
                    const int frameIdByteLength = 4;
                    byte[] frameIdByte = new byte[frameIdByteLength];
                    if (memStream.Read(frameIdByte, 0, frameIdByteLength) != frameIdByteLength)
                    {
                        return;
                    }
                    uint reqFrameId = BitConverter.ToUInt32(frameIdByte, 0);

                    //请求的缺失索引数量
                    const int missIndexNumberSize = 2;
                    byte[] missIndexNumberByte = new byte[missIndexNumberSize];
                    if (memStream.Read(missIndexNumberByte, 0, missIndexNumberSize) != missIndexNumberSize)
                    {
                        return;
                    }
                    ushort reqMissNumber = BitConverter.ToUInt16(missIndexNumberByte, 0);


                    if (fixInfoForGather.IsExsit(reqFrameId))
                    {
                        FixRequestInfo existFixInfo = fixInfoForGather[reqFrameId];
                        if (existFixInfo != null && reqMissNumber > 0)
                        {
                            byte[] missIndexBytes = new byte[reqMissNumber * 2];
                            //某样数据的每一项的缺失索引 reqMissNumber个，共记2*reqMissNumberk
                            if (memStream.Read(missIndexBytes, 0, reqMissNumber * 2) != (reqMissNumber * 2))
                            {
                                return;
                            }

                            InsertFixIndex(existFixInfo, reqFrameId, reqMissNumber, missIndexBytes);
                        }
                    }
                    else
                    {
                        FixRequestInfo newRequestData = new FixRequestInfo();
                        newRequestData.BlockId = reqFrameId;
                        // An entry with no indices is still recorded, with an empty index list.
                        if (reqMissNumber > 0)
                        {
                            byte[] missIndexBytes = new byte[reqMissNumber * 2];
                            //某样数据的每一项的缺失索引 reqMissNumber个，共记2*reqMissNumberk
                            if (memStream.Read(missIndexBytes, 0, reqMissNumber * 2) != (reqMissNumber * 2))
                            {
                                return;
                            }

                            InsertFixIndex(newRequestData, reqFrameId, reqMissNumber, missIndexBytes);

                        }
                        fixInfoForGather.Add(reqFrameId, newRequestData);
                    }
                }
            }
        }

        /// <summary>
        /// Adds each requested index once. An index is skipped if it is already in this request or
        /// already in the fixInfoForSend batch for the same frame, and a null batch entry counts as
        /// nothing pending. If the byte count is not exactly 2 * lackNum, nothing is added.
        /// </summary>
        private void InsertFixIndex(FixRequestInfo fixInfo, uint uid, ushort lackNum, byte[] lackIndexBytes)
        {
            if (fixInfo == null || lackIndexBytes == null || lackIndexBytes.Length != (lackNum * 2))
            {
                return;
            }

            for (int i = 0; i < lackNum; i++)
            {
                ushort lackIndex = BitConverter.ToUInt16(lackIndexBytes, i * 2);
                if (!fixInfo.SectionIndexList.IsExsit(lackIndex))
                {
                    var temp = fixInfoForSend[uid];
                    if (temp == null || !temp.SectionIndexList.IsExsit(lackIndex))
                    {
                        fixInfo.SectionIndexList.Add(lackIndex, lackIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Alternates two phases on one thread. In the gather phase it waits
        /// IntervalOfProcessFixReq ms, moves every gathered request into a freshly cleared
        /// fixInfoForSend and empties fixInfoForGather. In the send phase it resends every
        /// requested slice still in the backup cache for frames within discardSize of
        /// curPlayFrameUid; with nothing to send it goes straight back to gathering.
        /// </summary>
        private void ProcessFixReq()
        {
            bool bSend = false;
            while (isStarted)
            {
                if (bSend)
                {
                    // Any exception in the send phase is discarded, and the next pass gathers
                    // again.
                    try
                    {
                        int keysCount = this.fixInfoForSend.KeyList.Count;
                        if (keysCount <= 0)
                        {
                            bSend = !bSend;
                            Thread.Sleep(2);
                            continue;
                        }

                        uint[] newKeyList = new uint[keysCount];
                        // The keys are copied first so the resend loop walks a fixed snapshot.
                        this.fixInfoForSend.KeyList.CopyTo(newKeyList, 0);

                        //检查获取到的数据是否需要立即回复，并从缓存中取出
                        foreach (uint fixKey in newKeyList)
                        {
                            // Unsigned subtraction: with curPlayFrameUid at 120, frame 80
                            // (difference 40) is resent and frame 60 (difference 60) is skipped. A
                            // key above curPlayFrameUid wraps to a huge difference and is skipped
                            // as well.
                            if ((this.curPlayFrameUid - fixKey) <= discardSize)
                            {
                                FixRequestInfo backInfo = this.fixInfoForSend[fixKey];
                                if (backInfo != null)
                                {
                                    if (this.backupDataCache.IsExsit(fixKey))
                                    {
                                        MultiSortedList<ushort, byte[]> cachedRequestInfo = this.backupDataCache[fixKey];
                                        if (cachedRequestInfo != null)
                                        {
                                            foreach (ushort reqedIndex in backInfo.SectionIndexList.KeyList)
                                            {
                                                if (cachedRequestInfo.IsExsit(reqedIndex))
                                                {
                                                    byte[] reqedPackage = cachedRequestInfo[reqedIndex];
                                                    if (reqedPackage != null && reqedPackage.Length != 0)
                                                    {
                                                        ulong id = CreateFixDataID(fixKey, reqedIndex);
                                                        udpServer.PostFixData(id, reqedPackage);
                                                    }
                                                }
                                            }
                                        }

                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
                else
                {
                    Thread.Sleep(this.IntervalOfProcessFixReq);

                    this.fixInfoForSend.Clear();
                    var backInfoList = this.fixInfoForGather.ValueList;
                    if (backInfoList != null)
                    {
                        foreach (var backInfo in backInfoList)
                        {
                            this.fixInfoForSend.Add(backInfo.BlockId, backInfo);
                        }
                    }
                    this.fixInfoForGather.Clear();
                }
                bSend = !bSend;
            }
        }

        /// <summary>
        /// The frame id goes in the high 32 bits and the slice index in the low bits, so frame 3,
        /// index 5 gives 3 * 4294967296 + 5 = 12884901893.
        /// </summary>
        private ulong CreateFixDataID(uint uid, ushort index)
        {
            ulong fixDataID = (ulong)uid << 32;
            fixDataID += index;
            return fixDataID;
        }

        /// <summary>
        /// Creates the per-frame index list for the first slice of a frame; later slices of the
        /// same frame are added to it.
        /// </summary>
        private void BackUp(uint frameId, ushort index, byte[] data)
        {
            if (!this.backupDataCache.IsExsit(frameId))
            {
                this.backupDataCache.Add(frameId, new MultiSortedList<ushort, byte[]>());
            }
            this.backupDataCache[frameId].Add(index, data);
        }

        private void OnFixRequestRecieved(byte[] reqData)
        {
            ResolveFixReqData(reqData);
        }

        public System.Collections.Generic.IEnumerable<ushort> FixRecvPorts
        {
            get
            {
                return this.udpServer.FixRecvPorts;
            }
        }

        /// <summary>
        /// 是否预先缓存数据
        /// </summary>
        public bool PreCacheData { get; set; }
    }
}
