/*
 * Defines MessageCommand, a command with an on/off switch and free-form content for the terminals
 * in its target scope; MessageCommandParams holds a single receive port.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using BelraTro.MireRa.Communication.Data;
using Newtonsoft.Json;

namespace BelraTro.MireRa.Communication.Data.Command
{
    [ProtoContract]
    public class MessageCommandParams
    {
        [ProtoMember(1)]
        [JsonProperty("receivePort")]
        public ushort ReceivePort
        {
            get;
            set;
        }
    }

    [ProtoContract]
    public class MessageCommand :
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
        /// Only Json.NET writes this object; protobuf-net skips it, so in protobuf form the content
        /// has to be in CommandContentBytes.
        /// </summary>
        [ProtoIgnore]
        [JsonProperty("commandContent")]
        public Object CommandContent
        {
            get;
            set;
        }

        /// <summary>
        /// The protobuf counterpart of CommandContent at tag 5, left out of JSON; neither property
        /// is filled from the other here.
        /// </summary>
        [ProtoMember(5)]
        [JsonIgnore]
        public byte[] CommandContentBytes
        {
            get;
            set;
        }

        /// <summary>
        /// Global accepts every id; otherwise a null CommandTargetList rejects all ids, and a list
        /// like ["s1"] accepts only "s1".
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
