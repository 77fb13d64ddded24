/*
 * Opens a UDP socket or a TCP listener on a system-chosen port of the host address in use, falling
 * back to all addresses when that address does not parse. The bound endpoint is in LocalEndPoint
 * as soon as the constructor returns. For UDP, a background thread raises ReceiveData once per
 * datagram. For TCP, each accepted connection is read on a pool thread until the peer closes, and
 * then raised once, so handlers may run concurrently. Dispose sets the flag and closes the socket,
 * which makes the blocking calls throw and ends the loops.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using BelraTro.MireRa.Communication.Data.Command;

namespace MireRa.NetTask
{
    /// <summary>
    /// 数据接收事件参数
    /// </summary>
    public class DataReceiveEventArgs : EventArgs
    {
        public DataReceiveEventArgs(byte[] data, IPEndPoint remoteEndPoint)
        {
            Data = data;
            RemoteEndPoint = remoteEndPoint;
        }

        public byte[] Data { get; private set; }

        public IPEndPoint RemoteEndPoint { get; private set; }
    }

    /// <summary>
    /// 数据接收者：在本机地址的空闲端口上接收终端发来的数据（端口经指令告诉终端）。
    /// UDP：每个数据报一份数据；其他协议走 TCP：每个连接从建立到关闭收到的全部字节为一份数据。
    /// </summary>
    public class DataReceiver : IDisposable
    {
        private readonly CommandProtocolType protocolType;
        private readonly int receiveBufferSize;
        private UdpClient udpClient;
        private TcpListener tcpListener;
        private bool disposed;

        /// <summary>
        /// Buffer sizes are applied only when positive, and receiveBufferSize also sets the TCP
        /// copy buffer. A backlog of zero or less falls back to 100.
        /// </summary>
        public DataReceiver(CommandProtocolType protocolType, int receiveBufferSize = 0, int sendBufferSize = 0, int backlog = 100)
        {
            this.protocolType = protocolType;
            this.receiveBufferSize = receiveBufferSize;
            IPAddress hostAddress;
            if (!IPAddress.TryParse(GlobalNetworkParameter.HostIpInUse, out hostAddress))
                hostAddress = IPAddress.Any;
            if (protocolType == CommandProtocolType.UDP)
            {
                udpClient = new UdpClient(new IPEndPoint(hostAddress, 0));
                if (receiveBufferSize > 0)
                    udpClient.Client.ReceiveBufferSize = receiveBufferSize;
                if (sendBufferSize > 0)
                    udpClient.Client.SendBufferSize = sendBufferSize;
                LocalEndPoint = (IPEndPoint)udpClient.Client.LocalEndPoint;
                // The socket is passed as the thread argument, so the loop keeps its reference
                // after Dispose sets the field to null.
                new Thread(UdpReceiveLoop) { IsBackground = true, Name = "DataReceiver" }.Start(udpClient);
            }
            else
            {
                tcpListener = new TcpListener(hostAddress, 0);
                tcpListener.Start(backlog > 0 ? backlog : 100);
                LocalEndPoint = (IPEndPoint)tcpListener.LocalEndpoint;
                new Thread(TcpAcceptLoop) { IsBackground = true, Name = "DataReceiver" }.Start(tcpListener);
            }
        }

        /// <summary>
        /// 收到一份数据
        /// </summary>
        public event EventHandler<DataReceiveEventArgs> ReceiveData;

        public IPEndPoint LocalEndPoint { get; private set; }

        public CommandProtocolType ProtocolType
        {
            get { return protocolType; }
        }

        private void OnReceiveData(byte[] data, IPEndPoint remote)
        {
            var handler = ReceiveData;
            // The disposed check drops data that arrives after Dispose has started.
            if (handler != null && !disposed)
                handler(this, new DataReceiveEventArgs(data, remote));
        }

        private void UdpReceiveLoop(object state)
        {
            var client = (UdpClient)state;
            while (!disposed)
            {
                IPEndPoint remote = null;
                try
                {
                    OnReceiveData(client.Receive(ref remote), remote);
                }
                catch (SocketException)
                {
                    // An ordinary socket error is skipped and receiving continues. After Dispose,
                    // the error comes from closing the socket and ends the loop.
                    if (disposed)
                        return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (Exception ex)
                {
                    Logger.Log.Error("DataReceiver:", ex);
                }
            }
        }

        private void TcpAcceptLoop(object state)
        {
            var listener = (TcpListener)state;
            while (!disposed)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    // Any accept failure, including the one caused by Stop in Dispose, ends
                    // accepting permanently.
                    return;
                }
                ThreadPool.QueueUserWorkItem(ReadConnection, client);
            }
        }

        private void ReadConnection(object state)
        {
            using (var client = (TcpClient)state)
            {
                try
                {
                    var remote = (IPEndPoint)client.Client.RemoteEndPoint;
                    using (var stream = client.GetStream())
                    using (var data = new MemoryStream())
                    {
                        // CopyTo reads until the peer shuts down its sending side, so a sender
                        // that keeps the connection open never raises the event. The default
                        // buffer is 81920 bytes.
                        stream.CopyTo(data, receiveBufferSize > 0 ? receiveBufferSize : 81920);
                        OnReceiveData(data.ToArray(), remote);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log.Error("DataReceiver:", ex);
                }
            }
        }

        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            if (udpClient != null)
            {
                udpClient.Close();
                udpClient = null;
            }
            if (tcpListener != null)
            {
                tcpListener.Stop();
                tcpListener = null;
            }
        }
    }
}
