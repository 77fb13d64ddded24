/*
 * Implements a popup "More" menu of classroom interaction features and the static Request
 * dispatcher that opens or closes each feature. The routed Open command places and opens the
 * popup; its buttons bind to the instance commands, and each command calls Request with a Features
 * value. Request records usage statistics, then either shows or closes full-screen child windows
 * or drives screen broadcast, student screen locking and student shutdown. The constructor stores
 * the instance in the static moreMenu field, so the lock-screen and shutdown cases of Request only
 * work after a MoreMenu has been constructed. While a shutdown is running, StudentShutdowning is
 * true and disables every command except roll call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using MireRa.CommonUtils;
using MireRa.CommonUtils.PopWindow;
using MireRa.Core;
using MireRa.Device.AnswerCard;
using MireRa.Device.CKAnswerCard;
using MireRa.Interface;
using MireRa.Modules.Barrage;
using MireRa.Modules.Main;
using System.Threading.Tasks;
using MireRa.Model;
using MireRa.Net;
using System.Threading;
using System.Windows.Threading;
using BelraTro.MireRa.Communication.Data.Command;
using MireRa.RemoteControl;

namespace MireRa.Modules.More
{
    /// <summary>
    /// 更多菜单控件
    /// </summary>
    internal sealed partial class MoreMenu : UserControl
    {
        // 对应子菜单的命令
        public static RoutedCommand Open
        {
            // Backed by s_open. Static field initializers run before the static constructor body,
            // so this is already set when the constructor registers the class command binding.
            get { return s_open; }
        }
        /// <summary>
        /// Shares BoardMainView's OnRight property. It defaults to true here, and changing it
        /// triggers a new arrange pass.
        /// </summary>
        public static readonly DependencyProperty OnRightProperty =
            BoardMainView.OnRightProperty.AddOwner(typeof(MoreMenu),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsArrange));
        /// <summary>
        /// 是否菜单打开核心状态
        /// </summary>
        private static readonly DependencyProperty IsOpenCoreProperty = DependencyProperty.Register("IsOpenCore", typeof(bool), typeof(MoreMenu),
            new PropertyMetadata(false, (d, e) => d.SetValue(IsOpenPropertyKey, e.NewValue)));
        /// <summary>
        /// 是否打开菜单属性的只读依赖属性
        /// </summary>
        private static readonly DependencyPropertyKey IsOpenPropertyKey = DependencyProperty.RegisterReadOnly("IsOpen", typeof(bool), typeof(MoreMenu),
            new PropertyMetadata(false));
        /// <summary>
        /// 是否菜单打开依赖属性
        /// </summary>
        public static readonly DependencyProperty IsOpenProperty = IsOpenPropertyKey.DependencyProperty;
        /// <summary>
        /// 是否锁屏学生终端
        /// </summary>
        private static readonly DependencyPropertyKey IsLockedStudentScreenPropertyKey = DependencyProperty.RegisterReadOnly("IsLockedStudentScreen", typeof(bool), typeof(MoreMenu),
            new PropertyMetadata(false, OnIsLockedStudentScreenChanged));
        /// <summary>
        /// 是否锁屏学生终端的依赖属性
        /// </summary>
        public static readonly DependencyProperty IsLockedStudentScreenProperty = IsLockedStudentScreenPropertyKey.DependencyProperty;
        /// <summary>
        /// 是否关闭学生终端
        /// </summary>
        private static readonly DependencyPropertyKey StudentShutdowningPropertyKey = DependencyProperty.RegisterReadOnly("StudentShutdowning", typeof(bool), typeof(MoreMenu),
            new PropertyMetadata(false));
        /// <summary>
        /// 是否关闭学生终端的依赖属性
        /// </summary>
        public static readonly DependencyProperty StudentShutdowningProperty = StudentShutdowningPropertyKey.DependencyProperty;
        /// <summary>
        /// Executes OnStudentRollcall and has no can-execute predicate, so it stays enabled during
        /// a shutdown.
        /// </summary>
        public ICommand StudentRollcall { get; private set; }
        /// <summary>
        /// Disabled while StudentShutdowning is true, as are every following command.
        /// </summary>
        public ICommand FileTransfer { get; private set; }
        public ICommand StudentDemonstrate { get; private set; }
        public ICommand BarrageReviews { get; private set; }
        public ICommand ScreenBroadcast { get; private set; }
        public ICommand StudentLockScreen { get; private set; }
        public ICommand StudentShutdown { get; private set; }
        /// <summary>
        /// Wrapper over the shared OnRight dependency property.
        /// </summary>
        public bool OnRight
        {
            get { return (bool)GetValue(OnRightProperty); }
            set { SetValue(OnRightProperty, value); }
        }
        /// <summary>
        /// Mirrors MenuPopup.IsOpen. The one-way binding sets IsOpenCore, and IsOpenCore's change
        /// callback copies the value here through the read-only key.
        /// </summary>
        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            private set { SetValue(IsOpenPropertyKey, value); }
        }
        /// <summary>
        /// Setting this through Request runs OnIsLockedStudentScreenChanged, which sends the lock
        /// or restore to the students.
        /// </summary>
        public bool IsLockedStudentScreen
        {
            get { return (bool)GetValue(IsLockedStudentScreenProperty); }
            private set { SetValue(IsLockedStudentScreenPropertyKey, value); }
        }
        /// <summary>
        /// True from the start of StartStudentShutdown until its continuation runs on the UI
        /// thread.
        /// </summary>
        public bool StudentShutdowning
        {
            get { return (bool)GetValue(StudentShutdowningProperty); }
            private set { SetValue(StudentShutdowningPropertyKey, value); }
        }

        /// <summary>
        /// 静态构造函数
        /// </summary>
        static MoreMenu()
        {
            // 注册命令
            CommandManager.RegisterClassCommandBinding(typeof(MoreMenu), new CommandBinding(Open, OnOpen, OnQueryOpen));

            // Every button click routed through any MoreMenu releases mouse capture, whether or
            // not the button runs a command.
            EventManager.RegisterClassHandler(
                typeof(MoreMenu), ButtonBase.ClickEvent,
                new RoutedEventHandler(MenuButton_Click));
        }

        /// <summary>
        /// 更多菜单控件构造函数。
        /// </summary>
        public MoreMenu()
        {
            // Loads the XAML, so MenuPopup exists before the binding below uses it as source.
            InitializeComponent();

            // 初始化命令
            this.StudentRollcall = new DelegateCommand(OnStudentRollcall);
            // Each can-execute predicate returns !StudentShutdowning, so a running shutdown blocks
            // these commands.
            this.FileTransfer = new DelegateCommand(OnFileTransfer, CanFileTransfer);
            this.StudentDemonstrate = new DelegateCommand(OnStudentDemonstrate, CanStudentDemonstrate);
            this.BarrageReviews = new DelegateCommand(OnBarrageReviews, CanBarrageReviews);
            this.ScreenBroadcast = new DelegateCommand(OnScreenBroadcast, CanScreenBroadcast);
            this.StudentLockScreen = new DelegateCommand(OnStudentLockScreen, CanStudentLockScreen);
            this.StudentShutdown = new DelegateCommand(OnStudentShutdown, CanStudentShutdown);

            // The XAML bindings resolve the command properties on the control itself.
            this.DataContext = this;

            // 按钮对应子菜单打开后关闭菜单
            BindingOperations.SetBinding(this, IsOpenCoreProperty, new Binding
            {
                Path = new PropertyPath(Popup.IsOpenProperty),
                Mode = BindingMode.OneWay,
                Source = MenuPopup
            });

            // The field is static readonly, so it is assigned through reflection. If more than one
            // MoreMenu is constructed, the last one is the instance that Request reads.
            typeof(MoreMenu).GetField("moreMenu", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.SetField).SetValue(null, this);
        }

        #region 方法 - 实例

        #region 学生点名
        /// <summary>
        /// “学生点名”按钮点击时触发的行为。
        /// </summary>
        private void OnStudentRollcall()
        {
            // Shows the roll-call window first, then hooks answer-card messages to it.
            Request(Features.StudentRollcall, true);

            // Removing the handler before adding it keeps repeated clicks from registering it more
            // than once.
            AnswerCardServer.GetInstance().CKAnswerCardMsgReceived -= StudentRollcallWindow.OnCKAnswerCardMsgReceived;
            AnswerCardServer.GetInstance().CKAnswerCardMsgReceived += StudentRollcallWindow.OnCKAnswerCardMsgReceived;
            // The answer-card session starts on a pool thread, so the UI thread does not wait for
            // it.
            System.Threading.ThreadPool.QueueUserWorkItem(o =>
            {
                // Roll call is one single-selection question, number 1, that accepts every choice.
                List<MultiAnswerQuestionData> listdata = new List<MultiAnswerQuestionData>();
                listdata.Add(new MultiAnswerQuestionData
                {
                    QuestionNumber = 1,
                    QuestionType = AnswerQuestionType.SingleSelection,
                    QuestionChoiceRange = AnswerChoiceItem.AllChoice,
                });
                AnswerCardServer.GetInstance().StartAnswerCardAnswer(listdata);
            });
        }
        #endregion

        #region 文件传输
        /// <summary>
        /// “文件传输”按钮点击时触发的行为。
        /// </summary>
        private void OnFileTransfer()
        {
            // Opens or reuses the full-screen file-transfer window.
            Request(Features.FileTransfer, true);
        }
        /// <summary>
        /// 确定是否可以执行“文件传输”按钮点击时触发的行为。
        /// </summary>
        private bool CanFileTransfer()
        {
            return !StudentShutdowning;
        }
        #endregion

        #region 演示
        /// <summary>
        /// “演示”按钮点击时触发的行为。
        /// </summary>
        private void OnStudentDemonstrate()
        {
            // Uses the StudentMonitor feature, which shows the demonstration window and also
            // unlocks student screens.
            Request(Features.StudentMonitor, true);
        }
        /// <summary>
        /// 确定是否可以执行“学生演示”按钮点击时触发的行为。
        /// </summary>
        private bool CanStudentDemonstrate()
        {
            return !StudentShutdowning;
        }
        #endregion

        #region 弹幕互动
        /// <summary>
        /// “弹幕互动”按钮点击时触发的行为。
        /// </summary>
        private void OnBarrageReviews()
        {
            // Opens the barrage window and collapses the right panel until that window closes.
            Request(Features.BarrageReviews, true);
        }
        /// <summary>
        /// 确定是否可以执行“弹幕互动”按钮点击时触发的行为。
        /// </summary>
        private bool CanBarrageReviews()
        {
            return !StudentShutdowning;
        }
        #endregion

        #region 屏幕广播
        /// <summary>
        /// “屏幕广播”按钮点击时触发的行为。
        /// </summary>
        private void OnScreenBroadcast()
        {
            // Starts the broadcast through StartScreenBroadcast.
            Request(Features.ScreenBroadcast, true);
        }
        /// <summary>
        /// 确定是否可以执行“屏幕广播”按钮点击时触发的行为。
        /// </summary>
        private bool CanScreenBroadcast()
        {
            return !StudentShutdowning;
        }
        #endregion

        #region 锁定屏幕
        /// <summary>
        /// “锁定屏幕”菜单按钮点击后被调用。
        /// </summary>
        private void OnStudentLockScreen()
        {
            // Toggles the lock. If Request does nothing, for example when AppConfig is inactive,
            // the property keeps its old value.
            Request(Features.StudentLockScreen, !IsLockedStudentScreen);
            // Read after Request, so this stores the state that is now in effect, not the
            // requested one.
            GlobalMethod.IsLockScreenState = IsLockedStudentScreen;
        }
        /// <summary>
        /// 确定是否可以执行锁定屏幕菜单命令。
        /// </summary>
        private bool CanStudentLockScreen()
        {
            return !StudentShutdowning;
        }
        #endregion

        #region 关闭学生终端
        /// <summary>
        /// “关闭学生终端”菜单按钮点击时触发的行为。
        /// </summary>
        private void OnStudentShutdown()
        {
            // The dialog returns bool?, and only an explicit true proceeds. False or null does
            // nothing.
            bool? result = ConfirmPopWindow.ShowDialog("您确定要关闭所有的学生终端？", ConfirmMessageType.Error);
            // 确认关闭学生终端，发送关闭命令
            if (result == true)
            {
                // Request always counts the click and then starts the shutdown through
                // StartStudentShutdown.
                Request(Features.StudentShutdown, true);
            }
        }
        /// <summary>
        /// 确定是否可以执行“关闭学生终端”菜单按钮点击时触发的行为。
        /// </summary>
        private bool CanStudentShutdown()
        {
            return !StudentShutdowning;
        }
        /// <summary>
        /// 开始关闭学生终端。
        /// </summary>
        private bool StartStudentShutdown()
        {
            // Setting this first makes every can-execute predicate except roll call's return false
            // while the shutdown runs.
            StudentShutdowning = true;
            App.BoardWindow.ShowIndicater("正在关闭学生平板...");
            // The remote shutdown runs off the UI thread so the indicator can stay visible.
            Task.Factory.StartNew(() =>
            {
                RemoteController.ShutDown(true, 8, 200);
            }).ContinueWith(task =>
            {
                // The continuation is scheduled on the synchronization context captured here on
                // the UI thread, so dependency property and window access is legal. It clears the
                // flag and the indicator whether the task failed or succeeded.
                StudentShutdowning = false;
                App.BoardWindow.HideIndicater();
                // 关闭学生终端时出错
                if (task.IsFaulted)
                {
                    // Shown only for a faulted task. The full exception goes to the log.
                    MessageWindowAutoHide.Show("操作失败！网络系统繁忙，请稍后再试...", EMessageType.Error);
                    Logger.Log.Info("关闭学生终端失败：{0}", task.Exception.ToString());
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
            // Returns as soon as the task is started, so Request reports true before the shutdown
            // has finished.
            return true;
        }
        #endregion
        #endregion

        #region 方法 - 静态

        #region 请求打开功能模块
        /// <summary>
        /// Returns false and does nothing at all, not even statistics, when AppConfig is inactive.
        /// Otherwise the result is true only when the feature's state actually changed or a window
        /// was shown.
        /// </summary>
        internal static bool Request(Features feature, bool isOpen, object parameter = null)
        {
            if (!AppConfig.IsActive)
            {
                return false;
            }

            // Only opening is counted. Closing a feature is not recorded.
            if (isOpen)
            {
                StatisticsBehavior(feature);
            }

            // Releases mouse capture so the window about to appear gets input.
            Mouse.Capture(null);

            switch (feature)
            {
                #region 学生点名
                case Features.StudentRollcall:
                    // Opening shows or reuses the window. Closing returns false when no such
                    // window exists.
                    return isOpen ? ShowChildWindow<StudentRollcallWindow>() : CloseChildWindow<StudentRollcallWindow>();
                #endregion

                #region 文件传输
                case Features.FileTransfer:
                    return isOpen ? ShowChildWindow<FileTransferWindow>() : CloseChildWindow<FileTransferWindow>();
                #endregion

                #region 学生演示
                case Features.StudentMonitor:
                    // Records the module's window and network state before the window is shown or
                    // closed.
                    MutualFuncHelper.Instance.UpdateModulWinState(MutualFuncModule.StudentMonitor, isOpen);
                    MutualFuncHelper.Instance.UpdateModulNetState(MutualFuncModule.StudentMonitor, isOpen);
                    // The result also depends on the unlock. If screens were already unlocked, the
                    // inner Request returns false, so opening returns true && false = false even
                    // though the window is shown. That inner call passes isOpen false, so it adds
                    // no statistics.
                    return isOpen ? (ShowChildWindow<StudentDemonstrateWindow>() && Request(Features.StudentLockScreen, false)) : CloseChildWindow<StudentDemonstrateWindow>();
                case Features.StudentDemonstrate:
                    // Finds or creates the window even when only clearing the selection. A created
                    // window is not shown in that case.
                    StudentDemonstrateWindow sdw = FindOrCreateWindow<StudentDemonstrateWindow>();
                    if (isOpen)
                    {
                        // Opening requires a StudentModel parameter. Any other type throws
                        // InvalidCastException.
                        StudentModel stu = parameter as StudentModel;
                        if (stu == null)
                        {
                            throw new InvalidCastException(string.Format("无法将类型“{0}”强制转换为“{1}”。", parameter.GetType(), typeof(StudentModel)));
                        }
                        sdw.Show();
                        sdw.Activate();
                        // Set after Show and Activate, so the window is visible when it receives
                        // the student.
                        sdw.SelectedStudent = stu;
                    }
                    else
                    {
                        sdw.SelectedStudent = null;
                    }
                    return true;
                // Has no statistics case. It needs an open demonstration window with a selected
                // student, and shows an error and returns false otherwise.
                case Features.ShareScreen:
                    var win = Application.Current.Windows.OfType<StudentDemonstrateWindow>().FirstOrDefault();
                    if (win == null)
                    {
                        MessageWindowAutoHide.Show("操作失败！未打开“学生演示”时，无法执行“分享屏幕”操作。", EMessageType.Error);
                        return false;
                    }
                    if (win.SelectedStudent == null)
                    {
                        MessageWindowAutoHide.Show("操作失败！请选择一个学生进行演示后，再执行“分享屏幕”操作。", EMessageType.Error);
                        return false;
                    }
                    // Asking for the sharing state that is already in effect changes nothing and
                    // returns false.
                    if (win.Demonstrate.IsSharing == isOpen)
                    {
                        return false;
                    }
                    win.Demonstrate.IsSharing = isOpen;
                    return true;
                #endregion

                #region 弹幕互动
                case Features.BarrageReviews:
                    return isOpen ? OpenBarrageReviews() : CloseChildWindow<BarrageWindow>();
                #endregion

                #region 屏幕广播
                case Features.ScreenBroadcast:
                    return isOpen ? StartScreenBroadcast() : StopScreenBroadcast();
                #endregion

                #region 锁屏学生终端
                case Features.StudentLockScreen:
                    // Asking for the lock state that is already in effect returns false and sends
                    // nothing. Setting the property below triggers the remote lock or restore in
                    // the change callback.
                    if (isOpen == moreMenu.IsLockedStudentScreen)
                    {
                        return false;
                    }
                    moreMenu.IsLockedStudentScreen = isOpen;
                    return true;
                #endregion

                #region 关闭学生终端
                case Features.StudentShutdown:
                    // A request to close short-circuits to false without calling
                    // StartStudentShutdown.
                    return isOpen && moreMenu.StartStudentShutdown();
                #endregion

                default:
                    return false;
            }
        }
        /// <summary>
        /// 统计互动功能点击次数。
        /// </summary>
        static void StatisticsBehavior(Features feature)
        {
            // Every listed feature increments its App.Statistics module. Demonstration, barrage
            // and broadcast are also added to the classroom module list. StudentDemonstrate and
            // ShareScreen are not counted.
            switch (feature)
            {
                case Features.StudentRollcall: // 学生点名
                    App.Statistics.Behavior(ICModuleEnum.StudentRollcall);
                    break;
                case Features.FileTransfer: // 文件传输
                    App.Statistics.Behavior(ICModuleEnum.FileTransfer);
                    break;
                case Features.StudentMonitor: // 学生演示
                    MireRa.CommonUtils.GlobalConstantCU.clsassenumerator.Add(ClassroomStatisticsICModuleEnum.学生演示);
                    App.Statistics.Behavior(ICModuleEnum.StuInviligation);
                    break;
                case Features.BarrageReviews: // 弹幕互动
                    MireRa.CommonUtils.GlobalConstantCU.clsassenumerator.Add(ClassroomStatisticsICModuleEnum.弹幕评论);
                    App.Statistics.Behavior(ICModuleEnum.BarrageReviews);
                    break;
                case Features.ScreenBroadcast: // 屏幕广播
                    MireRa.CommonUtils.GlobalConstantCU.clsassenumerator.Add(ClassroomStatisticsICModuleEnum.屏幕广播);
                    App.Statistics.Behavior(ICModuleEnum.ScreenBoardCast);
                    break;
                case Features.StudentLockScreen: // 锁定窗口
                    App.Statistics.Behavior(ICModuleEnum.StudentLockScreen);
                    break;
                case Features.StudentShutdown: // 关闭学生终端
                    App.Statistics.Behavior(ICModuleEnum.StudentShutdown);
                    break;
            }
        }
        /// <summary>
        /// 打开弹幕互动。
        /// </summary>
        private static bool OpenBarrageReviews()
        {
            // Reuses an existing barrage window if there is one, resized like every other child
            // window.
            BarrageWindow bw = FindOrCreateWindow<BarrageWindow>();
            // BarrageWindow_Closed removes itself on close and restores the right panel that is
            // collapsed below.
            bw.Closed += BarrageWindow_Closed;
            bw.Show();
            MutualFuncHelper.Instance.UpdateModulWinState(MutualFuncModule.Barrage, true);
            (App.BoardWindow.BoardView.rightFuncControl.DataContext as RightFuncControlVM).RightPanleStateChanged(false);
            return true;
        }
        /// <summary>
        /// 开始屏幕广播。
        /// </summary>
        private static bool StartScreenBroadcast()
        {
            // Any exception from these steps is logged and reported as false. When that happens,
            // the steps already run are not undone.
            try
            {
                // Screens are unlocked before the teacher's screen is shown to the students.
                GlobalMethod.UnLockScreen();
                TeacherShower.Instance.Start(false);
                ((IWindowBase)App.BoardWindow).Activate();
                (App.BoardWindow.BoardView.rightFuncControl.ctlBoardCast.DataContext as ScreenBoardCastViewModel).SetOpenAnimation();
                // After 5120 ms a pool thread switches to the UI dispatcher and sets the casting
                // status, which follows the opening animation started above.
                ThreadPool.QueueUserWorkItem(state =>
                {
                    Thread.Sleep(5120);
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // The board window may have gone during the wait, so it is checked before
                        // it is used.
                        if (App.BoardWindow != null && App.BoardWindow.BoardView != null)
                        {
                            (App.BoardWindow.BoardView.rightFuncControl.ctlBoardCast.DataContext as ScreenBoardCastViewModel).SetCastingStatus();
                        }
                    }));
                });
                // Module state is updated only after everything above succeeded.
                MutualFuncHelper.Instance.UpdateModulWinState(MutualFuncModule.ScreenBroadcast, true);
                MutualFuncHelper.Instance.UpdateModulNetState(MutualFuncModule.ScreenBroadcast, true);
                return true;
            }
            catch (OutOfMemoryException ex)
            {
                Logger.Log.Error(ex.ToString());
                return false;
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex.ToString());
                return false;
            }
        }
        /// <summary>
        /// 停止屏幕广播。
        /// </summary>
        private static bool StopScreenBroadcast()
        {
            (App.BoardWindow.BoardView.rightFuncControl.ctlBoardCast.DataContext as ScreenBoardCastViewModel).CloseExecute();
            // Stopping is handed to the broadcast view model and always reports success.
            return true;
        }
        #endregion

        #region 查找或创建不同类型窗口的实例
        /// <summary>
        /// 查找或创建不同类型窗口的实例。
        /// </summary>
        private static TWindow FindOrCreateWindow<TWindow>()
            where TWindow : Window
        {
            // Reuses the first open window of that type, so only one instance is kept per type.
            var win = Application.Current.Windows.OfType<TWindow>().FirstOrDefault();
            if (win == null)
            {
                // Builds and calls a parameterless constructor expression, so TWindow must have
                // one or this throws.
                win = System.Linq.Expressions.Expression.Lambda<Func<TWindow>>(System.Linq.Expressions.Expression.New(typeof(TWindow))).Compile()();
            }
            // These settings are applied to reused and new windows alike. For example, a 1920×1080
            // primary screen gives a borderless 1920×1080 window at (0,0), owned by the board
            // window.
            win.Owner = App.BoardWindow as Window;
            win.ShowInTaskbar = false;

            win.WindowStyle = WindowStyle.None;
            win.ResizeMode = ResizeMode.NoResize;
            win.WindowStartupLocation = WindowStartupLocation.Manual;
            win.Height = SystemParameters.PrimaryScreenHeight;
            win.Width = SystemParameters.PrimaryScreenWidth;
            win.Left = 0;
            win.Top = 0;
            return win;
        }
        #endregion

        #region 显示或关闭不同类型窗口
        /// <summary>
        /// 显示指定类型子窗口。
        /// </summary>
        private static bool ShowChildWindow<TWindow>()
            where TWindow : Window
        {
            // Always returns true, so callers cannot tell a newly created window from a reused
            // one.
            TWindow win = FindOrCreateWindow<TWindow>();
            win.Show();
            win.Activate();
            return true;
        }
        /// <summary>
        /// 关闭指定类型的所有子窗口。
        /// </summary>
        private static bool CloseChildWindow<TWindow>()
            where TWindow : Window
        {
            // The result is true only if at least one window of the type was closed.
            bool res = false;
            // Copies the list before closing, because closing a window removes it from
            // Application.Windows while the loop would still be enumerating it.
            var wins = Application.Current.Windows.OfType<TWindow>().ToList();
            foreach (var win in wins)
            {
                win.Close();
                res = true;
            }
            return res;
        }
        #endregion

        #region 静态方法
        /// <summary>
        /// The command parameter is the element the popup is placed on. The popup is centred on it,
        /// then shifted by fixed offsets.
        /// </summary>
        private static void OnOpen(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Command == Open)
            {
                var ctrl = (sender as MoreMenu).MenuPopup;
                ctrl.SetValue(Popup.PlacementTargetProperty, e.Parameter);
                ctrl.Placement = PlacementMode.Center;
                ctrl.HorizontalOffset = -151;
                ctrl.VerticalOffset = -82;
                ctrl.IsOpen = true;
            }
        }
        private static void OnQueryOpen(object sender, CanExecuteRoutedEventArgs e)
        {
            // Only the Open command is enabled by this class binding.
            e.CanExecute = e.Command == Open;
        }
        /// <summary>
        /// The class handler registered in the static constructor calls this for every button
        /// click.
        /// </summary>
        public static void MenuButton_Click(object sender, RoutedEventArgs e)
        {
            Mouse.Capture(null);
        }
        /// <summary>
        /// Unsubscribes from the window that closed. The null-conditional chain skips the panel
        /// restore when the board view is gone.
        /// </summary>
        private static void BarrageWindow_Closed(object sender, EventArgs e)
        {
            (sender as Window).Closed -= BarrageWindow_Closed;

            (App.BoardWindow?.BoardView?.rightFuncControl?.DataContext as RightFuncControlVM)?.RightPanleStateChanged(true);
        }
        #endregion
        #endregion

        #region 依赖属性改变回调
        /// <summary>
        /// Runs on every change of IsLockedStudentScreen. It sends the lock or restore, records the
        /// class status, and notifies the mobile platform, in that order.
        /// </summary>
        private static void OnIsLockedStudentScreenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                RemoteController.LockScreen(true);
                ClassStatusInfoRecorder.CurrentRecorder.IsLockStudentScreen = true;
                MobilePlatformController.Instance.NotifyLockStudents();
            }
            else
            {
                RemoteController.RestoreScreen(true);
                ClassStatusInfoRecorder.CurrentRecorder.IsLockStudentScreen = false;
                MobilePlatformController.Instance.NotifyUnlockStudents();
            }
        }
        #endregion

        #region 静态字段
        /// <summary>
        /// 存储对当前菜单实例的引用。
        /// </summary>
        private static readonly MoreMenu moreMenu = null;
        #endregion

        #region 命令
        /// <summary>
        /// Declared after the static constructor, but field initializers still run before its body,
        /// so the class command binding gets this instance.
        /// </summary>
        private static readonly RoutedCommand s_open = new RoutedCommand("更多", typeof(MoreMenu));
        #endregion
    }
}
