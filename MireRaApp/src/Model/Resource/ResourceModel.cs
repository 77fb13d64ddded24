/*
 * Holds one entry of the resource list: id, title, file extension and download address, bound to
 * the server's JSON names; ResDownloadUrl maps to downUrl.
 */
using Newtonsoft.Json;

namespace MireRa.Model
{
    /// <summary>
    /// 资源列表中的一项（只读写标了 JsonProperty 的成员）
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ResourceModel
    {
        [JsonProperty("resId")]
        public string ResId { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("fileExt")]
        public string FileExt { get; set; }

        /// <summary>
        /// 资源下载地址
        /// </summary>
        [JsonProperty("downUrl")]
        public string ResDownloadUrl { get; set; }
    }
}
