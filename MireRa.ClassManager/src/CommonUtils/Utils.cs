using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace MireRa.ClassManager.CommonUtils
{
    /// <summary>
    /// Ids and default names for new classes, groups and students.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// A new unique id for a class, group or student created here.
        /// </summary>
        public static string GenerateId()
        {
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// The highest number that ends one of the names ("新建班级3" gives 3), or 0 when none ends
        /// in a number.
        /// </summary>
        public static int CalcMaxOrder<T>(IEnumerable<T> items, Func<T, string> nameSelector)
        {
            int max = 0;
            foreach (T item in items)
            {
                string name = nameSelector(item);
                Match match = Regex.Match(name ?? string.Empty, @"\d+$");
                int order;
                if (match.Success && int.TryParse(match.Value, out order))
                {
                    max = Math.Max(max, order);
                }
            }
            return max;
        }
    }
}
