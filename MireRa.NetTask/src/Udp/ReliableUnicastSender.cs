/*
 * Sends byte blocks reliably over UDP to a ReliableUnicastReceiver by resending every
 * unacknowledged subpackage on each tick. Send assigns a block id, splits the data into a
 * DatagramSubpackageInfo and queues it in toSendDataBuffer. SendTimer_Elapsed transmits every
 * subpackage still pending, and ReceiveTimer_Elapsed removes a subpackage from its block's list
 * when the matching ack arrives on the same socket.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace MireRa.NetTask.Udp
{
    /// <summary>
    /// 可靠单投UDP发送端（注：接收端必须对应为：<see cref="ReliableUnicastReceiver"/>）
    /// </summary>
    public class ReliableUnicastSender : IDisposable
    {
        #region properties
        private UdpClient udpSender;
        /// <summary>
        /// Keyed by block id; a block whose subpackage list is empty has been fully acknowledged
        /// and sends nothing more.
        /// </summary>
        private MultiSortedList<ulong, DatagramSubpackageInfo> toSendDataBuffer;
        private SingleThreadTimer sendTimer;
        private SingleThreadTimer receiveTimer;
        /// <summary>
        /// Incremented after each queued block and combined with the tick count in CreateBlockId.
        /// </summary>
        private uint sequenceNumberOfBlock;
        #endregion

        public ReliableUnicastSender(uint sendBufferCapacityOfBlockData = 100)
        {
            toSendDataBuffer = new MultiSortedList<ulong, DatagramSubpackageInfo>(sendBufferCapacityOfBlockData);
            udpSender = NetClientHelper.CreateUdpClient(IPAddress.Any.ToString());
            this.receiveTimer = new SingleThreadTimer();
            this.receiveTimer.Interval = 5;//5ms执行一次receiveTimer_Elapsed
            this.receiveTimer.Elapsed += new Action(ReceiveTimer_Elapsed);
            this.receiveTimer.Start();

            this.sendTimer = new SingleThreadTimer();
            this.sendTimer.Interval = 5;//5ms执行一次sendTimer_Elapsed
            this.sendTimer.Elapsed += new Action(SendTimer_Elapsed);
            this.sendTimer.Start();
        }

        /// <summary>
        /// Affects only blocks queued after the change, since Send splits each block once.
        /// </summary>
        public uint SubpackageSize { get { return subpackageSize; } set { subpackageSize = value; } }
        private void ReceiveTimer_Elapsed()
        {
            if (udpSender != null)
            {
                IPEndPoint remoteEP = null;///接收端放置数据的位置
                try
                {
                    //阻塞接收端服务器返回的数据
                    byte[] recvData = udpSender.Receive(ref remoteEP);
                    ulong blockId = 0;
                    uint indexOfSubpackage = 0;
                    // A successful parse gives the block id and index that the receiver confirmed;
                    // removing that index stops SendTimer_Elapsed from resending it.
                    if (DatagramSubpackageInfo.ResolveHeader(recvData, ref blockId, ref indexOfSubpackage))
                    {
                        DatagramSubpackageInfo datagramSubpackage = toSendDataBuffer[blockId];
                        if (datagramSubpackage != null)
                        {
                            datagramSubpackage.ToSendSubpackageList.Remove(indexOfSubpackage);
                        }
                    }
                }
                catch
                {

                }
            }
        }
        /// <summary>
        /// 1450 bytes of payload plus the 16-byte header gives 1466-byte datagrams, within the 1472
        /// bytes of UDP payload that a 1500-byte Ethernet MTU leaves after the IP and UDP headers.
        /// </summary>
        private uint subpackageSize = 1450;
        private void SendTimer_Elapsed()
        {
            // Ids and indices are copied to lists first, so the loops walk snapshots while Send
            // adds blocks and acks remove subpackages.
            List<ulong> blockIdList = toSendDataBuffer.KeyList.ToList();
            foreach (ulong blockId in blockIdList)
            {
                DatagramSubpackageInfo subpackageInfoList = toSendDataBuffer[blockId];
                if (subpackageInfoList != null)
                {
                    List<uint> indexOfPackageList = subpackageInfoList.ToSendSubpackageList.KeyList.ToList();
                    foreach (uint indexOfPackage in indexOfPackageList)
                    {
                        byte[] subpackageData = subpackageInfoList.ToSendSubpackageList[indexOfPackage];
                        if (subpackageData != null && subpackageData.Length > 0 && udpSender != null
                            && subpackageInfoList.TargetAddr != null)
                        {
                            try
                            {
                                // A failed send is swallowed; the subpackage stays pending and is
                                // tried again on the next tick.
                                udpSender.Send(subpackageData, subpackageData.Length, subpackageInfoList.TargetAddr);
                            }
                            catch
                            {

                            }
                        }
                    }
                }
            }
        }
        private object innerSynLock = new object();
        private ulong CreateBlockId(uint sequenceNumberOfBlock)
        {
            byte[] blockId = new byte[8];
            // On a little-endian machine the tick count fills the low 32 bits and the sequence
            // number the high 32 bits: a tick count of 1000 with sequence 2 gives 2 × 2^32 + 1000
            // = 8589935592.
            Buffer.BlockCopy(BitConverter.GetBytes(System.Environment.TickCount), 0, blockId, 0, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(sequenceNumberOfBlock), 0, blockId, 4, 4);
            return BitConverter.ToUInt64(blockId, 0);
        }

        /// <summary>
        /// 发送要给目标的数据
        /// </summary>
        /// <param name="data">数据</param>
        /// <param name="targetAddr">目标Ip</param>
        /// <param name="sendTimeout">超时时间</param>
        public void Send(byte[] data, IPEndPoint targetAddr, int sendTimeout = 0)
        {
            lock (innerSynLock)
            {
                if (data == null || data.Length <= 0 || targetAddr == null)
                {
                    return;
                }
                // Holding innerSynLock across id creation, queuing and the increment gives each
                // call a distinct sequence number.
                ulong blockId = CreateBlockId(sequenceNumberOfBlock);
                toSendDataBuffer.Add(blockId, new DatagramSubpackageInfo(blockId, data, subpackageSize, targetAddr));
                if (sendTimeout > 0)
                {
                    // sendTimeout is in seconds: 3 waits up to 3000 ms, checking in a tight loop,
                    // for every subpackage of this block to be acked; 0 or less returns as soon as
                    // the block is queued.
                    int msTimeout = sendTimeout * 1000;
                    int startTime = Environment.TickCount;
                    while ((Environment.TickCount - startTime) <= msTimeout)
                    {
                        DatagramSubpackageInfo subpackageInfo = toSendDataBuffer[blockId];
                        if (subpackageInfo == null || subpackageInfo.ToSendSubpackageList.Count <= 0)
                        {
                            break;
                        }
                    }
                }

                sequenceNumberOfBlock++;
            }
        }

        public void Dispose()
        {
            if (receiveTimer != null)
            {
                receiveTimer.Elapsed -= new Action(ReceiveTimer_Elapsed);
                this.receiveTimer.Stop();
                this.receiveTimer = null;
            }
            if (sendTimer != null)
            {
                sendTimer.Elapsed -= new Action(SendTimer_Elapsed);
                this.sendTimer.Stop();
                this.sendTimer = null;
            }
            if (udpSender != null)
            {
                try
                {
                    udpSender.Close();
                }
                catch
                {

                }
                udpSender = null;
            }
        }
    }
}
