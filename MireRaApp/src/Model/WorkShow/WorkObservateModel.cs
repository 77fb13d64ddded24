using System.Collections.Generic;

namespace MireRa.Model.WorkShow
{
    /// <summary>
    /// A collected question as reported to the phone remote: its id, title and the students who
    /// have handed in work.
    /// </summary>
    public class WorkQuestionModel
    {
        public string QuestionId { get; set; }

        public string QuestionTitle { get; set; }

        public List<string> StudentIdList { get; set; }
    }

    /// <summary>
    /// The collected questions as reported to the phone remote (serialized as a JSON array).
    /// </summary>
    public class WorkObservateModel : List<WorkQuestionModel>
    {
        private static readonly WorkObservateModel instance = new WorkObservateModel();

        public static WorkObservateModel Instance
        {
            get { return instance; }
        }
    }
}
