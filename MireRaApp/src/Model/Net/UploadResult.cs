using Newtonsoft.Json;

namespace MireRa.Model.Net
{
    /// <summary>
    /// 上传结果
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class UploadResult
    {
        /// <summary>
        /// 资源Id
        /// </summary>
        [JsonProperty("resourceId")]
        public string Id { get; set; }


        /// <summary>
        /// MD5
        /// </summary>
        [JsonProperty("md5")]
        public string MD5 { get; set; }


        /// <summary>
        /// 资源名称
        /// </summary>
        [JsonProperty("resourceName")]
        public string Name { get; set; }

    }
}
