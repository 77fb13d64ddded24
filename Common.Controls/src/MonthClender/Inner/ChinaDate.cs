using System;
using System.Globalization;

namespace Common.Controls.MonthClender.Inner
{
    /// <summary>
    /// 农历: the lunar day of a date, as a calendar prints it under the day number.
    /// </summary>
    internal static class ChinaDate
    {
        private static readonly ChineseLunisolarCalendar calendar = new ChineseLunisolarCalendar();
        private static readonly string[] tens = { "初", "十", "廿", "三" };
        private static readonly string[] units = { "十", "一", "二", "三", "四", "五", "六", "七", "八", "九" };

        /// <summary>
        /// 初一 … 初十, 十一 … 二十, 廿一 … 三十.
        /// </summary>
        public static string GetDay(DateTime dateTime)
        {
            int day = calendar.GetDayOfMonth(dateTime);
            switch (day)
            {
                case 10: return "初十";
                case 20: return "二十";
                case 30: return "三十";
                default: return tens[day / 10] + units[day % 10];
            }
        }
    }
}
