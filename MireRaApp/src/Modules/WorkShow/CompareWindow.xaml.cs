/*
 * Code-behind for the comparison dialog: it creates and binds a CompareViewModel, forwards button
 * clicks to it, and reports closing and single-work deletion through two events. Confirm sends the
 * selection to the board and hides the owning WorkWindow. Cancel clears the selection and closes
 * the dialog. Each tile's delete button removes its work.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MireRa.CommonUtils.PopWindow;
using MireRa.Model;
using MireRa.DrawingBoard.Core.Model;
using System.Windows.Ink;
using MireRa.Model.WorkShow;
using MireRa.Modules.Minimize;
using MireRa.Core;

namespace MireRa.Modules.WorkShow
{
    /// <summary>
    /// Kinds of notice the window raises: closing, or removing one work.
    /// </summary>
    public enum NotifyType
    {
        Close,//关闭
        Delete//删去一个作品
    }

    /// <summary>
    /// CompareWindow.xaml 的交互逻辑
    /// </summary>
    public sealed partial class CompareWindow : Window
    {
        /// <summary>
        /// 通知监听
        /// </summary>
        public event Action OnCloseNotifyEvent;

        /// <summary>
        /// Raised with the student Id of a work removed through its delete button.
        /// </summary>
        public event Action<string> OnDeleteNotifyEvent;

        /// <summary>
        /// 获取视图模型
        /// </summary>
        public CompareViewModel ViewModel { get; private set; }

        public CompareWindow()
        {
            InitializeComponent();
            DataContext = ViewModel = new CompareViewModel();
        }

        private void Caption_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// Requires Owner to be a WorkWindow. Returns focus to the owner and stops when
        /// GlobalMethod.CheckMaxBoardNum(1) is true or no work is chosen. Otherwise it sends the
        /// works, hides the owner, raises the close event and maximizes MinWindow.Default, without
        /// closing this dialog.
        /// </summary>
        private void OnConfirmClick(object sender, RoutedEventArgs e)
        {

            if (GlobalMethod.CheckMaxBoardNum(1))
            {
                (this.Owner as WorkWindow).Activate();
                return;
            }
            if (this.ViewModel.WorkList.Count == 0)
            {
                MessageWindowAutoHide messageWindow = new MessageWindowAutoHide("请至少选择一个作品！", EMessageType.Notice);
                messageWindow.ShowDialog();
                (this.Owner as WorkWindow).Activate();
                return;
            }
            this.ViewModel.SendCompareWork();
            (this.Owner as WorkWindow).HideWindow();
            this.OnOnCloseNotifyEvent();
            MinWindow.Default.OnMaximize();
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            // 清除各种数据
            this.ViewModel.ClearWork();
            this.OnOnCloseNotifyEvent();
            this.Close();
        }

        private void OnDeleteClick(object sender, RoutedEventArgs e)
        {
            Button btn= sender as Button;
            StudentWritingModel attr= btn.DataContext as StudentWritingModel;
            // Detaches this handler so further clicks on the same button no longer reach it.
            btn.Click -= OnDeleteClick;
            this.ViewModel.RemoveWork(attr);
            OnOnDeleteNotifyEvent(attr.Student.Id);
        }

        private void OnOnCloseNotifyEvent()
        {
            // The delegate is copied to a local, so a listener unsubscribing between the null
            // check and the call cannot cause a null invocation.
            Action handle = this.OnCloseNotifyEvent;
            if (handle != null)
            {
                handle();
            }
        }

        private void OnOnDeleteNotifyEvent(string studentID)
        {
            Action<string> handle = this.OnDeleteNotifyEvent;
            if (handle != null)
            {
                handle(studentID);
            }
        }
    }
}
