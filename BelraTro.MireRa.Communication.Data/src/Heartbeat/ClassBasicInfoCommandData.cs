namespace BelraTro.MireRa.Communication.Data.Heartbeat
{
    using Newtonsoft.Json;
    using ProtoBuf;

    /// <summary>
    /// 班级基础信息
    /// <para>大致班级信息、教师信息、课程相关信息（包括：科目、教材、章节）、指令及状态反馈所使用到的组播组IP地址及端口、终端拉取详细信息使用的TCP端口、主机使用的IP地址和授权信息</para>
    /// </summary>
    [ProtoContract]
    public class ClassBasicInfoCommandData     //班级基础信息
    {
        #region Part 1. Server and Client
        /// <summary>
        /// 学生加入班级的方式
        /// </summary>
        [ProtoMember(1)]
        [JsonProperty("studentJoinClassType")]
        public StudentJoinClassType StudentJoinClassType { get; set; }
        /// <summary>
        /// 上课软件（教师端软件）的版本号
        /// </summary>
        [ProtoMember(2)]
        [JsonProperty("teacherSoftwareVersion")]
        public string TeacherSoftwareVersion { get; set; }
        /// <summary>
        /// 班级ID
        /// </summary>
        [ProtoMember(3)]
        [JsonProperty("interactiveId")]
        public string InteractiveId { get; set; }
        /// <summary>
        /// 班级ID
        /// </summary>
        [ProtoMember(4)]
        [JsonProperty("classId")]
        public string ClassId { get; set; }
        /// <summary>
        /// 班级名称
        /// </summary>
        [ProtoMember(5)]
        [JsonProperty("className")]
        public string ClassName { get; set; }
        /// <summary>
        /// 授课教师ID
        /// </summary>
        [ProtoMember(6)]
        [JsonProperty("teacherId")]
        public string TeacherId { get; set; }
        /// <summary>
        /// 授课教师姓名
        /// </summary>
        [ProtoMember(7)]
        [JsonProperty("teacherName")]
        public string TeacherName { get; set; }
        /// <summary>
        /// 科目ID
        /// </summary>
        [ProtoMember(8)]
        [JsonProperty("subjectId")]
        public string SubjectId { get; set; }
        /// <summary>
        /// 科目名称（语文、数学、英语）
        /// </summary>
        [ProtoMember(9)]
        [JsonProperty("subjectFullName")]
        public string SubjectFullName { get; set; }
        /// <summary>
        /// 上课的课节／课文标题名称
        /// </summary>
        [ProtoMember(10)]
        [JsonProperty("chapterName")]
        public string ChapterName { get; set; }
        /// <summary>
        /// 指令组播使用了IP地址
        /// <para>班级内的指令使用组播， 这里是地址不是端口</para>
        /// <para>客户端使用UDP方式监听此IP+端口 发出去的消息，  端口不能在这里指定。</para>
        /// </summary>
        [ProtoMember(11)]
        [JsonProperty("commandGroupIp")]
        public string CommandGroupIp { get; set; }
        /// <summary>
        /// 指令组播使用了IP地址
        /// <para>班级内的指令组播使用的端口</para>
        /// </summary>
        [ProtoMember(12)]
        [JsonProperty("comandGroupPort")]
        public ushort ComandGroupPort { get; set; }
        /// <summary>
        /// 监听远程控制指令的TCP端口
        /// </summary>
        [ProtoMember(13)]
        [JsonProperty("remoteControlCommandListenPort")]
        public ushort RemoteControlCommandListenPort { get; set; }
        /// <summary>
        /// 监听终端发出的心跳反馈信息端口
        /// </summary>
        [ProtoMember(14)]
        [JsonProperty("ternimalHeartBeatListenPort")]
        public ushort TernimalHeartBeatListenPort { get; set; }
        /// <summary>
        /// 拉取详细数据的时机设置
        /// </summary>
        [ProtoMember(15)]
        [JsonProperty("ternimalGetClassDetailInfoType")]
        public TernimalGetInfoType TernimalGetClassDetailInfoType { get; set; }
        /// <summary>
        /// 终端获取详细信息的TCP监听端口
        /// </summary>
        [ProtoMember(16)]
        [JsonProperty("ternimalRequestClassDetailInfoPort")]
        public ushort TernimalRequestClassDetailInfoPort { get; set; }
        /// <summary>
        /// 是否授权
        /// <para>如果未授权， 则学生不可直接加入班级，  从而也不可订阅学生</para>
        /// </summary>
        [ProtoMember(17)]
        [JsonProperty("isAuthorized")]
        public bool IsAuthorized { get; set; }
        /// <summary>
        /// 班级学生数（限制最大1002人）
        /// </summary>
        [ProtoMember(18)]
        [JsonProperty("maxClientCount")]
        public uint MaxClientCount { get; set; }
        /// <summary>
        /// 学生列表
        /// </summary>
        /// <remarks>ignore on serialization by protobuf</remarks>
        [JsonProperty("studentList")]
        [ProtoIgnore]
        public StudentJoinClassInfoList StudentList { get; set; }
        #endregion//Part 1

        #region Part 2. Server Only  服务器端专用定义
        /// <summary>
        /// 班级交互参数
        /// <para>写入到msg文件中的教案信息， 不可写入notifyMessage.json文件中</para>
        /// <para>服务器端专用</para>
        /// </summary>
        [ProtoMember(19)]
        [JsonIgnore]
        public ClassInteractiveInfo ClassInteractiveInfo { get; set; }
        #endregion//Part 2

        #region 保留属性， reserved definition
        /// <summary>
        /// 监听“提交答案－白板截屏文件／自动分组文件”的TCP端口（服务器端）
        /// </summary>
        [ProtoMember(20)]
        [JsonProperty("reservedListenPort1")]
        public ushort ReservedListenPort1 { get; set; }
        /// <summary>
        /// 授课教师在教师端登录的方式
        /// </summary>
        [ProtoMember(21)]
        [JsonProperty("teacherLoginType")]
        public LoginType TeacherLoginType { get; set; }
        #endregion//保留属性
    }
}
