/*
 * Backs the behind-the-scenes student list during a vote. VotingBehindViewModel subscribes
 * UpdateInfo to GetVoteEvent when constructed. Each notification loads the stored data for the
 * board's latest attempt, replaces SourceItems with a new collection of the students' vote
 * entries, and recounts how many have a non-empty result. The return button is exposed only as an
 * event for the host.
 */
using MireRa.Common;
using MireRa.CommonUtils;
using MireRa.Framework;
using MireRa.Framework.Events;
using MireRa.Model;
using MireRa.Model.InterVote;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using AppContext = MireRa.Framework.AppContext;

namespace MireRa.Modules.InterVote
{
    /// <summary>
    /// 投票进行中（第三方答题器）后台视图
    /// </summary>
    public partial class VotingViewBehind : UserControl
    {
        // The constructor is in VotingViewBehind.Constructor.cs.
    }

    public class VotingBehindViewModel : ObservableObject
    {
        public event Action OnReturnClick;

        #region 绑定数据源

        /// <summary>
        /// The list is rebuilt rather than patched on each update, and the setter raises Notify
        /// even when the same instance is assigned again.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<StudentVoteModel> sourceItems = new System.Collections.ObjectModel.ObservableCollection<StudentVoteModel>();
        /// <summary>
        /// 选择列表
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<StudentVoteModel> SourceItems
        {
            set
            {
                if (this.sourceItems != value)
                {
                    this.sourceItems = value;
                    OnPropertyChanged("SourceItems");
                }
                this.Notify("SourceItems");
            }
            get
            {

                return this.sourceItems;
            }
        }

        #endregion

        #region 按钮命令

        public DelegateCommand ReturnCmd
        {
            get
            {
                // Forwards to OnReturnClick subscribers; with none attached the click does
                // nothing.
                return new DelegateCommand(() =>
                {
                    if (this.OnReturnClick != null)
                    {
                        this.OnReturnClick();
                    }
                });
            }
        }
        #endregion

        #region 构造函数

        /// <summary>
        /// 已完成学生人数
        /// </summary>
        private int submitNum;

        /// <summary>
        /// 已完成学生人数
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
        public VotingBehindViewModel()
        {
            AppContext.EventFacade.GetEvent<GetVoteEvent>().Subscribe(UpdateInfo);
        }
        #endregion




        public void UpdateInfo(String boardId)
        {

            // An unknown board leaves both the list and the count unchanged, and so does a board
            // whose latest attempt has no vote data.
            var boardAnswer = StudentAnswerManage.Instance.GetBoardAnswerData(boardId);


            if (boardAnswer == null)
            {
                return;
            }

            var boardTimeAnswer = StudentAnswerManage.Instance.GetTimeAnswerData(boardId, boardAnswer.AnswerTimes);

            if (boardTimeAnswer != null)
            {
                this.SourceItems = new System.Collections.ObjectModel.ObservableCollection<StudentVoteModel>(boardTimeAnswer.StudentVoteModelList);
                // Submitted means a non-empty VoteResult, the same rule VotingFrontViewModel uses,
                // so both panels count alike.
                this.SubmitNum = boardTimeAnswer.StudentVoteModelList.Where(m => !string.IsNullOrEmpty(m.VoteResult.VoteResult)).Count();



            }


        }





    }
}
