/*
 * Small static string helpers, each returning a string rather than changing anything.
 */
using System.IO;
using System.Linq;

namespace MireRa.Common
{
    /// <summary>
    /// 字符串小工具：答案字符排序、去掉某个选项、文件名去非法字符
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// 把答案的字符按顺序排好，如 "CA" 得 "AC"；空串原样返回
        /// </summary>
        public static string OrderString(string value)
        {
            // Characters sort by ordinal code, so uppercase comes before lowercase: "aB" gives
            // "Ba".
            return string.IsNullOrEmpty(value) ? value : new string(value.OrderBy(c => c).ToArray());
        }

        /// <summary>
        /// 从答案中去掉某个选项，如 ("ABC", "B") 得 "AC"
        /// </summary>
        public static string RemoveString(string value, string remove)
        {
            // Every occurrence is removed: ("ABAB", "A") gives "BB".
            return string.IsNullOrEmpty(value) || string.IsNullOrEmpty(remove) ? value : value.Replace(remove, string.Empty);
        }

        /// <summary>
        /// 把文件名中不能用的字符换成下划线
        /// </summary>
        public static string CheckStringFormat(string fileName)
        {
            // fileName must not be null. Example: "a:b?.txt" becomes "a_b_.txt".
            foreach (var c in Path.GetInvalidFileNameChars())
            {
                fileName = fileName.Replace(c, '_');
            }
            return fileName;
        }
    }
}
