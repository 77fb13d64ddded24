namespace MireRa.Model.OnlineTest
{
    /// <summary>
    /// One option of an exercise (or one blank of a fill-in exercise) with the share of the class
    /// that chose it.
    /// </summary>
    public class ChoiceItem
    {
        /// <summary>
        /// Option letter (A, B ...) or blank number.
        /// </summary>
        public string Number { get; set; }

        public string Content { get; set; }

        public bool IsRight { get; set; }

        /// <summary>
        /// Share of the students who chose the option, from 0 to 1.
        /// </summary>
        public double Percent { get; set; }
    }

    /// <summary>
    /// Where an online-test paper comes from.
    /// </summary>
    public enum PaperTypeFrom
    {
        /// <summary>
        /// A paper put together from exercises.
        /// </summary>
        GroupPaper,
        /// <summary>
        /// An answer-card test.
        /// </summary>
        AnswerCard
    }
}
