/*
 * Dialog code-behind for splitting a class into groups. The groups view model becomes the data
 * context, and the OK handler checks it before saving. It rejects more groups than the class has
 * students, then walks the group names looking for a blank or repeated one. On the first problem
 * found it shows an auto-hiding warning and keeps the dialog open. When every check passes, the
 * view model's save command runs and the dialog closes with a true result, while cancel closes it
 * with false.
 */
using MireRa.Controls;
using MireRa.ClassManager.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using MireRa.CommonUtils.PopWindow;

namespace MireRa.Modules.StudentManage
{
    /// <summary>
    /// OneKeyGroupView.xaml 的交互逻辑
    /// </summary>
    public partial class OneKeyGroupView : TWindow
    {
        private static RoutedCommand _confirmSaveCommand;
        public static RoutedCommand ConfirmSaveCommand
        {
            get { return OneKeyGroupView._confirmSaveCommand; }
        }
        static OneKeyGroupView()
        {
            _confirmSaveCommand = new RoutedCommand("ConfirmSaveCommand", typeof(OneKeyGroupView));
        }
        private OneKeyGroupView()
        {
            InitializeComponent();
        }
        public OneKeyGroupView(GroupsViewModel viewMode)
            : this()
        {
            this.DataContext = viewMode;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = this.DataContext as GroupsViewModel;
            // Compares the number of groups with the students of the view model's class; for
            // example, 4 groups for 3 students stops here.
            if (viewModel.Groups.Count > viewModel.classModel.Students.Count)
            {
                Dispatcher.Invoke(() =>
                {
                    new MessageWindowAutoHide("分组数不能大于学生人数", EMessageType.Warning).Show();
                });
                return;
            }

            var isEmpty = false;
            var isRepeat = false;
            var names = new List<string>();
            // Stops at the first failing group, and for each group a blank name is checked before
            // a repeated one, so the names A, B, A flag the third group as repeated.
            foreach (var item in viewModel.Groups)
            {
                if (!isEmpty && string.IsNullOrWhiteSpace(item.Name))
                {
                    isEmpty = true;
                    break;
                }
                // The list uses default ordinal string equality, so A and a count as different
                // names.
                if (!isEmpty && names.Contains(item.Name))
                {
                    isRepeat = true;
                    break;
                }
                names.Add(item.Name);
            }
            if (isEmpty)
            {
                Dispatcher.Invoke(() =>
                {
                    new MessageWindowAutoHide("组名不能为空", EMessageType.Warning).Show();
                });
                return;
            }

            if (isRepeat)
            {
                new MessageWindowAutoHide("有重名组", EMessageType.Warning).Show();
                return;
            }

            (this.DataContext as GroupsViewModel).ConfirmSaveCommand.Execute();
            this.DialogResult = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void cmdComfirmSave_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always reports the command as executable.
            e.CanExecute = true;
        }

        private void cmdComfirmSave_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void c_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Marking the event handled stops WPF from shifting the window as feedback when a
            // touch manipulation runs past its boundary.
            e.Handled = true;
        }
    }
}
