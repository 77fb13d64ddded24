/*
 * Carries the parameters of a single vote: the protocol, the step from UniqueVoteSubCommand, an
 * answer port, a repeat count, the selected student, a VoteResult, the correct answer, a countdown
 * start and a reset flag.
 */
using BelraTro.MireRa.Communication.Data;
using ProtoBuf;
using Newtonsoft.Json;

namespace BelraTro.MireRa.Communication.Data.Command
{
    /// <summary>
    /// Unlike the commands it has no sequence number or target scope, so it has no
    /// IsNeedToResponseCommand filter.
    /// </summary>
    [ProtoContract]
    public class UniqueVoteCommandParams :
        ICommandProtocolType
    {
        [ProtoMember(1)]
        [JsonProperty("protocolType")]
        public CommandProtocolType ProtocolType
        {
            get;
            set;
        }

        /// <summary>
        /// An unset step decodes as 0, which is End.
        /// </summary>
        [ProtoMember(2)]
        [JsonProperty("uniqueVoteSubCommand")]
        public UniqueVoteSubCommand UniqueVoteSubCommand
        {
            get;
            set;
        }

        /// <summary>
        /// A ushort port; it is 0 when absent.
        /// </summary>
        [ProtoMember(3)]
        [JsonProperty("receiveAnswerPort")]
        public ushort ReceiveAnswerPort
        {
            get;
            set;
        }

        [ProtoMember(4)]
        [JsonProperty("repeateUniqueVoteTimes")]
        public int RepeateUniqueVoteTimes
        {
            get;
            set;
        }

        [ProtoMember(5)]
        [JsonProperty("selectedStudentId")]
        public string SelectedStudentId
        {
            get;
            set;
        }

        [ProtoMember(6)]
        [JsonProperty("voteResult")]
        public VoteResult VoteResult
        {
            get;
            set;
        }

        [ProtoMember(7)]
        [JsonProperty("correctAnswer")]
        public string CorrectAnswer
        {
            get;
            set;
        }

        [ProtoMember(8)]
        [JsonProperty("countdownStartpoint")]
        public int CountdownStartpoint
        {
            get;
            set;
        }

        [ProtoMember(9)]
        [JsonProperty("enableResetCounter")]
        public bool EnableResetCounter {
            get;
            set;
        }
    }
}
