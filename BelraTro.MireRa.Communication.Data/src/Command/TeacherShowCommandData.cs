/*
 * Describes a teacher demonstration stream sent to student terminals: which terminals receive it,
 * whether it is switched on, and the UDP multicast address and port for normal and reliable modes.
 * It also holds the ports that take packet-loss feedback, plus the decode width, height, frame
 * rate and decode parameter bytes. The decode fields repeat those of DecodeParamInfo, but under
 * protobuf field numbers 9 to 12 rather than 1 to 4. StudentShowCommandData embeds this type as
 * its recipient-side command.
 */
namespace BelraTro.MireRa.Communication.Data.Command
{
    using Newtonsoft.Json;
    using ProtoBuf;
    using System.Collections.Generic;
    /// <summary>
    /// 教师演示指令参数
    /// </summary>
    [ProtoContract]
    public class TeacherShowCommandData : ICommandTargetScope, ICommandStatus, IReliableMultiUdpCommandData, IDecodeParams
    {
        /// <summary>
        /// 目标设备类型 
        /// </summary>
        [ProtoMember(1)]
        [JsonProperty("commandTargetType")]
        public CommandTargetType CommandTargetType { get; set; }
        /// <summary>
        /// 关联的目标学生ID
        /// <para>如果目标是Students(此值不为null)</para>
        /// </summary>
        [ProtoMember(2)]
        [JsonProperty("commandTargetList")]
        public List<string> CommandTargetList { get; set; }
        /// <summary>
        /// 教师演示开关状态
        /// </summary>
        [ProtoMember(3)]
        [JsonProperty("switchStatus")]
        public InteractiveSwitch SwitchStatus { get; set; }
        /// <summary>
        /// 正常线速时，UDP组播地址
        /// </summary>
        [ProtoMember(4)]
        [JsonProperty("normalGroupIp")]
        public string NormalGroupIp { get; set; }
        /// <summary>
        /// 正常线速时， UDP组播端口
        /// </summary>
        [ProtoMember(5)]
        [JsonProperty("normalGroupPort")]
        public ushort NormalGroupPort { get; set; }
        /// <summary>
        /// 可靠模式时，UDP组播地址
        /// </summary>
        [ProtoMember(6)]
        [JsonProperty("fixGroupIp")]
        public string FixGroupIp { get; set; }
        /// <summary>
        /// 可靠模式时，UDP组播端口
        /// </summary>
        [ProtoMember(7)]
        [JsonProperty("fixGroupPort")]
        public ushort FixGroupPort { get; set; }
        /// <summary>
        /// 丢包反馈的监听端口
        /// </summary>
        [ProtoMember(8)]
        [JsonProperty("receiveFixPortList")]
        public List<ushort> ReceiveFixPortList { get; set; }
        /// <summary>
        /// 像素宽度
        /// <para>如果为W和H同时为0， 则表示不需要处理， 按照原图大小进行解码。</para>
        /// </summary>
        [ProtoMember(9)]
        [JsonProperty("decodeWith")]
        public int DecodeWith { get; set; }
        /// <summary>
        /// 像素高度
        /// <para>如果为W和H同时为0， 则表示不需要处理， 按照原图大小进行解码。 W和H只要有一个不为0， 则需要按照W和H的比例进行缩放。</para>
        /// </summary>
        [ProtoMember(10)]
        [JsonProperty("decodeHeight")]
        public int DecodeHeight { get; set; }
        /// <summary>
        /// 每秒显示的帧数
        /// <para>表示此Stream上指令发过来时，需要对图片进行何种处理。</para>
        /// </summary>
        [ProtoMember(11)]
        [JsonProperty("fps")]
        public int Fps { get; set; }
        /// <summary>
        /// 解码算法约定参数
        /// </summary>
        [ProtoMember(12)]
        [JsonProperty("decodeParams")]
        public byte[] DecodeParams { get; set; }

        /// <summary>
        /// 判断是否需要响应此指令
        /// </summary>
        /// <param name="targetId"></param>
        /// <returns></returns>
        /// <remarks>目标设备通常是学生终端</remarks>
        public bool IsNeedToResponseCommand(string targetId)
        {
            // Global addressing makes every terminal respond, whatever CommandTargetList holds,
            // including null.
            if (this.CommandTargetType == Data.Command.CommandTargetType.Global)
            {
                return true;
            }
            // For any other target type, a terminal responds only if its ID is in the list, so a
            // null list reaches no one. Example: with list ["s1","s2"], targetId "s2" gives true,
            // while "S2" gives false because matching is case-sensitive.
            if (this.CommandTargetList == null || !this.CommandTargetList.Contains(targetId))
            {
                return false;
            }
            // Reached only when the list exists and contains the exact ID.
            return true;
        }
    }
}
