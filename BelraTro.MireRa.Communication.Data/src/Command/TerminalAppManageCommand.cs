/*
 * Defines a command that tells student terminals to manage applications. Each action is a
 * TerminalAppManageUnit pairing an application type with a management type. One command can carry
 * several units in AppManageUnits. A terminal first calls IsNeedToResponseCommand with its own
 * terminal ID to see whether the units apply to it. Both types serialize through protobuf and
 * Json.NET by the attributes shown.
 */
namespace BelraTro.MireRa.Communication.Data.Command
{
    using Newtonsoft.Json;
    using ProtoBuf;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// 单个指令操作单元
    /// </summary>
    [ProtoContract]
    public class TerminalAppManageUnit
    {
        /// <summary>
        /// 应用程序类型
        /// </summary>
        [ProtoMember(1)]
        [JsonProperty("appType")]
        public TerminalAppType AppType { get; set; }
        /// <summary>
        /// 管理类型
        /// </summary>
        [ProtoMember(2)]
        [JsonProperty("manageType")]
        public TerminalAppManageType ManageType { get; set; }
    }

    /// <summary>
    /// 终端应用程序操作指令
    /// </summary>
    [ProtoContract]
    public class TerminalAppManageCommand : ICommandSequentialNumber, ICommandTargetScope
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
        /// <para>如果目标是Students(此值不为null), 则列表中填入目标学生端的终端ID</para>
        /// </summary>
        [ProtoMember(3)]
        [JsonProperty("commandTargetList")]
        public List<string> CommandTargetList { get; set; }
        /// <summary>
        /// 需要操作的应用程序指令列表
        /// </summary>
        [ProtoMember(4)]
        [JsonProperty("appManageUnits")]
        public List<TerminalAppManageUnit> AppManageUnits { get; set; }

        /// <summary>
        /// 判断是否需要响应此指令
        /// <para>此方法只可在客户端调用</para>
        /// </summary>
        /// <remarks>目标设备通常是学生终端</remarks>
        public bool IsNeedToResponseCommand(string targetId)
        {
            // With a Global target every terminal acts, and CommandTargetList is ignored even when
            // null or empty.
            if (this.CommandTargetType == Data.Command.CommandTargetType.Global)
            {
                return true;
            }
            // Otherwise the list must hold this exact terminal ID. A null list or a missing ID
            // means this terminal skips every unit.
            if (this.CommandTargetList == null || !this.CommandTargetList.Contains(targetId))
            {
                return false;
            }
            return true;
        }
    }

}
