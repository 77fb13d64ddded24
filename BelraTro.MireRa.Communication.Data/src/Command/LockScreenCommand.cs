/*
 * Turns screen locking on or off for the chosen terminals, with LockScreenType picking a style
 * such as a black screen. The switch, the scope and the sequence number come from the shared
 * command interfaces.
 */
using System.Collections.Generic;
using BelraTro.MireRa.Communication.Data;
using ProtoBuf;
using Newtonsoft.Json;

namespace BelraTro.MireRa.Communication.Data.Command
{
    [ProtoContract]
    public class LockScreenCommand :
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
        /// A byte enum; an unset value is 0, which is Default and its alias Normal.
        /// </summary>
        [ProtoMember(5)]
        [JsonProperty("lockScreenType")]
        public LockScreenType LockScreenType
        {
            get;
            set;
        }

        /// <summary>
        /// Global accepts every id; any other scope accepts only ids in CommandTargetList, and a
        /// null list accepts none.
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
