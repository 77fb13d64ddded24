namespace MireRa.Device.CKAnswerCard
{
    /// <summary>
    /// One question of an answer-card session: sent to the receiver when the session starts, and given
    /// back with the choices a card pressed for it.
    /// </summary>
    public class MultiAnswerQuestionData
    {
        /// <summary>
        /// 题号
        /// </summary>
        public int QuestionNumber { get; set; }

        /// <summary>
        /// 题型
        /// </summary>
        public AnswerQuestionType QuestionType { get; set; }

        /// <summary>
        /// 可选范围（开始时）/ 所选选项（回答时）
        /// </summary>
        public AnswerChoiceItem QuestionChoiceRange { get; set; }
    }
}
