/*
 * Backs the vote statistics panel by turning stored answer data for a board into bar heights,
 * submission counts and a correct-answer percentage, and by letting the teacher mark or unmark
 * options as the answer key. UpdateInfo fills the option list, attempt count and submission
 * figures for a given board id. ReCalculatePercent, the two answer-key commands and
 * CalculateRightPercent instead work on the board currently open in Course.Instance, reading the
 * shared StudentAnswerManage store. Editing the key writes IsRight and CorrectAnswer into the
 * stored question model and then rescores every student's vote for the current attempt. The close,
 * answer-again, compare and detail buttons only raise events for whoever hosts this model.
 */
using MireRa.CommonUtils;
using MireRa.DrawingBoard.Core.Model;
using MireRa.DrawingBoard.Core.PageManager;
using MireRa.Model;
using MireRa.Model.InterVote;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MireRa.Modules.InterVote
{
    public class VoteStatisticFrontViewModel : ObservableObject
    {
        public event Action OnCloseClick;

        public event Action OnAnswerAgain;

        public event Action OnCompareView;

        public event Action<AnswerOption> OnSelectItemChecked;

        #region 选项绑定数据源

        /// <summary>
        /// Option list the chart binds to; UpdateInfo replaces it with a new collection rather than
        /// editing it in place.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<AnswerOption> answerOptionsourceItems = new System.Collections.ObjectModel.ObservableCollection<AnswerOption>();

        /// <summary>
        /// 选项统计数据源
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<AnswerOption> AnswerOptionSourceItems
        {
            set
            {
                if (this.answerOptionsourceItems != value)
                {
                    this.answerOptionsourceItems = value;
                    OnPropertyChanged("AnswerOptionSourceItems");
                }
                // Notify is raised on every assignment, even when the same collection is set
                // again, while OnPropertyChanged fires only on an actual change.
                this.Notify("AnswerOptionSourceItems");
            }
            get
            {

                return this.answerOptionsourceItems;
            }
        }
        #endregion

        #region 数据绑定

        /// <summary>
        /// 第几题
        /// </summary>
        private int currentQuestionIndex;

        /// <summary>
        /// 总人数
        /// </summary>
        private double sumNum = ClassModel.CurrentClass.StudentCollectionModel.StudentInfo.Count;

        /// <summary>
        /// 总人数
        /// </summary>
        public double SumNum
        {
            // Starts from the class roster size and is replaced by UpdateInfo with the number of
            // student entries in the attempt's vote data.
            set
            {
                if (sumNum != value)
                {
                    sumNum = value;
                    OnPropertyChanged("SumNum");
                    this.Notify("SumNum");
                }
            }
            get
            {

                return sumNum;
            }
        }

        /// <summary>
        /// 提交人数
        /// </summary>
        private double submitNum;

        /// <summary>
        /// 提交人数
        /// </summary>
        public double SubmitNum
        {
            set
            {
                if (submitNum != value)
                {
                    submitNum = value;
                    OnPropertyChanged("SubmitNum");
                    this.Notify("SubmitNum");
                }
            }
            get
            {

                return submitNum;
            }
        }


        /// <summary>
        /// Attempt count copied from the stored board data; UpdateInfo also uses it to choose which
        /// attempt's votes to count.
        /// </summary>
        private int answerTime;
        /// <summary>
        /// 答题次数
        /// </summary>
        public int AnswerTime
        {
            set
            {
                if (answerTime != value)
                {
                    answerTime = value;
                    OnPropertyChanged("AnswerTime");
                    this.Notify("AnswerTime");
                }
            }
            get
            {

                return answerTime;
            }
        }

        /// <summary>
        /// 竖图比例
        /// </summary>
        private int optionMax;

        /// <summary>
        /// 正确率
        /// </summary>
        private double rightPercent;
        /// <summary>
        /// 正确率
        /// </summary>
        public double RightPercent
        {
            // Held as a percentage rather than a fraction: CalculateRightPercent rounds the
            // fraction to three places and multiplies by 100, so values look like 23.3.
            set
            {
                if (rightPercent != value)
                {
                    rightPercent = value;
                    OnPropertyChanged("RightPercent");
                    this.Notify("RightPercent");
                }
            }
            get
            {
                return rightPercent;
            }
        }

        /// <summary>
        /// Starts true and is switched off by UpdateInfo once the board has reached three attempts;
        /// nothing in this class sets it back to true.
        /// </summary>
        private bool canAnswerAgain = true;
        /// <summary>
        /// 是否能再次答题
        /// </summary>
        public bool CanAnswerAgain
        {
            set
            {
                if (canAnswerAgain != value)
                {
                    canAnswerAgain = value;
                    OnPropertyChanged("CanAnswerAgain");
                    this.Notify("CanAnswerAgain");
                }
            }
            get
            {

                return canAnswerAgain;
            }
        }

        /// <summary>
        /// Starts true; CalculateRightPercent sets it false whenever the answer key is null or
        /// empty and true otherwise.
        /// </summary>
        private bool hasSetAnswer = true;
        /// <summary>
        /// 是否已经设置好答案
        /// </summary>
        public bool HasSetAnswer
        {
            set
            {
                if (hasSetAnswer != value)
                {
                    hasSetAnswer = value;
                    OnPropertyChanged("HasSetAnswer");
                    this.Notify("HasSetAnswer");
                }
            }
            get
            {

                return hasSetAnswer;
            }
        }
        #endregion

        #region 按钮命令

        public DelegateCommand CloseCmd
        {
            get
            {
                // Each read of the property builds a fresh command that forwards to OnCloseClick,
                // and a click with no subscriber does nothing; the other parameterless commands
                // below follow the same pattern.
                return new DelegateCommand(() =>
                {
                    if (this.OnCloseClick != null)
                    {
                        this.OnCloseClick();
                    }
                });
            }
        }

        public DelegateCommand AnswerAgainCmd
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    if (this.OnAnswerAgain != null)
                    {
                        this.OnAnswerAgain();
                    }
                });
            }
        }

        public DelegateCommand CompareViewCmd
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    if (this.OnCompareView != null)
                    {
                        this.OnCompareView();
                    }
                });
            }
        }

        public DelegateCommand<AnswerOption> SetAnswerViewCmd
        {
            get
            {
                // Adds the clicked option to the answer key and rescores; see SetAnswerChecked.
                return new DelegateCommand<AnswerOption>(item =>
                {
                    SetAnswerChecked(item);
                });
            }
        }

        public DelegateCommand<AnswerOption> CancelSetAnswerViewCmd
        {
            get
            {
                // Removes the clicked option from the answer key and rescores; see
                // CancelSetAnswerChecked.
                return new DelegateCommand<AnswerOption>(item =>
                {
                    CancelSetAnswerChecked(item);
                });
            }
        }

        public DelegateCommand<AnswerOption> ViewAnswerDetailCmd
        {
            get
            {
                // Hands the clicked option to OnSelectItemChecked subscribers without touching any
                // stored data.
                return new DelegateCommand<AnswerOption>(item =>
                {
                    if (this.OnSelectItemChecked != null)
                    {
                        this.OnSelectItemChecked(item);
                    }
                });
            }
        }
        #endregion

        #region 构造函数

        public VoteStatisticFrontViewModel()
        {
        }
        #endregion

        #region 公共方法

        /// <summary>
        /// 重新计算正确率
        /// </summary>
        public void ReCalculatePercent()
        {
            // Reads the stored answer key of the selected question on the board open in
            // Course.Instance and rescores with it; if the store has nothing for that board,
            // RightPercent and HasSetAnswer keep their values.
            var boardId = MireRa.DrawingBoard.Core.PageManager.Course.Instance.CurrentBoard.PageGuid.ToString();
            var boardAnswer = StudentAnswerManage.Instance.GetBoardAnswerData(boardId);
            if (boardAnswer == null)
            {
                return;
            }

            var rightAnswer = boardAnswer.SingleQuesionAnswerModelList[currentQuestionIndex].CorrectAnswer;

            CalculateRightPercent(rightAnswer);
        }
        /// <summary>
        /// Scores the current attempt (StudentAnswerManage.CurrentAnswerTimes) against rightAnswer.
        /// A null or empty key clears HasSetAnswer and yields 0 without touching student results.
        /// Otherwise each student's IsCorrectAnswer comes from exact string equality of
        /// OriginVoteResult with the whole key, so with key "AC" a vote of "A" counts as wrong. The
        /// divisor is the class roster, not the submitters: 7 correct in a class of 30 gives 7/30 =
        /// 0.2333, rounded to 0.233, so RightPercent becomes 23.3.
        /// </summary>
        public void CalculateRightPercent(string rightAnswer)
        {
           
            double rightPercent = 0;
            var boardId = MireRa.DrawingBoard.Core.PageManager.Course.Instance.CurrentBoard.PageGuid.ToString();
            var boardAnswer = StudentAnswerManage.Instance.GetTimeAnswerData(boardId, StudentAnswerManage.Instance.CurrentAnswerTimes);
            //生成正确率
            if (string.IsNullOrEmpty(rightAnswer))
            {
                this.HasSetAnswer = false;
                rightPercent = 0;
            }
            else
            {

                this.HasSetAnswer = true;

                foreach (var item in boardAnswer.StudentVoteModelList)
                {
                    if (string.IsNullOrEmpty(rightAnswer))
                    {
                        item.VoteResult.IsCorrectAnswer = false;
                    }
                    else
                    {
                        item.VoteResult.IsCorrectAnswer = item.VoteResult.OriginVoteResult.Equals(rightAnswer);
                    }
                }
                var actual = boardAnswer.StudentVoteModelList.Count(s => s.VoteResult.IsCorrectAnswer == true);
                var sum = ClassModel.CurrentClass.StudentCollectionModel.StudentInfo.Count(); ;
                // With an empty roster the method returns here, so RightPercent keeps its previous
                // value even though the IsCorrectAnswer flags were already updated above.
                if (sum == 0)
                {
                    return;
                }
                rightPercent = Math.Round(actual * 1.0 / sum, 3);

                // AvgPercent is kept on the attempt data as a fraction with four decimals, e.g.
                // 0.2333, unlike RightPercent, which is a percentage.
                boardAnswer.AvgPercent = Math.Round(actual * 1.0 / sum, 4);

            }
            RightPercent = rightPercent * 100;
        }

        /// <summary>
        /// Takes one option out of the key: clears IsRight on the stored option with the matching
        /// Number, removes that Number from CorrectAnswer through Common.Utility.RemoveString, and
        /// rescores. Both edits go to the board answer object returned by StudentAnswerManage.
        /// </summary>
        private void CancelSetAnswerChecked(AnswerOption obj)
        {
            var boardId = MireRa.DrawingBoard.Core.PageManager.Course.Instance.CurrentBoard.PageGuid.ToString();

            var boardAnswer = StudentAnswerManage.Instance.GetBoardAnswerData(boardId);
            if (boardAnswer == null)
            {
                return;
            }
            boardAnswer.SingleQuesionAnswerModelList[currentQuestionIndex].AnswerOptionList.FirstOrDefault(o => o.Number == obj.Number).IsRight = false;
            boardAnswer.SingleQuesionAnswerModelList[currentQuestionIndex].CorrectAnswer = Common.Utility.RemoveString(boardAnswer.SingleQuesionAnswerModelList[currentQuestionIndex].CorrectAnswer, obj.Number);
            CalculateRightPercent(boardAnswer.SingleQuesionAnswerModelList[currentQuestionIndex].CorrectAnswer);
        }

        /// <summary>
        /// Adds an option to the answer key of the selected question and rescores. For
        /// true-or-false questions the key is replaced by the clicked Number, so only one option is
        /// right; for other types the Number is appended, so several options can be right at once.
        /// </summary>
        private void SetAnswerChecked(AnswerOption obj)
        {
            var boardId = MireRa.DrawingBoard.Core.PageManager.Course.Instance.CurrentBoard.PageGuid.ToString();

            var boardAnswer = StudentAnswerManage.Instance.GetBoardAnswerData(boardId);
            if (boardAnswer == null)
            {
                return;
            }
            var rightAnswer = boardAnswer.SingleQuesionAnswerModelList[currentQuestionIndex].CorrectAnswer;


            // 实现反选功能（如果当前的正确答案只有一个，则新选的题目就把原来的顶掉）
            if (StudentAnswerManage.Instance.CurrentQuestionType == BelraTro.MireRa.Communication.Data.Command.QuestionTypes.TrueOrFalse)
            {
                // With no key yet, only the clicked option is flagged. With an existing key, the
                // option whose Number ends with "对" is taken to sit at index 0 and the other at
                // index 1, and the two flags are always set opposite to each other.
                if (string.IsNullOrEmpty(rightAnswer))
                {
                    boardAnswer.SingleQuesionAnswerModelList[currentQuestionIndex].AnswerOptionList.FirstOrDefault(o => o.Number == obj.Number).IsRight = true;
                }
                else
                {
                    if (obj.Number.EndsWith("对"))
                    {
                        boardAnswer.SingleQuesionAnswerModelList[currentQuestionIndex].AnswerOptionList[0].IsRight = true;
                        boardAnswer.SingleQuesionAnswerModelList[currentQuestionIndex].AnswerOptionList[1].IsRight = false;
                    }
                    else
                    {
                        boardAnswer.SingleQuesionAnswerModelList[currentQuestionIndex].AnswerOptionList[1].IsRight = true;
                        boardAnswer.SingleQuesionAnswerModelList[currentQuestionIndex].AnswerOptionList[0].IsRight = false;
                    }

                }
                // The key becomes the clicked Number alone, replacing any earlier choice.
                rightAnswer = obj.Number;
            }
            else
            {
                    boardAnswer.SingleQuesionAnswerModelList[currentQuestionIndex].AnswerOptionList.FirstOrDefault(o => o.Number == obj.Number).IsRight = true;
                    // The substring test stops a repeated click from appending the same Number
                    // twice: key "AC" plus "B" becomes "ACB" before OrderString, while another "A"
                    // leaves the key as it is.
                    if (!rightAnswer.Contains(obj.Number))
                    {
                        rightAnswer += obj.Number;
                    }
            }
            // Common.Utility.OrderString is applied before storing, and the stored value, not the
            // local string, is what gets scored.
            boardAnswer.SingleQuesionAnswerModelList[currentQuestionIndex].CorrectAnswer = Common.Utility.OrderString(rightAnswer);
            CalculateRightPercent(boardAnswer.SingleQuesionAnswerModelList[currentQuestionIndex].CorrectAnswer);
        }



        /// <summary>
        /// Refreshes the chart, attempt count and submission counters for boardId. Only the first
        /// question's options are charted and listed. An unknown board leaves everything unchanged.
        /// </summary>
        public void UpdateInfo(String boardId)
        {
         

            var boardAnswer = StudentAnswerManage.Instance.GetBoardAnswerData(boardId);
            if (boardAnswer == null)
            {
                return;
            }
            List<SingleQuesionAnswerModel> cs = boardAnswer.SingleQuesionAnswerModelList;

            // Heights are written into the option objects themselves, and the new collection holds
            // those same objects, so the bound chart sees them.
            CalculateChartsY(cs[0].AnswerOptionList);
            AnswerOptionSourceItems = new System.Collections.ObjectModel.ObservableCollection<AnswerOption>(cs[0].AnswerOptionList);

            this.AnswerTime = boardAnswer.AnswerTimes;

            // Looks up the votes for the latest attempt, using the count just read.
            var boardTimeAnswer = StudentAnswerManage.Instance.GetTimeAnswerData(boardId, AnswerTime);

            if (boardTimeAnswer != null)
            {
                this.SumNum = boardTimeAnswer.StudentVoteModelList.Count;
                // A student counts as submitted when their VoteResult string is non-empty; entries
                // with an empty result are counted only in SumNum.
                this.SubmitNum = boardTimeAnswer.StudentVoteModelList.Where(m => !string.IsNullOrEmpty(m.VoteResult.VoteResult)).Count();
                // From the third attempt on, answering again is disabled.
                if (boardAnswer.AnswerTimes >= 3)
                {
                    this.CanAnswerAgain = false;
                }
            }



        }

        /// <summary>
        /// 计算图标Y轴
        /// </summary>
        /// <param name="AnswerOptionList"></param>
        private void CalculateChartsY(List<AnswerOption> AnswerOptionList)
        {


            if (ClassModel.CurrentClass.StudentCollectionModel.StudentInfo.Count() >= 0)
            {
                // optionMax is the largest number of responses any option received; Max throws on
                // an empty option list.
                optionMax = AnswerOptionList.Max(x => x.ResultDataList.Count());

                if (optionMax == 0)
                {
                    // When nobody has answered, every bar is flat, which also keeps the division
                    // below from running with a zero divisor.
                    AnswerOptionList.ForEach(o =>
                    {
                        o.ItemHeight = 0;
                    });
                }
                else
                {


                    AnswerOptionList.ForEach(o =>
                    {
                        // Scales bars so the most-chosen option is 300 units tall, with integer
                        // division truncating: counts 3, 1 and 0 give heights 300, 100 and 0.
                        o.ItemHeight = 300 * o.ResultDataList.Count() / optionMax;


                    });
                }
            }

        }
        #endregion




    }
}
