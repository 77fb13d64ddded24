/*
 * A month navigation bar in which the previous, next and today buttons move DisplayDate. Each
 * change of DisplayDate runs OnDisplayDateCallback. That callback hands the new date to
 * QueryCommand when one is bound. Otherwise it pushes the date into TagetMonthView and rebuilds
 * that view's calendar. In both cases it then redraws the year-month label and the Today button
 * state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Common.Controls.MonthClender
{
    /// <summary>
    /// MonthViewControler.xaml 的交互逻辑
    /// </summary>
    public partial class MonthViewControler : UserControl
    {
        #region Constructor
        public MonthViewControler()
        {
            InitializeComponent();
            // Needed here because the default DisplayDate does not raise the change callback, so
            // the label and Today button would stay blank until the first navigation.
            RefreshUI();
        }
        #endregion

        #region Private function
        private void MonthGoPrev_Click(object sender, RoutedEventArgs e)
        {
            // AddMonths clamps the day to the target month's length, so day 31 stepping back into
            // a 30-day month lands on day 30.
            DisplayDate = DisplayDate.AddMonths(-1);
        }

        private void MonthGoNext_Click(object sender, RoutedEventArgs e)
        {
            DisplayDate = DisplayDate.AddMonths(1);
        }

        private void MonthToday_Click(object sender, RoutedEventArgs e)
        {
            DisplayDate = DateTime.Now;
        }

        private void RefreshUI()
        {
            // Normalises to the first of the month by subtracting Day minus one days; day 17 minus
            // 16 days gives day 1, keeping the time of day.
            DateTime DisplayTime = DisplayDate.AddDays(-1 * (DisplayDate.Day - 1));

            DateTime NowTime = DateTime.Now.AddDays(-1 * (DateTime.Now.Day - 1));
            // Compares only the dates of the two month starts, so Today is disabled whenever the
            // shown month is already the current month, whatever the day.
            MonthToday.IsEnabled = (DisplayTime.Date != NowTime.Date);

            // Shows the year followed by 年 and the month followed by 月, with the month unpadded.
            MonthYearLabel.Content = string.Format("{0}年{1}月", DisplayTime.Year, DisplayTime.Month);
        }
        #endregion

        #region DataBind
        //DisplayDate Property DependencyProperty
        public static readonly DependencyProperty DisplayDateProperty =
            DependencyProperty.Register("DisplayDate", typeof(DateTime), typeof(MonthViewControler),
            new PropertyMetadata(System.DateTime.Now, new PropertyChangedCallback(OnDisplayDateCallback)));
        public DateTime DisplayDate
        {
            get { return (DateTime)GetValue(DisplayDateProperty); }
            set { SetValue(DisplayDateProperty, value); }
        }
        private static void OnDisplayDateCallback(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs e)
        {
            MonthViewControler control = dependencyObject as MonthViewControler;
            // QueryCommand takes precedence: when it is bound, TagetMonthView is not updated here
            // and the command receives the new DisplayDate as its parameter.
            if (control.QueryCommand != null) control.QueryCommand.Execute(control.DisplayDate);
            else if (control.TagetMonthView != null)
            {
                control.TagetMonthView.DisplayDate = (System.DateTime)e.NewValue;
                control.TagetMonthView.ReBuildCalendarUI();
            }

            // Runs after either branch, and also when neither a command nor a target view is set.
            control.RefreshUI();
        }

        //QueryCommand Property DependencyProperty
        public static readonly DependencyProperty QueryCommandProperty =
            DependencyProperty.Register("QueryCommand", typeof(ICommand), typeof(MonthViewControler), null);
        public ICommand QueryCommand
        {
            get { return GetValue(QueryCommandProperty) as ICommand; }
            set { SetValue(QueryCommandProperty, value); }
        }

        //TagetMonthView Property DependencyProperty
        public static readonly DependencyProperty TagetMonthViewProperty =
            DependencyProperty.Register("TagetMonthView", typeof(MonthView), typeof(MonthViewControler), null);
        public MonthView TagetMonthView
        {
            get { return GetValue(TagetMonthViewProperty) as MonthView; }
            set { SetValue(TagetMonthViewProperty, value); }
        }
        #endregion
    }
}
