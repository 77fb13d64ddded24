/*
 * Renders one day cell of a month calendar and the tasks shown in it. SetData stores a DayData,
 * shows its day number with lunar text from ChinaDate, turns the label black for the current day,
 * and swaps to the highlight border when the date is today. SetTaskData reads the stored date, so
 * it needs SetData first. It builds one TaskBoxControl per task, with a state saying whether the
 * task continues before or after this day. The hyperlink opens a popup titled with the month and
 * day.
 */
using Common.Controls.MonthClender.Inner;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;


namespace Common.Controls.MonthClender.Inner
{
    /// <summary>
    /// 月视图中的每一天
    /// </summary>
    internal partial class DayBoxControl : UserControl
    {
        internal DayBoxControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null until SetData runs; SetTaskData and Hyperlink_Click dereference it.
        /// </summary>
        DayData DayData;
        List<TaskBoxItem> TaskItems = null;

        /// <summary>
        /// 初始化数据
        /// </summary>
        /// <param name="dayData"></param>
        internal void SetData(DayData dayData)
        {
            DayData = dayData;

            //显示的数据
            DayNumberLabel.Text = dayData.Day.ToString() + " " + ChinaDate.GetDay(dayData.DateTime);
            //当前选中的日期
            if (dayData.IsCurrentDay)
                DayNumberLabel.Foreground = new SolidColorBrush(Colors.Black);

            //当前是否为今天
            if (dayData.DateTime.ToShortDateString() == DateTime.Now.ToShortDateString())
            {
                // The today test compares culture-formatted short dates, so the time of day is
                // ignored.
                bdHighlight.Visibility = Visibility.Visible;
                bdDefault.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// 设置日历月任务列表
        /// </summary>
        /// <param name="taskList">月任务列表</param>
        public void SetTaskData(List<TaskBoxItem> taskList)
        {
            this.TaskItems = taskList;
            // Controls are only created when at least one item is flagged IsMore and there are
            // more than three items. For example, four items with one IsMore add all four; three
            // items add nothing.
            if (taskList.Any(r => r.IsMore) == true && taskList.Count > 3)
            {
                txtMore.Visibility = Visibility.Visible;
                foreach (var item in TaskItems)
                {
                    // Both means the task started before and ends after this day, Left that it
                    // started before and ends today, Right that it starts today and ends later; a
                    // task starting and ending today stays N.
                    TaskBoxControl.StateEnum state = TaskBoxControl.StateEnum.N;
                    if (item.StartTime.GetIntShortData() < this.DayData.DateTime.GetIntShortData()
                        && item.EndTime.GetIntShortData() > this.DayData.DateTime.GetIntShortData())
                    {
                        state = TaskBoxControl.StateEnum.Both;
                    }
                    else if (item.StartTime.GetIntShortData() < this.DayData.DateTime.GetIntShortData()
                        && item.EndTime.GetIntShortData() == this.DayData.DateTime.GetIntShortData())
                    {
                        state = TaskBoxControl.StateEnum.Left;
                    }
                    else if (item.StartTime.GetIntShortData() == this.DayData.DateTime.GetIntShortData()
                        && item.EndTime.GetIntShortData() > this.DayData.DateTime.GetIntShortData())
                    {
                        state = TaskBoxControl.StateEnum.Right;
                    }
                    TaskBoxControl taskBoxControl = new TaskBoxControl();
                    taskBoxControl.SetTask(item, state);
                    // Children are appended without clearing spList, so a second call adds the
                    // tasks again.
                    spList.Children.Add(taskBoxControl);
                }
            }
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // For example, March 15 gives the title "3月15日".
            txtPopupTitle.Text = string.Format("{0}月{1}日", DayData.DateTime.Month, DayData.DateTime.Day);
            //更多面板
            pupup.Visibility = Visibility.Visible;
            pupup.IsOpen = true;
        }
    }

    /// <summary>
    /// 月视图中的每一天的数据
    /// </summary>
    internal class DayData
    {
        /// <summary>
        /// Only Day and IsCurrentDay are set here; DateTime stays DateTime.MinValue until the
        /// caller assigns it.
        /// </summary>
        public DayData(int day, bool isCurrentDay)
        {
            IsCurrentDay = isCurrentDay;
            Day = day;
        }

        public DateTime DateTime { get; set; }

        public int Day { get; set; }

        /// <summary>
        /// 是否是当前的日期
        /// </summary>
        public bool IsCurrentDay { get; set; }

        /// <summary>
        /// 所在列
        /// </summary>
        public int Column { get; set; }

        /// <summary>
        /// 所在行
        /// </summary>
        public int Row { get; set; }

        public DayBoxControl DayBoxControl { get; set; }
    }
}
