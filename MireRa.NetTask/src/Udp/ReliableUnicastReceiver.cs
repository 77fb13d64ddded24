/*
 * Receives blocks sent by ReliableUnicastSender, acknowledges each subpackage it can parse, and
 * delivers each block once it is whole. RecvTimer_Elapsed reads one datagram per tick, acks it,
 * and files its payload under a per-endpoint ClientReceiveBlockDataBuffer keyed by the endpoint's
 * string form. MonitorTimer_Elapsed scans those buffers, moves finished blocks to the completed-id
 * list and raises DataReceived. Both timers work on the same buffers, and Dispose stops both
 * timers and closes the socket.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace MireRa.NetTask.Udp
{
    /// <summary>
    /// 可靠单投UDP接收端（注：发送端必须对应为：<see cref="ReliableUnicastSender"/>）
    /// </summary>
    public class ReliableUnicastReceiver : IDisposable
    {
        #region properties
        private UdpClient udpReceiver;
        /// <summary>
        /// Keyed by the sender endpoint's address-and-port string, so two sockets on one host get
        /// separate buffers; the capacity comes from maxClients.
        /// </summary>
        private MultiSortedList<string, ClientReceiveBlockDataBuffer> receiveBuffer;
        private uint recvBufferCapacityOfBlockData;
        private SingleThreadTimer recvTimer;
        private SingleThreadTimer monitorTimer;
        #endregion
        public IPEndPoint LocalEndPoint
        {
            get
            {
                try
                {
                    // Returns null when the socket is gone, for example after Dispose has set
                    // udpReceiver to null.
                    return udpReceiver.Client.LocalEndPoint as IPEndPoint;
                }
                catch
                {
                    return null;
                }
            }
        }
        public ReliableUnicastReceiver(uint maxClients = 1024, uint recvBufferCapacityOfBlockData = 100)
        {
            this.recvBufferCapacityOfBlockData = recvBufferCapacityOfBlockData;
            udpReceiver = NetClientHelper.CreateUdpClient(IPAddress.Any.ToString());
            receiveBuffer = new MultiSortedList<string, ClientReceiveBlockDataBuffer>(maxClients);

            this.recvTimer = new SingleThreadTimer();
            this.recvTimer.Interval = 5;
            this.recvTimer.Elapsed += new Action(RecvTimer_Elapsed);
            this.recvTimer.Start();

            this.monitorTimer = new SingleThreadTimer();
            this.monitorTimer.Interval = 5;
            this.monitorTimer.Elapsed += new Action(MonitorTimer_Elapsed);
            this.monitorTimer.Start();
        }

        #region 计时器

        private void MonitorTimer_Elapsed()
        {
            // Keys are copied to a list so the loop walks a snapshot while the receive timer may
            // be adding endpoints or blocks.
            List<string> ipEndPointStrList = receiveBuffer.KeyList.ToList();
            if (ipEndPointStrList == null || ipEndPointStrList.Count < 1)
            {
                return;
            }
            foreach (string epStr in ipEndPointStrList)
            {
                ClientReceiveBlockDataBuffer clientReceiveBuffer = receiveBuffer[epStr];
                if (clientReceiveBuffer != null)
                {
                    List<ulong> blockIdList = clientReceiveBuffer.ReceiveBuffer.KeyList.ToList();
                    if (blockIdList != null && blockIdList.Count > 0)
                    {
                        foreach (var blockId in blockIdList)
                        {
                            DatagramPackageInfo packageInfo = clientReceiveBuffer.ReceiveBuffer[blockId];
                            if (packageInfo != null && packageInfo.IsCompletePackage)//表明数据包已完成
                            {
                                // Recording the id as completed means RecvTimer_Elapsed still acks
                                // later retransmissions of this block but no longer stores them.
                                clientReceiveBuffer.HasReceivedBlockIdList.Add(blockId, blockId);
                                clientReceiveBuffer.ReceiveBuffer.Remove(blockId);
                                OnDataReceived(packageInfo.PackageContent, packageInfo.SourceAddr);
                            }
                        }
                    }
                }
            }
        }
        private void RecvTimer_Elapsed()
        {
            if (udpReceiver != null)
            {
                try
                {
                    IPEndPoint remoteEP = null;
                    // Receive blocks until a datagram arrives and fills remoteEP with its sender;
                    // any socket error, including the one raised once Dispose closes the socket,
                    // is swallowed by the catch below.
                    byte[] recvData = udpReceiver.Receive(ref remoteEP);
                    if (remoteEP != null && recvData != null && recvData.Length > 0)
                    {
                        //1.先判断客户端是否已经在数据信息缓冲区中
                        if (!receiveBuffer.IsExsit(remoteEP.ToString()))
                        {
                            // The first datagram from an endpoint creates its buffer, sized by
                            // recvBufferCapacityOfBlockData.
                            receiveBuffer.Add(remoteEP.ToString(), new ClientReceiveBlockDataBuffer(recvBufferCapacityOfBlockData, remoteEP));
                        }
                        ClientReceiveBlockDataBuffer blockDataBuffer = receiveBuffer[remoteEP.ToString()];
                        if (blockDataBuffer != null)
                        {
                            ulong blockId = 0;
                            uint sumOfSubpackage = 0;
                            uint indexOfSubpackage = 0;
                            byte[] dataContent = null;
                            //1.解析数据包
                            if (DatagramPackageInfo.ResolveSubpackage(recvData, ref blockId, ref sumOfSubpackage, ref indexOfSubpackage, ref dataContent))
                            {
                                //2.1发送收到包的确认数据
                                byte[] ackData = DatagramPackageInfo.CreateAckData(blockId, indexOfSubpackage);
                                // The ack goes out even for duplicates and for completed blocks,
                                // because the sender keeps resending a subpackage until an ack for
                                // it arrives, and an earlier ack may have been lost.
                                udpReceiver.Send(ackData, ackData.Length, remoteEP);
                                //判断数据包是否需要提交到处理的
                                if (!blockDataBuffer.HasReceivedBlockIdList.IsExsit(blockId))
                                {
                                    if (!blockDataBuffer.ReceiveBuffer.IsExsit(blockId))
                                    {
                                        // The first subpackage seen for a block fixes its expected
                                        // count and source endpoint; AddSubpackage keeps later
                                        // subpackages only if they match both.
                                        blockDataBuffer.ReceiveBuffer.Add(blockId, new DatagramPackageInfo(blockId, sumOfSubpackage, remoteEP));
                                    }
                                    DatagramPackageInfo packageInfo = blockDataBuffer.ReceiveBuffer[blockId];
                                    if (packageInfo != null && !packageInfo.IsCompletePackage)//表示包没有完成可以进行标记
                                    {
                                        packageInfo.AddSubpackage(recvData, remoteEP);
                                    }
                                }

                            }
                        }
                    }
                }
                catch
                {

                }
            }
        }

        #endregion


        public void Dispose()
        {
            if (recvTimer != null)
            {
                // Unsubscribing, stopping and clearing each timer, together with the null checks,
                // make a second call to Dispose do nothing.
                recvTimer.Elapsed -= new Action(RecvTimer_Elapsed);
                this.recvTimer.Stop();
                this.recvTimer = null;
            }
            if (monitorTimer != null)
            {
                monitorTimer.Elapsed -= new Action(MonitorTimer_Elapsed);
                this.monitorTimer.Stop();
                this.monitorTimer = null;
            }
            if (udpReceiver != null)
            {
                try
                {
                    udpReceiver.Close();
                }
                catch
                {

                }
                udpReceiver = null;
            }
        }
        /// <summary>
        /// 阻塞数据处理事件
        /// </summary>
        public event Action<byte[], IPEndPoint> DataReceived;
        protected void OnDataReceived(byte[] data, IPEndPoint remoteEp)
        {
            Action<byte[], IPEndPoint> handlers = DataReceived;
            // Null or empty data and a null endpoint raise nothing, which is how the empty content
            // of a zero-count block gets dropped.
            if (handlers != null && data != null && data.Length > 0 && remoteEp != null)
            {
                // Each handler runs in its own thread-pool work item with its exceptions
                // swallowed, so a slow or failing handler does not block the monitor timer or the
                // other handlers, and the order of delivery between blocks is not guaranteed.
                foreach (Action<byte[], IPEndPoint> item in handlers.GetInvocationList())
                {
                    Action<byte[], IPEndPoint> handler = item;
                    ThreadPool.QueueUserWorkItem(_ => { try { handler(data, remoteEp); } catch { } });
                }
            }
        }
    }
}
