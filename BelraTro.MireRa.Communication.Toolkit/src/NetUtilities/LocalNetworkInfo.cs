/*
 * Holds one adapter's data as filled by LocalNetworkExtendHelper. NicID and MacAddress are
 * lower-case without braces or separators, the address fields hold the first WMI value, and SSID
 * is set only for matched WLAN adapters.
 */
namespace BelraTro.MireRa.Communication.Toolkit.NetUtilities
{
    /// <summary>
    /// 网卡相关信息
    /// </summary>
    public class LocalNetworkInfo
    {
        //NetworkInterface类中也有相关属性，但通过NetworkInterface类中的属性获取WiFi类型网卡相关信息时存在获取不全的问题，还是使用原本自定义的通过System.Management和WlanAPI获取
        public string NicID { get; set; }

        public string NicName { get; set; }

        /// <summary>
        /// Every instance returned by GetAllNetworkInfoByIpv4 has a non-blank IPv4.
        /// </summary>
        public string IPv4 { get; set; }

        public string IPSubnet { get; set; }

        public string DefaultIPGateway { get; set; }

        public string MacAddress { get; set; }

        public string SSID { get; set; }

        /// <summary>
        /// 原始的网卡描述
        /// </summary>
        public string NicDesc { get; set; }
    }
}
