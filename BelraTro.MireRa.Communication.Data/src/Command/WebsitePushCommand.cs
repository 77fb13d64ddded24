/*
 * Carries a command that pushes a web page URL to student terminals, along with a sequence number,
 * a target scope and an on/off switch. A receiving client calls IsNeedToResponseCommand with its
 * own ID to decide whether the push is addressed to it.
 */
namespace BelraTro.MireRa.Communication.Data.Command
{
    using Newtonsoft.Json;
    using ProtoBuf;
    using System;
    using System.Collections.Generic;
    /// <summary>
    /// 网页推送指令
    /// </summary>
    [ProtoContract]
    public class WebsitePushCommand : ICommandSequentialNumber, ICommandTargetScope, ICommandStatus
    {
        /// <summary>
        /// 序列号
        /// </summary>
        [ProtoMember(1)]
        [JsonProperty("commandSeq")]
        public long CommandSequentialNumber { get; set; }
        /// <summary>
        /// 目标设备类型 
        /// </summary>
        [ProtoMember(2)]
        [JsonProperty("commandTargetType")]
        public CommandTargetType CommandTargetType { get; set; }
        /// <summary>
        /// 关联的目标学生ID
        /// <para>如果目标是Students(此值不为null)</para>
        /// </summary>
        [ProtoMember(3)]
        [JsonProperty("commandTargetList")]
        public List<string> CommandTargetList { get; set; }
        /// <summary>
        /// 网页推送指令开关状态
        /// <para>及时开启、不可关闭</para>
        /// </summary>
        [ProtoMember(4)]
        [JsonProperty("switchStatus")]
        public InteractiveSwitch SwitchStatus { get; set; }
        /// <summary>
        /// 推送网页URL
        /// </summary>
        [ProtoMember(5)]
        [JsonProperty("url")]
        public string Url { get; set; }

        /// <summary>
        /// 判断是否需要响应此指令
        /// <para>此方法只可在客户端调用</para>
        /// </summary>
        /// <remarks>目标设备通常是学生终端</remarks>
        public bool IsNeedToResponseCommand(string targetId)
        {
            // Global pushes reach every terminal without checking the target list.
            if (this.CommandTargetType == Data.Command.CommandTargetType.Global)
            {
                return true;
            }
            // Otherwise only IDs found in the list respond. A null or empty list, or an ID
            // differing even in letter case, yields false.
            if (this.CommandTargetList == null || !this.CommandTargetList.Contains(targetId))
            {
                return false;
            }
            // Reached only when the list is present and holds the ID.
            return true;
        }
    }
}
