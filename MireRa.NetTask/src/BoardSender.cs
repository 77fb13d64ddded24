/*
 * Splits board frames into UDP-sized slices, sends them through a MultiUdpServer and keeps each
 * sent slice in a per-frame backup so that lost slices can be resent. PostData gives a frame its
 * id and hands it to ProcessPlayData, which prefixes each slice with a 9-byte header from
 * FillPacketHead, then posts it and backs it up. Receivers' fix requests arrive on the server's
 * event and ResolveFixReqData parses them into fixInfoForGather. A background loop started by
 * Start periodically moves them to fixInfoForSend and reposts the requested slices from
 * backupDataCache. Start must come before PostData, which otherwise returns -1.
 */
using MireRa.NetTask.Protocol;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace MireRa.NetTask
{
    /// <summary>
    /// 白板数据发送者（老师端）
    /// </summary>
    public class BoardSender
    {
        /// <summary>
        /// Passed as the capacity of backupDataCache when that list is created.
        /// </summary>
        private const int backupCacheCapacity = 100;        //备份缓存容量
        /// <summary>
        /// Set by Start and cleared by Stop; PostData and fix-request parsing do nothing while it
        /// is false, and the fix loop thread leaves its loop once it turns false.
        /// </summary>
        private bool isStarted = false;
        /// <summary>
        /// Header layout written by FillPacketHead: 4 bytes frame id, 1 byte board type, 2 bytes
        /// slice count, 2 bytes slice index.
        /// </summary>
        private const int packageHeadSize = 9;              //数据片报文头大小
        /// <summary>
        /// packageHeadSize is subtracted so that header plus payload fits in one UDP MTU.
        /// </summary>
        private int packageSize = ConstantParam.udpMTU - packageHeadSize; //此处一定要减去除了数据体外其素数据的大小
        /// <summary>
        /// Next frame id for the PostData overloads that assign ids themselves; only Stop(true)
        /// resets it to 0.
        /// </summary>
        private uint curBoardFrameIndex = 0;                //自动生成的ID从0开始

        /// <summary>
        /// Largest per-image slice count seen by the multi-image ProcessPlayData, used as the
        /// stride between the slice ranges of image parts; a nonzero maxPackageSize overrides it,
        /// and Stop does not reset it.
        /// </summary>
        private uint maxSumOfIndex = 0;       //已知片的最大数量

        /// <summary>
        /// Sent packets (header included) per frame id, each keyed by slice index, read back when
        /// answering fix requests; BackUp creates a frame's inner list on first use.
        /// </summary>
        private MultiSortedList<uint, MultiSortedList<ushort, byte[]>> backupDataCache = new MultiSortedList<uint, MultiSortedList<ushort, byte[]>>(backupCacheCapacity);
        /// <summary>
        /// Filled by ResolveFixReqData from receiver requests; the fix loop takes and clears it
        /// each cycle.
        /// </summary>
        private MultiSortedList<uint, FixRequestInfo> fixInfoForGather = new MultiSortedList<uint, FixRequestInfo>();
        /// <summary>
        /// The batch the fix loop is currently resending, copied from fixInfoForGather at the end
        /// of each gather phase.
        /// </summary>
        private MultiSortedList<uint, FixRequestInfo> fixInfoForSend = new MultiSortedList<uint, FixRequestInfo>();

        MultiUdpServer udpServer = new MultiUdpServer();

        /// <summary>
        /// 开始发送白板数据
        /// </summary>
        /// <param name="playIp">用于发送 白板数据 的ip</param>
        /// <param name="palyPort">用于发送 白板数据 的port</param>
        /// <param name="fixIP">用于回复 白板补发请求 的接口ip</param>
        /// <param name="fixPort">用于回复 白板补发请求 的接口port</param>
        public void Start(string playIp, ushort palyPort, string fixIP, ushort fixPort)
        {
            // A second Start while running is ignored, so only one fix loop thread is started per
            // run.
            if (isStarted)
            {
                return;
            }
            isStarted = true;

            udpServer.IntervalOfPlay = 4;
            udpServer.IntervalOfFix = 4;
            udpServer.Start(playIp, palyPort, fixIP, fixPort);
            // Subscribed after the server starts; Stop unsubscribes before stopping it.
            udpServer.OnFixRequestRecieved += OnFixRequestRecieved;

            // A non-negative NetworkOptimizationParam becomes the milliseconds the fix loop sleeps
            // while gathering requests; a negative value falls back to 50.
            if (NetTaskConfig.NetworkOptimizationParam >=0)
            {
                IntervalOfProcessFixReq = NetTaskConfig.NetworkOptimizationParam;
            }
            else
            {
                IntervalOfProcessFixReq = 50;
            }
            // Background thread, so it does not keep the process alive; it runs until isStarted
            // turns false.
            Thread tickThread = new Thread(
                new ThreadStart(() =>
                {
                    ProcessFixReq();
                }));
            tickThread.IsBackground = true;
            tickThread.Start();
        }
        /// <summary>
        /// 停止发送白板数据
        /// </summary>
        public void Stop(bool isClearDataCache)
        {
            if (!isStarted)
            {
                return;
            }
            // The fix loop sees this on its next pass and ends.
            isStarted = false;
            // Without clearing, the backups and the frame counter survive, so a later Start
            // continues the ids and can still answer fix requests for earlier frames.
            if (isClearDataCache)
            {
                fixInfoForGather.Clear();
                fixInfoForSend.Clear();
                backupDataCache.Clear();
                //备份数据缓存
                curBoardFrameIndex = 0;
            }
            udpServer.OnFixRequestRecieved -= OnFixRequestRecieved;
            udpServer.Stop();
        }
        /// <summary>
        /// 发送白板数据（单页数据）
        /// </summary>
        /// <param name="boardInfo">要广播的白板数据体</param>
        /// <returns>帧Id</returns>
        public int PostData(BoardDataInfo boardInfo)   // 白板（单页数据发送）
        {
            if (!isStarted)
            {
                return -1;
            }

            // Empty content is rejected because ProcessPlayData needs at least one slice.
            if (boardInfo == null || boardInfo.DataContent == null || boardInfo.DataContent.Length == 0)
            {
                return -1;
            }
            var boardFrame = new BoardFrame();
            // Post-increment: the first frame gets id 0, the next 1, and so on; the uint id is
            // returned cast to int.
            boardFrame.Id = curBoardFrameIndex++;
            boardFrame.BoardType = boardInfo.BoardType;
            boardFrame.DataContent = boardInfo.DataContent;

            ProcessPlayData(boardFrame);
            return (int)boardFrame.Id;
        }

        /// <summary>
        /// 发送白板数据（单页数据）--适用于新UI通讯方案，备份文件为字节数组
        /// </summary>
        /// <param name="boardInfo">要广播的白板数据体</param>
        /// <returns>帧Id</returns>
        public int PostData(byte[] boardInfo)
        {
            if (!isStarted)
            {
                return -1;
            }

            if (boardInfo == null || boardInfo.Length == 0)
            {
                return -1;
            }
            var boardFrame = new BoardFrame();
            boardFrame.Id = curBoardFrameIndex++;
            // This overload sends every byte array as BoardType.Common.
            boardFrame.BoardType = BoardType.Common;
            boardFrame.DataContent = boardInfo;

            ProcessPlayData(boardFrame);
            return (int)boardFrame.Id;
        }
        
        /// <summary>
        /// 发送自组合图片（多图片数据）
        /// </summary>
        /// <param name="boardInfo">要广播的白板数据体</param>
        /// <param name="id">显式定义id，最后的BoardFrame的id</param>
        /// <param name="length">多图合一数据长度</param>
        /// <param name="index">多图合一当前所在图片序列</param>
        /// <returns>若小于0则报错</returns>
        public int PostData(BoardDataInfo boardInfo, uint id, int length, uint index, uint packageSize = 0)// 多重白板（多图片发送）
        {
            if (!isStarted)
            {
                return -1;
            }

            // length is the total byte size of the combined image and sets the slice count written
            // into every header.
            if (boardInfo == null || boardInfo.DataContent == null || boardInfo.DataContent.Length == 0 || length <= 0)
            {
                return -1;
            }
            var boardFrame = new BoardFrame();
            // The id comes from the caller, not curBoardFrameIndex, so all parts of one combined
            // image can share a frame id while index places their slices.
            boardFrame.Id = id;
            boardFrame.BoardType = boardInfo.BoardType;
            boardFrame.DataContent = boardInfo.DataContent;

            ProcessPlayData(boardFrame, length, index, packageSize);
            return (int)boardFrame.Id;
        }



        /// <summary>
        /// 将帧数据中的正文提取并分片发送
        /// 发送时，将帧头信息写入帧数据片的报文头前9个字节，并发送
        /// </summary>
        /// <param name="frame">一帧白板数据数据</param>
        /// /// <summary>发送白板数据（单页数据）--适用于单图BoardDataInfo发送方式</summary>
        private void ProcessPlayData(BoardFrame frame)
        {
            if (frame == null || frame.DataContent == null || frame.DataContent.Length == 0)
            {
                return;
            }

            // The slice count is a ceiling division. With packageSize 1000, 2500 bytes give 2 + 1
            // = 3 slices: two full ones and a last one of 500 bytes. 2000 bytes give exactly 2.
            byte[] data = frame.DataContent;
            //片总数
            UInt16 sumOfIndex = (UInt16)(data.Length / packageSize + (data.Length % packageSize != 0 ? 1 : 0));

            using (MemoryStream ms = new MemoryStream(data))
            {
                ms.Seek(0, System.IO.SeekOrigin.Begin);

                // Declared outside the loop so that afterwards it holds sumOfIndex - 1, the index
                // of the final slice.
                UInt16 i = 0;
                //除最后一个包外的分片发送
                for (; i < sumOfIndex - 1; i++)
                {
                    //构建数据
                    byte[] dataPacket = new byte[packageSize + packageHeadSize];
                    // The header fills bytes 0-8 and the payload is read in right after it, at
                    // offset packageHeadSize.
                    FillPacketHead(dataPacket, frame.Id, frame.BoardType, sumOfIndex, i);
                    ms.Read(dataPacket, packageHeadSize, packageSize);
                    //发送数据
                    udpServer.PostPlayData(dataPacket);

                    //将数据包备份
                    BackUp(frame.Id, i, dataPacket);
                }

                //最后一个数据片
                byte[] dataPacketLast = new byte[ms.Length - ms.Position + packageHeadSize];
                // The last packet is sized to the bytes left in the stream, so it is shorter
                // unless the data is an exact multiple of packageSize; with a single slice the
                // loop is skipped and this packet carries all the data.
                FillPacketHead(dataPacketLast, frame.Id, frame.BoardType, sumOfIndex, i);
                ms.Read(dataPacketLast, packageHeadSize, (int)(ms.Length - ms.Position));
                udpServer.PostPlayData(dataPacketLast);

                //将数据包备份
                BackUp(frame.Id, i, dataPacketLast);
            }
        }

        /// <summary>
        /// 发送白板数据（多页数据）
        /// 将帧数据中的正文提取并分片发送
        /// 发送时，将帧头信息写入帧数据片的报文头前9个字节，并发送
        /// </summary>
        /// <param name="frame">一帧白板数据数据</param>
        private void ProcessPlayData(BoardFrame frame, int sumLength, UInt32 packageIndex, UInt32 maxPackageSize = 0)
        {
            if (frame == null || frame.DataContent == null || frame.DataContent.Length == 0 || sumLength <= 0)
            {
                return;
            }

            // realsumOfIndex counts the slices of the whole combined image (sumLength) and goes
            // into every header, while curSumOfIndex counts only this part's slices and drives the
            // loop.
            byte[] data = frame.DataContent;
            //数据切片总数--由老师端用户指定
            UInt16 realsumOfIndex = (UInt16)(sumLength / packageSize + (sumLength % packageSize != 0 ? 1 : 0));
            //数据切片总数--由BoardFrame规定
            UInt16 curSumOfIndex = (UInt16)(data.Length / packageSize + (data.Length % packageSize != 0 ? 1 : 0));

            //将切片总数保存到list中，以后任何一个小图所在整体图片中时就可以获取到最大允许值
            //将最大值保存到字典里
            if (curSumOfIndex > maxSumOfIndex)
            {
                maxSumOfIndex = curSumOfIndex;
            }
            // A nonzero maxPackageSize sets the stride from a byte size instead, replacing any
            // value grown from earlier parts: with packageSize 1000, a maxPackageSize of 3500
            // gives a stride of 4.
            if (maxPackageSize != 0)
            {
                maxSumOfIndex = (UInt16)(maxPackageSize / packageSize + (maxPackageSize % packageSize != 0 ? 1 : 0));
            }

            using (MemoryStream ms = new MemoryStream(data))
            {
                ms.Seek(0, System.IO.SeekOrigin.Begin);

                //除最后一个包外的分片发送
                for (UInt16 i = 0; i < curSumOfIndex - 1; i++)
                {
                    //构建数据
                    byte[] dataPacket = new byte[packageSize + packageHeadSize];
                    //切片序号遵循如下原则：将同一大图拆出来的小图共同管理，比当前大的图片的所有的ID加上maxSumOfIndeX，
                    //采用一边拆分一边输出的方案,所以，当前只允许有一个拆分线程
                    //切片的全局序号=上一切片最大全局索引+此切片索引
                    UInt16 realIndex = (UInt16)(packageIndex * maxSumOfIndex + i);
                    // Global slice index = packageIndex * maxSumOfIndex + i. With a stride of 4,
                    // part 2 uses slices 8, 9, 10 and 11, so parts do not overlap as long as none
                    // has more slices than the stride.
                    FillPacketHead(dataPacket, frame.Id, frame.BoardType, realsumOfIndex, realIndex);
                    ms.Read(dataPacket, packageHeadSize, packageSize);
                    //发送数据
                    udpServer.PostPlayData(dataPacket);

                    //将数据包备份
                    //将备份的数据的index进行计算，
                    BackUp(frame.Id, realIndex, dataPacket);
                }

                //最后一个数据片
                //切片的全局序号=上一切片最大全局索引+此切片索引   当前切片数量和一个图片最大允许数量之和
                UInt16 realLastIndex = (UInt16)(packageIndex * maxSumOfIndex + curSumOfIndex - 1);
                byte[] dataPacketLast = new byte[ms.Length - ms.Position + packageHeadSize];
                // The last slice uses the same formula with curSumOfIndex - 1, so a one-slice part
                // gets packageIndex * maxSumOfIndex.
                FillPacketHead(dataPacketLast, frame.Id, frame.BoardType, realsumOfIndex, realLastIndex);
                ms.Read(dataPacketLast, packageHeadSize, (int)(ms.Length - ms.Position));
                udpServer.PostPlayData(dataPacketLast);

                //将数据包备份
                BackUp(frame.Id, realLastIndex, dataPacketLast);
            }
        }

        /// <summary>
        /// 分装数据,将帧头信息写入帧数据片的报文头前9个字节
        /// </summary>
        /// <param name="dataHeader">帧头</param>
        /// <param name="frameId">帧Id</param>
        /// <param name="boardType">白板类型</param>
        /// <param name="sumOfIndex">分片总数</param>
        /// <param name="index">分片索引</param>
        private void FillPacketHead(byte[] dataHeader, UInt32 frameId, BoardType boardType, UInt16 sumOfIndex, UInt16 index)
        {
            // Multi-byte fields are written in BitConverter's host byte order; a reader decodes
            // them with the matching BitConverter.ToUInt32/ToUInt16 calls, as ResolveFixReqData
            // does for requests.
            dataHeader[0] = BitConverter.GetBytes(frameId)[0];
            dataHeader[1] = BitConverter.GetBytes(frameId)[1];
            dataHeader[2] = BitConverter.GetBytes(frameId)[2];
            dataHeader[3] = BitConverter.GetBytes(frameId)[3];
            dataHeader[4] = (byte)boardType;
            dataHeader[5] = BitConverter.GetBytes(sumOfIndex)[0];
            dataHeader[6] = BitConverter.GetBytes(sumOfIndex)[1];
            dataHeader[7] = BitConverter.GetBytes(index)[0];
            dataHeader[8] = BitConverter.GetBytes(index)[1];
        }

        /// <summary>
        /// 根据补发请求，获取备份信息
        /// </summary>
        /// <param name="reqData"></param>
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

            // Request layout: 4-byte frame id, 2-byte count, then count 2-byte slice indexes; a
            // count of 0 asks for the whole frame. A request shorter than its declared size is
            // dropped.
            using (MemoryStream ms = new MemoryStream(reqData))
            {
                ms.Seek(0, SeekOrigin.Begin);

                //读帧Id
                byte[] uidbyte = new byte[4];
                if (ms.Read(uidbyte, 0, 4) != 4)
                {
                    return;
                }
                UInt32 uid = BitConverter.ToUInt32(uidbyte, 0);
                //读补发请求个数
                byte[] numbyte = new byte[2];
                if (ms.Read(numbyte, 0, 2) != 2)
                {
                    return;
                }
                UInt16 lackNum = BitConverter.ToUInt16(numbyte, 0);

                // A request for a frame already gathered in this cycle is merged into the existing
                // entry instead of adding a second one.
                if (fixInfoForGather.IsExsit(uid))
                {
                    FixRequestInfo existInfo = fixInfoForGather[uid];
                    if (existInfo != null)
                    {
                        if (lackNum > 0)
                        {
                            byte[] arr = new byte[lackNum * 2];
                            if (ms.Read(arr, 0, lackNum * 2) != lackNum * 2)
                            {
                                return;
                            }
                            InsertFixIndex(existInfo, uid, lackNum, arr);
                        }
                        else
                        {
                            InsertFixIndex(existInfo, uid);
                        }
                    }
                }
                else
                {
                    FixRequestInfo infoForOneFrame = new FixRequestInfo();
                    infoForOneFrame.BlockId = uid;

                    if (lackNum > 0)
                    {
                        byte[] arr = new byte[lackNum * 2];
                        if (ms.Read(arr, 0, lackNum * 2) != lackNum * 2)
                        {
                            return;
                        }
                        InsertFixIndex(infoForOneFrame, uid, lackNum, arr);
                    }
                    else
                    {
                        InsertFixIndex(infoForOneFrame, uid);
                    }
                    // Added even when the frame has no backup; the whole-frame request then adds
                    // no indexes, and the fix loop skips the frame because it is not in
                    // backupDataCache.
                    fixInfoForGather.Add(uid, infoForOneFrame);
                }
            }
        }

        /// <summary>
        /// 接收端请求整帧（只添加片的编号）
        /// </summary>
        /// <param name="fixInfo"></param>
        /// <param name="uid"></param>
        private void InsertFixIndex(FixRequestInfo fixInfo, UInt32 uid)
        {
            if (fixInfo == null)
            {
                return;
            }

            //如果没有备份该帧则略过
            MultiSortedList<UInt16, byte[]> cacheList = backupDataCache[uid];
            // Every backed-up slice index of the frame is queued, so the whole frame is resent.
            if (cacheList != null)
            {
                foreach (var secIndex in cacheList.KeyList)
                {
                    // Key and value are both the slice index; the fix loop reads only the keys.
                    fixInfo.SectionIndexList.Add(secIndex, secIndex);
                }
            }
        }

        /// <summary>
        /// 接收端请求丢失的分片（添加片的编号和需要补齐的片的编号），将补发片编号记下
        /// </summary>
        /// <param name="fixInfo"></param>
        /// <param name="uid"></param>
        /// <param name="lackNum">补发片个数</param>
        /// <param name="lackIndexBytes">补发片编码</param>
        private void InsertFixIndex(FixRequestInfo fixInfo, UInt32 uid, UInt16 lackNum, byte[] lackIndexBytes)
        {
            if (fixInfo == null || lackIndexBytes == null || lackIndexBytes.Length != lackNum*2)
            {
                return;
            }

            for (int i = 0; i < lackNum; i++)
            {
                UInt16 secIndex = BitConverter.ToUInt16(lackIndexBytes, (int)i * 2);
                // Indexes already queued for this frame are skipped, so repeated requests from
                // several receivers cause one resend per slice per cycle.
                if (!fixInfo.SectionIndexList.IsExsit(secIndex))
                {
                    fixInfo.SectionIndexList.Add(secIndex, secIndex);
                }
            }
        }

        /// <summary>
        /// 处理补发请求
        /// 原则：每间隔一次时间，采集一次对前一个buffer的请求，并对采集到的请求进行处理，
        /// 对于请求已经接收齐全的情况不对备份进行处理，该处理由发送端的备份队列控制
        /// </summary>
        private void ProcessFixReq()
        {
            //缓冲区交换标志
            bool isSwitched = false;
            // Alternates two phases per pass. Gather sleeps, then moves fixInfoForGather into
            // fixInfoForSend. Send reposts every requested slice from the backup. Requests that
            // arrive while a batch is being resent collect in fixInfoForGather for the next batch.
            while (isStarted)
            {
                if (isSwitched)
                {
                    // An exception ends the current send pass without stopping the loop.
                    try
                    {
                        int count = fixInfoForSend.KeyList.Count;
                        // With nothing to send, the phase flag flips back to gathering after a
                        // short pause; continue skips the flip at the bottom.
                        if (count <= 0)
                        {
                            isSwitched = !isSwitched;
                            Thread.Sleep(3);
                            continue;
                        }
                        // The keys are copied into an array and the loop walks that copy.
                        uint[] keys = new uint[count];
                        fixInfoForSend.KeyList.CopyTo(keys, 0);
                        foreach (UInt32 uid in keys)
                        {
                            FixRequestInfo reqInfoOfUid = fixInfoForSend[uid];
                            if (reqInfoOfUid != null && backupDataCache.IsExsit(uid))
                            {
                                var dataInfoOfUid = backupDataCache[uid];
                                if (dataInfoOfUid != null)
                                {
                                    foreach (var secIndex in reqInfoOfUid.SectionIndexList.KeyList)
                                    {
                                        // Requested indexes that have no backed-up slice are
                                        // skipped.
                                        if (dataInfoOfUid.IsExsit(secIndex))
                                        {
                                            byte[] arr = dataInfoOfUid[secIndex];
                                            if (arr != null && arr.Length > 0)
                                            {
                                                // Each resend is tagged with a 64-bit key built from
                                                // frame id and slice index.
                                                ulong key = CreateFixDataID(uid, secIndex);
                                                udpServer.PostFixData(key, arr);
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
                    // Sleep first, so requests from the whole interval collect before the batch is
                    // taken.
                    Thread.Sleep(IntervalOfProcessFixReq);
                    // Emptied before refilling, so only this cycle's requests are resent.
                    fixInfoForSend.Clear();
                    var cache = fixInfoForGather.ValueList;
                    if (cache != null)
                    {
                        foreach (var fixInfo in cache)
                        {
                            fixInfoForSend.Add(fixInfo.BlockId, fixInfo);
                        }
                    }
                    // fixInfoForGather starts empty for the next interval.
                    fixInfoForGather.Clear();
                }
                isSwitched = !isSwitched;
            }
        }

        /// <summary>
        /// 根据帧ID和帧片索引构建唯一ID
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private ulong CreateFixDataID(UInt32 uid, UInt16 index)
        {
            // Frame id goes in the high 32 bits and the slice index in the low bits: uid 3 with
            // index 5 gives 3 * 2^32 + 5 = 12884901893.
            return ((UInt64)uid << 32) + index;
        }

        /// <summary>
        /// Stores a sent packet under its frame id and slice index, creating the frame's inner list
        /// the first time.
        /// </summary>
        private void BackUp(UInt32 frameId, UInt16 index, byte[] data)
        {
            if (!backupDataCache.IsExsit(frameId))
            {
                backupDataCache.Add(frameId, new MultiSortedList<UInt16, byte[]>());
            }

            backupDataCache[frameId].Add(index, data);
        }

        /// <summary>
        /// Handler for the server's fix-request event; all parsing happens in ResolveFixReqData.
        /// </summary>
        private void OnFixRequestRecieved(byte[] reqData)
        {
            ResolveFixReqData(reqData);

        }

        /// <summary>
        /// Ports on which the underlying MultiUdpServer receives fix requests.
        /// </summary>
        public IEnumerable<UInt16> FixRecvPorts
        {
            get
            {
                return udpServer.FixRecvPorts;
            }
        }
        /// <summary>
        /// Milliseconds the fix loop gathers requests between sends; Start sets it from
        /// NetTaskConfig.
        /// </summary>
        int IntervalOfProcessFixReq = 50;


    }
}
