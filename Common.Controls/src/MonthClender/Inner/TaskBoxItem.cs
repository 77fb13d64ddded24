using System;
using System.Collections.Generic;
using System.Linq;

namespace Common.Controls.MonthClender.Inner
{
    /// <summary>
    /// A task as MonthView lays it out: the shown days it covers, and whether some of its days had
    /// no free bar row (IsMore).
    /// </summary>
    internal class TaskBoxItem
    {
        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public ITaskItem Item { get; set; }

        public bool IsMore { get; set; }

        public List<DayData> DayDataList { get; set; } = new List<DayData>();

        /// <summary>
        /// One bar per week row the task covers, from its first to its last day in that row.
        /// </summary>
        public List<TaskSign> GetSigns()
        {
            return DayDataList.GroupBy(d => d.Row)
                .OrderBy(g => g.Key)
                .Select(g => new TaskSign
                {
                    Row = g.Key,
                    Column = g.Min(d => d.Column),
                    ColumnSpan = g.Max(d => d.Column) - g.Min(d => d.Column) + 1
                })
                .ToList();
        }
    }

    /// <summary>
    /// The grid cells of one bar of a task.
    /// </summary>
    internal class TaskSign
    {
        public int Row { get; set; }

        public int Column { get; set; }

        public int ColumnSpan { get; set; }
    }
}
