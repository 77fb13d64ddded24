/*
 * Pairs a student with that student's vote in one round of answering. The result object calls
 * OnPropertyChanged, so bound views update when an answer arrives or is marked right.
 */
using System;

namespace MireRa.Model.InterVote
{
    /// <summary>
    /// 一个学生在一轮答题中的投票
    /// </summary>
    public class StudentVoteModel
    {
        public StudentModel Student { get; set; }

        /// <summary>
        /// Created up front, so a student who has not answered yet has an empty result rather than
        /// null.
        /// </summary>
        public StudentVoteResult VoteResult { get; set; } = new StudentVoteResult();
    }

    /// <summary>
    /// 投票结果：收到的原样答案、换成选项编号并排好序的答案、是否答对
    /// </summary>
    public class StudentVoteResult : ObservableObject
    {
        private string voteResult = string.Empty;
        /// <summary>
        /// 收到的答案，空串表示尚未提交
        /// </summary>
        public string VoteResult
        {
            get { return voteResult; }
            set
            {
                // Setting an equal value returns early, so no change event fires.
                if (voteResult == value) return;
                voteResult = value;
                OnPropertyChanged("VoteResult");
            }
        }

        /// <summary>
        /// 换成选项编号并排好序的答案，与正确答案比对
        /// </summary>
        public string OriginVoteResult { get; set; } = string.Empty;

        private bool isCorrectAnswer;
        public bool IsCorrectAnswer
        {
            get { return isCorrectAnswer; }
            set
            {
                if (isCorrectAnswer == value) return;
                isCorrectAnswer = value;
                OnPropertyChanged("IsCorrectAnswer");
            }
        }
    }
}
