/*
 * Converts DateTime values to RFC 1123 text and to Unix epoch offsets, and converts epoch numbers
 * back to local time.
 */
using System;
using System.Globalization;

namespace System
{
    public static class DateExtensions
    {
        /// <summary>
        /// 获取标准时间,精确到秒
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static string ToRFC1123DateStr(this DateTime dt)
        {
            // ToUniversalTime treats Unspecified kinds as local; the invariant culture keeps
            // English day and month names, and the escaped letters print a literal GMT.
            return dt.ToUniversalTime().ToString(@"ddd, dd MMM yyyy HH:mm:ss \G\M\T", CultureInfo.InvariantCulture);
        }

        public static long ToUnixMilliseconds(this DateTime dt)
        {
            return (long)(dt.ToUniversalTime().Subtract(new DateTime(1970, 1, 1))).TotalMilliseconds;
        }

        public static long ToUnixSeconds(this DateTime dt)
        {
            return (long)(dt.ToUniversalTime().Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
        }

        /// <summary>
        /// 此方法自动增加秒和毫秒单位判断
        /// </summary>
        /// <param name="unixTimestamp"></param>
        /// <returns></returns>
        public static DateTime ToDateTime(this long unixTimestamp)
        {
            // Values up to int.MaxValue are read as seconds and larger ones as milliseconds, so
            // 1000 means 1000 s after the epoch and 3000000000 means 3000000 s.
            if (unixTimestamp <= 2147483647)
            {
                var dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                dt = dt.AddSeconds(unixTimestamp);
                return dt.ToLocalTime();
            }
            else
            {
                var dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                dt = dt.AddMilliseconds(unixTimestamp);
                return dt.ToLocalTime();
            }
        }
    }
}
