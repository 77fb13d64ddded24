namespace BelraTro.MireRa.Communication.Data.Command
{
    using Newtonsoft.Json;
    using ProtoBuf;
    /// <summary>
    /// 解码参数信息
    /// </summary>
    [ProtoContract]
    public class DecodeParamInfo : IDecodeParams
    {
        /// <summary>
        /// 像素宽度
        /// <para>如果为W和H同时为0， 则表示不需要处理， 按照原图大小进行解码。</para>
        /// </summary>
        [ProtoMember(1)]
        [JsonProperty("decodeWith")]
        public int DecodeWith { get; set; }
        /// <summary>
        /// 像素高度
        /// <para>如果为W和H同时为0， 则表示不需要处理， 按照原图大小进行解码。 W和H只要有一个不为0， 则需要按照W和H的比例进行缩放。</para>
        /// </summary>
        [ProtoMember(2)]
        [JsonProperty("decodeHeight")]
        public int DecodeHeight { get; set; }
        /// <summary>
        /// 每秒显示的帧数
        /// <para>表示此Stream上指令发过来时，需要对图片进行何种处理。</para>
        /// </summary>
        [ProtoMember(3)]
        [JsonProperty("fps")]
        public int Fps { get; set; }
        /// <summary>
        /// 解码算法约定参数
        /// </summary>
        [ProtoMember(4)]
        [JsonProperty("decodeParams")]
        public byte[] DecodeParams { get; set; }
    }
}
