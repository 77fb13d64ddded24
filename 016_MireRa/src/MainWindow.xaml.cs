using System;
using System.ComponentModel;
using System.Windows;
using MireRa.CommonUtils;
using MireRa.Core;
using MireRa.Modules.Main;
using MireRa.Modules.Minimize;
using MireRa.Modules.More;
using MireRa.Modules.Tools.ScreenRecorder;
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
            }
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
