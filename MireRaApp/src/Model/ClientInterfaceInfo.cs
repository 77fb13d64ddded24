/*
 * Holds client platform settings as seven string properties, each mapped to a JSON key through
 * JsonProperty, so Newtonsoft.Json reads and writes them under those keys rather than the C#
 * names. For example, AAM_url travels as "aam_url", and SecretType travels as "sercretType",
 * spelled that way, so payloads must use that exact key. A key absent from the JSON leaves its
 * property null, since nothing here sets defaults or validates values.
 */
using Newtonsoft.Json;
using System;

namespace MireRa.Model
{
    /// <summary>
    /// Serializable enables runtime serialization of the whole object and is independent of the
    /// JSON key mapping below.
    /// </summary>
    [Serializable]
    public class ClientInterfaceInfo
    {
        /// <summary>
        /// 标准版资源访问路径
        /// </summary>
        [JsonProperty("workspaceUrl")]
        public string WorkspaceUrl { get; set; }

        /// <summary>
        /// 白板切换到标准版资源访问路径
        /// </summary>
        [JsonProperty("userlogodomain")]
        public string Userlogodomain { get; set; }

        /// <summary>
        /// 平台编码
        /// </summary>
        [JsonProperty("platformCode")]
        public string PlatformCode { get; set; }

        /// <summary>
        /// 平台更新时间
        /// </summary>
        [JsonProperty("updateTime")]
        public string UpdateTime { get; set; }

        /// <summary>
        /// 教学资源基础地址
        /// </summary>
        [JsonProperty("aam_url")]
        public string AAM_url { get; set; }

        /// <summary>
        /// 平台分类
        /// </summary>
        [JsonProperty("platformResTag")]
        public string PlatformResTag { get; set; }

        /// <summary>
        /// 加密方法
        /// </summary>
        [JsonProperty("sercretType")]
        public string SecretType { get; set; }
    }
}
