using System.Collections.Generic;

namespace MireRa.Model.InteractClassData
{
    /// <summary>
    /// Lesson record of one HTML exercise sent to the class: the question and every student's
    /// answer, with files relative to the class data folder.
    /// </summary>
    public class HtmlExerciseData
    {
        public H5QuesionInfo QuestionInfo { get; set; }

        public List<ExerciseAnswerInfo> StudentAnswerInfo { get; set; }
    }

    public class H5QuesionInfo
    {
        public string Id { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// Id of the board page the exercise was sent from.
        /// </summary>
        public string BelongId { get; set; }

        public string ContentFilePath { get; set; }

        public string TimeLength { get; set; }

        public string QuestionType { get; set; }

        public string CorrectAnswer { get; set; }

        public string CorrectRate { get; set; }

        public string JoinExerciseSumNum { get; set; }

        public string SubmitNum { get; set; }
    }

    /// <summary>
    /// One student's answer; only StudentId and StudentName are set when nothing was handed in.
    /// </summary>
    public class ExerciseAnswerInfo
    {
        public string StudentId { get; set; }

        public string StudentName { get; set; }

        public string AnswerImageFilePath { get; set; }

        public string Times { get; set; }

        public string TrueNum { get; set; }

        public string ErrorNum { get; set; }

        public string RightPercent { get; set; }

        public string AnswerReslut { get; set; }

        public string StartTime { get; set; }

        public string EndTime { get; set; }

        public string CheckNum { get; set; }

        public string IsRecognise { get; set; }

        public string OptionImgList { get; set; }

        public string Score { get; set; }

        public string OptionNum { get; set; }
    }
}
