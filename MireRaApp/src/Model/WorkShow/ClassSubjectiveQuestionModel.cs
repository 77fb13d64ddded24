using System.Collections.ObjectModel;
using MireRa.CommonUtils;

namespace MireRa.Model.WorkShow
{
    /// <summary>
    /// A subjective question of the lesson and the works handed in for it.
    /// </summary>
    public class ClassSubjectiveQuestionModel : NotifyBase
    {
        private bool isSelect;

        public ClassSubjectiveQuestionModel()
        {
            StudentAnswers = new ObservableCollection<SubjectiveQuestionStudentAnswer>();
        }

        public string Id { get; set; }

        public string Title { get; set; }

        public ObservableCollection<SubjectiveQuestionStudentAnswer> StudentAnswers { get; private set; }

        /// <summary>
        /// The question is the one being shown.
        /// </summary>
        public bool IsSelect
        {
            get { return isSelect; }
            set
            {
                if (isSelect == value)
                {
                    return;
                }
                isSelect = value;
                RaisePropertyChanged("IsSelect");
            }
        }
    }

    /// <summary>
    /// The subjective questions of the lesson.
    /// </summary>
    public class ClassSubjectiveQuestionCollectionModel : ObservableCollection<ClassSubjectiveQuestionModel>
    {
        private static readonly ClassSubjectiveQuestionCollectionModel instance = new ClassSubjectiveQuestionCollectionModel();

        public static ClassSubjectiveQuestionCollectionModel Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Id of the question being shown.
        /// </summary>
        public string CurrentQuestionId { get; set; }
    }
}
