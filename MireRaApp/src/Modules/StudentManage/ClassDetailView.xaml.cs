/*
 * Dialog code-behind for editing a class. The view model passed to the public constructor becomes
 * the data context, and the save command handler validates the form before asking that view model
 * to save. Validation has two stages: first the binding errors already attached to four text
 * boxes, then a check that the group count does not exceed the student count. Any failure shows an
 * auto-hiding error message and leaves the dialog open. On success the view model's save command
 * runs and the dialog closes with a true result, while cancel closes it with false.
 */
using MireRa.Controls;
using MireRa.ClassManager.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MireRa.CommonUtils.PopWindow;

namespace MireRa.Modules.StudentManage
{
    /// <summary>
    /// ClassDetailView.xaml 的交互逻辑
    /// </summary>
    public partial class ClassDetailView : TWindow
    {
        private static RoutedCommand _confirmSaveCommand;
        public static RoutedCommand ConfirmSaveCommand
        {
            get { return _confirmSaveCommand; }
        }
        static ClassDetailView()
        {
            // A single routed command is created for the type in the static constructor, owned by
            // this window, so every instance shares it.
            _confirmSaveCommand = new RoutedCommand("ConfirmSaveCommand", typeof(ClassDetailView));
        }

        private ClassDetailView()
        {
            // Reached only through the public constructor, which chains here so the XAML is loaded
            // before the data context is set.
            InitializeComponent();
        }

        public ClassDetailView(ClassDetailViewModel viewModel)
            : this()
        {
            this.DataContext = viewModel;
        }

        private void ConfirmCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Checks the controls in this order and stops at the first one that carries binding
            // errors, so only that control's first error message is shown.
            var validErrors = System.Windows.Controls.Validation.GetErrors(this.txtName);
            if (validErrors.Count == 0)
                validErrors = System.Windows.Controls.Validation.GetErrors(this.txtGroupCount);

            if (validErrors.Count == 0)
                validErrors = System.Windows.Controls.Validation.GetErrors(this.txtStudentCount);
            if (validErrors.Count == 0)
                validErrors = System.Windows.Controls.Validation.GetErrors(this.txtCardNumberStart);

            if (validErrors.Count > 0)
            {
                new MessageWindowAutoHide(validErrors[0].ErrorContent.ToString(), EMessageType.Error).Show();
                return;
            }


            // Reached only after the text boxes pass their bindings' validation; for example, 5
            // groups for 3 students is rejected, while 3 groups for 3 students passes.
            int groupCount = int.Parse(txtGroupCount.Text.Trim());
            int studentCount = int.Parse(txtStudentCount.Text.Trim());
            if (groupCount > studentCount)
            {
                new MessageWindowAutoHide("分组数不能大于学生人数", EMessageType.Error).Show();
                return;
            }

            (this.DataContext as ClassDetailViewModel).ConfirmSaveCommand.Execute();
            this.DialogResult = true;
            this.Close();
        }

        private void ConfirmCommand_CanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always true, so this handler never disables the save command.
            e.CanExecute = true;
        }


        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
