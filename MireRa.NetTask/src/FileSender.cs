/*
 * Splits files or byte buffers into UDP packets of at most ConstantParam.udpMTU bytes, each led by
 * a 13-byte header, hands them to a MultiUdpServer for broadcast and keeps each packet in
 * backDataCache for resending. Resend requests come back through the server's callback into
 * fixListForGather; a background thread periodically moves them into fixListForSend and reposts
 * the cached packets. A 300 ms timer turns the server's sent-packet count into per-file progress
 * from the packet counts in dicFileSize. Every PostData overload does nothing until Start has run,
 * and Stop clears the tables and counters.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;

namespace MireRa.NetTask
{
    /// <summary>
    /// One instance drives one broadcast session; its caches are fields shared by the caller's
    /// thread, the resend thread, the progress timer and the server's request callback.
    /// </summary>
    public class FileSender
    {
        /*
        数据包头定义：
        4B         1B   4B       4B
        数据包索引 | 文件索引 | 文件分片数 | 文件内部数据包索引
         */
        const int packageHeadSize = 13;

        /// <summary>
        /// 缓存已传输报文用于补报
        /// </summary>
        MultiSortedList<uint, byte[]> backDataCache = new MultiSortedList<uint, byte[]>();

        /// <summary>
        /// 批量补报队记录,用于接收
        /// Key和Value都是报文编号
        /// </summary>
        MultiSortedList<uint, uint> fixListForGather = new MultiSortedList<uint, uint>();

        /// <summary>
        /// 批量补报队记录,用于发送
        /// Key和Value都是报文编号
        /// </summary>
        MultiSortedList<uint, uint> fixListForSend = new MultiSortedList<uint, uint>();

        /// <summary>
        /// key:FileIndex
        /// value:Size
        /// </summary>
        MultiSortedList<byte, uint> dicFileSize = new MultiSortedList<byte, uint>();

        /// <summary>
        /// 文件索引映射
        /// </summary>
        MultiSortedList<string, byte> remoteFileIndexDic = new MultiSortedList<string, byte>();

        //文件进度监视
        MultiSortedList<byte, double> dicFileProcess = new MultiSortedList<byte, double>();
        /// <summary>
        /// Key:FileIndex
        /// Value:进度[0~1]
        /// </summary>
        public MultiSortedList<byte, double> DicFileProcess { get { return dicFileProcess; } }

        /// <summary>
        /// Every packet built here goes out through PostPlayData and every resend through
        /// PostFixData; the server raises OnFixRequestRecieved with the raw request bytes.
        /// </summary>
        MultiUdpServer udpServer = new MultiUdpServer();
        //拥塞控制
        int IntervalOfProcessFixReq = 50;
        /// <summary>
        /// Serializes the three externally indexed PostData overloads so id registration and packet
        /// numbering of concurrent callers do not interleave; the two sequential overloads do not
        /// take it.
        /// </summary>
        object remotePostDataSyn = new object();
        /// <summary>
        /// Ports on which resend requests are received, passed straight through from the server.
        /// </summary>
        public IEnumerable<ushort> FixRecvPorts { get { return udpServer.FixRecvPorts; } }

        //FileSender中单个文件最大报文数
        uint maxSumOfIndex = 35;

        /// <summary>
        /// Created by Start and disposed by Stop; null means no progress monitoring is running.
        /// </summary>
        System.Threading.Timer fileMonitorTimer;
        /// <summary>
        /// A second call keeps the existing timer; due time 0 makes the first progress check run at
        /// once.
        /// </summary>
        void StartTimer()
        {
            if (fileMonitorTimer == null)
            {
                fileMonitorTimer = new System.Threading.Timer(MonitorFile, null, 0, 300);//文件监控300ms一次
            }
        }

        void StopTimer()
        {
            if (fileMonitorTimer != null)
            {
                // Nulling after Dispose lets a later Start create a fresh timer.
                fileMonitorTimer.Dispose();
                fileMonitorTimer = null;
            }
        }
        //文件传输进度监控
        void MonitorFile(Object ob)
        {
            // Progress is found by walking files in index order and accumulating their packet
            // counts until the running total reaches the server's sent-packet count.
            int count = dicFileSize.Count;

            //当前已发送包编号
            uint currentIndex = udpServer.NumberOfSendPkg;
            uint sum = 0;

            // Example: files of 10 and 20 packets with 15 sent: file 0 ends at 10, below 15, and
            // is set to 1; file 1 ends at 30, so it gets 1 - (30 - 15) / 20 = 0.25 and the loop
            // stops.
            for (byte i = 0; i < count; i++)
            {
                sum += dicFileSize[i];
                // Files after the one containing currentIndex are not written this round.
                if (currentIndex <= sum)
                {
                    // Rounded to four decimals; a currentIndex equal to sum gives exactly 1.
                    dicFileProcess.Add(i, Math.Round(1 - ((double)(sum - currentIndex) / (double)dicFileSize[i]), 4));//计算单个文件进度
                    break;
                }
                else
                {
                    dicFileProcess.Add(i, 1);
                }
            }

            // The pending resend count is fed to the server's PlayDelayCycle; with nothing pending
            // the previous value is left as is.
            if (fixListForSend.Count > 0)
            {
                udpServer.PlayDelayCycle = (ushort)fixListForSend.Count;
            }
        }

        /// <summary>
        /// 开始发送前端文件
        ///     Port和IP是本地广播参数
        /// </summary>
        /// <param name="playIP">指定本地广播IP</param>
        /// <param name="palyPort">指定本地广播Port</param>
        /// <param name="fixIP">指定远端补报IP</param>
        /// <param name="fixPort">指定远端补报Port</param>
        /// <param name="intervalOfSend">发送间隔，单位ms</param>
        /// <param name="intervalOfFix">补报周期，单位ms</param>
        public void Start(string playIp, ushort palyPort, string fixIP, ushort fixPort, int intervalOfSend, int intervalOfFix)
        {
            // A second Start while running is ignored, so the resend thread and timer are created
            // once per session.
            if (isStarted)
            {
                return;
            }
            isStarted = true;

            // Both intervals are narrowed to ushort before being handed to the server.
            udpServer.IntervalOfPlay = (ushort)intervalOfSend;
            udpServer.IntervalOfFix = (ushort)intervalOfFix;

            udpServer.Start(playIp, palyPort, fixIP, fixPort);
            // Subscribed after the server starts; requests are parsed on whichever thread raises
            // the event.
            udpServer.OnFixRequestRecieved += new Action<byte[]>(OnFixRequestRecieved);

            // A non-negative NetworkOptimizationParam sets the gather pause of the resend loop in
            // milliseconds; a negative value falls back to 50 ms.
            if (NetTaskConfig.NetworkOptimizationParam >= 0)
            {
                IntervalOfProcessFixReq = NetTaskConfig.NetworkOptimizationParam;
            }
            else
            {
                IntervalOfProcessFixReq = 50;
            }

            //单独线程处理补报动作
            new Thread(() => { ProcessFixReq(); }) { IsBackground = true }.Start();

            // The timer starts last, after the resend thread, and that thread leaves its loop at
            // its next check once Stop clears isStarted.
            StartTimer();
        }

        /// <summary>
        /// 发送词云数据
        /// </summary>
        /// <param name="filePath"></param>
        public void PostData(string filePath)
        {
            if (!isStarted)
            {
                return;
            }
            // Blank paths are dropped here; a path to a file that does not exist is dropped inside
            // ProcessFileData.
            if (!string.IsNullOrWhiteSpace(filePath))// 仅适用于单文件
            {
                ProcessFileData(filePath);
            }
        }

        /// <summary>
        /// 用于发送zip压缩数据
        /// </summary>
        /// <param name="fileData"></param>
        public void PostData(byte[] fileData)
        {
            if (!isStarted)
            {
                return;
            }
            // An empty buffer would give zero packets, so it is dropped before reaching
            // ProcessFileData.
            if (fileData != null && fileData.Length != 0)
            {
                ProcessFileData(fileData);
            }
        }

        /// <summary>
        /// 应用于多个机器之间文件同步发送功能
        /// </summary>
        /// <param name="fileData"></param>
        /// <param name="sumLength">文件总长度</param>
        /// <param name="id">文件唯一ID</param>
        /// <param name="index">文件索引，从0开始，发送过程中如果发送失败，需要重新发送之前最新一个包来刷新服务器。</param>
        /// <param name="packageSize">外部指定用来根据索引生成UID的基于包大小,如不指定则使用FileSender默认值。</param>
        public void PostData(byte[] fileData, int sumLength, string id, uint index, uint packageSize = 0)
        {
            // The lock covers both registration and packetizing, so concurrent chunks see a
            // consistent file index table.
            lock (remotePostDataSyn)
            {
                if (!isStarted) return;

                // First sight of an id registers it; its packet count comes from the whole-file
                // length sumLength, not from this chunk.
                if (!remoteFileIndexDic.IsExsit(id))
                {
                    // Example: sumLength 3000 with 1437 payload bytes per packet (1450 - 13) gives
                    // 2 full packets plus a 126-byte remainder, so 3 packets.
                    uint numberOfIndex = (uint)(sumLength / (ConstantParam.udpMTU - packageHeadSize) + (sumLength % (ConstantParam.udpMTU - packageHeadSize) > 0 ? 1 : 0));
                    // Both keys are taken from Count before the id is added, so the first id gets
                    // file index 0 and the second 1, in dicFileSize and in the id table alike.
                    dicFileSize.Add((byte)remoteFileIndexDic.Count, numberOfIndex);
                    remoteFileIndexDic.Add(id, (byte)remoteFileIndexDic.Count);
                }

                // Registration happens even when this chunk is empty, so later chunks still find
                // the id.
                if (fileData != null && fileData.Length != 0)
                {
                    ProcessFileData(fileData, sumLength, index, id, packageSize);
                }
            }
        }

        /// <summary>
        /// fileIndex picks this file's position in fileSizeList; its first packet number is the sum
        /// of the packet counts of all earlier files in that list.
        /// </summary>
        public void PostData(byte[] fileData, int fileIndex, List<int> fileSizeList)
        {
            lock (remotePostDataSyn)
            {
                if (!isStarted) return;
                // fileSizeList must hold at least fileIndex entries; an empty list skips the call.
                if (fileData != null && fileData.Length != 0 && fileSizeList.Count > 0)
                {
                    // Example: fileSizeList 3000, 1437 with fileIndex 2 gives 3 + 1 = 4, so this
                    // file's packets are numbered from 4.
                    int indexOfPkgStart = 0;
                    for (int i = 0; i < fileIndex; i++)
                    {
                        int numberOfIndex = (fileSizeList[i] / (ConstantParam.udpMTU - packageHeadSize) + (fileSizeList[i] % (ConstantParam.udpMTU - packageHeadSize) > 0 ? 1 : 0));
                        indexOfPkgStart += numberOfIndex;
                    }
                    ProcessFileData(fileData, fileIndex, indexOfPkgStart);
                }
            }
        }

        /// <summary>
        /// Takes the start offset from fileSizeList as the previous overload does and positions
        /// within the file from packageIndex and packageSize as the id-based overload does, without
        /// touching the id table.
        /// </summary>
        public void PostData(byte[] fileData, int sumLength, string id, uint index, uint packageSize, int fileIndex, List<int> fileSizeList)
        {
            lock (remotePostDataSyn)
            {
                if (!isStarted) return;
                if (fileData != null && fileData.Length != 0 && fileSizeList.Count > 0)
                {
                    int indexOfPkgStart = 0;
                    for (int i = 0; i < fileIndex; i++)
                    {
                        int numberOfIndex = (fileSizeList[i] / (ConstantParam.udpMTU - packageHeadSize) + (fileSizeList[i] % (ConstantParam.udpMTU - packageHeadSize) > 0 ? 1 : 0));
                        indexOfPkgStart += numberOfIndex;
                    }
                    ProcessFileData(fileData, sumLength, index, packageSize, fileIndex, indexOfPkgStart);
                }
            }
        }
        /// <summary>
        /// 结束发送前端文件
        /// </summary>
        public void Stop()
        {
            // Stopping twice is a no-op.
            if (!isStarted)
            {
                return;
            }
            isStarted = false;

            StopTimer();

            // Counters reset so the next session numbers packets and files from 0 again;
            // maxSumOfIndex is not reset and carries over.
            indexOfPkg = 0;
            indexOfFile = 0;
            backDataCache.Clear();
            fixListForGather.Clear();
            fixListForSend.Clear();
            dicFileProcess.Clear();
            dicFileSize.Clear();
            remoteFileIndexDic.Clear();
            // Removing a freshly created delegate works because delegates for the same instance
            // method on the same target compare equal.
            udpServer.OnFixRequestRecieved -= new Action<byte[]>(OnFixRequestRecieved);
            udpServer.Stop();
        }

        /// <summary>
        /// 直接发送文件，需要涉及IO操作
        /// </summary>
        /// <param name="filePath"></param>
        private void ProcessFileData(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
            {
                return;
            }
            if (!File.Exists(filePath))
            {
                return;
            }

            // FileShare.Read lets other readers keep the file open while it is sent.
            using (FileStream fs = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                long size = fs.Length;
                // Empty files send nothing and do not take a file index.
                if (size > 0)
                {
                    //文件大小整数倍分片数
                    UInt32 numberOfIndex = (UInt32)(size / (ConstantParam.udpMTU - packageHeadSize) + (size % (ConstantParam.udpMTU - packageHeadSize) > 0 ? 1 : 0));
                    // Example: a 3000-byte file gives 3 packets, two full 1450-byte packets from
                    // the loop and a final 126 + 13 = 139-byte packet after it.
                    dicFileSize.Add(indexOfFile, numberOfIndex);

                    fs.Seek(0, SeekOrigin.Begin);

                    // The loop stops one packet short so the last packet can be sized to the
                    // remainder; every packet before it carries a full 1437-byte payload.
                    for (UInt32 i = 0; i < numberOfIndex - 1; i++)
                    {
                        byte[] data = new byte[ConstantParam.udpMTU];
                        // The header is written first, and the read then fills the payload from
                        // offset 13 onward.
                        FillPackageHead(data, indexOfPkg, indexOfFile, numberOfIndex, i);
                        fs.Read(data, packageHeadSize, ConstantParam.udpMTU - packageHeadSize);
                        udpServer.PostPlayData(data);

                        //添加备份
                        backDataCache.Add(indexOfPkg, data);
                        indexOfPkg++;
                    }

                    // When the size is an exact multiple, e.g. 2874 bytes, the remainder is a full
                    // 1437 bytes and the last packet is also 1450 bytes.
                    uint indexOfUidMax = numberOfIndex - 1;
                    byte[] dataMax = new byte[fs.Length - fs.Position + packageHeadSize];
                    FillPackageHead(dataMax, indexOfPkg, indexOfFile, numberOfIndex, indexOfUidMax);
                    fs.Read(dataMax, packageHeadSize, (int)(fs.Length - fs.Position));
                    udpServer.PostPlayData(dataMax);

                    //添加备份
                    backDataCache.Add(indexOfPkg, dataMax);
                    indexOfPkg++;

                    //更新文件索引
                    indexOfFile++;
                }
            }
        }

        /// <summary>
        /// 处理zip数据包
        /// </summary>
        /// <param name="fileData"></param>
        private void ProcessFileData(byte[] fileData)
        {
            if (fileData != null && fileData.Length != 0)
            {
                //文件大小整数倍分片数
                uint numberOfIndex = (UInt32)(fileData.Length / (ConstantParam.udpMTU - packageHeadSize) + (fileData.Length % (ConstantParam.udpMTU - packageHeadSize) > 0 ? 1 : 0));
                // Same slicing as the file-path overload but read from memory; packet numbers
                // continue from indexOfPkg across calls.
                dicFileSize.Add(indexOfFile, numberOfIndex);
                using (MemoryStream ms = new MemoryStream(fileData))
                {
                    ms.Seek(0, SeekOrigin.Begin);
                    for (UInt32 i = 0; i < numberOfIndex - 1; i++)
                    {
                        byte[] data = new byte[ConstantParam.udpMTU];
                        FillPackageHead(data, indexOfPkg, indexOfFile, numberOfIndex, i);
                        ms.Read(data, packageHeadSize, ConstantParam.udpMTU - packageHeadSize);
                        udpServer.PostPlayData(data);

                        //添加到缓存用于补报
                        backDataCache.Add(indexOfPkg, data);
                        indexOfPkg++;
                    }

                    uint indexOfUidOfFileMax = numberOfIndex - 1;
                    byte[] dataMax = new byte[ms.Length - ms.Position + packageHeadSize];
                    FillPackageHead(dataMax, indexOfPkg, indexOfFile, numberOfIndex, indexOfUidOfFileMax);
                    ms.Read(dataMax, packageHeadSize, (int)(ms.Length - ms.Position));
                    udpServer.PostPlayData(dataMax);

                    //添加到缓存用于补报
                    backDataCache.Add(indexOfPkg, dataMax);
                    indexOfPkg++;
                }

                // The file index advances once per buffer, after all its packets are queued.
                indexOfFile++;
            }
        }

        /// <summary>
        /// 处理文件数据包
        /// </summary>
        /// <param name="fileData"></param>
        /// <param name="fileIndex">文件段序号</param>
        /// <param name="indexOfPkgStart">所有文件段起始Index</param>
        private void ProcessFileData(byte[] fileData, int fileIndex, int indexOfPkgStart)
        {
            // Packet numbers come from indexOfPkgStart rather than indexOfPkg, so the same buffer
            // maps to the same packet numbers and indexOfPkg is left unchanged.
            if (fileData != null && fileData.Length != 0)
            {
                //文件大小整数倍分片数
                uint numberOfIndex = (UInt32)(fileData.Length / (ConstantParam.udpMTU - packageHeadSize) + (fileData.Length % (ConstantParam.udpMTU - packageHeadSize) > 0 ? 1 : 0));
                // The packet count is stored under the running indexOfFile counter, while the
                // headers carry the caller's fileIndex.
                dicFileSize.Add(indexOfFile, numberOfIndex);
                using (MemoryStream ms = new MemoryStream(fileData))
                {
                    ms.Seek(0, SeekOrigin.Begin);
                    for (UInt32 i = 0; i < numberOfIndex - 1; i++)
                    {
                        // Example: indexOfPkgStart 4 and 3 packets give packet numbers 4, 5 and 6.
                        uint index = (uint)indexOfPkgStart + i;
                        byte[] data = new byte[ConstantParam.udpMTU];
                        FillPackageHead(data, index, (byte)fileIndex, numberOfIndex, i);
                        ms.Read(data, packageHeadSize, ConstantParam.udpMTU - packageHeadSize);
                        udpServer.PostPlayData(data);

                        //添加到缓存用于补报
                        backDataCache.Add(index, data);
                    }

                    uint indexOfUidOfFileMax = numberOfIndex - 1;
                    uint indexOfPkgMax = (uint)indexOfPkgStart + indexOfUidOfFileMax;
                    byte[] dataMax = new byte[ms.Length - ms.Position + packageHeadSize];
                    FillPackageHead(dataMax, indexOfPkgMax, (byte)fileIndex, numberOfIndex, indexOfUidOfFileMax);
                    ms.Read(dataMax, packageHeadSize, (int)(ms.Length - ms.Position));
                    udpServer.PostPlayData(dataMax);

                    //添加到缓存用于补报
                    backDataCache.Add(indexOfPkgMax, dataMax);
                }

                indexOfFile++;
            }
        }

        /// <summary>
        /// 处理文件数据包，Index取值基于默认包大小，偶然得来不是很靠谱，确保单个文件最多Index不超过基于ConstantParam.udpMTU的最多索引数量
        /// </summary>
        /// <param name="fileData"></param>
        /// <param name="sumLength">文件总长度</param>
        /// <param name="packageIndex">文件序号，用于生成文件相关的UID，从0开始</param>
        /// <param name="id">用于标识单个文件的文件ID，对外有唯一性，示例用文件Path,用来生成默认packageIndex</param>
        /// <param name="maxPackageSize"> 外部来决定maxSumOfIndex，如果不指定则使用默认值35，之所以这样因为会有新老前端的兼容性问题。 </param>     
        private void ProcessFileData(byte[] fileData, int sumLength, uint packageIndex, string id, uint maxPackageSize = 0)
        {
            // sumLength is the whole file and fileData one chunk of it, so numberOfIndex is the
            // file's total packet count written into every header, while maxNumberOfIndex is this
            // chunk's count.
            if (fileData != null && fileData.Length != 0 && sumLength > 0)
            {
                //文件大小整数倍分片数
                uint numberOfIndex = (uint)(sumLength / (ConstantParam.udpMTU - packageHeadSize) + (sumLength % (ConstantParam.udpMTU - packageHeadSize) > 0 ? 1 : 0));
                //根据fileData算出的分片数
                uint maxNumberOfIndex = (uint)(fileData.Length / (ConstantParam.udpMTU - packageHeadSize) + (fileData.Length % (ConstantParam.udpMTU - packageHeadSize) > 0 ? 1 : 0));

                // The stride between chunks grows to fit a chunk larger than the current stride,
                // and the field keeps that value for all later calls.
                if (maxNumberOfIndex > maxSumOfIndex)
                {
                    maxSumOfIndex = maxNumberOfIndex;
                }

                // A non-zero maxPackageSize overrides the stride. Example: 50000 bytes is 34 full
                // payloads (48858 bytes) plus 1142 bytes, so a stride of 35.
                if (maxPackageSize != 0)//外部指名包大小则使用外部决定
                {
                    maxSumOfIndex = (uint)(maxPackageSize / (ConstantParam.udpMTU - packageHeadSize) + (maxPackageSize % (ConstantParam.udpMTU - packageHeadSize) > 0 ? 1 : 0));
                }

                // The id must already be registered; the public PostData registers it before
                // calling here.
                byte fileIndex = remoteFileIndexDic[id];

                using (MemoryStream ms = new MemoryStream(fileData))
                {
                    ms.Seek(0, SeekOrigin.Begin);

                    // The start offset is the total packet count of all files with a lower index,
                    // read from dicFileSize.
                    uint indexOfPkgStart = 0;
                    for (byte i = 0; i < fileIndex; i++)
                    {
                        indexOfPkgStart += dicFileSize[i];
                    }

                    for (UInt32 i = 0; i < maxNumberOfIndex - 1; i++)
                    {
                        byte[] data = new byte[ConstantParam.udpMTU];
                        // Example: with stride 35 and packageIndex 2, the in-file positions are
                        // 70, 71 and onward; if earlier files hold 100 packets, the packet numbers
                        // are 170, 171 and onward.
                        uint index = packageIndex * maxSumOfIndex + i;
                        uint fileIndexHandler = indexOfPkgStart + index;
                        FillPackageHead(data, fileIndexHandler, fileIndex, numberOfIndex, index);
                        ms.Read(data, packageHeadSize, ConstantParam.udpMTU - packageHeadSize);
                        udpServer.PostPlayData(data);

                        //添加到缓存用于补报
                        backDataCache.Add(fileIndexHandler, data);
                        // indexOfPkg still counts packets here, although the headers use the
                        // computed numbers.
                        indexOfPkg++;
                    }

                    // The last packet's position follows the same formula with i =
                    // maxNumberOfIndex - 1.
                    uint indexOfUidOfFileMax = packageIndex * maxSumOfIndex + maxNumberOfIndex - 1;
                    uint indexOfPkgMax = indexOfPkgStart + indexOfUidOfFileMax;
                    byte[] dataMax = new byte[ms.Length - ms.Position + packageHeadSize];
                    FillPackageHead(dataMax, indexOfPkgMax, fileIndex, numberOfIndex, indexOfUidOfFileMax);
                    ms.Read(dataMax, packageHeadSize, (int)(ms.Length - ms.Position));
                    udpServer.PostPlayData(dataMax);

                    //添加到缓存用于补报
                    backDataCache.Add(indexOfPkgMax, dataMax);
                    indexOfPkg++;
                }
            }
        }

        /// <summary>
        /// 处理文件数据包，Index取值基于默认包大小，偶然得来不是很靠谱，确保单个文件最多Index不超过基于ConstantParam.udpMTU的最多索引数量
        /// </summary>
        /// <param name="fileData"></param>
        /// <param name="sumLength">文件总长度</param>
        /// <param name="packageIndex">文件序号</param>
        /// <param name="maxPackageSize">外部指定的包大小，用于计算maxSumOfIndex</param>
        /// <param name="fileIndex">文件段序号</param>
        /// <param name="indexOfPkgStart">所有文件段起始Index</param>
        private void ProcessFileData(byte[] fileData, int sumLength, uint packageIndex, uint maxPackageSize, int fileIndex, int indexOfPkgStart)
        {
            // Uses the same stride scheme as the id-based overload, with the file index and start
            // offset supplied by the caller.
            if (fileData != null && fileData.Length != 0 && sumLength > 0)
            {
                //文件大小整数倍分片数
                uint numberOfIndex = (uint)(sumLength / (ConstantParam.udpMTU - packageHeadSize) + (sumLength % (ConstantParam.udpMTU - packageHeadSize) > 0 ? 1 : 0));
                uint maxNumberOfIndex = (uint)(fileData.Length / (ConstantParam.udpMTU - packageHeadSize) + (fileData.Length % (ConstantParam.udpMTU - packageHeadSize) > 0 ? 1 : 0));
                // With maxPackageSize 0 the current stride is kept, as in the other overload.
                if (maxPackageSize != 0)
                {
                    maxSumOfIndex = (uint)(maxPackageSize / (ConstantParam.udpMTU - packageHeadSize) + (maxPackageSize % (ConstantParam.udpMTU - packageHeadSize) > 0 ? 1 : 0));
                }
                // Only the first chunk of a file records its total packet count; later chunks with
                // the same fileIndex leave it as it is.
                if (!dicFileSize.IsExsit((byte)fileIndex))
                {
                    dicFileSize.Add((byte)fileIndex, numberOfIndex);
                }

                using (MemoryStream ms = new MemoryStream(fileData))
                {
                    ms.Seek(0, SeekOrigin.Begin);
                    for (UInt32 i = 0; i < maxNumberOfIndex - 1; i++)
                    {
                        byte[] data = new byte[ConstantParam.udpMTU];
                        uint index = packageIndex * maxSumOfIndex + i;
                        uint pkgIndex = (uint)indexOfPkgStart + index;
                        FillPackageHead(data, pkgIndex, (byte)fileIndex, numberOfIndex, index);
                        ms.Read(data, packageHeadSize, ConstantParam.udpMTU - packageHeadSize);
                        udpServer.PostPlayData(data);

                        //添加到缓存用于补报
                        backDataCache.Add(pkgIndex, data);
                        indexOfPkg++;
                    }

                    uint indexOfUidOfFileMax = packageIndex * maxSumOfIndex + maxNumberOfIndex - 1;
                    uint indexOfPkgMax = (uint)indexOfPkgStart + indexOfUidOfFileMax;
                    byte[] dataMax = new byte[ms.Length - ms.Position + packageHeadSize];
                    FillPackageHead(dataMax, indexOfPkgMax, (byte)fileIndex, numberOfIndex, indexOfUidOfFileMax);
                    ms.Read(dataMax, packageHeadSize, (int)(ms.Length - ms.Position));

                    udpServer.PostPlayData(dataMax);

                    //添加到缓存用于补报
                    backDataCache.Add(indexOfPkgMax, dataMax);
                    indexOfPkg++;
                }
            }
        }

        /// <summary>
        /// 处理补报请求
        ///     使用独立线程提高响应速度
        /// </summary>
        void ProcessFixReq()
        {
            // Alternates between a gather pass, which pauses and then swaps pending requests into
            // fixListForSend, and a send pass, which resends everything in it once.
            bool everySwitch = false;

            while (isStarted)
            {
                if (everySwitch)
                {
                    // With nothing to send, the switch is flipped here because continue skips the
                    // flip at the bottom; both paths lead to a gather pass next.
                    if (fixListForSend.Count <= 0)
                    {
                        everySwitch = !everySwitch;
                        Thread.Sleep(3);
                        continue;
                    }
                    fixListForSend.Foreach((index, value) =>
                    {
                        // Looks up the cached packet by its packet number; a null or empty result
                        // sends nothing.
                        byte[] reSendData = backDataCache[index];
                        if (reSendData != null && reSendData.Length != 0)
                        {
                            // Resend ids are mirrored from the top of the uint range: packet 0
                            // resends as 4294967295 and packet 5 as 4294967290.
                            uint udpIndex = uint.MaxValue - index;
                            udpServer.PostFixData(udpIndex, reSendData);
                        }
                        return true;
                    });
                }
                else
                {
                    //拥塞控制
                    Thread.Sleep(IntervalOfProcessFixReq);
                    // During the pause, requests pile up in fixListForGather; the send list is
                    // then rebuilt from them, so each gathered batch is resent in a single send
                    // pass.
                    fixListForSend.Clear();

                    IList<uint> ilst = fixListForGather.ValueList;
                    if (ilst != null)
                    {
                        foreach (var item in ilst)
                        {
                            fixListForSend.Add(item, item);
                        }
                    }
                    fixListForGather.Clear();
                }
                everySwitch = !everySwitch;
            }
        }

        /// <summary>
        /// 收到补报请求的回调
        /// </summary>
        /// <param name="reqData"></param>
        void OnFixRequestRecieved(byte[] reqData)
        {
            ResolveFixReqData(reqData);
        }

        /// <summary>
        /// 组装数据包头
        /// </summary>
        /// <param name="data"></param>
        /// <param name="index"></param>
        /// <param name="sum"></param>
        void FillPackageHead(byte[] data, uint index, byte uid, uint sum, uint indexOfUid)
        {
            // Header layout, little-endian: bytes 0-3 packet number, 4 file index, 5-8 packets in
            // the file, 9-12 position in the file. Example: packet number 258 becomes 02 01 00 00.
            data[0] = (byte)index;
            data[1] = (byte)(index >> 8);
            data[2] = (byte)(index >> 16);
            data[3] = (byte)(index >> 24);

            data[4] = uid;

            data[5] = (byte)sum;
            data[6] = (byte)(sum >> 8);
            data[7] = (byte)(sum >> 16);
            data[8] = (byte)(sum >> 24);

            data[9] = (byte)indexOfUid;
            data[10] = (byte)(indexOfUid >> 8);
            data[11] = (byte)(indexOfUid >> 16);
            data[12] = (byte)(indexOfUid >> 24);
        }

        /// <summary>
        /// 解析补报请求
        /// </summary>
        /// <param name="data"></param>
        private void ResolveFixReqData(byte[] data)
        {
            // Requests that arrive after Stop are ignored.
            if (!isStarted)
            {
                return;
            }
            // Request layout: a 4-byte little-endian count N followed by N 4-byte packet numbers,
            // so a buffer of 4 bytes or fewer holds no packet number.
            if (data == null || data.Length <= 4)
            {
                return;
            }

            int numberOfItem = data[0] + (data[1] << 8) + (data[2] << 16) + (data[3] << 24);
            // The length must be exactly (N + 1) * 4, e.g. 12 bytes for N = 2; the long cast keeps
            // the product from overflowing int for a large N.
            if (data.Length != ((long)numberOfItem + 1) * 4)//检查数据总体结构
            {
                return;
            }

            for (int i = 1; i <= numberOfItem; i++)
            {
                uint index = (uint)(data[i * 4] + (data[i * 4 + 1] << 8) + (data[i * 4 + 2] << 16) + (data[i * 4 + 3] << 24));
                if (!fixListForSend.IsExsit(index))//发送队列中如果有这个报文则不添加了,这样处理有一定风险，发送队列可能从中间断掉导致卡死。
                //暂时用于课堂系统，是课堂系统项目的组成部分，用于低延时同步大型窗口数据，如高延时场景可增加逻辑
                {
                    // Key and value are both the packet number; ProcessFixReq copies only the
                    // values into the send list.
                    fixListForGather.Add(index, index);
                }
            }
        }

        /// <summary>
        /// Next sequential packet number; shared by the sequential overloads and reset to 0 by
        /// Stop.
        /// </summary>
        uint indexOfPkg = 0;

        /// <summary>
        /// Next file index for the sequential overloads; as a byte it fills the header's single
        /// file-index byte directly.
        /// </summary>
        byte indexOfFile = 0;

        /// <summary>
        /// Read by the resend loop and by every entry point; set only by Start and Stop.
        /// </summary>
        bool isStarted = false;
    }
}
