/*
 * Defines MultiSendBoardCommand, which switches on or off for the targeted terminals and carries
 * multicast group settings and a board count. ReliableMultiUdpCommandDataBase is the plain
 * IReliableMultiUdpCommandData shape: the same five tags and keys as
 * ReliableMultiUdpWithFeedbackCommandData, without its feedback port.
 */
using System.Collections.Generic;
using BelraTro.MireRa.Communication.Data;
using ProtoBuf;
using Newtonsoft.Json;

namespace BelraTro.MireRa.Communication.Data.Command
{
    /// <summary>
    /// Tags 1 to 5 and the JSON keys match ReliableMultiUdpWithFeedbackCommandData, so either class
    /// can decode the other's first five fields; a tag-6 feedback port is dropped when read into
    /// this class.
    /// </summary>
    [ProtoContract]
    public class ReliableMultiUdpCommandDataBase : IReliableMultiUdpCommandData
    {
        [ProtoMember(1)]
        [JsonProperty("normalGroupIp")]
        public string NormalGroupIp {
            get;
            set;
        }

        [ProtoMember(2)]
        [JsonProperty("normalGroupPort")]
        public ushort NormalGroupPort {
            get;
            set;
        }

        [ProtoMember(3)]
        [JsonProperty("fixGroupIp")]
        public string FixGroupIp {
            get;
            set;
        }

        [ProtoMember(4)]
        [JsonProperty("fixGroupPort")]
        public ushort FixGroupPort {
            get;
            set;
        }

        [ProtoMember(5)]
        [JsonProperty("receiveFixPortList")]
        public List<ushort> ReceiveFixPortList {
            get;
            set;
        }
    }

    [ProtoContract]
    public class MultiSendBoardCommand :
        ICommandSequentialNumber,
        ICommandTargetScope,
        ICommandStatus
    {
        [ProtoMember(1)]
        [JsonProperty("commandSeq")]
        public long CommandSequentialNumber
        {
            get;
            set;
        }

        [ProtoMember(2)]
        [JsonProperty("commandTargetType")]
        public CommandTargetType CommandTargetType
        {
            get;
            set;
        }

        [ProtoMember(3)]
        [JsonProperty("commandTargetList")]
        public List<string> CommandTargetList
        {
            get;
            set;
        }

        [ProtoMember(4)]
        [JsonProperty("switchStatus")]
        public InteractiveSwitch SwitchStatus
        {
            get;
            set;
        }

        /// <summary>
        /// Null when absent from the message.
        /// </summary>
        [ProtoMember(5)]
        [JsonProperty("networkParam")]
        public ReliableMultiUdpCommandDataBase NetworkParam
        {
            get;
            set;
        }

        /// <summary>
        /// Defaults to 0 when absent.
        /// </summary>
        [ProtoMember(6)]
        [JsonProperty("countOfSentBoards")]
        public int CountOfSentBoards
        {
            get;
            set;
        }

        /// <summary>
        /// Same scope rule as the other commands: Global matches all ids, and any other value needs
        /// a non-null list that contains the id.
        /// </summary>
        public bool IsNeedToResponseCommand(string targetId)
        {
            if (this.CommandTargetType == CommandTargetType.Global) {
                return true;
            }
            else {
                if (CommandTargetList == null || !CommandTargetList.Contains(targetId)) {
                    return false;
                }
            }

            return true;
        }
    }
}
