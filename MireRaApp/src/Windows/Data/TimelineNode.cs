namespace MireRa.Windows.Data
{
    /// <summary>
    /// 时间线数据类型.
    /// </summary>
    internal sealed class TimelineNode
    {
        /// <summary>
        /// 构造时间线年份结点.
        /// </summary>
        /// <param name="year">年份.</param>
        public TimelineNode(int year)
        {
            // A year node leaves Month and Day at zero.
            this.Year = year;
        }

        /// <summary>
        /// 构造时间线年月日结点.
        /// </summary>
        /// <param name="month">月.</param>
        /// <param name="day">日.</param>
        public TimelineNode(int month, int day)
        {
            // A month-day node leaves Year at zero, so a zero field marks the kind of node.
            this.Month = month;
            this.Day = day;
        }

        /// <summary>
        /// 获取年份.
        /// </summary>
        public int Year { get; private set; }

        /// <summary>
        /// 获取月份.
        /// </summary>
        public int Month { get; private set; }

        /// <summary>
        /// 获取日期.
        /// </summary>
        public int Day { get; private set; }
    }
}
