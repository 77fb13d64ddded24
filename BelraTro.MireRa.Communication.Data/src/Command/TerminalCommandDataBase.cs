namespace BelraTro.MireRa.Communication.Data.Command
{
    using Newtonsoft.Json;
    using ProtoBuf;
    using BelraTro.MireRa.Communication.Data.Heartbeat;

    /// <summary>
    /// 终端指令数据
    /// </summary>
    /// <remarks>T = XXXParams</remarks>
    [ProtoContract]
    public class TerminalCommandDataBase : ITerminalType, ICommandHeader
    {
        #region ITerminalType 的实现

        /// <summary>
        /// 接收指令的终端类型
        /// </summary>
        [ProtoMember(1)]
        [JsonProperty("terminalType")]
        public TerminalType TerminalType { get; set; }

        #endregion

        #region ICommandHeader 的实现
        /// <summary>
        /// 指令目标状态
        /// </summary>
        [ProtoMember(2)]
        [JsonProperty("commandHeader")]
        public MutexInteractiveStatus CommandHeader { get; set; }

        #endregion

        /// <summary>
        /// 指令参数列表
        /// </summary>
        /// <remarks>只能使用json方式作为网络传输的内容， 且内部序列化并不能用于对T的实例对象进行直接序列化</remarks>
        [ProtoIgnore]
        [JsonProperty("params")]
        public object Params { get; set; }

        /// <summary>
        /// 具体命令数据的字节数组形式
        /// </summary>
        [JsonIgnore]
        [ProtoMember(3)]
        public byte[] CommandContentBytes { get; set; }
    }
}
