/*
 * Describes screen-monitor settings as three StudentScreenMonitorItem entries, one each for the
 * big, middle and small modes. Each item has its own target scope, protocol type and listen port,
 * so each mode carries its own set of terminals and its own port.
 */
using System.Collections.Generic;
using ProtoBuf;
using BelraTro.MireRa.Communication.Data;
using Newtonsoft.Json;

namespace BelraTro.MireRa.Communication.Data.Command
{

    /// <summary>
    /// Unlike the other commands it has no sequence number or switch, and its scope sits at tags 1
    /// and 2 rather than 2 and 3.
    /// </summary>
    [ProtoContract]
    public class StudentScreenMonitorItem :
        ICommandTargetScope,
        ICommandProtocolType
    {
        [ProtoMember(1)]
        [JsonProperty("commandTargetType")]
        public CommandTargetType CommandTargetType
        {
            get;
            set;
        }

        [ProtoMember(2)]
        [JsonProperty("commandTargetList")]
        public List<string> CommandTargetList
        {
            get;
            set;
        }

        [ProtoMember(3)]
        [JsonProperty("protocolType")]
        public CommandProtocolType ProtocolType
        {
            get;
            set;
        }

        [ProtoMember(4)]
        [JsonProperty("listenPort")]
        public ushort ListenPort
        {
            get;
            set;
        }

        /// <summary>
        /// Global accepts all ids; any other scope needs a non-null list that contains targetId.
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

    /// <summary>
    /// Any of the three items may be null when its mode is absent from the message.
    /// </summary>
    [ProtoContract]
    public class StudentScreenMonitorCommandInfo
    {
        [ProtoMember(1)]
        [JsonProperty("bigModeCommand")]
        public StudentScreenMonitorItem BigModeCommand
        {
            get;
            set;
        }

        [ProtoMember(2)]
        [JsonProperty("middleModeCommand")]
        public StudentScreenMonitorItem MiddleModeCommand
        {
            get;
            set;
        }

        [ProtoMember(3)]
        [JsonProperty("smallModeCommand")]
        public StudentScreenMonitorItem SmallModeCommand
        {
            get;
            set;
        }
    }
}
