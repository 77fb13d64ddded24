/*
 * Collects IPv4 details per network adapter by merging three sources under one lock.
 * NetworkInterface supplies adapters that are Up, support IPv4 and have a non-zero MAC, keyed by a
 * normalized id. The WLAN client then adds an SSID to adapters whose GUID matches. WMI
 * Win32_NetworkAdapterConfiguration fills in IP, subnet and gateway by matching MAC and
 * description. Adapters still lacking an IPv4 are dropped. GetAllIpsWithv4 skips the first two
 * sources and reads WMI alone, returning one IPv4 per adapter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using BelraTro.MireRa.Communication.Toolkit.NetUtilities.Wlan;

namespace BelraTro.MireRa.Communication.Toolkit.NetUtilities
{
    /// <summary>
    /// 获取本地网络状态工具类,扩展
    /// </summary>
    public static class LocalNetworkExtendHelper
    {
        /// <summary>
        /// One lock is shared by both public methods, so a WMI enumeration in one never overlaps
        /// the other.
        /// </summary>
        private static object innerSynlock = new object();
        /// <summary>
        /// An all-zero MAC is compared in normalized form, with no separators and lower case, as
        /// produced at the normalization step below.
        /// </summary>
        private const string InvalidMacIPv4 = "000000000000";

        /// <summary>
        /// 获取本机所有网卡详细信息
        /// </summary>
        /// <returns></returns>
        public static List<LocalNetworkInfo> GetAllNetworkInfoByIpv4()
        {
            lock (innerSynlock)
            {
                Dictionary<string, LocalNetworkInfo> localNetInfoDict = new Dictionary<string, LocalNetworkInfo>();

                //初步填充网卡信息
                NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
                if (networkInterfaces != null)
                {
                    foreach (NetworkInterface netInterface in networkInterfaces)
                    {
                        // Only adapters that are Up and support IPv4 get a dictionary entry. Later
                        // steps only enrich or remove entries and never add new ones.
                        if (netInterface.Supports(NetworkInterfaceComponent.IPv4)
                            && netInterface.Speed >= 0  //这里原本是大于0，实验环境中为0，去掉此约束
                            && netInterface.OperationalStatus == OperationalStatus.Up)
                        {
                            //判断对应的Mac Address信息
                            PhysicalAddress phyAddressObj = netInterface.GetPhysicalAddress();
                            if (phyAddressObj != null && !string.IsNullOrWhiteSpace(phyAddressObj.ToString()))
                            {
                                //获取物理地址
                                var macAddress = phyAddressObj.ToString();
                                // The MAC is normalized by stripping '-' and ':' and lower-casing.
                                // WMI reports MACs colon-separated, so both sides must share this
                                // form for the later match to succeed.
                                string macAddressStr = macAddress.Replace("-", string.Empty).Replace(":", string.Empty).ToLower();
                                if (string.Equals(InvalidMacIPv4, macAddressStr) || string.IsNullOrWhiteSpace(netInterface.Id))
                                {
                                    continue;
                                }
                                // The id is normalized by removing braces and lower-casing, e.g.
                                // "{ABCD-12}" becomes "abcd-12". WLAN GUID keys get the same
                                // treatment below so the two can be looked up against each other.
                                var id = netInterface.Id.Replace("{", string.Empty).Replace("}", string.Empty).ToLower();
                                // The indexer assignment means a repeated id overwrites the
                                // earlier entry instead of throwing.
                                localNetInfoDict[id] = new LocalNetworkInfo()
                                {
                                    NicID = id,
                                    NicName = netInterface.Name,
                                    NicDesc = netInterface.Description,
                                    MacAddress = macAddressStr
                                };
                            }
                        }
                    }
                }

                //获取所有WiFi网卡是否连接信息
                Dictionary<string, string> wifiInfos = WlanClient.GetAllConnectedSsidInfo();
                // SSIDs are only attached to adapters already in the dictionary. WLAN entries with
                // no matching adapter are ignored.
                if (wifiInfos != null)
                {
                    foreach (var item in wifiInfos)
                    {
                        //由于NetInterface类的Id属性返回的数据经过了一次格式化，这里也需要
                        var guid = item.Key.Replace("{", string.Empty).Replace("}", string.Empty).ToLower();
                        if (localNetInfoDict.ContainsKey(guid))
                        {
                            localNetInfoDict[guid].SSID = item.Value;
                        }
                    }
                }

                //获取每块网卡配置的IP，子网掩码，网关等相关信息
                using (ManagementObjectSearcher mos = new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapterConfiguration WHERE IPEnabled = 'TRUE'"))
                {
                    // Only IP-enabled configurations are returned, so adapters without IP
                    // configuration never receive addresses and are removed at the end.
                    using (ManagementObjectCollection objCollection = mos.Get())
                    {
                        if (objCollection != null)
                        {
                            foreach (ManagementObject mo in objCollection)
                            {
                                try
                                {
                                    var macAddress = (string)mo["MACAddress"];
                                    if (string.IsNullOrWhiteSpace(macAddress)) continue;
                                    var macAddressStr = macAddress.Replace("-", string.Empty).Replace(":", string.Empty).ToLower();
                                    if (string.IsNullOrWhiteSpace(macAddressStr)) continue;

                                    //都满足时,得到对应的网卡信息
                                    var nicInfos = localNetInfoDict.Values.Where(nicInfo => macAddressStr.Equals(nicInfo.MacAddress)
                                     && string.Equals((string)mo["Description"], nicInfo.NicDesc)).ToList();
                                    // A configuration applies to every adapter whose normalized
                                    // MAC and exact description both match. An empty match list
                                    // simply leaves the loop body without effect.
                                    if (nicInfos != null)
                                    {
                                        // Only element 0 of each WMI array is taken. An absent or
                                        // empty array leaves the corresponding property unset
                                        // rather than clearing an earlier value.
                                        string[] ipV4Addrs = (string[])mo["IPAddress"];//网卡对应的ipv4 地址的列表
                                        string[] ipSubnets = (string[])mo["IPSubnet"];//网卡对应的子网掩码
                                        string[] ipGateways = (string[])mo["DefaultIPGateway"];//网卡对应的网关地址    

                                        foreach (var item in nicInfos)
                                        {
                                            if (ipV4Addrs != null && ipV4Addrs.Length >= 1)
                                            {
                                                item.IPv4 = ipV4Addrs[0];
                                            }
                                            if (ipSubnets != null && ipSubnets.Length >= 1)
                                            {
                                                item.IPSubnet = ipSubnets[0];
                                            }
                                            if (ipGateways != null && ipGateways.Length >= 1)
                                            {
                                                item.DefaultIPGateway = ipGateways[0];
                                            }
                                        }
                                    }
                                }
                                finally
                                {
                                    // The finally block runs even when a continue above skips the
                                    // adapter, so every enumerated ManagementObject is disposed.
                                    mo.Dispose();
                                }
                            }
                        }
                    }
                }

                //最终验证
                List<string> removeCandidates = new List<string>();
                // Keys are gathered first because removing from a Dictionary while enumerating it
                // would throw. The removal happens in the second loop.
                foreach (var item in localNetInfoDict)
                {
                    if (item.Value == null || string.IsNullOrWhiteSpace(item.Value.IPv4))
                    {
                        removeCandidates.Add(item.Key);
                    }
                }
                foreach (var item in removeCandidates)
                {
                    localNetInfoDict.Remove(item);
                }
                // The result can be empty, but every returned entry has a non-blank IPv4.
                return localNetInfoDict.Values.ToList();
            }
        }


        /// <summary>
        /// 获取所有可用的内网ip
        /// </summary>
        /// <returns></returns>
        public static List<string> GetAllIpsWithv4()
        {
            lock (innerSynlock)
            {
                // I can't call here LocalNetworkHelper.TryGetLocalIpAddressEx() method directlly,there would be caused a StackOverFlow Exception,because we have called from the caller before
                var tempAllIps = new Dictionary<string, string>();
                // This is the same IP-enabled WMI query as in GetAllNetworkInfoByIpv4, but no
                // NetworkInterface or WLAN data is consulted.
                using (ManagementObjectSearcher mos = new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapterConfiguration WHERE IPEnabled = 'TRUE'"))
                {
                    using (ManagementObjectCollection objCollection = mos.Get())
                    {
                        if (objCollection != null)
                        {
                            foreach (ManagementObject mo in objCollection)
                            {
                                try
                                {
                                    //验证Mac地址，必须能够获取到
                                    var macAddress = (string)mo["MACAddress"];
                                    // Configurations without a MAC address are skipped before
                                    // their IPs are read.
                                    if (string.IsNullOrWhiteSpace(macAddress))
                                    {
                                        continue;
                                    }
                                    var macAddressStr = macAddress.Replace("-", string.Empty).Replace(":", string.Empty).ToLower();
                                    if (string.IsNullOrWhiteSpace(macAddressStr))
                                    {
                                        continue;
                                    }

                                    //获取网卡配置的IP
                                    string[] ipAddrs = (string[])mo["IPAddress"];
                                    if (ipAddrs != null && ipAddrs.Length > 0)
                                    {
                                        foreach (string ipAddr in ipAddrs)
                                        {
                                            //验证Ip地址合法性
                                            IPAddress ipObj = null;
                                            // TryParse drops malformed entries, and the check
                                            // below skips non-IPv4 ones. Callers can therefore
                                            // parse the returned strings without failing.
                                            if (IPAddress.TryParse(ipAddr, out ipObj))
                                            {
                                                //判断IP地址是否可用
                                                if (ipObj.AddressFamily == AddressFamily.InterNetwork)
                                                {
                                                    tempAllIps[ipAddr] = ipAddr;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                                finally
                                {
                                    mo.Dispose();
                                }
                            }
                        }
                    }
                }
                // The list is empty when no adapter has a usable IPv4. It is never null.
                return tempAllIps.Keys.ToList();
            }
        }
    }
}
