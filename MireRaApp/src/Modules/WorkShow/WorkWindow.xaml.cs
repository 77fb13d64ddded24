/*
 * Shows the works students send in for each question and drives a single shared view model. The
 * constructor subscribes to the view model's notify event, adds a question, starts receiving, and
 * begins a progress animation once the window has loaded. Clicking a work does one of two things:
 * it toggles that work's selection, which is mirrored into a companion compare window, or it opens
 * a zoom window. Hiding the window stops receiving, closes the zoom, compare and confirm child
 * windows, activates the owner and notifies listeners. Remote commands reach ResponseToControl and
 * reuse the methods that the buttons call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Collections.ObjectModel;
using Newtonsoft.Json.Linq;
using MireRa.Model.WorkShow;
using MireRa.CommonUtils.PopWindow;
using MireRa.Core;
using static MireRa.DrawingBoard.Core.MutiTouchSlideBehavior;
using MireRa.RemoteControl;
using MireRa.Modules.Minimize;

namespace MireRa.Modules.WorkShow
{
    /// <summary>
    /// 作品演示界面
    /// </summary>
    public partial class WorkWindow : Window, IWindowControllable
    {
        // 缩放界面
        private MessageNotifiShowWindow _zoomInWindow;

        // 作品比较界面
        private CompareWindow _compareWindow;

        /// <summary>
        /// 控制器
        /// </summary>
        public WorkControlViewModel ViewModel
        {
            get
            {
                return viewModel;
            }
        }
        /// <summary>
        /// Initialised from the singleton Instance, so every WorkWindow reads and changes the same
        /// questions, selection index and receive state; OpenZoomInWindow and MapToBoard read
        /// Instance directly and so act on this same object.
        /// </summary>
        private WorkControlViewModel viewModel = WorkControlViewModel.Instance;

        /// <summary>
        /// Kept in a field so that HideWindow can close a confirm dialog that is still pending.
        /// </summary>
        private ConfirmPopWindow _confirmWindow;

        /// <summary>
        /// 是否从最小化界面打开
        /// </summary>
        public bool IsOpenFromMininze;

        #region 事件
        /// <summary>
        /// Raised at the end of HideWindow, not when the window is closed.
        /// </summary>
        public event Action OnCloseNotifyEvent;
        #endregion


        #region 构造函数
        /// <summary>
        /// The order matters: AddQuestion runs before StartReceive so that receiving begins with
        /// the new question. DataContext must stay this view model because HideWindow casts it back
        /// to call StopReceive.
        /// </summary>
        public WorkWindow()
        {
            App.SetDisplayAutoRotation();

            InitializeComponent();

            // 事件订阅
            ViewModel.OnNotifyEvent += ShowImage;
            
            //开始接收作品
            ViewModel.AddQuestion();
            ViewModel.StartReceive();

            // 数据绑定
            this.DataContext = ViewModel;
            // The progress storyboard is started on Loaded, which pairs it with the receive
            // started above.
            this.Loaded += WorkWindow_Loaded;
            this.IsVisibleChanged += WorkWindow_IsVisibleChanged;

            Closed += new EventHandler(WorkWindow_Closed);
        }
        #endregion

        #region 页面改变事件
        /// <summary>
        /// Keeps the compare window's visibility equal to this window's, so hiding this window
        /// hides the compare window and showing it shows it again.
        /// </summary>
        void WorkWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_compareWindow != null)
            {
                _compareWindow.Visibility = Visibility;
            }
        }
        #endregion
        #region 关闭之后激活遮罩层
        /// <summary>
        /// 关闭之后激活遮罩层
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void WorkWindow_Closed(object sender, EventArgs e)
        {
            // 反订阅事件
            ViewModel.OnNotifyEvent -= ShowImage; 
            // The view model is a shared singleton. If ShowImage stayed subscribed, clicks raised
            // for a later window would still reach this closed one.
            this.Loaded -= new RoutedEventHandler(WorkWindow_Loaded);
            this.IsVisibleChanged -= new DependencyPropertyChangedEventHandler(WorkWindow_IsVisibleChanged);
            Closed -= new EventHandler(WorkWindow_Closed);

            // 释放资源
            Resources.Clear();
            // Resources is null from here on, so StartStoryBoard and StopStoryBoard, which index
            // Resources, must not run after Closed.
            Resources = null;

            // 激活遮罩层
            if (App.BoardWindow != null)
            {
                App.BoardWindow.Activate();
            }
        }
        #endregion

        #region Xceed横滑切换Tab切换事件
        /// <summary>
        /// A slide with Left false moves to the previous tab and one with Left true moves to the
        /// next tab. The bounds checks keep the index between 0 and Count-1. For example, with 3
        /// tabs at index 2 a Left slide fails 2+1&lt;3 and nothing changes; at index 0 the other
        /// slide fails the &gt;0 test.
        /// </summary>
        void OnTouchSlideRouted(object sender, RoutedEventArgs e1)
        {
            // The as-cast yields null for routed args that are not slide args, and those events
            // are ignored.
            var e = e1 as TouchSlideRoutedEventArgs;
            if (e != null)
            {
                if (!e.Left)
                {
                    if (thisNewTabControl.SelectedIndex > 0 && thisNewTabControl.SelectedIndex < thisNewTabControl.Items.Count)
                    {
                        thisNewTabControl.SelectedIndex--;
                    }

                }
                else
                {
                    if (thisNewTabControl.SelectedIndex >= 0 && thisNewTabControl.SelectedIndex + 1 < thisNewTabControl.Items.Count)
                    {
                        thisNewTabControl.SelectedIndex++;
                    }
                }
            }
        }
        #endregion

        #region 作品接收界面初始化
        private void WorkWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // 开始进度条加载
            StartStoryBoard();
        }
        #endregion

        #region 停止接收
        /// <summary>
        /// 停止接收按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnReceiveClick(object sender, RoutedEventArgs e)
        {
            // ShowDialog returns a nullable bool and Value reads it. Only a true result stops
            // receiving and the progress animation.
            _confirmWindow = new ConfirmPopWindow(ConfirmMessageType.ReciveWork, "确定停止接收学生作品?", "关  闭");
            _confirmWindow.Owner = this;
            if (_confirmWindow.ShowDialog().Value)
            {
                // 停止接收，取消接收按钮
                viewModel.StopReceive();
                // 停止进度条加载
                StopStoryBoard();
            }
        }
        #endregion

        #region 添加题目
        /// <summary>
        /// 添加题目按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAddQuestionClick(object sender, RoutedEventArgs e)
        {
            // Questions are capped at 7. With QuestionNum 6 a seventh is added; with 7 an
            // auto-hiding message is shown and the method returns before receiving or the
            // animation restarts.
            if (viewModel.QuestionNum >= 7)
            {
                MessageWindowAutoHide messageWindow = new MessageWindowAutoHide("请控制课堂答题环节，最多创建7道题！");
                messageWindow.ShowDialog();
                return;
            }
            // Same order as the constructor: add the question first, then start receiving into it.
            viewModel.AddQuestion();

            //开始接收作品，添加题目按钮
            viewModel.StartReceive();

            // 开始进度条加载
            StartStoryBoard();
        }

        #endregion

        #region 作品比较
        /// <summary>
        /// 作品比较按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCompareClick(object sender, RoutedEventArgs e)
        {
            // Compare mode is switched on for every click. An existing compare window is reused,
            // and it is only shown again, with its works cleared, when it is hidden.
            viewModel.SetCompareMode(true);
            if (_compareWindow == null)
            {
                OpenCompareWindow();
            }
            else
            {
                if (_compareWindow.Visibility == Visibility.Hidden)
                {
                    _compareWindow.Visibility = Visibility.Visible;
                    _compareWindow.ViewModel.ClearWork();
                }
            }
        }
        #endregion

        #region 关闭作品界面
        /// <summary>
        /// 关闭作品界面按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            // HideWindow closes the compare window after unhooking its close event, so
            // OnResetSelected is called here to turn compare mode off and clear the selection
            // flags.
            HideWindow();
            OnResetSelected();

        }
        #endregion

        /// <summary>
        /// 比较界面删除指定作品
        /// </summary>
        /// <param name="stuId">学生ID</param>
        private void OnResetOneSelected(string stuId)
        {
             // Called through the compare window's OnDeleteNotifyEvent with a student id; it
             // clears the selection flag for that student in the view model.
             viewModel.SetIsSelected(false, stuId);
        }
        #region 比较界面退出时，状态复原
        /// <summary>
        /// 比较界面退出时，状态复原
        /// </summary>
        private void OnResetSelected()
        {
            // Runs when the compare window reports that it closed and after the close button.
            // Dropping the reference makes the next compare click open a new window.
            viewModel.SetCompareMode(false);
            
            viewModel.SetIsSelected(false,"");
  
            _compareWindow = null;

        }
        #endregion

        #region 初始化比较界面，数据
        /// <summary>
        /// 初始化比较界面数据
        /// </summary>
        public void InitCompareWork()
        {
            // Returns when no compare window exists. Otherwise it walks question, then group, then
            // student, and adds every work whose Isselect is set, so selections made before the
            // window opened appear in it.
            if (_compareWindow == null)
            {
                return;
            }
            // 遍历三级集合，找选中的项，添加到比较集合中
            foreach (var questionWritingModel in viewModel.WorkDataModel)
            {
                foreach (var groupWriting in questionWritingModel.ClassStudentsWriting)
                {
                    foreach (var studentWriting in groupWriting.StudentWritings)
                    {
                        if (studentWriting.Writing.Isselect)
                        {
                            _compareWindow.ViewModel.AddWork(studentWriting);
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// 主界面
        /// </summary>
        /// <param name="g"></param>
        private void ShowImage(FrameworkElement g)
        {
            // 通过判断这是主界面还是比较界面
            // 获得这个 grid

            //获取点击的作品对应的grid控件
            var grid = g as Grid;
            // The element comes from the view model's notify event. It only reacts to a Grid whose
            // DataContext is a StudentWritingModel with a non-null Writing and AnswerImage;
            // anything else is ignored.
            if (grid != null)
            {
                var workingModel = grid.DataContext as StudentWritingModel;
                if (workingModel != null)
                {
                    if (workingModel.Writing != null)
                    {
                        if (workingModel.Writing.AnswerImage != null)
                        {
                            // When IsCompareAnswer is set, a click toggles Isselect and mirrors
                            // the change into an open compare window. With no compare window open
                            // the flag still toggles, and InitCompareWork picks it up when one
                            // opens.
                            if (workingModel.Writing.IsCompareAnswer)
                            {
                                workingModel.Writing.Isselect = !workingModel.Writing.Isselect;
                                // 点击了图片
                                if (workingModel.Writing.Isselect)
                                {
                                    // 选中就添加
                                    if (_compareWindow != null)
                                    {
                                        _compareWindow.ViewModel.AddWork(grid.DataContext as StudentWritingModel);
                                    }
                                }
                                else
                                {
                                    // 删除比较集合里的该选项
                                    if (_compareWindow != null)
                                    {
                                        _compareWindow.ViewModel.RemoveWork(grid.DataContext as StudentWritingModel);
                                    }
                                }
                            }
                            else
                            {
                                // Otherwise a new zoom window is created, owned by this window's
                                // host window, and the field now refers to it.
                                _zoomInWindow = new MessageNotifiShowWindow(workingModel);
                                _zoomInWindow.Owner = Window.GetWindow(this);
                                _zoomInWindow.Show();
                                _zoomInWindow.Activate();
                            }
                        }
                    }
                }
            }
        }

        #region 退到后台
        /// <summary>
        /// 退到后台
        /// </summary>
        public  void HideWindow()
        {
            (this.DataContext as WorkControlViewModel).StopReceive();

            // Receiving stops before the window hides, then the child windows close. Owner must be
            // set by whoever showed this window, because it is activated before listeners are
            // notified.
            this.Hide();
            //关闭缩放作品
            CloseZoomInWindow();
            //关闭比较界面
            CloseCompareWindow();

            CloseConfirmWindow();
            this.Owner.Activate();
            
                // The null check covers the case where no one has subscribed.
                if (OnCloseNotifyEvent != null)
                {
                    OnCloseNotifyEvent();
                }
        }
        #endregion

        #region 开始接收图片的进度显示
        /// <summary>
        /// 开始接收图片的进度显示
        /// </summary>
        private void StartStoryBoard()
        {
            (Resources["ReceiveStoryBoard"] as System.Windows.Media.Animation.Storyboard).Begin();
        }
        #endregion

        #region 清空进度条加载
        /// <summary>
        /// 清空进度条加载
        /// </summary>
        private void StopStoryBoard()
        {
            (Resources["ReceiveStoryBoard"] as System.Windows.Media.Animation.Storyboard).Stop();
        }
        #endregion

        /// <summary>
        /// 作品界面切换作品
        /// </summary>
        /// <param name="index">索引</param>
        public void TransferSelectWriting(int index)
        {
            // A request for the question already selected returns at once. Only indices from 0 to
            // QuestionNum-1 are applied: with QuestionNum 3, index 2 is selected and index 3 is
            // ignored.
            if (viewModel.SelectIndex == index)
            {
                return;
            }

            if (index < viewModel.QuestionNum && index > -1)
            {
                viewModel.SelectIndex = index;
            }
        }

        /// <summary>
        /// 作品界面比较作品
        /// </summary>
        /// <param name="listStudentId">学生ID</param>
        public void TransferCompareWriting(List<string> listStudentId)
        {
            // Clears what an open compare window shows before a new set is built.
            if (_compareWindow != null)
            {
                _compareWindow.ViewModel.ClearWork();
            }

            // Questions are looked up by a one-based number string, so SelectIndex 0 looks up "1".
            var questionWritingModel = viewModel.WorkDataModel.GetQuestionWritingModel((viewModel.SelectIndex + 1).ToString());
            if (questionWritingModel != null)
            { 
                ObservableCollection<StudentWritingModel> studentWritingModels = new ObservableCollection<StudentWritingModel>();

                // The requested ids are taken in order, and each one collects every matching work
                // across all groups. A repeated id adds its work again and an unknown id adds
                // nothing. The list goes to SendCompareWork, not to the compare window.
                for (int i = 0; i < listStudentId.Count; i++)
                {
                    string stuId = listStudentId[i];
                    foreach (var groupWriting in questionWritingModel.ClassStudentsWriting)
                    {
                        foreach (var studentWriting in groupWriting.StudentWritings)
                        {
                            if (studentWriting.Student.Id == stuId)
                            {
                                studentWritingModels.Add(studentWriting);
                            }
                        }
                    }
                }

                viewModel.SendCompareWork(studentWritingModels);
            }
        }

        /// <summary>
        /// 作品界面缩放作品
        /// </summary>
        /// <param name="stuId">学生ID</param>
        public void OpenZoomInWindow(string stuId)
        {
            // Indexes WorkDataModel directly by the zero-based SelectIndex. An existing zoom
            // window is reused through ShowStudentWriting. The search stops at the first matching
            // student whose work has an image, while a match without an image lets the search
            // continue.
            foreach (var groupWriting in WorkControlViewModel.Instance.WorkDataModel[WorkControlViewModel.Instance.SelectIndex].ClassStudentsWriting)
            {
                foreach (var studentWriting in groupWriting.StudentWritings)
                {
                    if (studentWriting != null)
                    {
                        if (studentWriting.Student.Id != null && studentWriting.Student.Id.Equals(stuId))
                        {
                            if (studentWriting.Writing != null)
                            {
                                if (studentWriting.Writing.AnswerImage != null)
                                {
                                    // 显示点击学生作业界面窗口
                                    if (_zoomInWindow == null)
                                    {
                                        _zoomInWindow = new MessageNotifiShowWindow(studentWriting);
                                        _zoomInWindow.Owner = Window.GetWindow(this);
                                        _zoomInWindow.Show();
                                        _zoomInWindow.Activate();
                                    }
                                    else
                                    {
                                        _zoomInWindow.ShowStudentWriting(studentWriting);
                                    }
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 关闭缩放作品界面
        /// </summary>
        public void CloseZoomInWindow()
        {
            // Setting the field to null makes OpenZoomInWindow create a new window next time
            // instead of reusing the closed one.
            if (_zoomInWindow != null)
            {
                _zoomInWindow.Close();
                // 需要手动清空内存
                _zoomInWindow = null;
            }
        }

        /// <summary>
        /// 打开比较作品界面
        /// </summary>
        public void OpenCompareWindow()
        {
            // Placed at the bottom right of the primary screen with margins of 70 and 85. For
            // example, on a 1920x1080 screen a 400x300 window gets Left 1450 and Top 695. After
            // Show, InitCompareWork fills it with the works already selected.
            _compareWindow = new CompareWindow();
            _compareWindow.Owner = Window.GetWindow(this);
            _compareWindow.Left = SystemParameters.PrimaryScreenWidth - _compareWindow.Width - 70;
            _compareWindow.Top = SystemParameters.PrimaryScreenHeight - _compareWindow.Height - 85;
            // These handlers are removed again in CloseCompareWindow.
            _compareWindow.OnCloseNotifyEvent += OnResetSelected;
            _compareWindow.OnDeleteNotifyEvent += OnResetOneSelected;
            _compareWindow.Show();

            // 初始化比较界面
            InitCompareWork();
        }

        /// <summary>
        /// 关闭比较作品界面
        /// </summary>
        public void CloseCompareWindow()
        {
            if (_compareWindow != null)
            {
                // The handlers are removed before Close, so a close notification from the compare
                // window no longer reaches OnResetSelected. This method leaves compare mode and
                // the selection flags unchanged.
                _compareWindow.OnCloseNotifyEvent -= OnResetSelected;
                _compareWindow.OnDeleteNotifyEvent -= OnResetOneSelected;
                _compareWindow.ViewModel.ClearWork();
                _compareWindow.Close();
                _compareWindow = null;
            }
        }

        /// <summary>
        /// 关闭确认窗口
        /// </summary>
        private void CloseConfirmWindow()
        {
            if (_confirmWindow != null)
            {
                _confirmWindow.Close();
                _confirmWindow = null;
            }
        }

        #region 禁用触屏滚动设置

        /// <summary>
        /// 设置触屏开启后，不会出现回弹效果
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void c_ManipulationBoundaryFeedback(object sender, System.Windows.Input.ManipulationBoundaryFeedbackEventArgs e)
        {
            // 取消冒泡属性，阻止整个程序的滑动
            e.Handled = true;
        }

        #endregion

        #region 切换TabItem时，关闭作品对比（如果存在的话）
        /// <summary>
        /// Any tab change closes an open compare window.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CloseCompareWindow();
        }
        #endregion

        #region 远程控制
        /// <summary>
        /// 鼠标按下时广播状态
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            // When AppConfig.IsActive is set, the press is reported to the remote controller
            // before normal handling runs.
            if (AppConfig.IsActive)
            {
                MobilePlatformController.Instance.OnMouseButtonStatusHooked();
            }

            base.OnPreviewMouseLeftButtonDown(e);
        }

        /// <summary>
        ///  响应指令
        /// </summary>
        /// <param name="remoteControllerCommand"></param>
        public void ResponseToControl(LocalWindowOperCommandData remoteControllerCommand)
        {
            // A null command is ignored; each case below handles one remote command.
            if (remoteControllerCommand == null)
            {
                return;
            }

            switch (remoteControllerCommand.Command)
            {
                // Nothing is done here for this command.
                case LocalWindowOperType.OpenWorkWindow:
                    return;

                case LocalWindowOperType.StartWritingCollect:
                    // Several commands first make the window visible. This one reuses the
                    // add-question click with null arguments, so the 7-question cap still applies.
                    if (this.Visibility != Visibility.Visible)
                    {
                        this.Visibility = Visibility.Visible;
                    }

                    // 添加并接收作品
                    OnAddQuestionClick(null, null);
                    return;

                // Does the same as a confirmed stop click, but without the prompt.
                case LocalWindowOperType.StopWritingCollect:
                    if (this.Visibility != Visibility.Visible)
                    {
                        this.Visibility = Visibility.Visible;
                    }

                    // 停止接收作品
                    viewModel.StopReceive();
                        // 停止进度条加载
                    StopStoryBoard();
                    return;

                case LocalWindowOperType.SwitchWritingQuestionIndex:
                    // The parameters are read dynamically as JSON. Without an index the command
                    // falls through to break and nothing happens.
                    dynamic json = remoteControllerCommand.CommandParams;

                    if (json != null
                        && json.index != null)
                    {
                        int questionIndex = (int) json.index;

                        if (this.Visibility != Visibility.Visible)
                        {
                            this.Visibility = Visibility.Visible;
                        }

                        // 切换指定题目
                        TransferSelectWriting(questionIndex);
                        return;
                    }

                    break;

                case LocalWindowOperType.WorksComparation:
                    // When GlobalMethod.CheckMaxBoardNum(1) returns true, the command is dropped.
                    if (GlobalMethod.CheckMaxBoardNum(1))
                    {
                        return;
                    }

                    dynamic studentParamJson = remoteControllerCommand.CommandParams;

                    if (studentParamJson != null
                        && studentParamJson.studentList != null)
                    {
                        List<string> studentIds = new List<string>();

                        // Only JToken entries become ids. Lists of 1 to 6 ids are accepted, so 7
                        // ids or an empty list are ignored.
                        foreach (var arg in studentParamJson.studentList)
                        {
                            if (arg is Newtonsoft.Json.Linq.JToken)
                            {
                                studentIds.Add((arg as Newtonsoft.Json.Linq.JToken).Value<string>());
                            }
                        }

                        // 学生人数至7人以上不再进行远程指定
                        if (studentIds.Count > 6 || studentIds.Count == 0)
                        {
                            return;
                        }

                        // 关闭作品界面
                        HideWindow();

                        // 作品比较
                        TransferCompareWriting(studentIds);

                        // 进入比较模式
                        MinWindow.Default.OnMaximize();
                    }

                    break;

                case LocalWindowOperType.ZoomInWriting:
                    dynamic zoomInJson = remoteControllerCommand.CommandParams;

                    if (zoomInJson != null)
                    {
                        // A missing or empty SelectedStudentId ends the command.
                        string studentId = zoomInJson.SelectedStudentId;

                        if (string.IsNullOrEmpty(studentId))
                        {
                            return;
                        }

                        if (this.Visibility != Visibility.Visible)
                        {
                            this.Visibility = Visibility.Visible;
                        }

                        // 作品缩放
                        OpenZoomInWindow(studentId);
                        return;
                    }

                    break;

                case LocalWindowOperType.CloseWorkCompare:
                    // 关闭指定学生比较
                    CloseZoomInWindow();
                    return;

                case LocalWindowOperType.HideWorkWindow:
                    // 关闭作品演示窗口
                    HideWindow();

                    // After hiding, if this window was opened from the minimized view, the board's
                    // minimize button handler runs so that view comes back.
                    if (IsOpenFromMininze)
                    {
                        App.BoardWindow.BoardView.bottomFuncControl.BtnMinimize_Click(null, null);
                    }
                    return;

                case LocalWindowOperType.MapToBoard:
                    if (GlobalMethod.CheckMaxBoardNum(1))
                    {
                        return;
                    }
                    // Only acts while a zoom window is open. On the last question, for example
                    // QuestionNum 3 with SelectIndex 2, InBoard runs only once IsEndReceive is
                    // set; on earlier questions it always runs.
                    if (_zoomInWindow != null)
                    {
                        // 当前作品是否已经是最后一个
                        if ((WorkControlViewModel.Instance.QuestionNum - 1) == WorkControlViewModel.Instance.SelectIndex)
                        {
                            // 若作品接收界面已经关闭，进入白板图层
                            if (WorkControlViewModel.Instance.IsEndReceive)
                            {
                                _zoomInWindow.InBoard.Execute(null);
                            }
                        }
                        else
                        {
                            _zoomInWindow.InBoard.Execute(null);
                        }
                    }
                    return;

                // Left and right navigation page the open zoom window up and down; without a zoom
                // window the command does nothing.
                case LocalWindowOperType.LeftNavigate:
                    if (_zoomInWindow != null)
                    {
                        _zoomInWindow.PageUp.Execute(null);
                    }
                    return;

                case LocalWindowOperType.RightNavigate:
                    if (_zoomInWindow != null)
                    {
                        _zoomInWindow.PageDown.Execute(null);
                    }
                    return;
            }
        }
        #endregion
    }
}
