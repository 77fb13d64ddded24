using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Common.Controls.MonthClender.Inner
{
    /// <summary>
    /// The bar of one task. Its ends are round where the task starts or ends and square where it
    /// goes on over the day before (Left), the day after (Right) or both.
    /// </summary>
    internal class TaskBoxControl : UserControl
    {
        public enum StateEnum
        {
            N,
            Both,
            Left,
            Right
        }

        private readonly Border border = new Border { Margin = new Thickness(0, 1, 0, 1), Padding = new Thickness(4, 0, 4, 0) };
        private readonly TextBlock title = new TextBlock { Foreground = Brushes.White, TextTrimming = TextTrimming.CharacterEllipsis };

        public TaskBoxControl()
        {
            border.Child = title;
            Content = border;
        }

        public void SetTask(TaskBoxItem task, StateEnum state)
        {
            title.Text = task.Item.Title;
            ToolTip = task.Item.Title;
            border.Background = task.Item.ColorBrush ?? Brushes.SteelBlue;
            double left = state == StateEnum.Left || state == StateEnum.Both ? 0 : 4;
            double right = state == StateEnum.Right || state == StateEnum.Both ? 0 : 4;
            border.CornerRadius = new CornerRadius(left, right, right, left);
        }

        /// <summary>
        /// The bar of the task's sign'th week row: it goes on from the row before unless it is the
        /// first, and into the next row unless it is the last.
        /// </summary>
        public void SetTask(TaskBoxItem task, int sign)
        {
            bool fromBefore = sign > 0;
            bool goesOn = sign < task.GetSigns().Count - 1;
            StateEnum state = fromBefore && goesOn ? StateEnum.Both
                : fromBefore ? StateEnum.Left
                : goesOn ? StateEnum.Right
                : StateEnum.N;
            SetTask(task, state);
        }
    }
}
