/*
 * Carries one interactive mode, named by CommandHeader, with its content to the targeted
 * terminals. The content exists twice: CommandContent for JSON and CommandContentBytes for
 * protobuf, so which one a receiver reads depends on the serializer that produced the message.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using ProtoBuf;
using BelraTro.MireRa.Communication.Data;
using Newtonsoft.Json;

namespace BelraTro.MireRa.Communication.Data.Command
{
    [ProtoContract]
    public class MutexInteractiveCommand :
        ICommandSequentialNumber,
        ICommandTargetScope, 
        ICommandHeader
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
        /// An unset header decodes as 0, which is ClassRoomOper, not None (-1).
        /// </summary>
        [ProtoMember(4)]
        [JsonProperty("commandHeader")]
        public MutexInteractiveStatus CommandHeader
        {
            get;
            set;
        }

        [ProtoIgnore]//此属性序列化器将自动跳过,我自已进行序列化
        [JsonProperty("commandContent")]
        public Object CommandContent
        {
            get;
            set;
        }

        /// <summary>
        /// Tag 5 holds the content bytes and has no JSON key.
        /// </summary>
        [ProtoMember(5)]
        [JsonIgnore]
        public byte[] CommandContentBytes
        {
            get;
            set;
        }

        /// <summary>
        /// Returns true for Global, else only when CommandTargetList exists and contains targetId.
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
