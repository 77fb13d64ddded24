/*
 * Carries a teacher command that directly controls student desktops, serialized by both protobuf
 * and Json.NET under the field numbers and names shown. A receiving client calls
 * IsNeedToResponseCommand with its own ID to decide whether to act. TeacherShowCommandData,
 * TerminalAppManageCommand and WebsitePushCommand use the same scope check.
 */
namespace BelraTro.MireRa.Communication.Data.Command
{
    using Newtonsoft.Json;
    using ProtoBuf;
    using System.Collections.Generic;

    /// <summary>
    /// 直接控制学生桌面指令
    /// </summary>
    [ProtoContract]
    public class DesktopControlCommand : ICommandSequentialNumber, ICommandTargetScope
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
        /// <para>(DeskTopControlByTeacher, ServerForward)如果目标是Students(此值不为null)</para>
        /// </summary>
        [ProtoMember(3)]
        [JsonProperty("commandTargetList")]
        public List<string> CommandTargetList { get; set; }
        /// <summary>
        /// 直接控制学生桌面类型
        /// </summary>
        /// <remarks>LockScreen/UnlockScreen/ExitClassCmd</remarks>
        [ProtoMember(4)]
        [JsonProperty("desktopControlType")]
        public DesktopControlType DesktopControlType { get; set; }

        /// <summary>
        /// 判断是否需要响应此指令
        /// <para>此方法只可在客户端调用</para>
        /// </summary>
        /// <remarks>目标设备通常是学生终端</remarks>
        public bool IsNeedToResponseCommand(string targetId)
        {
            // A Global command applies to every receiver, so the target list is never consulted
            // and may be null.
            if (this.CommandTargetType == Data.Command.CommandTargetType.Global)
            {
                return true;
            }
            // For any other target type, the ID must appear in the list under case-sensitive
            // string equality. A null list therefore addresses no one.
            if (this.CommandTargetList == null || !this.CommandTargetList.Contains(targetId))
            {
                return false;
            }
            return true;
        }
    }
}
