/*
 * Carries a list of groups, each with an id, a name and an integer score, to the terminals chosen
 * by the target scope. It is serialized with protobuf-net tags and Json.NET keys, and receivers
 * filter it with IsNeedToResponseCommand.
 */
using System.Collections.Generic;
using ProtoBuf;
using BelraTro.MireRa.Communication.Data;
using Newtonsoft.Json;

namespace BelraTro.MireRa.Communication.Data.Command
{
    /// <summary>
    /// One group entry; Score is a signed int, so negative scores can be represented.
    /// </summary>
    [ProtoContract]
    public class GroupInfoCmd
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
        [JsonProperty("score")]
        public int Score
        {
            get;
            set;
        }
    }

    [ProtoContract]
    public class GroupCommand :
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
        /// Null when the message omits it, since no initializer is set.
        /// </summary>
        [ProtoMember(4)]
        [JsonProperty("groupsInfo")]
        public List<GroupInfoCmd> GroupsInfo
        {
            get;
            set;
        }

        /// <summary>
        /// Returns true for Global; otherwise, for example with Partion and the list ["a"], only
        /// targetId "a" is accepted, and a null list rejects every id.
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
