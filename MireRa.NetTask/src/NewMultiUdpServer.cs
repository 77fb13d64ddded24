/*
 * Multicasts large blocks in subpackages and resends lost subpackages that clients report. Posted
 * byte arrays or files go to a BlockDataSendBuffer, and a 3-period timer multicasts segments from
 * it, one per block or one overall depending on BlockDataSendMode. Clients send loss reports to
 * recvRetransportClient; these are parsed on the thread pool and stored in a
 * BlockRetransRequestBuffer. Every 50 interval, retransResponseTimer looks up the lost subpackages
 * and queues them for multicast or unicast resending, each queue drained by its own timer. Block
 * IDs in pauseSendBlockIdList are skipped both when sending and when accepting loss reports.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace MireRa.NetTask
{
    public class NewMultiUdpServer : IDisposable
    {
        private MMTimer multicastSendTimer = null;
        private IPEndPoint multicastTargetEp = null;
        private UdpClient multicastClient = null;
        /// <summary>
        /// Longest loss report accepted: 8 bytes of block ID plus (108 - 8) / 4 = 25 subpackage
        /// IDs.
        /// </summary>
        public const ushort MaxSizeOfRetransportDatagram = 108;
        /// <summary>
        /// Passed to the send buffer when a block is pushed, so a change applies only to blocks
        /// posted afterwards.
        /// </summary>
        private uint sizeOfSubpackage = 1450;
        public uint SizeOfSubpackage
        {
            get { return sizeOfSubpackage; }
            set { sizeOfSubpackage = value; }
        }

        public ushort MaxOfBlockDataInSendBuffer { get; private set; }

        private ushort responseTargetPort;
        private IPEndPoint multicastResponseTargetEp = null;
        private UdpClient multicastResponseClient = null;
        private MMTimer multicastResponseSendTimer = null;
        private UdpClient unicastResponseClient = null;
        private MMTimer unicastResponseSendTimer = null;
        private UdpClient recvRetransportClient = null;
        private SingleThreadTimer retransportProcessTimer = null;
        private BlockDataSendMode blockDataSendMode = BlockDataSendMode.SerialMode;
        /// <summary>
        /// The multicast, repeat and unicast response queues are each built with 500 as the
        /// constructor argument.
        /// </summary>
        private MultiQueue<MulticastResponseData> multicastResponseDataQueue = new MultiQueue<MulticastResponseData>(500);
        private MultiQueue<MulticastResponseData> repeatMulticastResponseDataQueue = new MultiQueue<MulticastResponseData>(500);
        private MultiQueue<UnicastRetransDataInfo> unicastResponseDataSet = new MultiQueue<UnicastRetransDataInfo>(500);

        /// <summary>
        /// The port clients must send loss reports to. It returns 0 if the socket is null or its
        /// endpoint cannot be read.
        /// </summary>
        public ushort RecvRetransRequestPort
        {
            get
            {
                int recvPort = 0;
                if (this.recvRetransportClient != null)
                {
                    try
                    {
                        recvPort = (this.recvRetransportClient.Client.LocalEndPoint as IPEndPoint).Port;
                    }
                    catch
                    {

                    }
                }
                return (ushort)recvPort;
            }
        }

        public BlockDataSendMode BlockDataSendMode
        {
            get { return blockDataSendMode; }
            set { blockDataSendMode = value; }
        }

        /// <summary>
        /// Passed to the request buffer's GetRequest on every response pass.
        /// </summary>
        public uint CountOfClientsInCritical { get; private set; }

        private BlockDataSendBuffer sendDataBuffer = null;
        private BlockRetransRequestBuffer clientRetransRequestBuffer = null;
        private SingleThreadTimer retransResponseTimer = null;

        private bool isDisposed = false;

        private object rootInnerSynlock = new object();

        /// <summary>
        /// Tick counts in milliseconds. RetransResponseTimer_Elapsed compares them with
        /// Environment.TickCount to run its 400 and 800 resets; int subtraction keeps the
        /// difference right across the counter's wrap.
        /// </summary>
        private int resetResponseHistoryStartTime = Environment.TickCount;
        private int resetRequestCacheStartTime = Environment.TickCount;
        /// <summary>
        /// Low half of every block ID and raised after each post. It is not synchronized, so
        /// posting from several threads at once can reuse a number.
        /// </summary>
        private uint sequenceNumberOfBlock = 0;
        private MultiSortedList<ulong, ulong> pauseSendBlockIdList = new MultiSortedList<ulong, ulong>();

        /// <summary>
        /// IPAddress.Parse throws on a malformed IP. The buffers are created before any timer
        /// starts, so the first callbacks already find them.
        /// </summary>
        public NewMultiUdpServer(string multicastTargetIp, ushort multicastTargetPort, string multicastResponseTargetIp, ushort responseTargetPort, string hostIp, uint countOfClientsInCritical = 0, ushort maxOfBlockDataInSendBuffer = 1)
        {
            MaxOfBlockDataInSendBuffer = maxOfBlockDataInSendBuffer;
            CountOfClientsInCritical = countOfClientsInCritical;
            this.sendDataBuffer = new BlockDataSendBuffer(maxOfBlockDataInSendBuffer);
            this.clientRetransRequestBuffer = new BlockRetransRequestBuffer();

            //铺设组播
            this.multicastTargetEp = new IPEndPoint(IPAddress.Parse(multicastTargetIp), multicastTargetPort);
            this.multicastClient = NetClientHelper.CreateUdpClient(hostIp);
            this.multicastClient.MulticastLoopback = false;
            this.multicastClient.JoinMulticastGroup(this.multicastTargetEp.Address);

            this.multicastSendTimer = new MMTimer(3, WinMMWin32ApiWrapper.TimedTaskTriggerType.Periodic);
            this.multicastSendTimer.Elapsed += MulticastSendTimer_Elapsed;
            this.multicastSendTimer.Start();

            this.multicastResponseTargetEp = new IPEndPoint(IPAddress.Parse(multicastResponseTargetIp), responseTargetPort);
            this.multicastResponseClient = NetClientHelper.CreateUdpClient(hostIp);
            this.multicastResponseClient.MulticastLoopback = false;
            this.multicastResponseClient.JoinMulticastGroup(this.multicastResponseTargetEp.Address);

            this.multicastResponseSendTimer = new MMTimer(3, WinMMWin32ApiWrapper.TimedTaskTriggerType.Periodic);
            this.multicastResponseSendTimer.Elapsed += MulticastResponseSendTimer_Elapsed;
            this.multicastResponseSendTimer.Start();

            this.responseTargetPort = responseTargetPort;
            this.unicastResponseClient = NetClientHelper.CreateUdpClient(IPAddress.Any.ToString());
            this.unicastResponseSendTimer = new MMTimer(3, WinMMWin32ApiWrapper.TimedTaskTriggerType.Periodic);
            this.unicastResponseSendTimer.Elapsed += UnicastResponseSendTimer_Elapsed;
            this.unicastResponseSendTimer.Start();

            this.recvRetransportClient = NetClientHelper.CreateUdpClient(IPAddress.Any.ToString());
            this.retransportProcessTimer = new SingleThreadTimer();
            // Interval 0: RetransportProcessTimer_Elapsed blocks in Receive, so the pace comes
            // from arriving reports rather than from the timer.
            this.retransportProcessTimer.Interval = 0;
            this.retransportProcessTimer.Elapsed += RetransportProcessTimer_Elapsed;
            this.retransportProcessTimer.Start();

            this.retransResponseTimer = new SingleThreadTimer();
            this.retransResponseTimer.Interval = 50;
            this.retransResponseTimer.Elapsed += RetransResponseTimer_Elapsed;
            this.retransResponseTimer.Start();
        }

        /// <summary>
        /// Runs once under rootInnerSynlock; a second call returns at once. Closing
        /// recvRetransportClient makes a pending Receive throw, so the receive callback returns.
        /// The send buffer and request buffer are left as they are.
        /// </summary>
        public void Dispose()
        {
            lock (this.rootInnerSynlock)
            {
                if (this.isDisposed)
                {
                    return;
                }
                if (this.multicastClient != null)
                {
                    try
                    {
                        this.multicastClient.DropMulticastGroup(this.multicastTargetEp.Address);
                    }
                    catch
                    {

                    }
                    try
                    {
                        this.multicastClient.Close();
                    }
                    catch
                    {
                    }
                    this.multicastClient = null;
                }
                if (this.multicastSendTimer != null)
                {
                    this.multicastSendTimer.Elapsed -= MulticastSendTimer_Elapsed;
                    this.multicastSendTimer.Dispose();
                    this.multicastSendTimer = null;
                }


                if (this.recvRetransportClient != null)
                {
                    try
                    {
                        this.recvRetransportClient.Close();
                    }
                    catch
                    {
                    }
                    this.recvRetransportClient = null;
                }
                if (this.retransportProcessTimer != null)
                {
                    this.retransportProcessTimer.Elapsed -= RetransportProcessTimer_Elapsed;
                    this.retransportProcessTimer.Stop();
                    this.retransportProcessTimer = null;
                }

                if (this.multicastResponseSendTimer != null)
                {
                    this.multicastResponseSendTimer.Elapsed -= MulticastResponseSendTimer_Elapsed;
                    this.multicastResponseSendTimer.Dispose();
                    this.multicastResponseSendTimer = null;
                }
                if (this.multicastResponseClient != null)
                {
                    try
                    {
                        this.multicastResponseClient.DropMulticastGroup(this.multicastResponseTargetEp.Address);
                    }
                    catch
                    {

                    }
                    try
                    {
                        this.multicastResponseClient.Close();
                    }
                    catch
                    {
                    }
                    this.multicastResponseClient = null;
                }

                if (this.unicastResponseSendTimer != null)
                {
                    this.unicastResponseSendTimer.Elapsed -= UnicastResponseSendTimer_Elapsed;
                    this.unicastResponseSendTimer.Dispose();
                    this.unicastResponseSendTimer = null;
                }
                if (this.unicastResponseClient != null)
                {
                    try
                    {
                        this.unicastResponseClient.Close();
                    }
                    catch
                    {
                    }
                    this.unicastResponseClient = null;
                }

                if (this.retransResponseTimer != null)
                {
                    this.retransResponseTimer.Elapsed -= RetransResponseTimer_Elapsed;
                    this.retransResponseTimer.Stop();
                    this.retransResponseTimer = null;
                }

                isDisposed = true;
            }
        }

        /// <summary>
        /// A loss report is an 8-byte block ID at offset 0 followed by 4-byte subpackage IDs, read
        /// with BitConverter's machine byte order. Parsing is handed to the thread pool so this
        /// callback can go back to Receive quickly.
        /// </summary>
        private void RetransportProcessTimer_Elapsed()
        {
            if (this.recvRetransportClient != null)
            {
                IPEndPoint remoteEp = null;
                byte[] retransportInfo = null;
                try
                {
                    retransportInfo = this.recvRetransportClient.Receive(ref remoteEp);
                }
                catch
                {
                    return;
                }

                ThreadPool.QueueUserWorkItem(o =>
                {
                    if (remoteEp == null || retransportInfo == null || retransportInfo.Length == 0)
                    {
                        return;
                    }
                    // Valid lengths run from 12 to 108, which is 1 to 25 IDs.
                    if (retransportInfo.Length < 12 || retransportInfo.Length > MaxSizeOfRetransportDatagram)
                    {
                        return;
                    }
                    ulong blockID = BitConverter.ToUInt64(retransportInfo, 0);
                    if (pauseSendBlockIdList.IsExsit(blockID))
                    {
                        return;
                    }
                    // A 20-byte report gives (20 - 8) / 4 = 3 IDs at offsets 8, 12 and 16. A
                    // 14-byte report gives 1 ID, and its last 2 bytes are ignored.
                    uint lostCount = (uint)((retransportInfo.Length - 8) / 4);
                    List<uint> lostSubIds = new List<uint>();
                    for (int i = 0; i < lostCount; i++)
                    {
                        uint lostSubId = BitConverter.ToUInt32(retransportInfo, 8 + i * 4);
                        lostSubIds.Add(lostSubId);
                    }
                    this.clientRetransRequestBuffer.PutRequest(blockID, lostSubIds, remoteEp);
                });
            }
        }

        /// <summary>
        /// Parallel mode takes one segment from every unpaused block per tick, so blocks share the
        /// rate. Serial mode takes one segment per tick, and the buffer chooses it with the paused
        /// IDs passed in.
        /// </summary>
        private void MulticastSendTimer_Elapsed()
        {
            List<byte[]> dataList = new List<byte[]>();
            if (this.BlockDataSendMode == BlockDataSendMode.ParallelMode)
            {
                this.sendDataBuffer.Foreach(blockData =>
                {
                    if (blockData != null && !pauseSendBlockIdList.IsExsit(blockData.BlockID))
                    {
                        dataList.Add(blockData.ReadNextSegment());
                    }
                    // Returning true tells Foreach to keep visiting blocks.
                    return true;
                });
            }
            else if (this.BlockDataSendMode == BlockDataSendMode.SerialMode)
            {
                dataList.Add(this.sendDataBuffer.ReadNextSegmentInWhole(pauseSendBlockIdList));
            }

            if (this.multicastClient != null)
            {
                foreach (byte[] data in dataList)
                {
                    if (data != null && data.Length > 0)
                    {
                        try
                        {
                            multicastClient.Send(data, data.Length, this.multicastTargetEp);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends at most one queued resend per tick to the response group. A record is dropped if
        /// its Send throws.
        /// </summary>
        private void MulticastResponseSendTimer_Elapsed()
        {
            MulticastResponseData responseDataRecord = null;
            this.multicastResponseDataQueue.TryDequeue(out responseDataRecord);
            if (responseDataRecord != null && responseDataRecord.Data != null && responseDataRecord.Data.Length > 0)
            {
                if (this.multicastResponseClient != null)
                {
                    try
                    {
                        this.multicastResponseClient.Send(responseDataRecord.Data, responseDataRecord.Data.Length, this.multicastResponseTargetEp);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Takes at most one entry per tick and sends the same subpackage to each of its client
        /// endpoints.
        /// </summary>
        private void UnicastResponseSendTimer_Elapsed()
        {
            UnicastRetransDataInfo retransInfo = null;
            if (!this.unicastResponseDataSet.TryDequeue(out retransInfo) || retransInfo == null)
            {
                return;
            }
            if (retransInfo.ClientEPs == null || retransInfo.RetransData == null || retransInfo.RetransData.Length == 0)
            {
                return;
            }
            if (this.unicastResponseClient == null)
            {
                return;
            }
            foreach (IPEndPoint clientEp in retransInfo.ClientEPs)
            {
                try
                {
                    this.unicastResponseClient.Send(retransInfo.RetransData, retransInfo.RetransData.Length, clientEp);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// The request buffer returns pending requests keyed by block and then by subpackage. A
        /// subpackage whose backup data is missing is skipped and left out of responseHistory, so
        /// only subpackages actually queued are reported back through UpdateResponseHistoty.
        /// </summary>
        private void RetransResponseTimer_Elapsed()
        {
            Dictionary<ulong, Dictionary<uint, uint>> responseHistory = new Dictionary<ulong, Dictionary<uint, uint>>();
            var requestDatas = this.clientRetransRequestBuffer.GetRequest(100, this.CountOfClientsInCritical);
            foreach (var requestBlockDataRecord in requestDatas)
            {
                ulong blockId = requestBlockDataRecord.Key;
                var lostSubpackageIds = requestBlockDataRecord.Value;
                if (lostSubpackageIds == null || lostSubpackageIds.Count == 0)
                {
                    continue;
                }
                responseHistory[blockId] = new Dictionary<uint, uint>();
                foreach (var lostSubPkgDic in lostSubpackageIds)
                {
                    uint subPkgId = lostSubPkgDic.Key;
                    var responseTerminalInfo = lostSubPkgDic.Value;
                    if (responseTerminalInfo == null)
                    {
                        continue;
                    }
                    byte[] packetData = null;
                    this.sendDataBuffer.TryGetBackupData(blockId, subPkgId, out packetData);
                    if (packetData == null || packetData.Length == 0)
                    {
                        continue;
                    }
                    responseHistory[blockId][subPkgId] = subPkgId;
                    // Subpackages flagged over the critical count go out once to the response
                    // multicast group instead of once per client. Those flagged for repeat are
                    // also kept for RepeatAddMulticastResponse.
                    if (responseTerminalInfo.ClientsIsOverCritical)
                    {
                        // The key joins the two numbers in decimal, so block 12 with subpackage 3
                        // gives "123".
                        string key = blockId.ToString() + subPkgId.ToString();
                        this.multicastResponseDataQueue.Enqueue(new MulticastResponseData(key, packetData));
                        if (responseTerminalInfo.IsNeedRepeat)
                        {
                            repeatMulticastResponseDataQueue.Enqueue(new MulticastResponseData(key, packetData));
                        }
                    }
                    else if (responseTerminalInfo.ClientIPs != null)
                    {
                        List<IPEndPoint> clientEps = new List<IPEndPoint>();
                        foreach (string clientIp in responseTerminalInfo.ClientIPs)
                        {
                            // Each client gets the resend on responseTargetPort, not on the port
                            // its report came from.
                            IPEndPoint clientEp = new IPEndPoint(IPAddress.Parse(clientIp), responseTargetPort);
                            clientEps.Add(clientEp);
                        }
                        this.unicastResponseDataSet.Enqueue(new UnicastRetransDataInfo(clientEps, packetData));
                    }
                }
            }
            this.clientRetransRequestBuffer.UpdateResponseHistoty(responseHistory);

            // Every 400 ms repeat records are requeued and the response history is reset. Every
            // 800 ms the repeat queue and the request cache are also cleared. Both tests can pass
            // on the same tick.
            if (Environment.TickCount - resetResponseHistoryStartTime >= 400)
            {
                RepeatAddMulticastResponse();
                this.clientRetransRequestBuffer.ResetResponseHistory();
                resetResponseHistoryStartTime = Environment.TickCount;
            }
            if (Environment.TickCount - resetRequestCacheStartTime >= 800)
            {
                RepeatAddMulticastResponse();
                repeatMulticastResponseDataQueue.Clear();
                this.clientRetransRequestBuffer.ResetRequestCache();
                resetRequestCacheStartTime = Environment.TickCount;
            }
        }

        /// <summary>
        /// Each repeat record is queued twice more, so a flagged subpackage is multicast three
        /// times in total. The repeat queue ends up empty.
        /// </summary>
        private void RepeatAddMulticastResponse()
        {
            if (repeatMulticastResponseDataQueue.Count > 0)
            {
                MulticastResponseData responseData = null;
                while (repeatMulticastResponseDataQueue.TryDequeue(out responseData))
                {
                    multicastResponseDataQueue.Enqueue(responseData);
                    multicastResponseDataQueue.Enqueue(responseData);
                }
            }
        }

        /// <summary>
        /// Returns 0 for null or empty data, otherwise the new block's ID, which callers use to
        /// pause, resume, remove or query the block.
        /// </summary>
        public ulong PostBlockData(byte[] blockData)
        {
            if (blockData == null || blockData.Length == 0)
            {
                return 0;
            }
            ulong blockId = CreateBlockId(sequenceNumberOfBlock);
            this.sendDataBuffer.Push(blockId, blockData, sizeOfSubpackage);
            this.sequenceNumberOfBlock += 1;
            return blockId;
        }

        /// <summary>
        /// Returns 0 if the path is blank or the file does not exist when checked. The buffer
        /// receives the path rather than the file's bytes.
        /// </summary>
        public ulong PostFileBlockData(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath))
            {
                return 0;
            }
            ulong blockId = CreateBlockId(sequenceNumberOfBlock);
            this.sendDataBuffer.Push(blockId, filePath, sizeOfSubpackage);
            this.sequenceNumberOfBlock += 1;
            return blockId;
        }

        /// <summary>
        /// Takes the blocks out of the send buffer and drops any pending loss reports for them, so
        /// no further resends are queued for those IDs.
        /// </summary>
        public void ClosureBlockDatas(List<ulong> blockIDs)
        {
            if (blockIDs == null || blockIDs.Count <= 0)
            {
                return;
            }
            if (this.sendDataBuffer != null)
            {
                this.sendDataBuffer.ReadOutBlocks(blockIDs);
            }

            if (this.clientRetransRequestBuffer != null)
            {
                this.clientRetransRequestBuffer.ClearRequest(blockIDs);
            }
        }

        /// <summary>
        /// Bytes 0 to 3 hold the tick count and bytes 4 to 7 the sequence number. On a
        /// little-endian machine, tick 0x1000 with sequence 2 gives 0x0000000200001000.
        /// </summary>
        private ulong CreateBlockId(uint sequenceNumberOfBlock)
        {
            byte[] blockIdTemp = new byte[8];
            Array.Copy(BitConverter.GetBytes((uint)Environment.TickCount), 0, blockIdTemp, 0, 4);
            Array.Copy(BitConverter.GetBytes(sequenceNumberOfBlock), 0, blockIdTemp, 4, 4);
            return BitConverter.ToUInt64(blockIdTemp, 0);
        }

        /// <summary>
        /// Stops both multicast sending and acceptance of loss reports for the block until
        /// ResumeBlockTransfer.
        /// </summary>
        public void PauseBlockTransfer(ulong blockId)
        {
            this.pauseSendBlockIdList.Add(blockId, blockId);
        }

        public void ResumeBlockTransfer(ulong blockId)
        {
            this.pauseSendBlockIdList.Remove(blockId);
        }

        /// <summary>
        /// The ID stays in the paused list after the block is removed, so late loss reports for it
        /// are still ignored.
        /// </summary>
        public void RemoveBlockTransfer(ulong blockId)
        {
            this.pauseSendBlockIdList.Add(blockId, blockId);
            this.sendDataBuffer.Remove(new List<ulong> { blockId });
        }

        /// <summary>
        /// Fraction of the block's segments already sent; 30 of 120 gives 0.25. Returning false
        /// stops Foreach at the match, and an unknown ID returns 0.
        /// </summary>
        public double GetBlockSendRate(ulong blockID)
        {
            double sendRate = 0;
            this.sendDataBuffer.Foreach(data =>
            {
                if (data != null && data.BlockID == blockID)
                {
                    sendRate = (double)data.HasSendSegments / data.SumOfSegments;
                    return false;
                }
                return true;
            });

            return sendRate;
        }

        internal class UnicastRetransDataInfo
        {
            public List<IPEndPoint> ClientEPs { get; private set; }
            public byte[] RetransData { get; private set; }
            public UnicastRetransDataInfo(List<IPEndPoint> clientEps, byte[] retransData)
            {
                ClientEPs = clientEps;
                RetransData = retransData;
            }
        }

        internal class MulticastResponseData
        {
            public string Key { get; private set; }
            public byte[] Data { get; private set; }

            public MulticastResponseData(string key, byte[] data)
            {
                Key = key;
                Data = data;
            }
        }
    }
}
