/*
 * Receives UDP multicast datagrams on one port and raises MulticastDataReceived for each non-empty
 * one. Start binds a UdpClient to the port and joins the group on the chosen local interfaces or
 * the default one. It then runs a background thread that blocks in Receive and forwards each
 * datagram with its sender. Stop clears the run flag, leaves the group and closes the client,
 * which makes the blocked Receive fail so the thread rechecks the flag and ends.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace MireRa.NetTask
{
    /// <summary>
    /// 基于UDP的组播数据接收者
    /// </summary>
    public class UdpMulticastReceiver
    {
        private string multicastIp = string.Empty;
        private ushort multicastPort;
        private UdpClient udpReceiveClient;
        public UdpClient UdpReceiveClient
        {
            get
            {
                return udpReceiveClient;
            }
        }
        /// <summary>
        /// A non-positive value, such as the default -1, leaves the socket's default receive buffer
        /// size.
        /// </summary>
        private int udpReceiveBufferSize = -1;

        private bool isStartReceive;
        /// <summary>
        /// The interface addresses the group was joined on; Start replaces it only when it joins
        /// per interface.
        /// </summary>
        public List<IPAddress> MulticastIPAddressList = new List<IPAddress>();
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="multicastIp">组播IP</param>
        /// <param name="multicastPort">组播端口</param>
        /// <param name="receiveBufferSize">接收缓冲区大小</param>
        public UdpMulticastReceiver(string multicastIp, ushort multicastPort, int receiveBufferSize = -1)
        {
            this.multicastIp = multicastIp;
            this.multicastPort = multicastPort;
            this.udpReceiveBufferSize = receiveBufferSize;
        }
        /// <summary>
        /// 开始接收组播数据
        /// </summary>
        /// <param name="isAllNetCard">是否在所有网卡上以组播模式接收</param>
        /// <param name="startIpAddressesList">指定加入组播的网卡IP列表</param>
        /// <returns>操作结果</returns>
        public bool Start(bool isAllNetCard = false, List<IPAddress> startIpAddressesList = null)
        {
            // Returns false when already receiving or when socket setup throws; true is returned
            // only after the thread starts.
            if (isStartReceive)
            {
                return false;
            }

            if (udpReceiveClient == null)
            {
                try
                {
                    // Binds to multicastPort on all local addresses; a port already in use makes
                    // this throw, and Start returns false.
                    udpReceiveClient = new UdpClient(multicastPort);
                    if (udpReceiveBufferSize > 0)
                    {
                        udpReceiveClient.Client.ReceiveBufferSize = udpReceiveBufferSize;
                    }

                    // 在所有指定网卡上加入组播
                    if (isAllNetCard || (startIpAddressesList != null && startIpAddressesList.Count > 0))
                    {
                        // An explicit list takes precedence. With isAllNetCard and no list, the
                        // first IPv4 address of every IPv4 adapter that is up is used, and each is
                        // joined separately.
                        MulticastIPAddressList = startIpAddressesList != null ? startIpAddressesList : GetAllIPAddress();
                        MulticastIPAddressList.ForEach(a => { udpReceiveClient.JoinMulticastGroup(IPAddress.Parse(multicastIp), a); });
                    }
                    else
                    {
                        // Without an interface argument, the system picks the interface for the
                        // join.
                        udpReceiveClient.JoinMulticastGroup(IPAddress.Parse(multicastIp));
                    }
                }
                catch
                {
                    return false;
                }
            }

            isStartReceive = true;
            Thread tickThread = new Thread(
                new ThreadStart(() =>
                {
                    IPEndPoint remotePoint = null;
                    while (isStartReceive)
                    {
                        if (udpReceiveClient != null)
                        {
                            // Errors in Receive, including the one raised when Stop closes the
                            // socket, are swallowed, and the loop rechecks isStartReceive.
                            try
                            {
                                byte[] data = udpReceiveClient.Receive(ref remotePoint);
                                OnMulticastDataReceived(data, remotePoint);
                            }
                            catch
                            {
                            }
                        }
                    }
                }));
            tickThread.IsBackground = true;
            tickThread.Start();
            return true;
        }
        /// <summary>
        /// 停止接收组播数据
        /// </summary>
        public void Stop()
        {

            if (!isStartReceive)
            {
                return;
            }

            isStartReceive = false;
            if (udpReceiveClient != null)
            {
                try
                {
                    // Leaves the group by its address only; a failure is ignored so that Close
                    // still runs.
                    udpReceiveClient.DropMulticastGroup(IPAddress.Parse(multicastIp));
                }
                catch
                {
                }
                try
                {
                    udpReceiveClient.Close();
                }
                catch
                {
                }
                // Cleared so that the next Start creates and joins a new client.
                udpReceiveClient = null;
            }
        }
        /// <summary>
        /// 接收到组播数据
        /// </summary>
        public event Action<byte[], IPEndPoint> MulticastDataReceived;
        protected void OnMulticastDataReceived(byte[] data, IPEndPoint senderPoint)
        {
            // Empty datagrams, and datagrams with no subscriber, are dropped; handlers run on the
            // receive thread.
            if (data != null && data.Length > 0 && MulticastDataReceived != null)
            {
                MulticastDataReceived(data, senderPoint);
            }
        }
        /// <summary>
        /// 获取本机所有已启用且支持IPv4的网卡的IPv4地址
        /// </summary>
        /// <returns>所有可用网卡的IP地址列表</returns>
        private List<IPAddress> GetAllIPAddress()
        {
            // Takes the first IPv4 unicast address of each adapter that is up and supports IPv4;
            // adapters without such an address are skipped.
            List<IPAddress> li = new List<IPAddress>();

            try
            {
                System.Net.NetworkInformation.NetworkInterface[] adapters = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
                foreach (System.Net.NetworkInformation.NetworkInterface adapter in adapters)
                {
                    if (adapter.Supports(System.Net.NetworkInformation.NetworkInterfaceComponent.IPv4)
                        && adapter.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up)
                    {
                        System.Net.NetworkInformation.UnicastIPAddressInformationCollection uniCastIpInfos = adapter.GetIPProperties().UnicastAddresses;

                        IPAddress ip = null;
                        foreach (var unicastIPInfo in uniCastIpInfos)
                        {
                            if (unicastIPInfo.Address.AddressFamily == AddressFamily.InterNetwork)
                            {
                                ip = unicastIPInfo.Address;
                                break;
                            }
                        }
                        if (ip != null)
                        {
                            li.Add(ip);
                        }
                    }
                }
                return li;
            }
            catch
            {
                // If enumeration fails, the list holds only IPAddress.Any.
                return new List<IPAddress> { IPAddress.Any };
            }
        }
    }
}
