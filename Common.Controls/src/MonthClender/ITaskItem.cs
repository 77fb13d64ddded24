using System;
using System.Windows.Media;

namespace Common.Controls.MonthClender
{
    /// <summary>
    /// A task shown by MonthView as a bar over the days from StartTime to EndTime.
    /// </summary>
    public interface ITaskItem
    {
        string Title { get; }

        DateTime StartTime { get; }

        DateTime EndTime { get; }

        Brush ColorBrush { get; }
    }
}
