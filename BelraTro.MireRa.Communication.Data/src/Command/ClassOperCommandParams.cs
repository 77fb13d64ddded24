namespace BelraTro.MireRa.Communication.Data.Command
{
    using Newtonsoft.Json;
    using ProtoBuf;
    /// <summary>
    /// 课堂类操作的参数列表
    /// </summary>
    [ProtoContract]
    public class ClassOperCommandParams
    {
        /// <summary>
        /// 课堂类操作的子命令
        /// </summary>
        [ProtoMember(1)]
        [JsonProperty("classRoomOperSubCommand")]
        public ClassRoomOper ClassRoomOperSubCommand { get; set; }
    }
}
