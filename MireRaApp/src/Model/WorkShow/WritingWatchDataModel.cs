using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace MireRa.Model.WorkShow
{
    /// <summary>
    /// The questions collected in this lesson's work show, in order. Each new question gets a
    /// fresh, empty work for every student of the current class, grouped as the class is; the
    /// same work object is kept in the student's SubjectiveQuestionAnswerDic under the question
    /// id, where the receiver fills it.
    /// </summary>
    public class WritingWatchDataModel : ObservableCollection<QuestionWritingModel>, IDisposable
    {
        private static WritingWatchDataModel instance = new WritingWatchDataModel();

        public static WritingWatchDataModel Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Id of the question being collected (the last one added).
        /// </summary>
        public string CurrentQuestionId { get; set; }

        public QuestionWritingModel GetQuestionWritingModel(string questionId)
        {
            return this.FirstOrDefault(q => q.QuestionId == questionId);
        }

        public void AddNewQuestion(string questionId, string questionTitle)
        {
            QuestionWritingModel question = new QuestionWritingModel { QuestionId = questionId, QuestionTitle = questionTitle };
            ClassModel currentClass = ClassModel.CurrentClass;
            if (currentClass != null)
            {
                foreach (GroupModel group in currentClass.Groups)
                {
                    GroupStudentWritingModel groupWriting = new GroupStudentWritingModel { Group = group };
                    foreach (StudentModel student in currentClass.StudentCollectionModel.StudentInfo.Where(s => s.BelongToGroup == group))
                    {
                        SubjectiveQuestionStudentAnswer answer = new SubjectiveQuestionStudentAnswer { StudentId = student.Id, QuestionId = questionId };
                        student.SubjectiveQuestionAnswerDic[questionId] = answer;
                        groupWriting.StudentWritings.Add(new StudentWritingModel { Student = student, Writing = answer });
                    }
                    question.ClassStudentsWriting.Add(groupWriting);
                }
            }
            Add(question);
            CurrentQuestionId = questionId;
        }

        /// <summary>
        /// Switches comparison mode for all works of the question.
        /// </summary>
        public void SetStudentWritingIsCompare(string questionId, bool isCompare)
        {
            QuestionWritingModel question = GetQuestionWritingModel(questionId);
            if (question == null)
            {
                return;
            }
            foreach (GroupStudentWritingModel group in question.ClassStudentsWriting)
            {
                foreach (StudentWritingModel writing in group.StudentWritings)
                {
                    writing.Writing.IsCompareAnswer = isCompare;
                }
            }
        }

        /// <summary>
        /// Drops all questions and the works the students hold for them.
        /// </summary>
        public void Dispose()
        {
            foreach (QuestionWritingModel question in this)
            {
                foreach (GroupStudentWritingModel group in question.ClassStudentsWriting)
                {
                    foreach (StudentWritingModel writing in group.StudentWritings)
                    {
                        if (writing.Student != null)
                        {
                            writing.Student.SubjectiveQuestionAnswerDic.Remove(question.QuestionId);
                        }
                    }
                }
            }
            Clear();
            CurrentQuestionId = null;
        }
    }
}
