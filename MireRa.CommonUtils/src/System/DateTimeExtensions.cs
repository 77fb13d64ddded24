using System.ComponentModel;

namespace System
{
    /// <summary>
    /// <see cref="DateTime"/>扩展
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class DateTimeExtensions
    {
        public static DateTime FromUnixTimestamp(this long ticks, DateTimeKind kind = DateTimeKind.Unspecified)
        {
            // 621355968000000000 is the number of ticks from 0001-01-01 to 1970-01-01, and one
            // second is 10,000,000 ticks.
            return new DateTime(ticks * 10000000 + 621355968000000000L, kind);
        }

        public static long ToUnixTimestamp(this DateTime dateTime)
        {
            // Decimal division then ToInt64 truncates toward zero, so dates before 1970 round up
            // rather than down.
            return decimal.ToInt64(decimal.Divide(dateTime.Ticks - 621355968000000000L, 10000000));
        }

        public static long ToLUnixTimestamp(this DateTime dateTime)
        {
            // Dividing by 10,000 ticks gives milliseconds, not seconds.
            return decimal.ToInt64(decimal.Divide(dateTime.Ticks - 621355968000000000L, 10000));
        }

        /// <summary>
        /// 将Unix时间戳(秒)转换为本地时间
        /// </summary>
        /// <param name="seconds"></param>
        /// <returns></returns>
        public static DateTime SecondsToDateTime(this long seconds)
        {
            // Adds the seconds to the UTC epoch, then converts to local time using the offset
            // in effect at the target date.
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds).ToLocalTime();
        }
    }
}
