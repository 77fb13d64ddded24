/*
 * Shows a class's detail and its students in a window, with the view model in DataContext. Both
 * the OK button and the confirm-save command first walk the list box containers of the view
 * model's NewStudents and read the WPF validation errors on each one's "txtName" text box, found
 * by the recursive FindChild search. If there are no errors, OK closes the window with
 * DialogResult true, while the command calls the view model's own ConfirmSaveCommand. View model
 * notices come back as modal warning popups.
 */
using MireRa.ClassManager.ViewModel;
using MireRa.CommonUtils.PopWindow;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using MireRa.Controls;
using MireRa.ClassManager.Model;

namespace MireRa.Modules.StudentManage
{
    /// <summary>
    /// StudentsDetailView.xaml 的交互逻辑
    /// </summary>
    public partial class StudentsDetailView : TWindow, IComponentConnector
    {
        private static RoutedCommand confirmSaveCommand;
        public static RoutedCommand ConfirmSaveCommand
        {
            get { return StudentsDetailView.confirmSaveCommand; }
        }

        static StudentsDetailView()
        {
            // Built once, in the static constructor, with this window as its owner type;
            // CanExecute below always allows it.
            confirmSaveCommand = new RoutedCommand("ConfirmSaveCommand", typeof(StudentsDetailView));
        }

        private StudentsDetailView()
        {
            InitializeComponent();
        }

        public StudentsDetailView(ClassDetailViewModel viewModel)
            : this()
        {
            // Subscribes before DataContext is set. The handler holds a reference to this window
            // for as long as the view model keeps the subscription.
            viewModel.RequestNotice += this.viewModel_RequestNotice;
            this.DataContext = viewModel;
        }

        void viewModel_RequestNotice(object sender, NotificationEventArgs<string, bool> e)
        {
            // Passes true to Completed only when the popup's ShowDialog returns true; null or
            // false both become false.
            e.Completed(new ConfirmPopWindow(ConfirmMessageType.Warning, e.Data, "关  闭").ShowDialog() == true);
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            ClassDetailViewModel viewModel = this.DataContext as ClassDetailViewModel;
            bool hasError = false;
            foreach (StudentDetailViewModel s in viewModel.NewStudents)
            {
                // ContainerFromItem returns null for items whose container has not been generated,
                // as with virtualized rows, so those students are not checked.
                DependencyObject d = listBoxStudent.ItemContainerGenerator.ContainerFromItem(s);
                if (d != null && d is ListBoxItem)
                {
                    TTextBox temp = FindChild<TTextBox>(d as ListBoxItem, "txtName");
                    if (temp != null)
                    {
                        var tempError = Validation.GetErrors(temp);
                        if (tempError.Count > 0)
                        {
                            // Only the first error of the first failing student is shown, and the
                            // loop stops there.
                            new ConfirmPopWindow(ConfirmMessageType.Warning, tempError[0].ErrorContent.ToString(), "关  闭").ShowDialog();
                            hasError = true;
                            break;
                        }
                    }
                }
            }
            if (!hasError)
            {
                this.DialogResult = true;
                this.Close();
            }
         }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void cmdComfirmSave_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }


        private void cmdComfirmSave_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ClassDetailViewModel viewModel = this.DataContext as ClassDetailViewModel;
            bool hasError = false;
            foreach (StudentDetailViewModel s in viewModel.NewStudents)
            {
                // Runs the same check as btnOK_Click but shows no message; if any error is found,
                // nothing happens.
                DependencyObject d = listBoxStudent.ItemContainerGenerator.ContainerFromItem(s);
                if (d != null && d is ListBoxItem)
                {
                    TTextBox temp = FindChild<TTextBox>(d as ListBoxItem, "txtName");
                    if (temp != null)
                    {
                        var tempError = Validation.GetErrors(temp);
                        if (tempError.Count > 0)
                        {
                            hasError = true;
                            break;
                        }
                    }
                }
            }
            if (!hasError)
            {
                (this.DataContext as ClassDetailViewModel).ConfirmSaveCommand.Execute();
            }
        }

        private void c_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Marking the event handled stops WPF's default boundary feedback when a touch
            // manipulation reaches its limit.
            e.Handled = true;
        }

        // 在指定的父对象下查找特定名称的可视化对象
        public static T FindChild<T>(DependencyObject parent, string childName)
           where T : DependencyObject
        {
            // 如果父级可视化对象是空的，返回为空
            if (parent == null) return null;

            // Depth-first search that returns the first match in visual-tree order, or null if
            // there is none.
            T foundChild = null;

            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                // 如果child 不是需要的类型，查找子级元素
                if (child as T == null)
                {
                   // Recursion happens only into children that are not of type T.
                   foundChild = FindChild<T>(child, childName);

                    // 如果从child的子级里找到了可视化对象，跳出循环
                    if (foundChild != null) break;
                }
                else if (!string.IsNullOrEmpty(childName))
                {
                    // A T whose name differs is not searched inside; the loop just moves on to its
                    // siblings. For example, a TTextBox named "other" hides any "txtName" nested
                    // under it.
                    var frameworkElement = child as FrameworkElement;
                    // 如果child是需要的类型，并且名称符合要求，则转换为T类型
                    if (frameworkElement != null && frameworkElement.Name == childName)
                    {
                        foundChild = (T)child;
                        break;
                    }
                }
                else
                {
                    // child是需要的类型，且不需要检查名称，直接转换
                    foundChild = (T)child;
                    break;
                }
            }

            return foundChild;
        }
    }
}
