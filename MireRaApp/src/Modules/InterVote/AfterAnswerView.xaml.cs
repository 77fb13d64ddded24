/*
 * Hosts the post-answer statistics as a two-sided panel: a front summary and a back detail view,
 * swapped by EffectTurn page turns. The constructor shows the front, subscribes to the front and
 * back view models, and re-raises close, answer-again and compare requests to whoever set the
 * outer delegates. Checking an option on the front turns to the back and loads that option's
 * details, and return turns back, with ShowFlag tracking the visible side. SetAnswerByRemote
 * writes a remotely submitted correct answer into the shared answer data for the current board
 * page, at CurrentViewQuestionIndex.
 */
using MireRa.Controls;
using MireRa.DrawingBoard.Core;
using PageManager = MireRa.DrawingBoard.Core.PageManager;
using Microsoft.Expression.Drawing.Core;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MireRa.Modules.InterVote
{
    public partial class AfterAnswerView : UserControl
    {
        public EffectTurn et;

        /// <summary>
        /// Both panels are created with the view, and page turns swap between these same instances,
        /// so each panel's view model state survives a turn.
        /// </summary>
        public VoteStatisticViewFront statisticFront = new VoteStatisticViewFront();
        public VoteStatisticViewBehind statisticBehind = new VoteStatisticViewBehind();

        public event Action CloseClick;
        /// <summary>
        /// AnswerAgainClick and CompareViewClick are plain delegate fields, not events, so
        /// assigning one replaces any handler set before; CloseClick is an event and can hold
        /// several.
        /// </summary>
        public Action AnswerAgainClick;
        public Action CompareViewClick;

        public int ShowFlag;        //0正面，1反面
        /// <summary>
        /// Index into the current board's question list that SetAnswerByRemote writes to; it starts
        /// at the first question.
        /// </summary>
        public int CurrentViewQuestionIndex = 0;

        public AfterAnswerView()
        {
            InitializeComponent();

            et = new EffectTurn(this);

            //初始化单选题统计页面
            this.Content = statisticFront;
            // The front is shown first, so the flag starts at 0. Each view-model subscription that
            // follows removes its handler before adding it, so only one copy of each handler stays
            // attached.
            ShowFlag = 0;


            (statisticFront.DataContext as VoteStatisticFrontViewModel).OnCloseClick -= statisticFront_CloseClick;
            (statisticFront.DataContext as VoteStatisticFrontViewModel).OnCloseClick += statisticFront_CloseClick;

            (statisticFront.DataContext as VoteStatisticFrontViewModel).OnAnswerAgain -= statisticFront_AnswerAgainClick;
            (statisticFront.DataContext as VoteStatisticFrontViewModel).OnAnswerAgain += statisticFront_AnswerAgainClick;

            (statisticFront.DataContext as VoteStatisticFrontViewModel).OnCompareView -= statisticFront_CompareViewClick;
            (statisticFront.DataContext as VoteStatisticFrontViewModel).OnCompareView += statisticFront_CompareViewClick;

            (statisticFront.DataContext as VoteStatisticFrontViewModel).OnSelectItemChecked -= AfterAnswerView_SelectItemChecked;
            (statisticFront.DataContext as VoteStatisticFrontViewModel).OnSelectItemChecked += AfterAnswerView_SelectItemChecked;

            (statisticBehind.DataContext as VoteStatisticBehindViewModel).OnReturnClick -= AfterAnswerView_OnReturnClick;
            (statisticBehind.DataContext as VoteStatisticBehindViewModel).OnReturnClick += AfterAnswerView_OnReturnClick;
        }

        public void AfterAnswerView_OnReturnClick()
        {
            // Mirror of the turn in AfterAnswerView_SelectItemChecked: back to front, using Left
            // as the opposite of its Right.
            et.TurnPage(statisticBehind, statisticFront, TurnType.Left);
            ShowFlag = 0;
        }

        private void AfterAnswerView_SelectItemChecked(AnswerOption obj)
        {
            // The turn to the back starts first and the back is then filled with the checked
            // option, so ShowFlag is 1 while the back shows that option's details.
            et.TurnPage(statisticFront, statisticBehind, TurnType.Right);
            ShowFlag = 1;
            (statisticBehind.DataContext as VoteStatisticBehindViewModel).UpdateInfo(obj);
        }

        public void statisticFront_CompareViewClick()
        {
            if (CompareViewClick != null)
            {
                CompareViewClick();
            }
        }

        private void statisticFront_AnswerAgainClick()
        {
            if (AnswerAgainClick != null)
            {
                AnswerAgainClick();
            }
        }

        private void statisticFront_CloseClick()
        {
            if (CloseClick != null)
            {
                CloseClick();
            }            
        }

        /// <summary>
        /// 遥控器提交提交答案
        /// </summary>
        /// <param name="rightAnswer"></param>
        public void SetAnswerByRemote(string rightAnswer)
        {
            try
            {
                // The answer data is looked up by the GUID string of the board page shown now;
                // with no data for that page, nothing is changed.
                String currPageGuidStr = PageManager.Course.Instance.CurrentBoard.PageGuid.ToString();
                var singleBoardAnswerModel = StudentAnswerManage.Instance.GetBoardAnswerData(currPageGuidStr);
                if (singleBoardAnswerModel == null)
                {
                    return;
                }

                // For true/false, an answer ending in 对 marks option 0 right and option 1 wrong;
                // any other text swaps the two.
                if (StudentAnswerManage.Instance.CurrentQuestionType ==BelraTro.MireRa.Communication.Data.Command.QuestionTypes.TrueOrFalse)
                {
                    if (rightAnswer.EndsWith("对"))
                    {
                        singleBoardAnswerModel.SingleQuesionAnswerModelList[CurrentViewQuestionIndex].AnswerOptionList[0].IsRight = true;
                        singleBoardAnswerModel.SingleQuesionAnswerModelList[CurrentViewQuestionIndex].AnswerOptionList[1].IsRight = false;
                    }
                    else
                    {
                        singleBoardAnswerModel.SingleQuesionAnswerModelList[CurrentViewQuestionIndex].AnswerOptionList[1].IsRight = true;
                        singleBoardAnswerModel.SingleQuesionAnswerModelList[CurrentViewQuestionIndex].AnswerOptionList[0].IsRight = false;
                    }
                }
                else
                {
                    //先把所有的题目置为错的
                    singleBoardAnswerModel.SingleQuesionAnswerModelList[CurrentViewQuestionIndex].AnswerOptionList.ForEach(p => p.IsRight = false);
                    //获取正确选项
                    foreach (var c in rightAnswer.ToCharArray())
                    {
                        // Each character of rightAnswer is matched to an option by its Number
                        // text. For example, "AC" marks the options numbered A and C right after
                        // all options were cleared just above, so options left out of the answer
                        // stay wrong.
                        var rightoption = singleBoardAnswerModel.SingleQuesionAnswerModelList[CurrentViewQuestionIndex].AnswerOptionList.FirstOrDefault(
                            o => o.Number == c.ToString());
                        rightoption.IsRight = true;
                    }
                }

                // For both question kinds, CorrectAnswer stores rightAnswer after passing it
                // through Common.Utility.OrderString.
                singleBoardAnswerModel.SingleQuesionAnswerModelList[CurrentViewQuestionIndex].CorrectAnswer = Common.Utility.OrderString(rightAnswer);
            }
            catch (Exception ex)
            {
                // Any exception, such as CurrentViewQuestionIndex being outside the question list,
                // is logged and swallowed; changes made before it stay in place.
                MireRa.CommonUtils.Logger.Log.Error(ex);
            }

        }
    }
}
