namespace BelraTro.MireRa.Communication.Data.Command
{
    using Newtonsoft.Json;
    using ProtoBuf;

    /// <summary>
    /// 课堂测验的参数列表
    /// </summary>
    [ProtoContract]
    public class ClassTestCommandParams : ICommandProtocolType
    {
        /// <summary>
        /// 协议类型
        /// </summary>
        [ProtoMember(1)]
        [JsonProperty("protocolType")]
        public CommandProtocolType ProtocolType { get; set; }
        /// <summary>
        /// 课堂测验指令
        /// </summary>
        [ProtoMember(2)]
        [JsonProperty("classTestSubCommand")]
        public ClassTestSubCommand ClassTestSubCommand { get; set; }
        /// <summary>
        /// 测验时长
        /// </summary>
        [ProtoMember(3)]
        [JsonProperty("classTestduration")]
        public int ClassTestduration { get; set; }
        /// <summary>
        /// 接收测试提交的答案的端口
        /// <para>服务器接收客户端统一的端口</para>
        /// </summary>
        [ProtoMember(4)]
        [JsonProperty("receiveExamAnswerPort")]
        public ushort ReceiveExamAnswerPort { get; set; }
        /// <summary>
        /// 分发的试卷题目串的格式指令
        /// </summary>
        [ProtoMember(5)]
        [JsonProperty("paperSendCommand")]
        public FileSendCommand PaperSendCommand { get; set; }
        /// <summary>
        /// 本地试卷类型还是服务器试卷类型
        /// </summary>
        [ProtoMember(6)]
        [JsonProperty("classTestExamType")]
        public ClassTestExamType ClassTestExamType { get; set; }
    }
}
