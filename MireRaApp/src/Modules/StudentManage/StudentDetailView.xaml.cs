/*
 * Dialog code-behind for editing a student. It wires the student view model's confirmation
 * requests to modal yes/no pop-ups and starts a pen client whose reported numbers are pushed into
 * that view model. The save command handler checks binding errors on five input controls and
 * either shows the first error or closes with a true result after running the view model's save
 * command. A delete request that the user confirms also closes the dialog with true. Closing the
 * window by any route detaches the view model handlers and stops the pen client.
 */
using MireRa.ClassManager.ViewModel;
using System;
using MireRa.CommonUtils.PopWindow;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Management;
using MireRa.Controls;
using MireRa.Core.Pipe;

namespace MireRa.Modules.StudentManage
{
    /// <summary>
    /// StudentDetailView.xaml 的交互逻辑
    /// </summary>
    public partial class StudentDetailView : TWindow
    {
        private static RoutedCommand _confirmSaveCommand;
        public static RoutedCommand ConfirmSaveCommand
        {
            get { return StudentDetailView._confirmSaveCommand; }
        }
        static StudentDetailView()
        {
            _confirmSaveCommand = new RoutedCommand("ConfirmSaveCommand", typeof(StudentDetailView));
        }
        private BulePenClient PenClient;
        private StudentDetailView()
        {
            InitializeComponent();
        }
        public StudentDetailView(StudentDetailViewModel viewModel)
            : this()
        {
            this.DataContext = viewModel;
            // Both subscriptions are removed in OnClosed, so after closing the view model keeps no
            // reference to this window.
            viewModel.RequestNotice += viewModel_RequestNotice;
            viewModel.DeleteRequestNotice += viewModel_DeleteRequestNotice;

            #region 实时读取蓝牙笔号
            PenClient = new BulePenClient();
            // Each number the client reports is handed straight to the view model.
            PenClient.PenEvent = ((string number) =>
            {
                viewModel.StudentDetailViewModel_ReceivePenMsg(number);
            });
            PenClient.Start();
            #endregion
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            (this.DataContext as StudentDetailViewModel).RequestNotice -= viewModel_RequestNotice;
            (this.DataContext as StudentDetailViewModel).DeleteRequestNotice -= viewModel_DeleteRequestNotice;
            // Stops the client that the constructor created and started for this window instance.
            PenClient.Stop();
        }

        private void viewModel_DeleteRequestNotice(object sender, NotificationEventArgs<string, bool> e)
        {
            // A pop-up that returns null counts as no. The answer goes back through Completed
            // before the window closes, so the view model gets it first.
            bool res = new ConfirmPopWindow(ConfirmMessageType.YESORNO, e.Data, "关  闭").ShowDialog() ?? false;
            e.Completed(res);
            if (res)
            {
                this.DialogResult = true;
                this.Close();
            }
        }

        private void viewModel_RequestNotice(object sender, ClassManager.ViewModel.NotificationEventArgs<string, bool> e)
        {
            // Shows the same yes/no prompt as for deletion, but the answer is only reported back
            // and the dialog stays open.
            e.Completed(new ConfirmPopWindow(ConfirmMessageType.YESORNO, e.Data, "关  闭").ShowDialog() ?? false);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Takes the first control in this order that has binding errors and shows its first
            // message in a modal pop-up, leaving the dialog open.
            var validErrors = System.Windows.Controls.Validation.GetErrors(this.txtName);
            if (validErrors.Count == 0)
                validErrors = System.Windows.Controls.Validation.GetErrors(this.cbClass);

            if (validErrors.Count == 0)
                validErrors = System.Windows.Controls.Validation.GetErrors(this.cbGroup);

            if (validErrors.Count == 0)
                validErrors = System.Windows.Controls.Validation.GetErrors(this.txtCardNumber);

            if (validErrors.Count == 0)
                validErrors = System.Windows.Controls.Validation.GetErrors(this.txtPenNumber);

            if (validErrors.Count > 0)
            {
                new ConfirmPopWindow(ConfirmMessageType.YESORNO, validErrors[0].ErrorContent.ToString(), "关  闭").ShowDialog();
                return;
            }

            // The dialog result is set before the save command runs, and the window is then closed
            // explicitly.
            this.DialogResult = true;

            (this.DataContext as StudentDetailViewModel).ConfirmSaveCommand.Execute();
            this.Close();
        }
    }
}
