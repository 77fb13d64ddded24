/*
 * Reads the resId the server returns for an uploaded attachment.
 */
using Newtonsoft.Json;

namespace MireRa.Models.Homework
{
    /// <summary>
    /// 上传附件后服务器返回的资源
    /// </summary>
    internal sealed class ResourceInfo
    {
        [JsonProperty("resId")]
        public string ID { get; set; }
    }
}
