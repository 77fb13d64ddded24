/*
 * Finds free local TCP and UDP ports by asking the operating system, through IPGlobalProperties,
 * which ports are listening or are bound by active TCP connections. It then scans upward from 8000
 * and takes the first ports missing from that snapshot. The private Get* methods each build a
 * de-duplicated list under searchPortSynInnerLock. GetTcpPortsInUse joins the listener list and
 * the connection list. The TryGet* searches and the IsTcpPortInUse / IsUdpPortInUse checks take a
 * fresh snapshot on every call, so a port reported free can still be taken by the time the caller
 * binds it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;

namespace BelraTro.MireRa.Communication.Toolkit.Net
{
    /// <summary>
    /// 端口辅助类
    /// </summary>
    internal static class PortHelper
    {
        #region 获取系统端口

        /// <summary>
        /// Lower bound of every scan. Ports below 8000 are never returned, even when they are free.
        /// </summary>
        private const ushort AVAILABLE_MIN_PORT = 8000;  // 可用端口起始值

        /// <summary>
        /// Equal to ushort.MaxValue, the highest port number.
        /// </summary>
        private const ushort AVAILABLE_MAX_PORT = 65535; // 可用端口最大值

        /// <summary>
        /// Serializes the three snapshot queries. Each query builds its own local list, so no field
        /// is shared between them.
        /// </summary>
        private static object searchPortSynInnerLock = new object();

        // 从操作系统获取正在侦听的TCP端口
        private static List<ushort> GetTcpPortsInListen()
        {
            // Collects the ports of all TCP listeners the system reports, on any local address.
            lock (searchPortSynInnerLock)
            {
                List<ushort> tcpPortList = new List<ushort>();
                IPGlobalProperties properties = IPGlobalProperties.GetIPGlobalProperties();
                if (properties != null)
                {
                    IPEndPoint[] tcpConnInfoArray = properties.GetActiveTcpListeners();
                    if (tcpConnInfoArray != null)
                    {
                        foreach (IPEndPoint tcpListenPoint in tcpConnInfoArray)
                        {
                            // IPEndPoint.Port is an int between 0 and 65535, so the cast to ushort
                            // keeps the value.
                            ushort port = (ushort)tcpListenPoint.Port;
                            // Duplicates are dropped here. For example, port 80 listened on for
                            // both IPv4 and IPv6 is kept once.
                            if (!tcpPortList.Contains(port))
                                tcpPortList.Add(port);
                        }
                    }
                }
                return tcpPortList;
            }
        }

        // 从操作系统获取正在侦听的UDP端口
        private static List<ushort> GetUdpPortsInListen()
        {
            lock (searchPortSynInnerLock)
            {
                List<ushort> udpPortList = new List<ushort>();
                IPGlobalProperties properties = IPGlobalProperties.GetIPGlobalProperties();
                if (properties != null)
                {
                    IPEndPoint[] udpPointArray = properties.GetActiveUdpListeners();
                    if (udpPointArray != null)
                    {
                        foreach (IPEndPoint udpPoint in udpPointArray)
                        {
                            ushort port = (ushort)udpPoint.Port;
                            if (!udpPortList.Contains(port))
                                udpPortList.Add(port);
                        }
                    }
                }
                return udpPortList;
            }
        }

        // 从操作系统获取被进程绑定本地的TCP连接的本地端口号
        private static List<ushort> GetTcpPortsInConnectBindToLocal()
        {
            lock (searchPortSynInnerLock)
            {
                List<ushort> tcpPortList = new List<ushort>();
                IPGlobalProperties properties = IPGlobalProperties.GetIPGlobalProperties();
                if (properties != null)
                {
                    // Connections are reported with their state, such as Established or TimeWait,
                    // and their local ports are counted whatever the state.
                    TcpConnectionInformation[] tcpConnInfoArray = properties.GetActiveTcpConnections();
                    if (tcpConnInfoArray != null)
                    {
                        foreach (TcpConnectionInformation tcpConn in tcpConnInfoArray)
                        {
                            if (tcpConn.LocalEndPoint != null)
                            {
                                ushort port = (ushort)tcpConn.LocalEndPoint.Port;
                                if (!tcpPortList.Contains(port))
                                    tcpPortList.Add(port);
                            }
                        }
                    }
                }
                return tcpPortList;
            }
        }

        // 获取操作系统进程正在使用的TCP端口列表(包括侦听连接与已建立的连接)
        internal static List<ushort> GetTcpPortsInUse()
        {
            // The listener and connection lists are appended without de-duplication. A listening
            // port that also has accepted connections appears twice, which does not change any
            // Contains result.
            List<ushort> tcpPortList = new List<ushort>();

            var tcpPortListListen = GetTcpPortsInListen();
            if (tcpPortListListen != null)
                tcpPortList.AddRange(tcpPortListListen);

            var tcpPortListConnect = GetTcpPortsInConnectBindToLocal();
            if (tcpPortListConnect != null)
                tcpPortList.AddRange(tcpPortListConnect);

            return tcpPortList;
        }

        // 获取操作系统进程正在使用的UDP端口列表(包括侦听连接)
        internal static List<ushort> GetUdpPortsInUse()
        {
            // UDP has no connection state, so only UDP endpoints reported as listeners count as in
            // use.
            return GetUdpPortsInListen();
        }

        #endregion

        #region 获取可用端口

        /// <summary>
        /// 从操作系统搜索一个可用端口
        /// </summary>
        /// <returns></returns>
        internal static bool TryGetAvailableTcpPort(out ushort availablePort)
        {
            // Assigned first because an out parameter must be set on every path. A value of 0
            // means no port was found.
            availablePort = 0;
            ushort[] availablePorts = null;
            // Delegates to the batch search with a count of 1 and takes the single port it
            // returns.
            var result = TryGetAvailableTcpPort(1, out availablePorts);
            if (result)
                availablePort = availablePorts[0];
            return result;
        }

        /// <summary>
        /// 从操作系统搜索指定数量可用TCP端口
        /// </summary>
        /// <param name="count">可用端口数量</param>
        /// <param name="availablePorts">可用端口集合</param>
        /// <returns>是否成功找到足够数量的可用端口</returns>
        internal static bool TryGetAvailableTcpPort(int count, out ushort[] availablePorts)
        {
            // One snapshot is taken before the scan. Ports opened while the scan runs are not
            // seen.
            var tcpPortsInUse = GetTcpPortsInUse();

            bool result = false;
            List<ushort> portList = new List<ushort>();
            // Walks 8000, 8001 and so on, collecting each port not in use and counting down. For
            // example, count 2 with 8000 in use returns [8001, 8002] and true.
            for (ushort port = AVAILABLE_MIN_PORT; port <= AVAILABLE_MAX_PORT; ++port)
            {
                if (tcpPortsInUse == null || !tcpPortsInUse.Contains(port))
                {
                    portList.Add(port);
                    --count;
                    // The test comes after the first add, so a count of 0 or below still returns
                    // one port with true.
                    if (count <= 0)
                    {
                        result = true;
                        break;
                    }
                }
            }
            // ToArray copies the list, so the caller owns the returned array.
            availablePorts = portList.ToArray();
            return result;
        }

        /// <summary>
        /// 从操作系统搜索一个可用UDP端口
        /// </summary>
        /// <returns></returns>
        internal static bool TryGetAvailableUdpPort(out ushort availablePort)
        {
            availablePort = 0;
            ushort[] availablePorts = null;
            // Delegates to the batch search with a count of 1 and takes the single port it
            // returns.
            var result = TryGetAvailableUdpPort(1, out availablePorts);
            if (result)
                availablePort = availablePorts[0];
            return result;
        }

        /// <summary>
        /// 从操作系统搜索指定数量可用UDP端口
        /// </summary>
        /// <param name="count">可用端口数量</param>
        /// <param name="availablePorts">可用端口集合</param>
        /// <returns>是否成功找到足够数量的可用端口</returns>
        internal static bool TryGetAvailableUdpPort(int count, out ushort[] availablePorts)
        {
            var udpPortsInUse = GetUdpPortsInUse();

            bool result = false;
            List<ushort> portList = new List<ushort>();
            // Same scan as the TCP search, but checked only against bound UDP endpoints.
            for (ushort port = AVAILABLE_MIN_PORT; port <= AVAILABLE_MAX_PORT; ++port)
            {
                if (udpPortsInUse == null || !udpPortsInUse.Contains(port))
                {
                    portList.Add(port);
                    --count;
                    if (count <= 0)
                    {
                        result = true;
                        break;
                    }
                }
            }
            availablePorts = portList.ToArray();
            return result;
        }

        #endregion

        #region 判断端口是否被进程使用

        internal static bool IsTcpPortInUse(ushort tcpPort)
        {
            var tcpPortsInUse = GetTcpPortsInUse();

            // Looks the port up in a new snapshot of TCP listeners and connection endpoints, so
            // the answer can change between two calls.
            if (tcpPortsInUse != null && tcpPortsInUse.Contains(tcpPort))
                return true;
            return false;
        }

        internal static bool IsUdpPortInUse(ushort udpPort)
        {
            var udpPortsInUse = GetUdpPortsInUse();
            // Checked against a new snapshot of UDP listeners only.
            if (udpPortsInUse != null && udpPortsInUse.Contains(udpPort))
                return true;
            return false;
        }

        #endregion
    }
}
