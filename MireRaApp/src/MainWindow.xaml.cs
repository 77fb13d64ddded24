using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using MireRa.CommonUtils;
using MireRa.Core;
using MireRa.Ink;
using MireRa.Ipc;
using MireRa.Modules.Main;
using MireRa.Modules.Minimize;
using MireRa.Modules.More;
using MireRa.Modules.Tools.ScreenRecorder;
using MireRa.Modules.WorkShow;
using MireRa.RemoteControl;

namespace MireRa
{
    /// <summary>
    /// The board window (App.BoardWindow): full screen, hosting the board view. Minimizing it brings
    /// back the floating MinWindow and restoring it hides that again; closing it only minimizes it,
    /// except for ForceClose (before an update is installed) and the program's exit.
    /// </summary>
    public partial class MainWindow : Window, IBoardWindow, IWindowControllable
    {
        private bool forceClose;

        public MainWindow()
        {
            InitializeComponent();
            StateChanged += MainWindow_StateChanged;
            BoardFunctions.Listen(BoardFunctionActions(), action => Dispatcher.BeginInvoke(action));
        }

        public BoardMainView BoardView
        {
            get { return boardMain; }
        }

        public DependencyObject SelfDependencyObject
        {
            get { return this; }
        }

        /// <summary>
        /// Raises the window above the others without leaving it topmost.
        /// </summary>
        public void BringToFront()
        {
            Topmost = true;
            Topmost = false;
        }

        void IWindowBase.Activate()
        {
            Activate();
        }

        /// <summary>
        /// Minimizes the board (the floating window comes back).
        /// </summary>
        public void Minimize()
        {
            WindowState = WindowState.Minimized;
        }

        public void Restore()
        {
            if (!IsVisible) Show();
            WindowState = WindowState.Maximized;
            Activate();
        }

        public void ShowIndicater(string message)
        {
            indicaterText.Text = message;
            indicater.Visibility = Visibility.Visible;
        }

        public void HideIndicater()
        {
            indicater.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Closes the board for good.
        /// </summary>
        public void ForceClose()
        {
            forceClose = true;
            Close();
        }

        /// <summary>
        /// Board commands of the pen and the phone remote.
        /// </summary>
        public void ResponseToControl(LocalWindowOperCommandData remoteControllerCommand)
        {
            if (remoteControllerCommand == null)
            {
                return;
            }

            switch (remoteControllerCommand.Command)
            {
                case LocalWindowOperType.StartTeacherScreenShare:
                    MoreMenu.Request(Features.ScreenBroadcast, true);
                    return;
                case LocalWindowOperType.StopTeacherScreenShare:
                    MoreMenu.Request(Features.ScreenBroadcast, false);
                    return;
                case LocalWindowOperType.OpenRecordVideo:
                    RecordWrapper.GetInstance().Start();
                    return;
                case LocalWindowOperType.ResumeRecordVideo:
                    RecordWrapper.GetInstance().Continue();
                    return;
                case LocalWindowOperType.PauseRecordVideo:
                    RecordWrapper.GetInstance().Pause();
                    return;
                case LocalWindowOperType.SaveRecordVideo:
                    RecordWrapper.GetInstance().Save();
                    return;
                case LocalWindowOperType.SendBoardToAllStudents:
                    Net.ClassManager.Instance.PostBoard(boardMain.ViewModel.GetCurrentBorad());
                    return;
                // The phone's pictures (their bytes) go on the page shown.
                case LocalWindowOperType.UploadImageData:
                    MobilePlatformRemotResponseV2.Instance.Instance_ImageUploaded((List<byte[]>)remoteControllerCommand.CommandParams.ImageDatas);
                    return;
                // The pen opens the teaching tool bar (the board with its bars) before it zooms the board.
                case LocalWindowOperType.OpenTeachingToolBar:
                    Restore();
                    return;
                case LocalWindowOperType.ZomInBoard:
                    boardMain.Zoom(BoardMainView.ZoomStep);
                    return;
                case LocalWindowOperType.ZoomOutBoard:
                    boardMain.Zoom(1 / BoardMainView.ZoomStep);
                    return;
                case LocalWindowOperType.RestoreBoardSize:
                    boardMain.ResetZoom();
                    return;
                case LocalWindowOperType.SetDrawingPenColor1:
                case LocalWindowOperType.SetDrawingPenColor2:
                case LocalWindowOperType.SetDrawingPenColor3:
                    boardMain.inkCanvas.FillColor = BoardMainView.PenColors[remoteControllerCommand.Command - LocalWindowOperType.SetDrawingPenColor1];
                    return;
                case LocalWindowOperType.SetDrwaingPenWidth1:
                case LocalWindowOperType.SetDrwaingPenWidth2:
                case LocalWindowOperType.SetDrwaingPenWidth3:
                    boardMain.SetPenWidth(BoardMainView.PenWidths[remoteControllerCommand.Command - LocalWindowOperType.SetDrwaingPenWidth1]);
                    return;
                // The pen connecting or disconnecting is noticed on the board.
                case LocalWindowOperType.BluePenConnected:
                case LocalWindowOperType.BluePenDisconnected:
                    boardMain.classMessage.ShowNewPenSendMessageUpdate(remoteControllerCommand.Command, "蓝牙笔已连接");
                    return;
                // While the work window shows a work zoomed it turns that work's pages instead.
                case LocalWindowOperType.LeftNavigate:
                    if (!Application.Current.Windows.OfType<MessageNotifiShowWindow>().Any()) Press(boardMain.bottomFuncControl.turnPageControl.btnPrevious);
                    return;
                case LocalWindowOperType.RightNavigate:
                    if (!Application.Current.Windows.OfType<MessageNotifiShowWindow>().Any()) Press(boardMain.bottomFuncControl.turnPageControl.btnNext);
                    return;
                // OpenClock opens the timer, brings a minimized one back and shows an open one.
                case LocalWindowOperType.OpenCountdownTimer:
                    ToolWinowManage.Instance.OpenClock();
                    return;
            }
        }

        /// <summary>
        /// The action of each board function's control, by the IpcFuncType the integration SDK names it with
        /// (BoardFunctions). The SDK's 常用工具, 光荣榜, 自定义工具, 资源, 抢答, 检测, 添加全屏图片, 排刷笔 and 印章笔 name no
        /// function of the board.
        /// </summary>
        private Dictionary<IpcFuncType, Action> BoardFunctionActions()
        {
            var board = boardMain;
            var bottom = board.bottomFuncControl;
            var pages = bottom.turnPageControl;
            var panel = (RightFuncControlVM)board.rightFuncControl.DataContext;
            var more = board.rightFuncControl.moreMenu;
            // The right panel's and More menu's buttons run nothing while the panel is disabled.
            Func<ICommand, Action> onPanel = command => () =>
            {
                if (panel.IsPanelEnabled && command.CanExecute(null)) command.Execute(null);
            };
            return new Dictionary<IpcFuncType, Action>
            {
                { IpcFuncType.新建白板, () => Press(pages.btnAdd) },
                { IpcFuncType.白板保存, board.SaveBoard },
                { IpcFuncType.上一页, () => Press(pages.btnPrevious) },
                { IpcFuncType.下一页, () => Press(pages.btnNext) },
                { IpcFuncType.鼠标, () => Press(bottom.btnSelect) },
                { IpcFuncType.铅笔, () => board.SetPen(PenStyle.NormalPen) },
                { IpcFuncType.荧光笔, () => board.SetPen(PenStyle.HighlighterPen) },
                { IpcFuncType.毛笔, () => board.SetPen(PenStyle.CaptionPen) },
                { IpcFuncType.镭射笔, () => board.SetPen(PenStyle.LaserPen) },
                { IpcFuncType.纹理笔, () => board.SetPen(PenStyle.TexturePen) },
                { IpcFuncType.擦笔迹, () => board.SetEraser(EraserStyle.SingleEraser) },
                { IpcFuncType.擦对象, () => board.SetEraser(EraserStyle.InstanceEraser) },
                { IpcFuncType.圈选擦除, () => board.SetEraser(EraserStyle.CircleEraser) },
                { IpcFuncType.全部擦除, board.ClearAll },
                { IpcFuncType.撤销, board.Undo },
                { IpcFuncType.恢复, board.Redo },
                { IpcFuncType.桌面, () => Press(bottom.BtnMinimize) },
                { IpcFuncType.计时器, onPanel(panel.ClockCommand) },
                { IpcFuncType.随机挑人, onPanel(panel.SelectStudentCommand) },
                { IpcFuncType.屏幕截图, board.ScreenShot },
                { IpcFuncType.小组评分, onPanel(panel.GroupScoreCommand) },
                { IpcFuncType.聚光灯, () => ToolWinowManage.Instance.OpenSpotLight() },
                { IpcFuncType.随写板, board.SideBoard },
                { IpcFuncType.分组挑人, onPanel(panel.GroupSelectCommand) },
                { IpcFuncType.高拍仪, () => Press(bottom.btnPhoto) },
                { IpcFuncType.录课_开启, () => RecordWrapper.GetInstance().Start() },
                { IpcFuncType.录课_关闭, () => RecordWrapper.GetInstance().Save() },
                { IpcFuncType.发送板书, () => Net.ClassManager.Instance.PostBoard(board.ViewModel.GetCurrentBorad()) },
                { IpcFuncType.作品观摩, onPanel(panel.WorkShowCommand) },
                { IpcFuncType.答题, onPanel(panel.StuAnswerCommand) },
                { IpcFuncType.课堂投票, onPanel(panel.StuAnswerCommand) },
                { IpcFuncType.更多, () => { if (panel.IsPanelEnabled) MoreMenu.Open.Execute(board.rightFuncControl.btnMore, more); } },
                { IpcFuncType.学生点名, onPanel(more.StudentRollcall) },
                { IpcFuncType.文件传输, onPanel(more.FileTransfer) },
                { IpcFuncType.学生演示, onPanel(more.StudentDemonstrate) },
                { IpcFuncType.弹幕评论, onPanel(more.BarrageReviews) },
                { IpcFuncType.屏幕广播, onPanel(more.ScreenBroadcast) },
                // The menu's lock button turns the lock over.
                { IpcFuncType.学生锁屏, () => { if (!more.IsLockedStudentScreen) onPanel(more.StudentLockScreen)(); } },
                { IpcFuncType.学生解锁, () => { if (more.IsLockedStudentScreen) onPanel(more.StudentLockScreen)(); } },
                { IpcFuncType.平板关机, onPanel(more.StudentShutdown) },
                { IpcFuncType.添加资源, board.AddResource },
            };
        }

        /// <summary>
        /// Runs a bar button's Click as a click on it does.
        /// </summary>
        private static void Press(ButtonBase button)
        {
            button.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
        }

        private void MainWindow_StateChanged(object sender, EventArgs e)
        {
            if (WindowState == WindowState.Minimized)
            {
                MinWindow.Default.OnMinimize();
            }
            else
            {
                MinWindow.Default.Hide();
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (!forceClose)
            {
                e.Cancel = true;
                WindowState = WindowState.Minimized;
            }
            base.OnClosing(e);
        }
    }
}
