/*
 * Defines a second file-transfer command parallel to FileSendCommand, with richer per-file entries
 * in FileSendItem2 and multicast settings shaped by IReliableMultiUdpCommandData2.
 * FileTransferCommand reuses FileSendSubCommand for its step and the same target-scope rule, so
 * the two classes differ only in their item and network-parameter types.
 */
using System.Collections.Generic;
using ProtoBuf;
using BelraTro.MireRa.Communication.Data;
using Newtonsoft.Json;

namespace BelraTro.MireRa.Communication.Data.Command
{
    /// <summary>
    /// Adds IsPause, NetDataId, Md5 and HasSentRate at tags 4 to 7 to the FileSendItem fields; tags
    /// 1 to 3 have the same numbers and types as in FileSendItem, so the first three fields line up
    /// on the wire.
    /// </summary>
    [ProtoContract]
    public class FileSendItem2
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

        [ProtoMember(4)]
        [JsonProperty("isPause")]
        public bool IsPause
        {
            get;
            set;
        }

        [ProtoMember(5)]
        [JsonProperty("netDataId")]
        public ulong NetDataId
        {
            get;
            set;
        }

        [ProtoMember(6)]
        [JsonProperty("md5")]
        public string Md5
        {
            get;
            set;
        }

        [ProtoMember(7)]
        [JsonProperty("hasSentRate")]
        public uint HasSentRate
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Implements IReliableMultiUdpCommandData2 and adds ListenFeedbackPort at tag 6, the same tag
    /// and JSON key that the feedback port has in ReliableMultiUdpWithFeedbackCommandData.
    /// </summary>
    [ProtoContract]
    public class ReliableMultiUdpWithFeedbackCommandData2 : IReliableMultiUdpCommandData2
    {
        [ProtoMember(1)]
        [JsonProperty("groupIp")]
        public string GroupIp
        {
            get;
            set;
        }

        [ProtoMember(2)]
        [JsonProperty("groupPort")]
        public ushort GroupPort
        {
            get;
            set;
        }

        [ProtoMember(3)]
        [JsonProperty("retransGroupIp")]
        public string RetransGroupIp {
            get;
            set;
        }

        [ProtoMember(4)]
        [JsonProperty("retransDestPort")]
        public ushort RetransDestPort {
            get;
            set;
        }

        [ProtoMember(5)]
        [JsonProperty("receiveRetransPortList")]
        public List<ushort> ReceiveRetransPortList {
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
    public class FileTransferCommand :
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

        /// <summary>
        /// Typed as FileSendSubCommand and keyed "subCommand" in JSON, the same key FileSendCommand
        /// uses, so both commands spell their step the same way.
        /// </summary>
        [ProtoMember(4)]
        [JsonProperty("subCommand")]
        public FileSendSubCommand FileTransferSubCommand {
            get;
            set;
        }

        /// <summary>
        /// No initializer is set, so this is null when the message omits it.
        /// </summary>
        [ProtoMember(5)]
        [JsonProperty("filesInfo")]
        public List<FileSendItem2> FilesInfo {
            get;
            set;
        }

        [ProtoMember(6)]
        [JsonProperty("networkParam")]
        public ReliableMultiUdpWithFeedbackCommandData2 NetworkParam
        {
            get;
            set;
        }

        /// <summary>
        /// Same rule as the other commands: Global accepts every targetId; any other value accepts
        /// only ids found in CommandTargetList, and a null list accepts none.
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
