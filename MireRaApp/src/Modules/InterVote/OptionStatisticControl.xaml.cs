/*
 * Turns clicks inside the option statistics view into plain .NET events. Each of the three
 * DelegateCommand properties is created in the constructor and, when executed, raises the matching
 * event with its argument if anything is subscribed. The check box handlers execute
 * SetAnswerCommand or CancelAnswerCommand with the control's current DataContext, so that context
 * becomes the argument handed to SetAnswerClick or CancelAnswerClick.
 */
using MireRa.CommonUtils;
using System;
using System.Windows;
using System.Windows.Controls;

namespace MireRa.Modules.InterVote
{
    /// <summary>
    /// OptionStatisticControl.xaml 的交互逻辑
    /// </summary>
    public partial class OptionStatisticControl : UserControl
    {
        /// <summary>
        /// 选中答题列表的某次答题
        /// </summary>
        public DelegateCommand<AnswerTimeResult> SelectedItemCommand
        {
            get;
            set;
        }

        /// <summary>
        /// 标记正确答案
        /// </summary>
        public DelegateCommand<AnswerOption> SetAnswerCommand
        {
            get;
            set;
        }

        /// <summary>
        /// 取消标记正确答案
        /// </summary>
        public DelegateCommand<AnswerOption> CancelAnswerCommand
        {
            get;
            set;
        }

        public event Action<AnswerTimeResult> SelectClick;

        public event Action<AnswerOption> SetAnswerClick;

        public event Action<AnswerOption> CancelAnswerClick;

        public OptionStatisticControl()
        {
            this.InitializeComponent();

            // The command setters are public, so a caller that replaces a command bypasses these
            // events.
            this.SelectedItemCommand = new DelegateCommand<AnswerTimeResult>((AnswerTimeResult s) =>
            {
                // Copying the delegate to a local first means a subscriber removed on another
                // thread between the null check and the call cannot cause a null invocation.
                var handler = SelectClick;
                if (handler != null)
                {
                    handler.Invoke(s);
                }
            });

            this.SetAnswerCommand = new DelegateCommand<AnswerOption>((AnswerOption s) =>
            {
                var handler = SetAnswerClick;
                if (handler != null)
                {
                    handler.Invoke(s);
                }
            });

            this.CancelAnswerCommand = new DelegateCommand<AnswerOption>((AnswerOption s) =>
            {
                var handler = CancelAnswerClick;
                if (handler != null)
                {
                    handler.Invoke(s);
                }
            });
        }

        private void ckb_Checked_1(object sender, RoutedEventArgs e)
        {
            // Checking the box raises SetAnswerClick with the bound DataContext through the
            // command; unchecking takes the same path to CancelAnswerClick.
            if (this.SetAnswerCommand != null)
            {
                SetAnswerCommand.Execute(this.DataContext);
            }
        }

        private void ckb_Unchecked_1(object sender, RoutedEventArgs e)
        {
            if (this.CancelAnswerCommand != null)
            {
                CancelAnswerCommand.Execute(this.DataContext);
            }
        }
    }
}
