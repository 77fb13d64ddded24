/*
 * Orders class names such as "初三1班" by grade and then by class number. A regex pulls out the grade
 * numeral, optionally prefixed with 高, and the digits after it. Grades order by their position in
 * levelCollection and numbers order numerically. Names that do not match sort after those that do,
 * and two non-matching names fall back to ordinal order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace MireRa.Collections.Generic
{
    //comparer of classroom name(like "初三1班" or "三年级特2班")
    //format to integer compare,first compare Level then Sub, if value equality and Sub fail to convert to number using ordinal compare
    public sealed class ClassNameComparer : IComparer<string>
    {
        private static readonly ReadOnlyCollection<string> levelCollection = new string[] { "一", "二", "三", "四", "五", "六", "七", "八", "九", "高一", "高二", "高三" }.AsReadOnly();
        private static readonly Regex regex = new Regex(@"(?<Level>高?[一二三四五六七八九])(?:年级)?(?:\D*)(?<Sub>\d*)?(?:\D?)(?:班?)", RegexOptions.Compiled);

        public static IComparer<string> Default { get; } = new ClassNameComparer();

        int IComparer<string>.Compare(string x, string y)
        {
            // Case-insensitive equality short-circuits to 0, which also makes two nulls equal; a
            // lone null sorts first.
            if (string.Equals(x, y, StringComparison.InvariantCultureIgnoreCase)) return 0;
            if (x == null) return -1;
            if (y == null) return 1;
            var xResult = regex.Match(x);
            var yResult = regex.Match(y);
            if (xResult.Success && yResult.Success)
            {
                var xLevel = xResult.Groups["Level"].Value;
                var yLevel = yResult.Groups["Level"].Value;
                // Any prefix before the numeral is ignored, so "初三" and "三年级" share the level "三".
                if (xLevel == yLevel)
                {
                    var xValue = xResult.Groups["Sub"].Value;
                    var yValue = yResult.Groups["Sub"].Value;

                    // Equal Sub strings give 0 even when the names differ, e.g. "初三1班" and
                    // "三年级1班". If either Sub is empty or not a number, the whole names are
                    // compared ordinally.
                    if (xValue != yValue)
                    {
                        int xInt, yInt;
                        // E.g. "初三2班" vs "初三10班" gives 2 - 10 = -8.
                        if (int.TryParse(xValue, out xInt) && int.TryParse(yValue, out yInt)) return xInt - yInt;
                        return string.CompareOrdinal(x, y);
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    // E.g. "三年级" vs "高一" gives 2 - 9 = -7, so senior grades sort last.
                    return levelCollection.IndexOf(xLevel) - levelCollection.IndexOf(yLevel);
                }
            }
            else if (xResult.Success)
            {//y not match
                return -1;
            }
            else if (yResult.Success)
            {//x not match
                return 1;
            }
            else
            {//x y match failed
                return string.CompareOrdinal(x, y);
            }
        }
    }
}
