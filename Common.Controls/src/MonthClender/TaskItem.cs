using Common.Controls.MonthClender.Inner;
using System;
using System.Windows.Media;

namespace Common.Controls.MonthClender
{
    /// <summary>
    /// 月视图中需要的任务信息
    /// </summary>
    class TaskItem : ITaskItem
    {
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime EndTime { get; set; }

        /// <summary>
        /// 颜色
        /// </summary>
        public Brush ColorBrush { get; set; }

        /// <summary>
        /// Returns Title, so a control that displays the item directly shows its title, or nothing
        /// when Title is null.
        /// </summary>
        public override string ToString()
        {
            return this.Title;
        }
    }
}
