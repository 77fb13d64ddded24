namespace BelraTro.MireRa.Communication.Data.Command
{
    using Newtonsoft.Json;
    using ProtoBuf;

    /// <summary>
    /// 远程控制指令的参数列表
    /// </summary>
    [ProtoContract]
    public class RemoteControlCommandParams
    {
        /// <summary>
        /// 远程控制类的子命令
        /// </summary>
        [ProtoMember(1)]
        [JsonProperty("remoteControlSubCommand")]
        public RemoteControlSubCommand RemoteControlSubCommand { get; set; }
    }
}
