using System;
using Newtonsoft.Json;

namespace MireRa.Models.Homework
{
    /// <summary>
    /// <see cref="MireRa.Models.Homework.Example"/>资源。
    /// </summary>
    internal sealed class ExampleAttachment
    {
        /// <summary>
        /// 标识。
        /// <para>json key=resId</para>
        /// </summary>
        [JsonProperty("resId")]
        public string ID { get; private set; }

        /// <summary>
        /// 标题。
        /// <para>json key=title</para>
        /// </summary>
        [JsonProperty("title")]
        public string Name { get; private set; }

        /// <summary>
        /// 预览地址。
        /// <para>json key=previewUrl</para>
        /// </summary>
        [JsonProperty("previewUrl")]
        public Uri PreviewUrl { get; private set; }
    }
}
