using System.Collections.ObjectModel;

namespace MireRa.Model.WorkShow
{
    /// <summary>
    /// A student and the student's work for one question.
    /// </summary>
    public class StudentWritingModel
    {
        public StudentModel Student { get; set; }

        public SubjectiveQuestionStudentAnswer Writing { get; set; }
    }

    /// <summary>
    /// The works of one group for one question.
    /// </summary>
    public class GroupStudentWritingModel
    {
        public GroupStudentWritingModel()
        {
            StudentWritings = new ObservableCollection<StudentWritingModel>();
        }

        public GroupModel Group { get; set; }

        public ObservableCollection<StudentWritingModel> StudentWritings { get; private set; }
    }

    /// <summary>
    /// One collected question and the works of the class, group by group.
    /// </summary>
    public class QuestionWritingModel
    {
        public QuestionWritingModel()
        {
            ClassStudentsWriting = new ObservableCollection<GroupStudentWritingModel>();
        }

        public string QuestionId { get; set; }

        public string QuestionTitle { get; set; }

        public ObservableCollection<GroupStudentWritingModel> ClassStudentsWriting { get; private set; }
    }
}
