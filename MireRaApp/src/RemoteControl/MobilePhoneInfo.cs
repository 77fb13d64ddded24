using Newtonsoft.Json;

namespace MireRa.RemoteControl
{
    /// <summary>
    /// 移动终端机器信息
    /// </summary>
    public class MobilePhoneInfo
    {
        /// <summary>
        /// 机器型号
        /// </summary>
        [JsonProperty("model")]
        public string Model { get; set; }
    }
}
