/*
 * Switches writing collection on or off for the targeted terminals and names the protocol and
 * listen port to use, combining the sequence, scope, switch and protocol-type interfaces.
 */
using System.Collections.Generic;
using ProtoBuf;
using BelraTro.MireRa.Communication.Data;
using Newtonsoft.Json;

namespace BelraTro.MireRa.Communication.Data.Command
{
    [ProtoContract]
    public class StudentWritingCollectCommand :
        ICommandSequentialNumber,
        ICommandTargetScope, 
        ICommandStatus,
        ICommandProtocolType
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
        /// An unset protocol decodes as 0, which matches none of TCP 1, UDP 2 or LongTCP 3.
        /// </summary>
        [ProtoMember(5)]
        [JsonProperty("protocolType")]
        public CommandProtocolType ProtocolType
        {
            get;
            set;
        }

        /// <summary>
        /// A ushort, so the port is limited to 0–65535; it is 0 when absent.
        /// </summary>
        [ProtoMember(6)]
        [JsonProperty("listenPort")]
        public ushort ListenPort
        {
            get;
            set;
        }

        /// <summary>
        /// Returns true for Global, else only when CommandTargetList is non-null and contains
        /// targetId.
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
