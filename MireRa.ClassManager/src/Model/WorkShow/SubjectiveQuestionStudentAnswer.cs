using System.Windows.Media.Imaging;
using BelraTro.MireRa.Communication.Data.Heartbeat;
using MireRa.CommonUtils;

namespace MireRa.Model.WorkShow
{
    /// <summary>
    /// One student's work for a subjective question: the picture (and handwriting or video) the
    /// student's terminal sent, and whether the teacher picked it for comparison.
    /// </summary>
    public class SubjectiveQuestionStudentAnswer : NotifyBase
    {
        private BitmapSource answerImage;
        private bool isSubmit;
        private bool isselect;
        private bool isCompareAnswer;

        public string StudentId { get; set; }

        public string QuestionId { get; set; }

        public BitmapSource AnswerImage
        {
            get { return answerImage; }
            set
            {
                answerImage = value;
                RaisePropertyChanged("AnswerImage");
            }
        }

        public string AnswerImagePath { get; set; }

        public string AnswerVideoPath { get; set; }

        public byte[] HandwritingData { get; set; }

        public int HandwritingWidth { get; set; }

        public int HandwritingHeight { get; set; }

        public StudentTerminalType StudentTerminalType { get; set; }

        public bool IsSubmit
        {
            get { return isSubmit; }
            set
            {
                if (isSubmit == value)
                {
                    return;
                }
                isSubmit = value;
                RaisePropertyChanged("IsSubmit");
            }
        }

        /// <summary>
        /// Picked for comparison.
        /// </summary>
        public bool Isselect
        {
            get { return isselect; }
            set
            {
                if (isselect == value)
                {
                    return;
                }
                isselect = value;
                RaisePropertyChanged("Isselect");
            }
        }

        /// <summary>
        /// The question is in comparison mode: a click picks the work instead of enlarging it.
        /// </summary>
        public bool IsCompareAnswer
        {
            get { return isCompareAnswer; }
            set
            {
                if (isCompareAnswer == value)
                {
                    return;
                }
                isCompareAnswer = value;
                RaisePropertyChanged("IsCompareAnswer");
            }
        }
    }
}
