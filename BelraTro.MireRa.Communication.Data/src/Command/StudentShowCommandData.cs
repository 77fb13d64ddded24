namespace BelraTro.MireRa.Communication.Data.Command
{
    using Newtonsoft.Json;
    using ProtoBuf;
    /// <summary>
    /// 学生演示指令的子命令（原StudentShowSubCommand， 重命名至StudentShowSubCommandData）
    /// </summary>
    [ProtoContract]
    public class StudentShowSubCommandData : ICommandStatus, ICommandProtocolType
    {
        /// <summary>
        /// 开关状态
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
        /// 发送演示的学生ID
        /// </summary>
        [ProtoMember(3)]
        [JsonProperty("showerStudentId")]
        public string ShowerStudentId { get; set; }
        /// <summary>
        /// 发送演示的学生终端监听端口（学生端演示时， 教师回显学生端演示的一些信息）
        /// <para>只有当Showerstudent Id不是Null时， 此端口才有意义，  因为教师回显学生端信息需要知道目标的IP和端口。</para>
        /// </summary>
        [ProtoMember(4)]
        [JsonProperty("listenPort")]
        public ushort ListenPort { get; set; }
    }

    /// <summary>
    /// 学生演示指令参数
    /// </summary>
    [ProtoContract]
    public class StudentShowCommandData
    {
        /// <summary>
        /// 演示端指令
        /// </summary>
        [ProtoMember(1)]
        [JsonProperty("showerSubCommand")]
        public StudentShowSubCommandData ShowerSubCommand { get; set; }
        /// <summary>
        /// 接收端指令
        /// </summary>
        [ProtoMember(2)]
        [JsonProperty("recipientSubCommand")]
        public TeacherShowCommandData RecipientSubCommand { get; set; }
    }
}
