/*
 * Lists the class-test steps End 0, Begin 1, ForceCollectPapers 2 and the paper-sent notice 3;
 * each upper-case alias shares one of those numbers.
 */
namespace BelraTro.MireRa.Communication.Data.Command
{
    public enum ClassTestSubCommand
    {
        End,

        Begin,

        ForceCollectPapers,

        ExamPaperNormalSendFinishedNotify,

        EXAM_FINISH_NO_GATHER = End, EXAM_BEGIN = Begin, TIME_UP = ForceCollectPapers,
        NOTIFY_PAPER_SEND_FINISHED = ExamPaperNormalSendFinishedNotify
    }
}
