using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace BelraTro.MireRa.Communication.Toolkit.NetUtilities
{
    /// <summary>
    /// 获取本地网络状态工具类
    /// </summary>
    public static class LocalNetworkHelper
    {
        /// <summary>
        /// A DNS failure returns DnsResolveException with an empty list. A null AddressList leaves
        /// the state at NotAccess.
        /// </summary>
        private static LocalNetworkState TryGetLocalIpAddress(out List<string> iPv4AddressList)
        {
            LocalNetworkState state = LocalNetworkState.NotAccess;
            List<string> iPv4Addresses = new List<string>();
            string localIpv4Address = string.Empty;
            IPAddress[] ipAddressArray = null;
            
            try
            {
                ipAddressArray = Dns.GetHostEntry(Dns.GetHostName()).AddressList;
            }
            catch(Exception)
            {
                iPv4AddressList = iPv4Addresses;
                return LocalNetworkState.DnsResolveException;
            }

            if(ipAddressArray != null)
            {
                List<IPAddress> ipList = new List<IPAddress>();
                foreach(IPAddress ipAddress in ipAddressArray)
                {
                    if (ipAddress != null 
                        && ipAddress.AddressFamily == AddressFamily.InterNetwork
                        && !CheckIpIsBelongToInvalidNetwork(ipAddress)
                        && !IPAddress.IsLoopback(ipAddress))
                    {
                        ipList.Add(ipAddress);
                        iPv4Addresses.Add(ipAddress.ToString());
                    }
                }

                if(ipList.Count <= 0)
                {
                    state = LocalNetworkState.NotAccess;
                }
                else if(ipList.Count > 1)
                {
                    state = LocalNetworkState.Ambiguity;
                }
                else
                {
                    state = LocalNetworkState.Normal;
                }
            }

            iPv4AddressList = iPv4Addresses;
            return state;
        }

        /// <summary>
        /// 获取本地ip信息
        /// </summary>
        /// <returns></returns>
        public static LocalNetworkState TryGetLocalIpAddressEx(out List<string> iPv4AddressList)
        {
            List<string> iPv4Addresses = null;
            LocalNetworkState state = TryGetLocalIpAddress(out iPv4Addresses);
            // The WMI fallback runs only when DNS threw. A DNS lookup that succeeds but yields no
            // usable address returns NotAccess without trying WMI.
            if (state == LocalNetworkState.DnsResolveException)
            {
                iPv4Addresses = LocalNetworkExtendHelper.GetAllIpsWithv4();
                List<string> temp = new List<string>();
                if (iPv4Addresses != null)
                {
                    foreach (var item in iPv4Addresses)
                    {
                        // Parse cannot fail here, because GetAllIpsWithv4 only returns strings
                        // that passed IPAddress.TryParse as IPv4.
                        IPAddress ipAddress = IPAddress.Parse(item);
                        if (CheckIpIsBelongToInvalidNetwork(ipAddress) || IPAddress.IsLoopback(ipAddress))
                        {
                            temp.Add(item);
                        }
                    }
                    // Rejected addresses are removed in a second pass because changing a List
                    // while it is being enumerated throws.
                    foreach (var item in temp)
                    {
                        iPv4Addresses.Remove(item);
                    }
                }

                // The same 0 / 1 / more rule as in TryGetLocalIpAddress is applied to the filtered
                // WMI list.
                if (iPv4Addresses == null || iPv4Addresses.Count <= 0)
                {
                    state = LocalNetworkState.NotAccess;
                }
                else if (iPv4Addresses.Count == 1)
                {
                    state = LocalNetworkState.Normal;
                }
                else
                {
                    state = LocalNetworkState.Ambiguity;
                }
            }

            iPv4AddressList = iPv4Addresses;
            return state;
        }

        /// <summary>
        /// 获取本地ip信息,按网卡:网卡ID(LocalNetworkInfo.NicID) -> 该网卡的IPv4
        /// </summary>
        public static LocalNetworkState TryGetLocalIpAddressEx(out Dictionary<string, string> nicIdIPv4Dict)
        {
            // The dictionary is created before the loop, so the out value is non-null even when no
            // adapter qualifies.
            nicIdIPv4Dict = new Dictionary<string, string>();
            foreach (var info in LocalNetworkExtendHelper.GetAllNetworkInfoByIpv4())
            {
                IPAddress ipAddress;
                // TryParse returning false, including on a null IPv4, silently skips that adapter.
                if (IPAddress.TryParse(info.IPv4, out ipAddress) && !CheckIpIsBelongToInvalidNetwork(ipAddress) && !IPAddress.IsLoopback(ipAddress))
                {
                    nicIdIPv4Dict[info.NicID] = info.IPv4;
                }
            }
            // Counting is per adapter. Two adapters sharing one address therefore yield Ambiguity.
            return nicIdIPv4Dict.Count <= 0 ? LocalNetworkState.NotAccess : (nicIdIPv4Dict.Count == 1 ? LocalNetworkState.Normal : LocalNetworkState.Ambiguity);
        }
        
        /// <summary>
        /// 验证流量系统设计的私有ip地址
        /// 不包含169.254.x.x,环回127.x.x.x
        /// 虽然对于家用路由器都支持192.168.x.x,但是有些场景中，主机会被分配一个VPN虚拟地址，该虚拟地址在169.254.x.x网络
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        private static bool CheckIpIsBelongToPrivateNetwork(IPAddress ip)
        {
            if(ip == null)
            {
                return false;
            }

            string strIp = ip.ToString();
            if(CompareTwoIps(strIp, minAPriIpAddress) >= 0 
             && CompareTwoIps(strIp, maxAPriIpAddress) <= 0)
            {
                return true;
            }

            if (CompareTwoIps(strIp, minBPriIpAddress) >= 0
               && CompareTwoIps(strIp, maxBPriIpAddress) <= 0)
            {
                return true;
            }

            if (CompareTwoIps(strIp, minCPriIpAddress) >= 0
               && CompareTwoIps(strIp, maxCPriIpAddress) <= 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 验证指定的地址是否属于仍未合法分配的网络地址
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        private static bool CheckIpIsBelongToInvalidNetwork(IPAddress ip)
        {
            if (ip == null)
            {
                return true;
            }
            string strIp = ip.ToString();
            if(CompareTwoIps(strIp, invalidIpAddress1Start) >= 0
               && CompareTwoIps(strIp, invalidIpAddress1End) <= 0)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// 对两个IP地址进行比较
        /// </summary>
        /// <param name="ip1">ip地址1</param>
        /// <param name="ip2">ip地址2</param>
        /// <returns>
        /// 1表示ip1大于ip2
        /// 0表示ip1等于ip2
        /// -1表示ip1小于ip2
        /// </returns>
        private static int CompareTwoIps(string ip1, string ip2)
        {
            if(ip1 == null || ip2 == null)
            {
                throw new Exception("请指定合法的标准Ip地址字符串");
            }

            // Splitting into at most 4 parts with empties removed makes inputs like "1..2.3" or
            // IPv6 text fail the length check and throw. A non-numeric part makes int.Parse throw.
            string[] ip1Components = ip1.Split(new string[] { "." }, 4, StringSplitOptions.RemoveEmptyEntries);
            string[] ip2Components = ip2.Split(new string[] { "." }, 4, StringSplitOptions.RemoveEmptyEntries);
            if(ip1Components == null || ip1Components.Length != 4
             || ip2Components == null || ip2Components.Length != 4)
            {
                throw new Exception("请指定合法的标准Ip地址字符串");
            }

            for(int i = 0; i < 4; ++i)
            {
                int ip1ComponentInt = int.Parse(ip1Components[i]);
                int ip2ComponentInt = int.Parse(ip2Components[i]);
                if(ip1ComponentInt > ip2ComponentInt)
                {
                    return 1;
                }
                else if(ip1ComponentInt < ip2ComponentInt)
                {
                    return -1;
                }
            }

            return 0;
        }

        /// <summary>
        /// 获取本地Ip地址
        /// </summary>
        /// <returns>返回本地Ip地址最后一段,如：10.10.10.123返回123</returns>
        public static byte GetLocalIpTail()
        {
            List<string> ips = null;
            // The returned state is ignored. Only the list matters, and with several addresses the
            // first one is used.
            TryGetLocalIpAddressEx(out ips);

            if(ips != null && ips.Count > 0)
            {
                string[] ipSegs = ips[0].Split(new Char[] { '.' });
                byte ipTail = 0;
                if (ipSegs != null && ipSegs.Length != 0 
                    && byte.TryParse(ipSegs[ipSegs.Length - 1], out ipTail))
                {
                    return ipTail;
                }
            }

            //表示本机无法获取Ip地址，返回一个随机数
            return (byte)(new Random()).Next(1, 255);
        }

        #region 静态成员

        private  const string minAPriIpAddress = "10.0.0.0";

        private  const string maxAPriIpAddress = "10.255.255.255";

        private  const string minBPriIpAddress = "172.16.0.0";

        private  const string maxBPriIpAddress = "172.31.255.255";

        private  const string minCPriIpAddress = "192.168.0.0";

        private  const string maxCPriIpAddress = "192.168.255.255";

        /// <summary>
        /// The invalid range is inclusive at both ends and is used only with CompareTwoIps.
        /// </summary>
        private  const string invalidIpAddress1Start = "0.0.0.0";

        private const string invalidIpAddress1End = "3.255.255.255";

        #endregion
    }
}
