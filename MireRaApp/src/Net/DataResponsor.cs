/*
 * Two small servers on the host address in use. DataResponsor listens on a system-chosen TCP port.
 * For each connection, on a pool thread, it gets bytes from DataRequested, can XOR-encrypt them,
 * writes them and closes the connection. A missing handler or null data closes the connection
 * without writing. ClassInfoUnicastResponsor joins a multicast group on a shared UDP port and
 * answers every datagram, whatever it contains, with GetTeacherHeartbeatInfo's bytes sent back to
 * the sender.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using BelraTro.MireRa.Communication.Toolkit.Encrypt;

namespace MireRa.NetTask.RequestResponse
{
    /// <summary>
    /// 数据响应器：在本机地址的空闲 TCP 端口上等待终端连接，向每个连接写出 DataRequested 给出的数据（可选 EnXOR 加密）后关闭。
    /// </summary>
    public class DataResponsor : IDisposable
    {
        private TcpListener listener;

        public DataResponsor(int backlog)
        {
            IPAddress hostAddress;
            if (!IPAddress.TryParse(GlobalNetworkParameter.HostIpInUse, out hostAddress))
                hostAddress = IPAddress.Any;
            listener = new TcpListener(hostAddress, 0);
            // LocalIPEndPoint is read after Start because the port is assigned only when the
            // listener binds.
            listener.Start(backlog);
            LocalIPEndPoint = (IPEndPoint)listener.LocalEndpoint;
            new Thread(AcceptLoop) { IsBackground = true, Name = "DataResponsor" }.Start(listener);
        }

        /// <summary>
        /// 取要响应的数据
        /// </summary>
        public event Func<byte[]> DataRequested;

        public bool IsEnableEnXOREncrypt { get; set; }

        public IPEndPoint LocalIPEndPoint { get; private set; }

        private void AcceptLoop(object state)
        {
            var tcpListener = (TcpListener)state;
            while (true)
            {
                TcpClient client;
                try
                {
                    client = tcpListener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(Respond, client);
            }
        }

        private void Respond(object state)
        {
            using (var client = (TcpClient)state)
            {
                try
                {
                    var handler = DataRequested;
                    // The handler is called once per connection and can run on several pool
                    // threads at the same time.
                    byte[] data = handler == null ? null : handler();
                    if (data == null)
                        return;
                    if (IsEnableEnXOREncrypt)
                        data = EnXOREncryptAndDecryptHelper.Encrypt(data);
                    // The using block closes the connection right after the write. No length
                    // prefix is sent, so the end of the stream marks the end of the data.
                    client.GetStream().Write(data, 0, data.Length);
                }
                catch (Exception ex)
                {
                    Logger.Log.Error("DataResponsor:", ex);
                }
            }
        }

        public void Dispose()
        {
            if (listener != null)
            {
                listener.Stop();
                listener = null;
            }
        }
    }

    /// <summary>
    /// 课堂信息单播响应器：加入组播地址，向每个发来请求的终端（如手机）单播回教师心跳信息。
    /// </summary>
    public class ClassInfoUnicastResponsor : IDisposable
    {
        private UdpClient udpClient;

        public ClassInfoUnicastResponsor(string groupIp, ushort groupPort)
        {
            IPAddress hostAddress;
            if (!IPAddress.TryParse(GlobalNetworkParameter.HostIpInUse, out hostAddress))
                hostAddress = IPAddress.Any;
            udpClient = new UdpClient();
            // ReuseAddress must be set before Bind, so several sockets on this machine can bind
            // the same group port.
            udpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            udpClient.Client.Bind(new IPEndPoint(IPAddress.Any, groupPort));
            // Joining on hostAddress chooses the local interface that receives the group traffic;
            // IPAddress.Any leaves that choice to the system.
            udpClient.JoinMulticastGroup(IPAddress.Parse(groupIp), hostAddress);
            new Thread(ReceiveLoop) { IsBackground = true, Name = "ClassInfoUnicastResponsor" }.Start(udpClient);
        }

        /// <summary>
        /// 取教师心跳信息
        /// </summary>
        public event Func<byte[]> GetTeacherHeartbeatInfo;

        private void ReceiveLoop(object state)
        {
            var client = (UdpClient)state;
            while (true)
            {
                IPEndPoint remote = null;
                try
                {
                    // The handler is called again for each request, so every reply carries the
                    // heartbeat as it is at that moment.
                    client.Receive(ref remote);
                    var handler = GetTeacherHeartbeatInfo;
                    byte[] info = handler == null ? null : handler();
                    if (info != null)
                        client.Send(info, info.Length, remote);
                }
                catch (SocketException)
                {
                    // Other socket errors are skipped and receiving continues. A null Client is
                    // taken as a closed client and ends the loop.
                    if (client.Client == null)
                        return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
            }
        }

        public void Dispose()
        {
            if (udpClient != null)
            {
                udpClient.Close();
                udpClient = null;
            }
        }
    }
}
