/*
 * Lays out one month as a Monday-first grid of day cells and overlays task bars on it. Assigning
 * ItemsSource wraps each task in a TaskBoxItem, sorts the wrappers by start time and rebuilds the
 * grid. BuildCalendarUI creates the day cells and works out which days each task covers. It then
 * stacks each task's bar pieces into up to three vertical slots per week row, and flags tasks that
 * do not fit. The Items list and the DayData objects are state shared between these steps.
 * GetDayTaskDict must run before slot assignment because it fills each task's DayDataList.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.ComponentModel;
using Common.Controls.MonthClender.Inner;
using System.Windows.Controls.Primitives; 

namespace Common.Controls.MonthClender
{
    /// <summary>
    /// MonthView.xaml 的交互逻辑
    /// </summary>
    public partial class MonthView : UserControl
    {
        private static CultureInfo _cultureInfo = new CultureInfo(CultureInfo.CurrentUICulture.LCID);

        /// <summary>
        /// The default is DateTime.Now, taken once when the type initializes. No change callback is
        /// registered, so setting DisplayDate alone does not redraw; call ReBuildCalendarUI
        /// afterwards.
        /// </summary>
        public static readonly DependencyProperty DisplayDateProperty = DependencyProperty.Register(
                "DisplayDate", typeof(DateTime), typeof(MonthView), new PropertyMetadata(DateTime.Now));

        public static readonly DependencyProperty ItemsTemplateProperty = DependencyProperty.Register(
              "ItemTemplate", typeof(DataTemplate), typeof(MonthView), null);

        public static readonly DependencyProperty TaskClickCommandProperty = DependencyProperty.Register(
              "TaskClickCommand", typeof(ICommand), typeof(MonthView), null);

        /// <summary>
        /// Only assigning a new list fires OnItemsSourceCallback; adding to or removing from the
        /// same list does not rebuild the view.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
              "ItemsSource", typeof(IList<ITaskItem>), typeof(MonthView), 
                new  PropertyMetadata(null, new PropertyChangedCallback(OnItemsSourceCallback)));


        public DateTime DisplayDate
        {
            get { return (DateTime)GetValue(DisplayDateProperty); }
            set { SetValue(DisplayDateProperty, value); }
        }
        public DataTemplate ItemTemplate
        {
            get { return GetValue(ItemsTemplateProperty) as DataTemplate; }
            set { SetValue(ItemsTemplateProperty, value); }
        }

        public ICommand TaskClickCommand
        {
            get
            {
                return GetValue(TaskClickCommandProperty) as ICommand;
            }
            set
            {
                SetValue(TaskClickCommandProperty, value);
            }
        }

        public IList<ITaskItem> ItemsSource
        {
            get
            {
                return GetValue(ItemsSourceProperty) as IList<ITaskItem>;
            }
            set
            {
                SetValue(ItemsSourceProperty, value);
            }
        }


        /// <summary>
        /// Rebuilds Items from the new source and redraws the month of the current DisplayDate.
        /// </summary>
        private static void OnItemsSourceCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var view = dependencyObject as MonthView;
            view.InitView();
        }

        public MonthView()
        {
            this.InitializeComponent();

            // Items must exist before the first build, which iterates it; it starts empty, so the
            // first grid shows days only.
            Items = new List<TaskBoxItem>();
            ReBuildCalendarUI();

            // In the designer, assigning sample data fires OnItemsSourceCallback, which draws the
            // month a second time, now with tasks.
            if (DesignerProperties.GetIsInDesignMode(this))
                InitTestData();
        }

        /// <summary>
        /// Used only to get month lengths.
        /// </summary>
        System.Globalization.Calendar sysCal = new GregorianCalendar();

        /// <summary>
        /// Wrapped, start-sorted copies of ItemsSource; every build clears and refills their
        /// DayDataList.
        /// </summary>
        List<Inner.TaskBoxItem> Items;


        public void ReBuildCalendarUI()
        {
            BuildCalendarUI(DisplayDate);
        }

        void InitTestData()
        {
            this.ItemsSource = new List<ITaskItem>() {
                new TaskItem { Title="测试1" ,StartTime=DateTime.Now.AddDays(-5),EndTime=DateTime.Now.AddDays(12)} ,
                new TaskItem { Title="测试2" ,StartTime=DateTime.Now.AddDays(0),EndTime=DateTime.Now.AddDays(2)} ,
                new TaskItem { Title="测试3" ,StartTime=DateTime.Now.AddDays(1),EndTime=DateTime.Now.AddDays(3)} ,
                new TaskItem { Title="测试4" ,StartTime=DateTime.Now.AddDays(3),EndTime=DateTime.Now.AddDays(4)}, 
                new TaskItem { Title="测试5" ,StartTime=DateTime.Now.AddDays(3),EndTime=DateTime.Now.AddDays(4)}, 
                new TaskItem { Title="测试6" ,StartTime=DateTime.Now.AddDays(0),EndTime=DateTime.Now.AddDays(3)} , 
                new TaskItem { Title="测试7" ,StartTime=DateTime.Now.AddDays(0),EndTime=DateTime.Now.AddDays(3)} , 
                new TaskItem { Title="测试8" ,StartTime=DateTime.Now.AddDays(-2),EndTime=DateTime.Now.AddDays(4)}
            };


        }
         
        /// <summary>
        /// Builds the cells in three runs: the closing days of the previous month, the month
        /// itself, then the opening days of the next month. The list therefore starts on a Monday
        /// and its length is a multiple of seven.
        /// </summary>
        void BuildCalendarUI(DateTime _startDate)
        {
            // Moves back to day 1 of the month and keeps the time of day.
            _startDate = _startDate.AddDays(-1 * (_startDate.Day - 1));

            var days = sysCal.GetDaysInMonth(_startDate.Year, _startDate.Month);

            // DayOfWeek counts Sunday as 0, so subtracting 1 makes Monday 0 and Sunday wraps to 6.
            // The result is the number of previous-month days shown before day 1.
            var firstday = (int)(DayOfWeek)Enum.ToObject(typeof(DayOfWeek), _startDate.DayOfWeek) - 1;
            if (firstday == -1)
                firstday = 6;

            var DayDatalist = new List<DayData>();
            var preMonth = _startDate.AddMonths(-1);
            var preDays = sysCal.GetDaysInMonth(preMonth.Year, preMonth.Month);
            // Example: the previous month has 30 days and firstday is 2, so startpreday is 29.
            // Days 29 and 30 then get offsets -2 and -1 from day 1.
            var startpreday = preDays - firstday + 1;
            //构建前向月增量日期
            for (; startpreday <= preDays; startpreday++)
            {
                var indaydata = new DayData(startpreday, false);
                indaydata.DateTime = _startDate.AddDays(startpreday - preDays - 1);
                DayDatalist.Add(indaydata);
            }
            //构建工作月日期
            for (var i = 1; i <= days; i++)
            {
                var indaydata = new DayData(i, true);
                indaydata.DateTime = _startDate.AddDays(i - 1);
                DayDatalist.Add(indaydata);
            }
            //构建后向月增量日期
            int addDays = 7 - DayDatalist.Count % 7;
            for (var i = 1; i <= addDays; i++)
            {
                var indaydata = new DayData(i, false);
                indaydata.DateTime = _startDate.AddMonths(1).AddDays(i - 1);
                DayDatalist.Add(indaydata);
            }

            // Removes both the old day cells and the old task panels, which share this grid.
            MonthViewGrid.Children.Clear();
            AddRowsToMonthGrid(DayDatalist);

            for (var i = 0; i < DayDatalist.Count; i++)
            {
                var inData = DayDatalist[i];
                var column = 0;
                var row = 0;
                if (i < 7)
                {
                    column = i;
                }
                else
                {
                    // For these indices, i % (7 * (i / 7)) equals i % 7; for example i = 20 gives
                    // 20 % 14 = 6 in row 2.
                    column = i % (7 * (i / 7));
                    row = i / 7;
                }

                var control = new DayBoxControl();
                control.SetData(inData);

                inData.Column = column;
                inData.Row = row;
                // Kept so that the final pass can hand each day its list of tasks.
                inData.DayBoxControl = control;
                MonthViewGrid.Children.Add(control);
                Grid.SetColumn(control, column);
                Grid.SetRow(control, row);
            }

            // Must run before slot assignment: it refills each task's DayDataList, which the slot
            // checks and reservations below read.
            var DayTaskDict = GetDayTaskDict(DayDatalist, Items); 

            // Maps each day to the "row/slot" keys already used on it, so overlapping tasks in the
            // same week row get different vertical slots.
            var RowIndexDict = new Dictionary<DayData, List<string>>();  
 

            foreach (var taskInfo in Items)
            {
                // Each sign gives the row, column and span of one piece of the task's bar.
                var signs = taskInfo.GetSigns();
                for (var k = 0; k < signs.Count; k++)
                {
                    var sign = signs[k];
                    // Overlay grid for this piece. The top margin of 20 leaves room above the
                    // bars, and only the first three of its four rows are used as slots.
                    var stackPanel = new Grid();
                    stackPanel.Margin = new Thickness(0, 20, 0, 0);
                    for (var j = 0; j < 4; j++)
                    {
                        var rd = new RowDefinition();
                        stackPanel.RowDefinitions.Add(rd);
                    }  
                    var myRowIndex = -1;
                    // Picks the lowest slot j (0 to 2) whose key "sign.Row/j" is free on every day
                    // the task covers. Items is sorted by start time, so earlier tasks claim lower
                    // slots.
                    for (var j = 0; j < 3; j++)
                    {
                        var slotTaken = false;
                        foreach (var sourcekey in taskInfo.DayDataList)
                        {
                            var inDayData = sourcekey;
                            var rowInfo = sign.Row + "/" + j;
                            if (RowIndexDict.ContainsKey(inDayData) && RowIndexDict[inDayData].Contains(rowInfo))
                            {
                                slotTaken = true;
                                break;
                            }
                        }
                        if (!slotTaken)
                        {
                            myRowIndex = j;
                            break;
                        }
                    }

                    // The slot is reserved on every day of the task, but the key includes the week
                    // row, so other rows are unaffected. When all three slots are taken, no bar is
                    // drawn for this piece and the task is flagged with IsMore.
                    if (myRowIndex != -1) // none empty row
                    {
                        // record index position;
                        foreach (var sourcekey in taskInfo.DayDataList)
                        {
                            var inDayData = sourcekey;

                            if (!RowIndexDict.ContainsKey(inDayData))
                                RowIndexDict[inDayData] = new List<string>();

                            var rowInfo = sign.Row + "/" + myRowIndex;
                            RowIndexDict[inDayData].Add(rowInfo);
                        }

                        var taskBox = new TaskBoxControl();
                        taskBox.SetTask(taskInfo, k);
                        Grid.SetRow(taskBox, myRowIndex);
                        stackPanel.Children.Add(taskBox);
                    }
                    else
                    {
                        // 这些任务 增加序列显示
                        taskInfo.IsMore = true;
                    }

                    // The panel is added even when no slot was found; in that case it stays empty.
                    MonthViewGrid.Children.Add(stackPanel);
                    Grid.SetColumn(stackPanel, sign.Column);
                    Grid.SetColumnSpan(stackPanel, sign.ColumnSpan);

                    Grid.SetRow(stackPanel, sign.Row);
                }
            }

            foreach (var pair in DayTaskDict)
            {
                // Gives each day cell every task that covers it, including tasks flagged with
                // IsMore.
                pair.Key.DayBoxControl.SetTaskData(pair.Value); // 增加更多的tip
            }

        }

        /// <summary>
        /// One grid row per week: cells / 7, so 35 cells give 5 rows.
        /// </summary>
        void AddRowsToMonthGrid(List<DayData> dayDatalist)
        {
            MonthViewGrid.RowDefinitions.Clear();
            var rowcount = dayDatalist.Count / 7;
            for (var i = 0; i < rowcount; i++)
            {
                var rd = new RowDefinition();
                MonthViewGrid.RowDefinitions.Add(rd);
            }
        }

        Dictionary<DayData, List<Inner.TaskBoxItem>> GetDayTaskDict(List<DayData> dayDatalist, List<Inner.TaskBoxItem> taskitemList)
        {
            // Clears the results of the previous build so that days from an earlier month do not
            // linger.
            taskitemList.ForEach(r => r.DayDataList.Clear());
              
            var dict = new Dictionary<DayData, List<Inner.TaskBoxItem>>();
            foreach (var item in dayDatalist)
            {
                if (!dict.ContainsKey(item)) dict[item] = new List<Inner.TaskBoxItem>();
                 
                foreach (var tinfo in taskitemList)
                {
                    // Compares calendar days only, so a task ending at any time on a day still
                    // covers that day; both ends are inclusive.
                    if (tinfo.StartTime.GetIntShortData() <= item.DateTime.GetIntShortData() && tinfo.EndTime.GetIntShortData() >= item.DateTime.GetIntShortData())
                    {
                        dict[item].Add(tinfo); // 添加该天所有任务：用于统计信息

                        if (tinfo.DayDataList == null) tinfo.DayDataList = new List<DayData>();
                        tinfo.DayDataList.Add(item);  // 添加所有该任务对应的影响天数
                    }
                }

            }
            return dict;
        }

        void InitView()
        {
            // A fresh list each time; when ItemsSource is null, the month is drawn with no tasks.
            Items = new List<TaskBoxItem>();
            if (ItemsSource != null)
            {
                foreach (var taskInfo in ItemsSource)
                {
                    var taskboxInfo = new TaskBoxItem();
                    taskboxInfo.StartTime = taskInfo.StartTime;
                    taskboxInfo.EndTime = taskInfo.EndTime;
                    taskboxInfo.Item = taskInfo;
                    Items.Add(taskboxInfo);
                }

                // OrderBy is stable, so tasks with equal start times keep their source order; this
                // order decides slot priority.
                Items = Items.OrderBy(R => R.StartTime).ToList();
            }

            BuildCalendarUI(DisplayDate);
        }
    }

    static class DateTimeEx
    {
        /// <summary>
        /// 获取当前时间内部标号整形值
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public static int GetIntShortData(this DateTime dateTime)
        {
            // Packs the date as year * 10000 + month * 100 + day, so integer order matches
            // calendar-day order and the time of day is dropped.
            return int.Parse(dateTime.ToString("yyyyMMdd"));
        }
    }

}
