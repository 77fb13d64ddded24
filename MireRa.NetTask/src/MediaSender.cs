/*
 * Broadcasts media frames over UDP. PostData stamps each frame with a running id, timestamp,
 * key-frame id and delta index, then queues it. A worker thread splits queued frames into sections
 * with a 19-byte header, posts them through MultiUdpServer and backs each section up by frame id
 * and section index. Resend requests from the server callback become per-frame FixRequestInfo
 * entries in fixInfoForGather; a second thread periodically swaps them into fixInfoForSend and
 * reposts backed-up sections of frames at most discardSize behind the latest sent frame. Stop
 * clears queues and caches and resets the counters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace MireRa.NetTask
{
    /// <summary>
    /// 大中型片发送端
    /// </summary>
    public class MediaSender
    {
        /// <summary>
        /// 可播放帧数据缓存
        /// </summary>
        MultiQueue<MediaFrameInfo> playFrameCache = new MultiQueue<MediaFrameInfo>();

        /// <summary>
        /// 已播放备份数据缓存
        /// Key为Uid,Value为打包好的数据
        /// </summary>
        MultiSortedList<uint, MultiSortedList<ushort, byte[]>> backupDataCache = new MultiSortedList<uint, MultiSortedList<ushort, byte[]>>(backupCacheCapacity);

        /// <summary>
        /// 补发锁存队列
        /// </summary>
        MultiSortedList<uint, FixRequestInfo> fixInfoForGather = new MultiSortedList<uint, FixRequestInfo>();

        /// <summary>
        /// 补发发送队列
        /// </summary>
        MultiSortedList<uint, FixRequestInfo> fixInfoForSend = new MultiSortedList<uint, FixRequestInfo>();

        /// <summary>
        /// Passed to the backup cache's constructor; discardSize 299 admits frame-id differences 0
        /// to 299, exactly 300 frames.
        /// </summary>
        const int backupCacheCapacity = 300;

        const uint discardSize = 299;//超过该数量的包废弃,这样保证Player需要缓存的包数量最大为299

        /// <summary>
        /// 每数据包封装的有效数据大小
        /// </summary>
        int packageSize = ConstantParam.udpMTU - packageHeadSize;

        /// <summary>
        /// 包头大小
        /// </summary>
        const int packageHeadSize = 19;

        /// <summary>
        /// UDP服务器
        /// </summary>
        MultiUdpServer udpServer = new MultiUdpServer();

        /// <summary>
        /// 当前播放帧编号
        /// </summary>
        uint curPlayFrameUid = 0;

        /// <summary>
        /// Set by Start and cleared by Stop; both worker loops exit at their next check once it is
        /// false.
        /// </summary>
        bool isStarted = false;

        /// <summary>
        /// Keeps id assignment and queueing of concurrent PostData calls in one order.
        /// </summary>
        object synObjectOfPost = new object();


        /// <summary>
        /// Starts at uint.MaxValue so the first increment wraps to frame id 0.
        /// </summary>
        uint frameId = uint.MaxValue;
        /// <summary>
        /// 255 marks a key frame; the first delta frame after it wraps to 0, the next gets 1, and
        /// so on.
        /// </summary>
        byte indexOfDiffer = byte.MaxValue;
        /// <summary>
        /// Stays uint.MaxValue until the first key frame arrives.
        /// </summary>
        uint belongToKeyId = uint.MaxValue;

        /// <summary>
        /// <para>启动中大型流媒体服务:</para>
        /// <para>-注意:不能在该接口同步执行本类方法PostData，Stop，否则会长时间阻塞调用线程!</para>
        /// <para>use Ex.</para>
        /// <para>MediaSender mediaSender = new MediaSender();
        /// Thread thd = new Thread(() =&gt; { mediaSender.Start(playIp, palyPort, fixIP, fixPort); });
        /// thd.IsBackground = true;
        /// thd.Start();</para>
        /// </summary>
        /// <param name="playIp">本地广播IP</param>
        /// <param name="palyPort">本地广播Port</param>
        /// <param name="fixIP">接收补报请求IP</param>
        /// <param name="fixPort">接收补报请求Port</param>
        public void Start(string playIp, ushort palyPort, string fixIP, ushort fixPort)
        {
            // A repeated Start is ignored, so the two worker threads start once per session.
            if (isStarted)
            {
                return;
            }
            isStarted = true;

            // Both server intervals are fixed at 4 here, whereas FileSender takes them from its
            // caller.
            udpServer.IntervalOfPlay = 4;
            udpServer.IntervalOfFix = 4;

            udpServer.Start(playIp, palyPort, fixIP, fixPort);

            udpServer.OnFixRequestRecieved += new Action<byte[]>(OnFixRequestRecieved);

            //先处理Post的数据
            new Thread(() => { ProcessPlayData(); }) { IsBackground = true }.Start();

            //处理补报请求
            new Thread(() => { ProcessFixReq(); }) { IsBackground = true }.Start();

        }

        /// <summary>
        /// 停止该子模块服务
        /// </summary>
        public void Stop()
        {
            if (!isStarted)
            {
                return;
            }
            isStarted = false;

            // Frames queued but not yet sent are discarded along with all resend state, and
            // ResetParams makes the next session's first frame id 0 again.
            playFrameCache.Clear();
            fixInfoForGather.Clear();
            fixInfoForSend.Clear();
            backupDataCache.Clear();
            ResetParams();

            // Works with a new delegate because delegates for the same method and target compare
            // equal.
            udpServer.OnFixRequestRecieved -= new Action<byte[]>(OnFixRequestRecieved);

            udpServer.Stop();
        }

        /// <summary>
        /// 投递待发送数据
        /// </summary>
        /// <param name="data">帧类型与帧数据内容</param>
        public void PostData(MediaDataInfo data)
        {
            if (!isStarted)
            {
                return;
            }

            // Frames without content are dropped before they take an id, so ids stay consecutive.
            if (data == null || data.DataContent == null || data.DataContent.Length == 0)
            {
                return;
            }

            lock (synObjectOfPost)
            {
                // Example after Start: a key frame gets id 0, key id 0 and delta index 255; the
                // next two delta frames get ids 1 and 2 with delta indices 0 and 1, both tied to
                // key id 0.
                frameId++;

                // Frame types other than these two leave both the key id and the delta index as
                // they were.
                if (data.FrameType == MediaFrameType.VideoKeyFrame)
                {
                    indexOfDiffer = byte.MaxValue;
                    belongToKeyId = frameId;
                }
                else if (data.FrameType == MediaFrameType.VideoNordFrame)
                {
                    indexOfDiffer++;
                }

                // TickCount is cast to uint, so the timestamp wraps instead of going negative.
                MediaFrameInfo frame = new MediaFrameInfo
                {
                    Id = frameId,
                    TimeStamps = (uint)Environment.TickCount,
                    BelongToKeyId = belongToKeyId,
                    FrameType = data.FrameType,
                    IndexOfDiff = indexOfDiffer,
                    DataContent = data.DataContent
                };
                playFrameCache.Enqueue(frame);
            }
        }

        /// <summary>
        /// Restores the same initial values as the field declarations.
        /// </summary>
        void ResetParams()
        {
            frameId = uint.MaxValue;
            indexOfDiffer = byte.MaxValue;
            belongToKeyId = uint.MaxValue;
        }



        /// <summary>
        /// 处理等待发送数据
        /// </summary>
        private void ProcessPlayData()
        {
            // Polls every 3 ms while the queue is empty; each frame is fully sent and backed up
            // before the next one is dequeued.
            while (isStarted)
            {
                MediaFrameInfo frame = null;
                if (!playFrameCache.TryDequeue(out frame))
                {
                    Thread.Sleep(3);
                    continue;
                }
                if (frame == null || frame.DataContent == null || frame.DataContent.Length == 0)
                {
                    Thread.Sleep(3);
                    continue;
                }
                byte[] data = frame.DataContent;

                // Example: 3000 bytes with 1431 payload bytes per section (1450 - 19) give 2 full
                // sections plus 138 bytes, so 3 sections, the last being 157 bytes.
                ushort numberOfSectionFrame = (ushort)(data.Length / packageSize + (data.Length % packageSize != 0 ? 1 : 0));

                using (MemoryStream ms = new MemoryStream(data))
                {
                    ms.Seek(0, SeekOrigin.Begin);
                    ushort index = 0;
                    // The loop stops one section short so the remainder goes into a section sized
                    // to fit, and index is left at the last section's number.
                    for (; index < numberOfSectionFrame - 1; index++)
                    {
                        byte[] dataHeader = new byte[packageSize + packageHeadSize];
                        FillPacketHead(dataHeader, (byte)PacketCommand.Media, frame.Id, frame.TimeStamps, frame.FrameType, numberOfSectionFrame, index, frame.BelongToKeyId, frame.IndexOfDiff);
                        ms.Read(dataHeader, packageHeadSize, packageSize);
                        udpServer.PostPlayData(dataHeader);
                        // Backed up under frame id and section index, the two values that resend
                        // requests use to address it.
                        BackUp(frame.Id, index, dataHeader);
                    }

                    byte[] dataHeaderEx = new byte[ms.Length - ms.Position + packageHeadSize];
                    FillPacketHead(dataHeaderEx, (byte)PacketCommand.Media, frame.Id, frame.TimeStamps, frame.FrameType, numberOfSectionFrame, index, frame.BelongToKeyId, frame.IndexOfDiff);
                    ms.Read(dataHeaderEx, packageHeadSize, (int)(ms.Length - ms.Position));
                    udpServer.PostPlayData(dataHeaderEx);

                    BackUp(frame.Id, index, dataHeaderEx);

                    // Updated only after the whole frame is out; the resend thread measures frame
                    // age against it.
                    curPlayFrameUid = frame.Id;
                }
            }
        }

        /// <summary>
        /// 填充包头
        /// </summary>
        /// <param name="dataHeader"></param>
        /// <param name="packetCommand"></param>
        /// <param name="frameId"></param>
        /// <param name="ts"></param>
        /// <param name="frameType"></param>
        /// <param name="sumOfIndex"></param>
        /// <param name="index"></param>
        /// <param name="belongToKeyId"></param>
        /// <param name="indexOfDiff"></param>
        private void FillPacketHead(byte[] dataHeader, byte packetCommand, uint frameId, uint ts, MediaFrameType frameType, ushort sumOfIndex, ushort index, uint belongToKeyId, byte indexOfDiff)
        {
            // Header layout: 0 command, 1-4 frame id, 5-8 timestamp, 9 frame type, 10-11 section
            // count, 12-13 section index, 14-17 key frame id, 18 delta index; BitConverter follows
            // the machine's byte order.
            dataHeader[0] = packetCommand;
            dataHeader[1] = BitConverter.GetBytes(frameId)[0];
            dataHeader[2] = BitConverter.GetBytes(frameId)[1];
            dataHeader[3] = BitConverter.GetBytes(frameId)[2];
            dataHeader[4] = BitConverter.GetBytes(frameId)[3];
            dataHeader[5] = BitConverter.GetBytes(ts)[0];
            dataHeader[6] = BitConverter.GetBytes(ts)[1];
            dataHeader[7] = BitConverter.GetBytes(ts)[2];
            dataHeader[8] = BitConverter.GetBytes(ts)[3];
            dataHeader[9] = (byte)frameType;
            dataHeader[10] = BitConverter.GetBytes(sumOfIndex)[0];
            dataHeader[11] = BitConverter.GetBytes(sumOfIndex)[1];
            dataHeader[12] = BitConverter.GetBytes(index)[0];
            dataHeader[13] = BitConverter.GetBytes(index)[1];
            dataHeader[14] = BitConverter.GetBytes(belongToKeyId)[0];
            dataHeader[15] = BitConverter.GetBytes(belongToKeyId)[1];
            dataHeader[16] = BitConverter.GetBytes(belongToKeyId)[2];
            dataHeader[17] = BitConverter.GetBytes(belongToKeyId)[3];
            dataHeader[18] = indexOfDiff;
        }

        /// <summary>
        /// 解析补报请求信息
        /// </summary>
        /// <param name="reqData"></param>
        private void ResolveFixReqData(byte[] reqData)
        {
            // Request layout: a 1-byte item count, then for each item a 4-byte frame id, a 2-byte
            // count of missing sections and that many 2-byte section indices.
            if (reqData == null || reqData.Length == 0)
            {
                return;
            }

            using (MemoryStream ms = new MemoryStream(reqData))
            {
                ms.Seek(0, SeekOrigin.Begin);
                // Example: one item for frame 7 missing sections 0 and 3 takes 1 + 4 + 2 + 2 * 2 =
                // 11 bytes.
                byte fixItemCount = (byte)ms.ReadByte();
                for (int i = 0; i < fixItemCount; i++)
                {
                    byte[] uidBytes = new byte[4];
                    // A short read ends parsing; items already gathered from this request are
                    // kept.
                    if (ms.Read(uidBytes, 0, 4) != 4)
                    {
                        return;
                    }
                    uint uid = BitConverter.ToUInt32(uidBytes, 0);

                    byte[] lackNumBytes = new byte[2];
                    if (ms.Read(lackNumBytes, 0, 2) != 2)
                    {
                        return;
                    }

                    ushort lackNum = BitConverter.ToUInt16(lackNumBytes, 0);

                    //缓存漏包请求
                    if (fixInfoForGather.IsExsit(uid))
                    {
                        // For a known frame, the new section indices are merged into its existing
                        // entry.
                        FixRequestInfo fixInfo = fixInfoForGather[uid];
                        if (fixInfo != null && lackNum > 0)
                        {
                            byte[] lackIndexBytes = new byte[lackNum * 2];
                            if (ms.Read(lackIndexBytes, 0, lackNum * 2) != lackNum * 2)
                            {
                                return;
                            }
                            InsertFixIndex(fixInfo, uid, lackNum, lackIndexBytes);
                        }
                    }
                    else
                    {
                        // For a new frame, an entry is added even when it lists no missing
                        // sections.
                        FixRequestInfo fixInfo = new FixRequestInfo();
                        fixInfo.BlockId = uid;
                        if (lackNum > 0)
                        {
                            byte[] lackIndexBytes = new byte[lackNum * 2];
                            if (ms.Read(lackIndexBytes, 0, lackNum * 2) != lackNum * 2)
                            {
                                return;
                            }
                            InsertFixIndex(fixInfo, uid, lackNum, lackIndexBytes);
                        }
                        fixInfoForGather.Add(uid, fixInfo);
                    }
                }
            }
        }

        /// <summary>
        /// 插入补报片号，如果已在补报队列中则不插入
        /// </summary>
        /// <param name="fixInfo"></param>
        /// <param name="uid"></param>
        /// <param name="lackNum"></param>
        /// <param name="lackIndexBytes"></param>
        private void InsertFixIndex(FixRequestInfo fixInfo, uint uid, ushort lackNum, byte[] lackIndexBytes)
        {
            // lackIndexBytes must hold exactly two bytes per missing section.
            if (fixInfo == null || lackIndexBytes == null || lackIndexBytes.Length != lackNum * 2)
            {
                return;
            }
            for (int i = 0; i < lackNum; i++)
            {
                ushort index = BitConverter.ToUInt16(lackIndexBytes, i * 2);
                // An index is added only if neither this pending entry nor the batch now being
                // resent for the same frame already holds it.
                if (!fixInfo.SectionIndexList.IsExsit(index))
                {
                    FixRequestInfo fri = fixInfoForSend[uid];
                    if (fri == null || !fri.SectionIndexList.IsExsit(index))
                    {
                        fixInfo.SectionIndexList.Add(index, index);
                    }
                }
            }
        }

        /// <summary>
        /// 处理补报请求
        ///     使用独立线程提高响应速度
        /// </summary>
        void ProcessFixReq()
        {
            if (!isStarted)
            {
                return;
            }

            bool everySwitch = false;

            while (isStarted)
            {
                if (everySwitch)
                {
                    // Any exception in a send pass is swallowed, and the loop carries on with the
                    // next gather pass.
                    try
                    {
                        // The keys are copied to an array so the iteration works on a fixed
                        // snapshot.
                        int count = fixInfoForSend.KeyList.Count;
                        if (count <= 0)
                        {
                            // Flipped here because continue skips the bottom flip; the next pass
                            // gathers.
                            everySwitch = !everySwitch;
                            Thread.Sleep(3);
                            continue;
                        }
                        uint[] keyArray = new uint[count];
                        fixInfoForSend.KeyList.CopyTo(keyArray, 0);

                        foreach (uint uid in keyArray)
                        {
                            // Unsigned difference: with latest frame 1000, frame 750 (difference
                            // 250) is resent and frame 600 (difference 400) is not; across a wrap,
                            // latest 2 and frame 4294967295 give 3, so that frame is still resent.
                            if (curPlayFrameUid - uid <= discardSize)//允许补报范围
                            {
                                FixRequestInfo fixInfo = fixInfoForSend[uid];
                                if (fixInfo != null && backupDataCache.IsExsit(uid))
                                {
                                    MultiSortedList<ushort, byte[]> cache_block = backupDataCache[uid];
                                    if (cache_block != null)
                                    {
                                        foreach (ushort sectionIndex in fixInfo.SectionIndexList.KeyList)
                                        {
                                            if (cache_block.IsExsit(sectionIndex))
                                            {
                                                byte[] data = cache_block[sectionIndex];
                                                if (data != null && data.Length != 0)
                                                {
                                                    //补报片索引转换，避免和播放冲突
                                                    ulong fixDataID = CreateFixDataID(uid, sectionIndex);
                                                    udpServer.PostFixData(fixDataID, data);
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
                    // A 10 ms pause in which requests accumulate, after which the send batch is
                    // rebuilt from them, keyed by frame id.
                    Thread.Sleep(10);
                    fixInfoForSend.Clear();
                    IList<FixRequestInfo> ilst = fixInfoForGather.ValueList;
                    if (ilst != null)
                    {
                        foreach (var item in ilst)
                        {
                            fixInfoForSend.Add(item.BlockId, item);
                        }
                    }
                    fixInfoForGather.Clear();
                }
                everySwitch = !everySwitch;
            }
        }

        /// <summary>
        /// 创建补报数据包UID
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private ulong CreateFixDataID(uint uid, ushort index)
        {
            // The frame id goes in the upper 32 bits and the section index in the low bits: frame
            // 5, section 3 gives 21474836483.
            return ((ulong)uid << 32) + index;
        }


        /// <summary>
        /// 备份数据
        /// </summary>
        /// <param name="frameId"></param>
        /// <param name="index"></param>
        /// <param name="data"></param>
        private void BackUp(uint frameId, ushort index, byte[] data)
        {
            // The first section of a frame creates its inner list, and later sections of the same
            // frame add to it.
            if (!backupDataCache.IsExsit(frameId))
            {
                backupDataCache.Add(frameId, new MultiSortedList<ushort, byte[]>());
            }

            backupDataCache[frameId].Add(index, data);
        }

        /// <summary>
        /// 当接收补报请求的回调
        /// </summary>
        /// <param name="reqData"></param>
        void OnFixRequestRecieved(byte[] reqData)
        {
            ResolveFixReqData(reqData);
        }

        /// <summary>
        /// Ports on which resend requests are received, as reported by the server.
        /// </summary>
        public IEnumerable<ushort> FixRecvPorts { get { return udpServer.FixRecvPorts; } }
    }
}
