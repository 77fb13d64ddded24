namespace BelraTro.MireRa.Communication.Data.TerminalData
{
    using System;
    using Newtonsoft.Json;
    using ProtoBuf;

    /// <summary>
    /// 弹幕消息的数据结构
    /// </summary>
    [ProtoContract]
    public class BarrageMessageData
    {
        /// <summary>
        /// 消息的序列号
        /// </summary>
        [JsonProperty("Sequence")]
        [ProtoMember(1)]
        public uint Sequence { get; set; }

        /// <summary>
        /// 学生ID
        /// </summary>
        [JsonProperty("StudentId")]
        [ProtoMember(2)]
        public string StudentId { get; set; }

        /// <summary>
        /// 弹幕的消息
        /// </summary>
        [JsonProperty("Message")]
        [ProtoMember(3)]
        public string Message { get; set; }

        /// <summary>
        /// 时间
        /// </summary>
        [JsonProperty("Time")]
        [ProtoMember(4)]
        public DateTime Time { get; set; }
    }

    /// <summary>
    /// 弹幕消息的数据Ack结构
    /// </summary>
    [ProtoContract]
    public class BarrageMessageAckData
    {
        /// <summary>
        /// Ack响应了哪条消息的序列号
        /// </summary>
        [JsonProperty("Sequence")]
        [ProtoMember(1)]
        public uint Sequence { get; set; }
    }
}
