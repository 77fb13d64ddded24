/*
 * Drives the in-progress voting panel: a circular progress arc that fills as students submit, plus
 * close, detail and stop buttons exposed as events. The constructor sizes each arc step from the
 * class roster and subscribes UpdateInfo to GetVoteEvent. Each vote notification recounts
 * submissions for the board and then redraws the arc through the view's dispatcher.
 * VotingViewFrontCtr must be set before a vote arrives or ReSet is called, because both use its
 * arc and img1 directly. Once every student has submitted, the arc is filled and OnStopAnswer is
 * raised without a button press.
 */
using MireRa.Common;
using MireRa.CommonUtils;
using MireRa.Framework;
using MireRa.Framework.Events;
using MireRa.Model;
using MireRa.Model.InterVote;
using System;
using System.Linq;
using AppContext = MireRa.Framework.AppContext;

namespace MireRa.Modules.InterVote
{
    public class VotingFrontViewModel : ObservableObject
    {
        public event Action OnCloseClick;
        public event Action OnViewDetail;
        public event Action OnStopAnswer;


        #region 绑定数据源

        private VotingViewFront votingViewFrontCtr;
        public VotingViewFront VotingViewFrontCtr
        {
            set
            {
                if (!object.Equals(votingViewFrontCtr, value))
                {
                    votingViewFrontCtr = value;
                    OnPropertyChanged("VotingViewFrontCtr");
                }
            }

            get
            {
                return votingViewFrontCtr;
            }
        }
        #endregion

        #region 属性绑定
        /// <summary>
        /// The arc runs from StartPoint to its negation, -137 to 137, so arcLength is 274 and an
        /// empty ring has EndAngle -137.
        /// </summary>
        private double StartPoint = -137;

        /// <summary>
        /// 进度条每步的长度
        /// </summary>
        private double stepLength;

        /// <summary>
        /// 进度条总弧度
        /// </summary>
        private double arcLength;

        /// <summary>
        /// 总人数
        /// </summary>
        private double sumNum = ClassModel.CurrentClass.StudentCollectionModel.StudentInfo.Count;

        /// <summary>
        /// 总人数
        /// </summary>
        public double SumNum
        {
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
        private int submitNum;

        /// <summary>
        /// 提交人数
        /// </summary>
        public int SubmitNum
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
        #endregion

        #region 按钮命令

        public DelegateCommand CloseCmd
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    if (this.OnCloseClick != null)
                    {
                        this.OnCloseClick();
                    }
                });
            }
        }

        public DelegateCommand ViewDetailCmd
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    if (this.OnViewDetail != null)
                    {
                        this.OnViewDetail();
                    }
                });
            }
        }

        public DelegateCommand StopAnswerCmd
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    if (this.OnStopAnswer != null)
                    {
                        this.OnStopAnswer();
                    }
                });
            }
        }
        #endregion

        #region 构造函数

        public VotingFrontViewModel()
        {
            // For a class of 40, each submission advances the arc by 274 / 40 = 6.85; an empty
            // roster gives a step of 0, so the arc never moves.
            arcLength = Math.Abs(StartPoint) * 2;

            if (sumNum != 0)
            {
                stepLength = arcLength / sumNum;
            }
            else
            {
                stepLength = 0;
            }

            // Every GetVoteEvent publication calls UpdateInfo with the board id it carries.
            AppContext.EventFacade.GetEvent<GetVoteEvent>().Subscribe(UpdateInfo);


        }
        #endregion

        #region 公共方法

        /// <summary>
        /// Sets the counter back to 0 and the arc back to its start, then re-clips img1 to the
        /// empty arc's shape; UpdateLayout runs first so RenderedGeometry reflects the new angle.
        /// </summary>
        public void ReSet()
        {
            SubmitNum = 0;

            VotingViewFrontCtr.arc.EndAngle = StartPoint;
            VotingViewFrontCtr.arc.UpdateLayout();
            VotingViewFrontCtr.img1.Clip = VotingViewFrontCtr.arc.RenderedGeometry;

        }

        public void UpdateInfo(String boardId)
        {

            try
            {
                var boardAnswer = StudentAnswerManage.Instance.GetBoardAnswerData(boardId);


                if (boardAnswer == null)
                {
                    return;
                }

                // Counts submissions in the latest attempt's votes, where a non-empty VoteResult
                // means submitted; if that attempt has no data, the previous count stays.
                var boardTimeAnswer = StudentAnswerManage.Instance.GetTimeAnswerData(boardId, boardAnswer.AnswerTimes);

                if (boardTimeAnswer != null)
                {
                    this.SubmitNum = boardTimeAnswer.StudentVoteModelList.Where(m => !string.IsNullOrEmpty(m.VoteResult.VoteResult)).Count();



                }
                // The redraw is queued through the view's Dispatcher, which runs it on the thread
                // that owns the arc and image.
                VotingViewFrontCtr.Dispatcher.BeginInvoke(new Action(UpdateProgress));
            }
            catch (Exception e)
            {
                // Errors are logged and not rethrown, so they do not reach the code that published
                // the event.
                Logger.Log.Error(e);
                return;
            }


        }
        private void UpdateProgress()
        {

            // EndAngle grows linearly with submissions: with 10 of 40 in, it is -137 + 6.85 × 10 =
            // -68.5.
            VotingViewFrontCtr.arc.EndAngle = StartPoint + stepLength * SubmitNum;
            VotingViewFrontCtr.arc.UpdateLayout();
            VotingViewFrontCtr.img1.Clip = VotingViewFrontCtr.arc.RenderedGeometry;

            // SubmitNum is compared with sumNum; once they are equal, the arc is set to exactly
            // 137 so accumulated floating-point steps cannot leave a gap, and OnStopAnswer is
            // raised, the same event the stop button raises.
            if (SubmitNum == sumNum)
            {
                VotingViewFrontCtr.arc.EndAngle = -StartPoint;
                VotingViewFrontCtr.arc.UpdateLayout();
                VotingViewFrontCtr.img1.Clip = VotingViewFrontCtr.arc.RenderedGeometry;

                if (this.OnStopAnswer != null)
                {
                    this.OnStopAnswer();
                }

            }

        }


        #endregion




    }
}
