/*
 * Shows one numbered entry per recorded answer round for the current board page and reports the
 * round the user picks. UpdataInfo looks up the answer data by the current board's page GUID,
 * refills SourceItems with 1..AnswerTimes and selects the latest round. A mouse-up on the grid
 * then passes the selected number to whatever command is bound to SelectAnswerTimesCmd.
 */
using MireRa.Controls;
using MireRa.CommonUtils;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MireRa.DrawingBoard.Core.PageManager;

namespace MireRa.Modules.InterVote
{
    /// <summary>
    /// AnswerTimesPageControl.xaml 的交互逻辑
    /// </summary>
    public partial class AnswerTimesPageControl : TUserControl
    {
        public AnswerTimesPageControl()
        {
            InitializeComponent();
            // ItemsSource captures the current collection instance once, so the items must be
            // changed in place; assigning a new SourceItems is not seen by the list box.
            listboxAnswerTimes.ItemsSource = this.SourceItems;
            this.DataContext = this;
        }

        private ObservableCollection<int> sourceItems = new ObservableCollection<int>();

        public ObservableCollection<int> SourceItems
        {
            get { return this.sourceItems; }
            set
            {
                if (this.sourceItems != value)
                {
                    this.sourceItems = value;
                }
            }
        }

        public void UpdataInfo()
        {
            SingleBoardAnswerModel answerModel = StudentAnswerManage.Instance.GetBoardAnswerData(Course.Instance.CurrentBoard.PageGuid.ToString());
            // When no data exists for this page, the previous list and selection stay as they
            // were.
            if (answerModel != null)
            {
                this.SourceItems.Clear();
                // With AnswerTimes of 3 the list becomes 1, 2, 3 and index 2 (round 3) is
                // selected; with 0 the list is empty and index -1 clears the selection.
                for (int i = 1; i <= answerModel.AnswerTimes; i++)
                {
                    this.SourceItems.Add(i);
                }
                this.listboxAnswerTimes.SelectedIndex = answerModel.AnswerTimes - 1;
            }
        }

        /// <summary>
        /// 选择查看的答题次数
        /// </summary>
        public ICommand SelectAnswerTimesCmd
        {
            get { return (ICommand)GetValue(SelectAnswerTimesCmdProperty); }
            set { SetValue(SelectAnswerTimesCmdProperty, value); }
        }
        public static readonly DependencyProperty SelectAnswerTimesCmdProperty =
            DependencyProperty.Register("SelectAnswerTimesCmd", typeof(ICommand), typeof(AnswerTimesPageControl));

        private void Grid_MouseUp_1(object sender, MouseButtonEventArgs e)
        {
            if (this.SelectAnswerTimesCmd != null)
            {
                // If nothing is selected, SelectedItem is null and Convert.ToInt32 turns it into
                // 0.
                var number = this.listboxAnswerTimes.SelectedItem;
                this.SelectAnswerTimesCmd.Execute(Convert.ToInt32(number));
            }
        }
    }
}
