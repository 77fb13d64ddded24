/*
 * Carries the question type, question count and options per question from the setup screen when
 * answering starts.
 */
using MireRa.CommonUtils;
using BelraTro.MireRa.Communication.Data.Command;

namespace MireRa.Modules.InterVote
{
    public class StuAnswerPushParam
    {
        public QuestionTypes QuesType { get; set; }

        public int QuesNum { get; set; }

        public int QuesOptinNum { get; set; }
    }
}
