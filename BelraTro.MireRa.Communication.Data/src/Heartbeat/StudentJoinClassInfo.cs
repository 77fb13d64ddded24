namespace BelraTro.MireRa.Communication.Data.Heartbeat 
{
    using Newtonsoft.Json;
    using ProtoBuf;
    /// <summary>
    /// 班级心跳指令数据中的学生加入班级的基础信息（改名为StudentJoinClassInfo）
    /// </summary>
    [ProtoContract]
    public class StudentJoinClassInfo 
    {
        /// <summary>
        /// 学生ID
        /// <para>使用sId是为了减少心跳指令数据量</para>
        /// </summary>
        [ProtoMember(1)]
        [JsonProperty("sId")]
        public string StudentId { get; set; }
        /// <summary>
        /// 学生名称
        /// <para>使用sName是为了减少心跳指令数据量</para>
        /// </summary>
        [ProtoMember(2)]
        [JsonProperty("sName")]
        public string StudentName { get; set; }
        /// <summary>
        /// 学生所在小组ID
        /// <para>为了减少心跳指令数据量， 使用gId</para>
        /// </summary>
        [ProtoMember(3)]
        [JsonProperty("gId")]
        public string GroupId { get; set; }
        /// <summary>
        /// 学生所在小组的名称
        /// <para>为了减少心跳指令数据量， 使用gName</para>
        /// </summary>
        [ProtoMember(4)]
        [JsonProperty("gName")]
        public string GroupName { get; set; }
        /// <summary>
        /// 被关联的终端ID
        /// <para>为了减少心跳指令数据量， 使用tId</para>
        /// </summary>
        [ProtoMember(5)]
        [JsonProperty("tId")]
        public string AssociatedTerminalId { get; set; }
    }
}
