using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using MireRa.Models.Homework;

namespace MireRa.Modules.Homework.Data
{
    /// <summary>
    /// Groups the exercises of a test by the class's average correct rate: below 60%, 60% to
    /// 79%, and 80% or more.
    /// </summary>
    internal sealed class CorrectRateGroupDescription : GroupDescription
    {
        public const string Low = "正确率低于60%";
        public const string Middle = "正确率60%~79%";
        public const string High = "正确率80%及以上";

        public override object GroupNameFromItem(object item, int level, CultureInfo culture)
        {
            Example example = item as Example;
            if (example == null)
            {
                return null;
            }
            double percent = Math.Round(example.AvgCorrectRate * 100, 1);
            if (percent < 60)
            {
                return Low;
            }
            return percent < 80 ? Middle : High;
        }
    }

    /// <summary>
    /// Groups students by the name of their group in the class; a student in no group goes to
    /// "未分组".
    /// </summary>
    internal sealed class StudentGroupNameDescription : GroupDescription
    {
        public const string NoGroup = "未分组";

        private readonly List<KeyValuePair<string, HashSet<string>>> groups;

        /// <param name="mapping">Group name to the ids of its students.</param>
        public StudentGroupNameDescription(IEnumerable<IGrouping<string, IEnumerable<string>>> mapping)
        {
            groups = mapping.Select(g => new KeyValuePair<string, HashSet<string>>(g.Key, new HashSet<string>(g.SelectMany(ids => ids))))
                            .ToList();
        }

        public override object GroupNameFromItem(object item, int level, CultureInfo culture)
        {
            IQuestionDetailStudent student = item as IQuestionDetailStudent;
            if (student == null)
            {
                return null;
            }
            foreach (KeyValuePair<string, HashSet<string>> group in groups)
            {
                if (group.Value.Contains(student.ID))
                {
                    return group.Key;
                }
            }
            return NoGroup;
        }
    }
}
