/*
 * Defines the file-send command, which is serialized both with protobuf-net, through the
 * ProtoMember tags, and with Json.NET, through the JsonProperty names. FileSendCommand carries a
 * sequence number, a target scope, a sub-command, a list of FileSendItem entries and the multicast
 * settings in ReliableMultiUdpWithFeedbackCommandData. Receivers call IsNeedToResponseCommand to
 * decide whether the command applies to them.
 */
using System.Collections.Generic;
using ProtoBuf;
using BelraTro.MireRa.Communication.Data;
using Newtonsoft.Json;

namespace BelraTro.MireRa.Communication.Data.Command
{
    /// <summary>
    /// The five IReliableMultiUdpCommandData members plus a feedback port; ProtoMember numbers are
    /// wire tags, so changing one breaks decoding against peers that keep the old number.
    /// </summary>
    [ProtoContract]
    public class ReliableMultiUdpWithFeedbackCommandData : IReliableMultiUdpCommandData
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

        [ProtoMember(6)]
        [JsonProperty("listenFeedbackPort")]
        public ushort ListenFeedbackPort
        {
            get;
            set;
        }
    }

    [ProtoContract]
    public class FileSendItem
    {
        [ProtoMember(1)]
        [JsonProperty("id")]
        public string Id
        {
            get;
            set;
        }

        [ProtoMember(2)]
        [JsonProperty("name")]
        public string Name
        {
            get;
            set;
        }

        [ProtoMember(3)]
        [JsonProperty("size")]
        public double Size
        {
            get;
            set;
        }
    }

    [ProtoContract]
    public class FileSendCommand :
        ICommandSequentialNumber,
        ICommandTargetScope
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
        [JsonProperty("subCommand")]
        public FileSendSubCommand FileSendSubCommand {
            get;
            set;
        }

        /// <summary>
        /// No initializer is set, so either serializer leaves this null when the key or tag is
        /// absent; readers should expect null as well as an empty list.
        /// </summary>
        [ProtoMember(5)]
        [JsonProperty("filesInfo")]
        public List<FileSendItem> FilesInfo {
            get;
            set;
        }

        [ProtoMember(6)]
        [JsonProperty("networkParam")]
        public ReliableMultiUdpWithFeedbackCommandData NetworkParam
        {
            get;
            set;
        }

        /// <summary>
        /// A Global scope matches every terminal. Any other value, including Partion or a number
        /// with no member such as 0, falls to the list check: with the list ["s1","s2"], "s2" gives
        /// true and "s3" gives false.
        /// </summary>
        public bool IsNeedToResponseCommand(string targetId)
        {
            if (this.CommandTargetType == CommandTargetType.Global) {
                return true;
            }
            else {
                // A null list means no terminal matches; Contains compares strings by exact,
                // case-sensitive equality.
                if (CommandTargetList == null || !CommandTargetList.Contains(targetId)) {
                    return false;
                }
            }

            return true;
        }
    }
}
