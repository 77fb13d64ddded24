/*
 * Runs the student answering window, which swaps a before, answering or after view into the view
 * model's AnswerContent and records the matching AnswerState in StudentAnswerManage. On load it
 * opens the results view if a vote already exists for the current board page, and otherwise it
 * shows the setup view. Starting a round posts the current board, registers a vote for the page
 * and starts ClassAnswerAllVoteClient. Each VoteReceived callback is queued to the UI thread and
 * stored against the matching student. Stopping, closing or re-answering unsubscribes and stops
 * the client, and ResponseToControl lets a remote controller drive these same steps after an
 * authorization check.
 */
using MireRa.CommonUtils.Logger;
using MireRa.Controls;
using MireRa.Core;
using MireRa.DrawingBoard.Core;
using PageManager = MireRa.DrawingBoard.Core.PageManager;
using MireRa.Modules.Minimize;
using MireRa.Net;
using MireRa.RemoteControl;
using BelraTro.MireRa.Communication.Data.Command;
using BelraTro.MireRa.Communication.Data.Heartbeat;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MireRa.Modules.InterVote
{
    /// <summary>
    /// StudentAnswerWindow.xaml 的交互逻辑
    /// </summary>
    public partial class StudentAnswerWindow : TWindow,IWindowControllable
    {
        /// <summary>
        /// Serves as the window's DataContext; whichever view is put into its AnswerContent is the
        /// one shown.
        /// </summary>
        private StudentAnswerViewModel model;
        /// <summary>
        /// Each view is created once per window and reused across rounds, so handlers are removed
        /// before being re-added wherever the code does so, to avoid firing twice.
        /// </summary>
        public BeforeAnswerView beforeAnswerView = new BeforeAnswerView();
        public AnsweringView answeringView = new AnsweringView();
        public AfterAnswerView afterAnswerView = new AfterAnswerView();
        public StudentAnswerWindow()
        {
            InitializeComponent();
            model = new StudentAnswerViewModel();
            // The choice between setup and results waits until Loaded, when the current board page
            // can be checked.
            Loaded += StudentAnswerWindow_Loaded;
            DataContext = model;
        }

        /// <summary>
        /// 打开时开始监听答题
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void StudentAnswerWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // A recorded vote for the current page's guid means a round already ran on this board,
            // so the window reopens on its statistics instead of the setup view.
            if (StudentAnswerManage.Instance.ExistVote(PageManager.Course.Instance.CurrentBoard.PageGuid.ToString()))
            {
                OpenAnswerStatistic();
            }
            else
            {
                model.AnswerContent = beforeAnswerView;
                // The setup view model's start and close handlers are removed and then re-added
                // below, so reopening the window does not attach them twice.
                StudentAnswerManage.Instance.CurrentAnswerState = AnswerState.BeforeAnswer;
                (beforeAnswerView.DataContext as BeforeAnswerViewModel).OnStartAnswerClick -= beforeAnswerView_StartAnswerClick;
                (beforeAnswerView.DataContext as BeforeAnswerViewModel).OnStartAnswerClick += beforeAnswerView_StartAnswerClick;
                (beforeAnswerView.DataContext as BeforeAnswerViewModel).OnCloseClick -= beforeAnswerView_CloseClick;
                (beforeAnswerView.DataContext as BeforeAnswerViewModel).OnCloseClick += beforeAnswerView_CloseClick;
            }
            // Closed is hooked here on Loaded, so the vote client is stopped however the window
            // gets closed.
            Closed += StudentAnswerWindow_Closed;
            
           
        }


        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Reports every left-button press on the window to the mobile platform controller
            // before normal WPF handling runs.
            MobilePlatformController.Instance.OnMouseButtonStatusHooked();
            base.OnPreviewMouseLeftButtonDown(e);
        }

        void answeringView_CloseClick()
        {
            // The handler is unsubscribed before stopping the client, so no late vote reaches the
            // window while it closes.
            ClassAnswerAllVoteClient.Instance.VoteReceived -= Instance_VoteReceived;
            ClassAnswerAllVoteClient.Instance.Stop();
            CloseStudentAnswerWin();
        }

        void answeringView_StopAnswerClick()
        {
            OpenAnswerStatistic();
        }

        void afterAnswerView_AnswerAgainClick()
        {
            string currentPageGuid = PageManager.Course.Instance.CurrentBoard.PageGuid.ToString();
            SingleBoardAnswerModel boardAnswerData = StudentAnswerManage.Instance.GetBoardAnswerData(currentPageGuid);
            if (boardAnswerData == null)
            {
                return;
            }
            // A re-answer is allowed only while AnswerTimes is at most 2. For example, at 2 a
            // third round opens, and at 3 the click does nothing. The question count is the number
            // of per-question entries on the board; the type and option count are the manager's
            // current values.
            if (boardAnswerData.AnswerTimes <= 2)
            {
                OpenAnswering(StudentAnswerManage.Instance.CurrentQuestionType, boardAnswerData.SingleQuesionAnswerModelList.Count, StudentAnswerManage.Instance.CurrentQuesOptionNum);
            }
        }

        void afterAnswerView_CloseClick()
        {
           CloseStudentAnswerWin();
        }


        void StudentAnswerWindow_Closed(object sender, EventArgs e)
        {
            // Repeats the unsubscribe and stop done by the close handlers, so a close that
            // bypasses them still shuts the client down.
            ClassAnswerAllVoteClient.Instance.VoteReceived -= Instance_VoteReceived;
            ClassAnswerAllVoteClient.Instance.Stop();
        }

        public void CloseStudentAnswerWin()
        {
            Close();
            // Puts the shared state back to BeforeAnswer, so the manager no longer reports a
            // running or finished round once the window is gone.
            StudentAnswerManage.Instance.CurrentAnswerState = AnswerState.BeforeAnswer;
        }

        void beforeAnswerView_StartAnswerClick(StuAnswerPushParam parp)
        {
            // parp carries the question type, count and option count chosen in the setup view.
            OpenAnswering(parp.QuesType, parp.QuesNum, parp.QuesOptinNum);
        }

        void beforeAnswerView_CloseClick()
        {
            CloseStudentAnswerWin();
        }

        #region public function method
        /// <summary>
        /// Order matters in this method: the board is posted first, because its returned ID is
        /// stored for BeginStudentAnswer to pass to the vote client.
        /// </summary>
        public void OpenAnswering(QuestionTypes type, int questionNum, int quesOptinNum)
        {
            var bgColor = PageManager.Course.Instance.CurrentBoard.DesingerCanvas.Background.ToString();
            // A solid brush prints as ARGB hex, such as "#FFFFFFFF", which contains "#FF" and is
            // sent unchanged; any other text falls back to "#71b06b".
            var boardBgColor = bgColor.Contains("#FF") ? bgColor : "#71b06b";
            // The ID returned for the posted board becomes CurrentRelevantBoardID and is later
            // handed to ClassAnswerAllVoteClient.Start.
            StudentAnswerManage.Instance.CurrentRelevantBoardID = MireRa.Net.ClassManager.Instance.PostBoard(App.BoardWindow.BoardView.ViewModel.GetCurrentBorad(), boardBgColor, false);

            model.AnswerContent = answeringView;
            StudentAnswerManage.Instance.CurrentAnswerState = AnswerState.Answering;
            answeringView.OnCloseClick -= answeringView_CloseClick;
            answeringView.OnCloseClick += answeringView_CloseClick;
            answeringView.OnStopAnswer -= answeringView_StopAnswerClick;
            answeringView.OnStopAnswer += answeringView_StopAnswerClick;

            // Any earlier round's subscription and client are torn down before a new vote is
            // registered, so a re-answer does not keep receiving votes from the old round.
            ClassAnswerAllVoteClient.Instance.VoteReceived -= Instance_VoteReceived;
            ClassAnswerAllVoteClient.Instance.Stop();
            // Must run before BeginStudentAnswer, which looks up this page's board data and its
            // entry for the current AnswerTimes and returns silently if either is missing.
            StudentAnswerManage.Instance.AddSingleBoardVote(PageManager.Course.Instance.CurrentBoard.PageGuid, type, questionNum, quesOptinNum);
            // The option count is what is passed here, and BeginStudentAnswer forwards it to Start
            // as its second argument.
            BeginStudentAnswer(quesOptinNum);
            (answeringView.votingFront.DataContext as VotingFrontViewModel).ReSet();
            (answeringView.votingFront.DataContext as VotingFrontViewModel).UpdateInfo(PageManager.Course.Instance.CurrentBoard.PageGuid.ToString());
            (answeringView.votingBehind.DataContext as VotingBehindViewModel).UpdateInfo(PageManager.Course.Instance.CurrentBoard.PageGuid.ToString());
        }

        /// <summary>
        /// 开始答题
        /// </summary>
        /// <param name="questionNum">题目数量</param>
        public void BeginStudentAnswer(int questionNum)
        {
            var pageGuid = PageManager.Course.Instance.CurrentBoard.PageGuid;
            SingleBoardAnswerModel singleBoardAnswerModel = StudentAnswerManage.Instance.GetBoardAnswerData(pageGuid);
            uint tryTime = (uint)singleBoardAnswerModel.AnswerTimes;
            if (singleBoardAnswerModel == null)
            {
                return;
            }
            // The per-round entry is found by the board's AnswerTimes, the same number sent to
            // Start as tryTime.
            SingleTimeAnswerModel singleTimeAnswerModel = StudentAnswerManage.Instance.GetTimeAnswerData(PageManager.Course.Instance.CurrentBoard.PageGuid, singleBoardAnswerModel.AnswerTimes);
            if (singleTimeAnswerModel == null)
            {
                return;
            }

            // Unlocks the screen before the vote client starts.
            GlobalMethod.UnLockScreen();

            ClassAnswerAllVoteClient.Instance.VoteReceived -= Instance_VoteReceived;
            // Removing the handler before adding it keeps exactly one subscription, even when a
            // round is restarted.
            ClassAnswerAllVoteClient.Instance.VoteReceived += Instance_VoteReceived;
            // Start receives the posted board ID, the count passed in, the question type of this
            // round's entry and the attempt number.
            ClassAnswerAllVoteClient.Instance.Start(StudentAnswerManage.Instance.CurrentRelevantBoardID, (uint)questionNum, singleTimeAnswerModel.VoteQuestionType, tryTime, false);
            // Marks the StudentAnswer module as network-active; OpenAnswerStatistic sets it back
            // to false.
            MutualFuncHelper.Instance.UpdateModulNetState(MutualFuncModule.StudentAnswer, true);
        }

        void Instance_VoteReceived(string stuId, long cardNumber, string voteResult, StudentTerminalType studentTerminalType)
        {
            // The body is queued onto the application dispatcher, so the lookup and storing run on
            // the UI thread, asynchronously to whoever raised the event.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Votes are dropped when the manager has no board data for CurrentVoteId.
                if (StudentAnswerManage.Instance.GetBoardAnswerData(StudentAnswerManage.Instance.CurrentVoteId) == null)
                {
                    return;
                }
                StudentModel _student = null;
                // WisdomTeachWinPC senders are matched by stuId and CardTeachWinPC senders by card
                // number; any other terminal type leaves _student null, and its vote is ignored.
                if (studentTerminalType == StudentTerminalType.WisdomTeachWinPC)
                {
                    _student = ClassModel.CurrentClass.StudentCollectionModel.GetStudent(stuId);
                }
                else if (studentTerminalType == StudentTerminalType.CardTeachWinPC)
                {
                    _student = ClassModel.CurrentClass.StudentCollectionModel.GetStudent(cardNumber);
                }


                if (_student != null)
                {
                    StudentAnswerManage.Instance.SetStudentAnswer(_student, voteResult);
                }
            }));
        }

        /// <summary>
        /// Switches to the results view, snapshots the round count, refreshes the statistics and
        /// then stops vote collection.
        /// </summary>
        public void OpenAnswerStatistic()
        {
            StudentAnswerManage.Instance.CurrentAnswerState = AnswerState.AfterAnswer;
            model.AnswerContent = afterAnswerView;
            var pageGuid = PageManager.Course.Instance.CurrentBoard.PageGuid.ToString();
            SingleBoardAnswerModel boardAnswerData = StudentAnswerManage.Instance.GetBoardAnswerData(pageGuid);
            // Expects board data to exist for the current page, because AnswerTimes is read from
            // it without a check.
            StudentAnswerManage.Instance.CurrentAnswerTimes = boardAnswerData.AnswerTimes;
            (afterAnswerView.statisticFront.DataContext as VoteStatisticFrontViewModel).UpdateInfo(pageGuid);
            // Stopping the client here ends collection, so votes arriving after the results are
            // shown are not counted.
            ClassAnswerAllVoteClient.Instance.VoteReceived -= Instance_VoteReceived;
            ClassAnswerAllVoteClient.Instance.Stop();
            MutualFuncHelper.Instance.UpdateModulNetState(MutualFuncModule.StudentAnswer, false);

            afterAnswerView.CloseClick -= afterAnswerView_CloseClick;
            afterAnswerView.CloseClick += afterAnswerView_CloseClick;

            afterAnswerView.AnswerAgainClick -= afterAnswerView_AnswerAgainClick;
            afterAnswerView.AnswerAgainClick += afterAnswerView_AnswerAgainClick;

            afterAnswerView.CompareViewClick += afterAnswerView_CompareViewClick;
            afterAnswerView.CompareViewClick += afterAnswerView_CompareViewClick;
        }

        /// <summary>
        /// Holds at most one compare window; it is cleared on Closed so the next request builds a
        /// fresh one.
        /// </summary>
        CompareResultWindow compareResultWin;
        void afterAnswerView_CompareViewClick()
        {
            // A repeated request only re-shows the existing window instead of opening another.
            if (compareResultWin == null)
            {
                compareResultWin = new CompareResultWindow(PageManager.Course.Instance.CurrentBoard.PageGuid);
                compareResultWin.Closed += compareResultWin_Closed;
                // Owning it from this window keeps the compare view tied to the answer window.
                compareResultWin.Owner = this;
            }
            compareResultWin.Show();
        }

        void compareResultWin_Closed(object sender, EventArgs e)
        {
            compareResultWin = null;
            // After the compare view closes, focus goes back to the board window when one exists.
            if (App.BoardWindow != null)
            {
                (App.BoardWindow as MainWindow).Activate();
            }
        } 
        #endregion

        /// <summary>
        /// When true, a remote close also runs the board's minimize button handler.
        /// </summary>
        public bool IsOpenFromMininze = false;

        #region implements IWindowControllable
        public void ResponseToControl(LocalWindowOperCommandData remoteControllerCommand)
        {
            // Unauthorized commands are ignored before anything else is inspected.
            if (!GlobalMethod.IsAuthorized())
            {
                return;
            }

            if (remoteControllerCommand == null)
            {
                return;
            }
            var commandType = remoteControllerCommand.Command;
            switch (commandType)
            {
                case LocalWindowOperType.SetAnswerMode:
                    // The default of 4 never survives on its own: a present QuestionType
                    // overwrites it, and a missing one logs and returns without changing the view.
                    int param = 4;
                    int optinNum = 0;
                    if (remoteControllerCommand.CommandParams.QuestionType != null)
                    {
                        param = remoteControllerCommand.CommandParams.QuestionType;
                    }
                    else
                    {
                        Log.Error("remoteControllerCommand.CommandParams.QuestionType is null");
                        return;
                    }

                    if (remoteControllerCommand.CommandParams.OptionCount != null)
                    {
                        optinNum = remoteControllerCommand.CommandParams.OptionCount;
                    }
                    else
                    {
                        // Zero stands for "not given" and is replaced by a per-type default below.
                        optinNum = 0;
                    }
                    // The window is restored from its minimized state first, so the remote change
                    // becomes visible.
                    MinWindow.Default.OnMaximize();
                    // Type 2 checks rbNumber, 4 checks rbLetter and 5 checks rbTrueOrFalse; any
                    // other value checks none of them.
                    switch (param)
                    {
                        case 2:
                            beforeAnswerView.rbNumber.IsChecked = true;
                            break;
                        case 4:
                            beforeAnswerView.rbLetter.IsChecked = true;
                            break;
                        case 5:
                            beforeAnswerView.rbTrueOrFalse.IsChecked = true;
                            break;
                    }
                    // Fills in a default option count, for example type 4 with no count gives 4,
                    // and type 5 gives 2; a count that was sent is kept as it is.
                    if (optinNum == 0)
                    {
                        switch (param)
                        {
                            case 2:
                            case 4:
                                optinNum = 4;
                                break;
                            case 5:
                                optinNum = 2;
                                break;
                        }
                    }
                    (beforeAnswerView.DataContext as BeforeAnswerViewModel).CurrentQuesOptionNum = optinNum;
                    break;
                case LocalWindowOperType.StartStudentAnswer:
                    // Runs the setup view's start command as if clicked, then reports the
                    // resulting CurrentAnswerState to the mobile side.
                    MinWindow.Default.OnMaximize();
                    (beforeAnswerView.DataContext as BeforeAnswerViewModel).StartAnswerCmd.Execute();
                    StudentAnswerManage.Instance.NotifyMobileCommand(StudentAnswerManage.Instance.CurrentAnswerState);
                    break;
                case LocalWindowOperType.StopStudentAnswer:
                    MinWindow.Default.OnMaximize();
                    // Stopping remotely goes through the same results path as the local stop
                    // button, then reports the new state.
                    OpenAnswerStatistic();
                    StudentAnswerManage.Instance.NotifyMobileCommand(StudentAnswerManage.Instance.CurrentAnswerState);
                    break;
                case LocalWindowOperType.SetRightAnswer:
                    // 只有在查看结果时才能设置答案
                    if (StudentAnswerManage.Instance.CurrentAnswerState != AnswerState.AfterAnswer)
                    {
                        // The log text includes the current state, so a rejected request shows
                        // which phase the window was in.
                        Log.Error(StudentAnswerManage.Instance.CurrentAnswerState + ":学生答题没有停止回答,无法设置答案。");
                        return;
                    }
                    MinWindow.Default.OnMaximize();
                    // Both the round number and the answer are required; if either is missing the
                    // command does nothing beyond restoring the window.
                    if (remoteControllerCommand.CommandParams.answerTimes == null || remoteControllerCommand.CommandParams.rightAnswer == null)
                    {
                        return;
                    }
                    int answerTimes = remoteControllerCommand.CommandParams.answerTimes;
                    string rightAnswer;
                    // Only rounds numbered up to 3 are applied; larger values are ignored.
                    if (answerTimes <= 3)
                    {
                        rightAnswer = remoteControllerCommand.CommandParams.rightAnswer;
                        // When ShowFlag is 1, the view's return handler runs before the remote
                        // answer is set.
                        if (afterAnswerView.ShowFlag == 1)
                        {
                            afterAnswerView.AfterAnswerView_OnReturnClick();
                        }
                        afterAnswerView.SetAnswerByRemote(rightAnswer);
                    } 
                    break;
                case LocalWindowOperType.StudentAnswerAgain:
                    MinWindow.Default.OnMaximize();
                    // Triggers the same handler as the view's re-answer click, so the AnswerTimes
                    // limit there still applies.
                    afterAnswerView.AnswerAgainClick();
                    StudentAnswerManage.Instance.NotifyMobileCommand(StudentAnswerManage.Instance.CurrentAnswerState);
                    break;
                case LocalWindowOperType.CheckAnswerDetail:
                    // Status 1 opens the detailed result, 2 returns to answering, and any other
                    // value is only logged.
                    if (remoteControllerCommand.CommandParams != null && remoteControllerCommand.CommandParams.status != null)
                    {
                        var status = remoteControllerCommand.CommandParams.status;
                        // 查看详细结果
                        if (status == 1)
                        {
                            if (answeringView != null)
                            {
                                answeringView.AnsweringViewModel_OnViewDetail();
                            }
                        }
                        // 返回答题
                        else if (status == 2)
                        {
                            if (answeringView != null)
                            {
                                answeringView.AnsweringViewModel_OnReturnClick();
                            }
                        }
                        else
                        {
                            Log.Warning(status);
                        }
                    }
                    break;
                case LocalWindowOperType.CheckAnswerCompare:
                    if (remoteControllerCommand.CommandParams != null && remoteControllerCommand.CommandParams.status != null)
                    {
                        var status = remoteControllerCommand.CommandParams.status;
                        if (status == 1)
                        {
                            // Status 1 opens the compare window or re-shows it, 2 closes it if one
                            // is open, and other values are logged.
                            afterAnswerView_CompareViewClick();
                        }
                        else if (status == 2)
                        {
                            if (compareResultWin != null)
                            {
                                compareResultWin.CloseWin();
                            }
                        }
                        else
                        {
                            Log.Warning(status);
                        }
                    }
                    break;
                case LocalWindowOperType.CloseStudentAnswer:
                    // The window closes first; it was opened from the minimized state, the board
                    // is then minimized again.
                    CloseStudentAnswerWin();
                    if (IsOpenFromMininze)
                    {
                        App.BoardWindow.BoardView.bottomFuncControl.BtnMinimize_Click(null, null);
                    }
                    break;
                case LocalWindowOperType.CheckStudentAnswerTimes:
                    // Accepted, but it causes no action in this window.
                    break;
            }

        }
        #endregion
    }
}
