/*
 * Starts, ends or announces the result of picking a student for the targeted terminals;
 * PickStudentSubCommand selects the step, and the picked id and time are carried as strings.
 */
using System.Collections.Generic;
using BelraTro.MireRa.Communication.Data;
using ProtoBuf;
using Newtonsoft.Json;

namespace BelraTro.MireRa.Communication.Data.Command
{
    [ProtoContract]
    public class PickStudentCommand :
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
		/// An unset step decodes as 0, which is End.
		/// </summary>
		[ProtoMember(4)]
		[JsonProperty("pickStudentSubCommand")]
		public PickStudentSubCommand PickStudentSubCommand
		{
			get;
			set;
		}

        [ProtoMember(5)]
        [JsonProperty("pickStudentId")]
        public string PickStudentId
        {
            get;
            set;
        }

		/// <summary>
		/// PickTime is a plain string; no format is enforced here.
		/// </summary>
		[ProtoMember(6)]
		[JsonProperty("pickTime")]
		public string PickTime
		{
			get;
			set;
		}

        /// <summary>
        /// Global accepts all ids; otherwise a list of ["a","b"] accepts only "a" and "b", and a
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
