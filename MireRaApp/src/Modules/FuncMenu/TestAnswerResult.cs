using System;
using MireRa.CommonUtils;
using MireRa.Model;

namespace MireRa.Modules.FuncMenu
{
    /// <summary>
    /// Score band of an exercise result: A is 100, B 90-99, C 80-89, D 70-79, E 60-69, F below 60.
    /// </summary>
    public enum ScoreLevel
    {
        A,
        B,
        C,
        D,
        E,
        F
    }

    /// <summary>
    /// One student's answer to an HTML exercise sent to the class. HtmlExerciseServer fills it
    /// from the answer JSON a tablet returns; the result views group and list it.
    /// </summary>
    public class TestAnswerResult
    {
        private string selected = string.Empty;
        private string ans = string.Empty;

        public TestAnswerResult(StudentModel stuInfo)
        {
            StuInfo = stuInfo;
        }

        public StudentModel StuInfo { get; private set; }

        /// <summary>
        /// Whether the student's tablet was online when the exercise was sent.
        /// </summary>
        public bool IsActive { get; set; }

        public bool IsSubmit { get; set; }

        /// <summary>
        /// Letters of the chosen options, e.g. "AC".
        /// </summary>
        public string Selected
        {
            get { return selected; }
            set { selected = value ?? string.Empty; }
        }

        /// <summary>
        /// The answer as the exercise reports it (a judgement question answers "A" for true).
        /// </summary>
        public string Ans
        {
            get { return ans; }
            set { ans = value ?? string.Empty; }
        }

        public string TrueNum { get; set; }

        public string ErrorNum { get; set; }

        public string StartTime { get; set; }

        public string EndTime { get; set; }

        public TimeSpan Finishtime { get; set; }

        public string Checknum { get; set; }

        public string Score { get; set; }

        public string OptionNum { get; set; }

        public string AnswerReslut { get; set; }

        public bool IsSuccess { get; set; }

        /// <summary>
        /// Questions of a survey left unanswered.
        /// </summary>
        public int UnFinishedCount { get; set; }

        public string OptionImgList { get; set; }

        public string IsRecognise { get; set; }

        /// <summary>
        /// Mistakes reported by an exercise made with TAuthor.
        /// </summary>
        public int ErrorCount { get; set; }

        /// <summary>
        /// Full marks of an exercise made with TAuthor.
        /// </summary>
        public double FullMarks { get; set; }

        public byte[] AnswerImageData { get; set; }

        public string AnswerImagePath { get; set; }

        /// <summary>
        /// Share of right answers, TrueNum / (TrueNum + ErrorNum), from 0 to 1.
        /// </summary>
        public double RightPercent
        {
            get
            {
                double right, wrong;
                double.TryParse(TrueNum, out right);
                double.TryParse(ErrorNum, out wrong);
                if (right + wrong <= 0)
                {
                    return 0;
                }
                return Math.Round(right / (right + wrong), 2);
            }
        }

        /// <summary>
        /// Share of full marks reached in an exercise made with TAuthor, from 0 to 1.
        /// </summary>
        public double RightRate
        {
            get
            {
                double score;
                if (FullMarks <= 0 || !double.TryParse(Score, out score))
                {
                    return 0;
                }
                return Math.Round(score / FullMarks, 2);
            }
        }

        /// <summary>
        /// Score band: from RightRate when the exercise reports full marks (TAuthor), otherwise
        /// from RightPercent.
        /// </summary>
        public ScoreLevel Level
        {
            get
            {
                double percent = Math.Round((FullMarks > 0 ? RightRate : RightPercent) * 100);
                if (percent >= 100)
                {
                    return ScoreLevel.A;
                }
                if (percent >= 90)
                {
                    return ScoreLevel.B;
                }
                if (percent >= 80)
                {
                    return ScoreLevel.C;
                }
                if (percent >= 70)
                {
                    return ScoreLevel.D;
                }
                if (percent >= 60)
                {
                    return ScoreLevel.E;
                }
                return ScoreLevel.F;
            }
        }
    }
}
