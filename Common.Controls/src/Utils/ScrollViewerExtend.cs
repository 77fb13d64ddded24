/*
 * Extension methods that bring an element into view inside a ScrollViewer, either at once or with
 * a 500 ms eased animation. GetVerticalOffset decides whether the element is outside the viewport
 * and, if so, the offset that centres it. The animated path drives
 * ScrollViewerBehaviors.CurrentVerticalOffset, whose change callback performs the actual
 * scrolling.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Common.Controls.Utils
{
    public static class ScrollViewerExtend
    {
        public static void ScrollToVertical(this ScrollViewer scrollViewer, FrameworkElement element)
        {
            var ScrollToVertical = GetVerticalOffset(scrollViewer, element);
            if (ScrollToVertical != null) scrollViewer.ScrollToVerticalOffset((double)ScrollToVertical);
        }

        /// <summary>
        /// 纵向平滑移动
        /// </summary>
        public static void AnimateScrollToVertical(this ScrollViewer scrollViewer, double y, Action CompleteAction = null)
        {
            DoubleAnimation doubleAnimation = new DoubleAnimation();
            // Starting from the live VerticalOffset keeps the animation from jumping when the
            // attached property still holds an older value.
            doubleAnimation.From = scrollViewer.VerticalOffset;
            doubleAnimation.To = y;
            doubleAnimation.EasingFunction = new QuinticEase { EasingMode = EasingMode.EaseOut };
            doubleAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(500));

            var sb = new Storyboard();

            sb.Children.Add(doubleAnimation);

            Storyboard.SetTarget(doubleAnimation, scrollViewer);
            // Animating the attached property is how the offset gets animated, since the viewer's
            // own offset cannot be set directly.
            Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath(ScrollViewerBehaviors.CurrentVerticalOffsetProperty));

            if (CompleteAction != null) sb.Completed += (s, e) => CompleteAction();

            sb.Begin();
        }

        public static void AnimateScrollToVertical(this ScrollViewer scrollViewer, FrameworkElement element, Action CompleteAction = null)
        {
            var offset = GetVerticalOffset(scrollViewer, element);
            if (offset != null) AnimateScrollToVertical(scrollViewer, (double)offset, CompleteAction);
            else
            {
                // When the element is already visible there is nothing to animate, but the
                // callback still runs so callers can rely on it.
                if (CompleteAction != null) CompleteAction();
            }
                
        }

        /// <summary>
        /// Returns null when the element's top sits between 0 and viewport height minus element
        /// height; otherwise returns the offset that centres it. If the element is taller than the
        /// viewport, any non-negative top counts as outside.
        /// </summary>
        private static double? GetVerticalOffset(ScrollViewer scrollViewer, FrameworkElement element)
        {
            // 文本框的高度
            double heightOfText = element.ActualHeight;
            // 当前垂直滚动距离
            double currentVerticalOffset = scrollViewer.VerticalOffset;
            // 滚动视图的高度
            double heightOfScrollViewer = scrollViewer.ViewportHeight;

            // 获取文本框的位置
            var transform = element.TransformToVisual(scrollViewer);
            var position = transform.Transform(new Point(0, 0));
            // 判断文本框的位置是在可视范围内
            if (position.Y < 0 || position.Y > heightOfScrollViewer - heightOfText)
            {
                // Example: viewport 300, element height 40, top at 350 and current offset 100
                // gives 350 + 100 - 260 / 2 = 320, leaving 130 pixels above and below the element.
                // Abs keeps centring correct when the element is taller than the viewport.
                return position.Y + currentVerticalOffset - Math.Abs((heightOfScrollViewer - heightOfText)) / 2;
            }
            else
                return null;
        }
    }
}
