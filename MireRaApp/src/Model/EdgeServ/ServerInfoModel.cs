using Newtonsoft.Json;

namespace MireRa.Model.EdgeServ
{
    /// <summary>
    /// 边缘服务器设备信息类
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ServerInfoModel
    {
        /// <summary>
        /// ip地址域名
        /// </summary>
        [JsonProperty("ip")]
        public string Ip { get; set; }

        /// <summary>
        /// 设备名称
        /// </summary>
        [JsonProperty("memo")]
        public string Memo { get; set; }

        /// <summary>
        /// 位置信息
        /// </summary>
        [JsonProperty("locationAddress")]
        public string LocationAddress { get; set; }

        /// <summary>
        /// 平台Code
        /// </summary>
        [JsonProperty("platformCode")]
        public string PlatformCode { get; set; }
    }
}
