namespace BelraTro.MireRa.Communication.Data.Command
{
    using Newtonsoft.Json;
    using ProtoBuf;

    /// <summary>
    /// 问答题指令的参数列表
    /// </summary>
    [ProtoContract]
    public class AnswerCardCommandParams : ICommandProtocolType
    {
        /// <summary>
        /// 协议类型
        /// </summary>
        [ProtoMember(1)]
        [JsonProperty("protocolType")]
        public CommandProtocolType ProtocolType { get; set; }
        /// <summary>
        /// 问答题的子命令
        /// </summary>
        [ProtoMember(2)]
        [JsonProperty("answerCardSubCommand")]
        public AnswerCardSubCommand AnswerCardSubCommand { get; set; }
        /// <summary>
        /// 接收问答题答案的端口
        /// <para>服务器接收客户端统一的端口</para>
        /// </summary>
        [ProtoMember(3)]
        [JsonProperty("receiveAnswerPort")]
        public ushort ReceiveAnswerPort { get; set; }
        /// <summary>
        /// 问答题题目串发送指令
        /// </summary>
        [ProtoMember(4)]
        [JsonProperty("answerCardSendCommand")]
        public FileSendCommand AnswerCardSendCommand { get; set; }
    }
}
