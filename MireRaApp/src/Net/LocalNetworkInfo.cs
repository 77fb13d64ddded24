using System.Net.NetworkInformation;

namespace MireRa.Net
{
    /// <summary>
    /// Plain holder for one network adapter's settings. Nothing is validated or derived here.
    /// </summary>
    public class LocalNetworkInfo
    {
        /// <summary>
        /// 网卡ID
        /// </summary>
        public string NicID { get; set; }

        /// <summary>
        /// 网卡名称
        /// </summary>
        public string NicName { get; set; }

        /// <summary>
        /// IP地址
        /// </summary>
        public string IPv4 { get; set; }

        /// <summary>
        /// IP子网
        /// </summary>
        public string IPSubnet { get; set; }

        /// <summary>
        /// IP网关
        /// </summary>
        public string DefaultIPGateway { get; set; }

        /// <summary>
        /// Mac地址
        /// </summary>
        public string MacAddress { get; set; }

        /// <summary>
        /// SSID
        /// </summary>
        public string SSID { get; set; }

        /// <summary>
        /// 网卡描述
        /// </summary>
        public string NicDesc { get; set; }

        /// <summary>
        /// 网卡类型
        /// </summary>
        public NetworkInterfaceType NicType { get; set; }

        /// <summary>
        /// 保存 WIFI 加密 Key
        /// </summary>
        public string WifiEncryptKey { get; set; }

        /// <summary>
        /// All string properties start null, and NicType starts at its enum's zero value.
        /// </summary>
        public LocalNetworkInfo()
        { }
    }
}
