namespace BelraTro.MireRa.Communication.Data.Command
{
    using Newtonsoft.Json;
    using ProtoBuf;

    /// <summary>
    /// 课间互动的参数列表
    /// <para>原VoteCommandData重命名为InterVoteCommandParams</para>
    /// </summary>
    [ProtoContract]
    public class InterVoteCommandParams : ICommandStatus, ICommandProtocolType
    {
        /// <summary>
        /// 投票开关状态
        /// </summary>
        [ProtoMember(1)]
        [JsonProperty("switchStatus")]
        public InteractiveSwitch SwitchStatus { get; set; }
        /// <summary>
        /// 协议类型
        /// </summary>
        [ProtoMember(2)]
        [JsonProperty("protocolType")]
        public CommandProtocolType ProtocolType { get; set; }
        /// <summary>
        /// 接收测试提交的答案的端口
        /// </summary>
        [ProtoMember(3)]
        [JsonProperty("receiveAnswerPort")]
        public ushort ReceiveAnswerPort { get; set; }
        /// <summary>
        /// 抢答的类型
        /// </summary>
        [ProtoMember(4)]
        [JsonProperty("questionType")]
        public QuestionTypes QuestionType { get; set; }
        /// <summary>
        /// 限定可以抢答的次数
        /// </summary>
        [ProtoMember(5)]
        [JsonProperty("answerTimes")]
        public uint AnswerTimes { get; set; }
        /// <summary>
        /// 教案中题目ID
        /// </summary>
        [ProtoMember(6)]
        [JsonProperty("relevantBoardID")]
        public int RelevantBoardID { get; set; }
        /// <summary>
        /// 正确答案
        /// </summary>
        [ProtoMember(7)]
        [JsonProperty("correctAnswer")]
        public string CorrectAnswer { get; set; }
        /// <summary>
        /// Item选项的数量
        /// </summary>
        [ProtoMember(8)]
        [JsonProperty("countOfChoiceItem")]
        public uint CountOfChoiceItem { get; set; }
    }
}
