/*
 * Creates TCP clients, UDP clients, raw sockets and TCP listeners bound to a caller-given local IP
 * address and to a local port picked by PortHelper. PortHelper scans upward from 8000 for the
 * first port the operating system does not report as in use. Every factory holds the shared
 * innerSynLock across both the port search and the object creation, so these run one thread at a
 * time. A bad address string or a failed port search gives null rather than an exception. The
 * exception is the string overload of CreateTcpListener, which parses with IPAddress.Parse.
 */
using System.Net;
using System.Net.Sockets;

using System.Collections.Concurrent;

namespace BelraTro.MireRa.Communication.Toolkit.Net
{
    /// <summary>
    /// 网络连接辅助类
    /// </summary>
    public static class NetClientHelper
    {
        /// <summary>
        /// Shared by every factory below, so one caller's port search and bind cannot run alongside
        /// another's inside this class.
        /// </summary>
        private static object innerSynLock = new object();

        /// <summary>
        /// IP地址转换
        /// </summary>
        private static IPAddress String2IpAddress(string ipStrV4)
        {
            IPAddress localHostIp = null;
            // TryParse returns false for null or malformed text, so callers see null and can stop
            // before any port search.
            if (!IPAddress.TryParse(ipStrV4, out localHostIp))
                return null;
            return localHostIp;
        }

        /// <summary>
        /// 创建TCP连接
        /// </summary>
        /// <returns></returns>
        public static TcpClient CreateTcpClient(string localHostIp)
        {
            lock (innerSynLock)
            {
                IPAddress ipAddress = String2IpAddress(localHostIp);
                if (ipAddress == null)
                    return null;

                ushort port = 0;
                // On failure the port stays 0 and the method returns null instead of binding to an
                // unsearched port.
                if (!PortHelper.TryGetAvailableTcpPort(out port))
                    return null;

                // The TcpClient(IPEndPoint) constructor binds the new socket to this local
                // endpoint. Connecting to a remote host is left to the caller.
                return new TcpClient(new IPEndPoint(ipAddress, port));
            }
        }

        /// <summary>
        /// 创建UDP连接
        /// </summary>
        /// <returns></returns>
        public static UdpClient CreateUdpClient(string localHostIp)
        {
            lock (innerSynLock)
            {
                IPAddress ipAddress = String2IpAddress(localHostIp);
                if (ipAddress == null)
                    return null;

                ushort port = 0;
                if (!PortHelper.TryGetAvailableUdpPort(out port))
                    return null;

                // UdpClient(IPEndPoint) binds to the local endpoint, so the client can receive on
                // the chosen port straight away.
                return new UdpClient(new IPEndPoint(ipAddress, port));
            }
        }

        /// <summary>
        /// 创建通用连接
        /// </summary>
        /// <param name="addressFamily"></param>
        /// <param name="socketType"></param>
        /// <param name="protocolType"></param>
        /// <param name="localAddr"></param>
        /// <returns></returns>
        public static Socket CreateSocket(AddressFamily addressFamily, SocketType socketType, ProtocolType protocolType, IPAddress localAddr)
        {
            lock (innerSynLock)
            {
                IPAddress ipAddress = localAddr;
                // Unlike the TCP and UDP factories, this one takes an already parsed address, so
                // null is the only invalid input checked here.
                if (ipAddress == null)
                    return null;

                ushort port = 0;

                // Only Tcp and Udp have a port search. Any other protocol, such as Icmp, returns
                // null before a socket is created.
                switch (protocolType)
                {
                    case ProtocolType.Tcp:
                        if (!PortHelper.TryGetAvailableTcpPort(out port))
                            return null;
                        break;
                    case ProtocolType.Udp:
                        if (!PortHelper.TryGetAvailableUdpPort(out port))
                            return null;
                        break;
                    default:
                        return null;
                }

                IPEndPoint ipEndPoint = new IPEndPoint(ipAddress, port);
                // addressFamily and socketType are passed through as given. Bind throws if the
                // family does not match the address, for example InterNetworkV6 with an IPv4
                // address.
                Socket socket = new Socket(addressFamily, socketType, protocolType);
                socket.Bind(ipEndPoint);
                return socket;
            }
        }

        /// <summary>
        /// 创建TCP侦听
        /// </summary>
        /// <param name="localAddr"></param>
        /// <returns></returns>
        public static TcpListener CreateTcpListener(IPAddress localAddr)
        {
            lock (innerSynLock)
            {
                // The listener is only constructed, not started. The caller calls Start, and can
                // read the chosen port back from LocalEndpoint.
                IPAddress ipAddress = localAddr;

                ushort port = 0;
                if (!PortHelper.TryGetAvailableTcpPort(out port))
                    return null;

                return new TcpListener(new IPEndPoint(ipAddress, port));
            }
        }

        /// <summary>
        /// 创建TCP侦听
        /// </summary>
        /// <param name="localAddr"></param>
        /// <returns></returns>
        public static TcpListener CreateTcpListener(string localAddr)
        {
            // IPAddress.Parse throws FormatException on malformed text, whereas the string-taking
            // client factories return null.
            return CreateTcpListener(IPAddress.Parse(localAddr));
        }
    }
}
