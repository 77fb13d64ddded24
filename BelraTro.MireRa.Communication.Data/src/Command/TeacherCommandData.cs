namespace BelraTro.MireRa.Communication.Data.Command
{
    using Newtonsoft.Json;
    using ProtoBuf;

    /// <summary>
    /// 教师端指令数据
    /// <para>课间互动命令数据, 教师端发出的,此命令数据只可传输一个教师发出的指令</para>
    /// </summary>
    [ProtoContract]
    public class TeacherCommandData : ICommandSequentialNumber
    {
        /// <summary>
        /// 指令序列号
        /// </summary>
        [ProtoMember(1)]
        [JsonProperty("commandSeq")]
        public long CommandSequentialNumber { get; set; }

        /// <summary>
        /// 班级Id
        /// </summary>
        [ProtoMember(2)]
        [JsonProperty("interactiveId")]
        public string InteractiveId { get; set; }

        /// <summary>
        /// 锁屏指令
        /// </summary>
        [ProtoMember(3)]
        [JsonProperty("lockScreenCommand")]
        public LockScreenCommand LockScreenCommand { get; set; }

        /// <summary>
        /// 多次发送到白板指令
        /// </summary>
        [ProtoMember(4)]
        [JsonProperty("multiSendBoardCommand")]
        public MultiSendBoardCommand MultiSendBoardCommand { get; set; }

        /// <summary>
        /// 通过Udp把文件发送到客户端指令(发送文件,1对多, 等待确认发送和拉取两种方式)
        /// </summary>
        [ProtoMember(5)]
        [JsonProperty("fileSendCommand")]
        public FileSendCommand FileSendCommand { get; set; }

        /// <summary>
        /// 学生写字指令
        /// </summary>
        [ProtoMember(6)]
        [JsonProperty("studentWritingCollectCommand")]
        public StudentWritingCollectCommand StudentWritingCollectCommand { get; set; }

        /// <summary>
        /// 互斥互动模块指令
        /// </summary>
        [ProtoMember(7)]
        [JsonProperty("mutexInteractiveCommand")]
        public MutexInteractiveCommand MutexInteractiveCommand { get; set; }

        /// <summary>
        /// 消息指令
        /// </summary>
        [ProtoMember(8)]
        [JsonProperty("messageCommand")]
        public MessageCommand MessageCommand { get; set; }

        /// <summary>
        /// 抽查学生指令
        /// </summary>
        [ProtoMember(9)]
        [JsonProperty("pickStudentCommand")]
        public PickStudentCommand PickStudentCommand { get; set; }

        /// <summary>
        /// 小组指令
        /// </summary>
        [ProtoMember(10)]
        [JsonProperty("groupCommand")]
        public GroupCommand GroupCommand { get; set; }

        /// <summary>
        /// 文件分享指令(文件分享, 分享文件不需要确认, 分享后不可以拉取)
        /// </summary>
        [ProtoMember(11)]
        [JsonProperty("fileTransferCommand")]
        public FileTransferCommand FileTransferCommand { get; set; }

        /// <summary>
        /// 文件下发到客户端后台指令
        /// </summary>
        [ProtoMember(12)]
        [JsonProperty("fileTransferInBackgroundCommand")]
        public FileSendCommand FileTransferInBackgroundCommand { get; set; }

        /// <summary>
        /// 网页推送指令
        /// </summary>
        [ProtoMember(13)]
        [JsonProperty("websitePushCommand")]
        public WebsitePushCommand WebsitePushCommand { get; set; }

        /// <summary>
        /// 直接控制学生桌面指令
        /// </summary>
        [ProtoMember(14)]
        [JsonProperty("desktopControlCommand")]
        public DesktopControlCommand DesktopControlCommand { get; set; }

        /// <summary>
        /// 直接控制终端应用程序指令
        /// </summary>
        [ProtoMember(15)]
        [JsonProperty("terminalAppManageCommand")]
        public TerminalAppManageCommand TerminalAppManageCommand { get; set; }
    }

}
