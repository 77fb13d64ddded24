/*
 * Flips a UserControl from one element to another in two 150 ms halves. The current element is
 * squeezed horizontally to nothing, then the host's content is swapped and the new element grows
 * back to full width. Each call builds its own transforms, and TurnPage returns at once while the
 * turn runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace MireRa.Modules.InterVote
{
    /// <summary>
    /// 翻页方向
    /// </summary>
    public enum TurnType
    {
        Left,
        Right
    }

    /// <summary>
    /// 在一个 UserControl 的正反两面之间翻页：先把当前面压扁，换上另一面再展开。
    /// </summary>
    public class EffectTurn
    {
        private static readonly Duration HalfTurn = new Duration(TimeSpan.FromMilliseconds(150));

        private readonly UserControl host;

        public EffectTurn(UserControl host)
        {
            this.host = host;
        }

        /// <summary>
        /// 从 from 翻到 to；向右翻时以左边为轴，向左翻时以右边为轴
        /// </summary>
        public void TurnPage(UIElement from, UIElement to, TurnType turnType)
        {
            // A right turn pivots on the left edge (x 0) and a left turn on the right edge (x 1),
            // both at mid height.
            var origin = new Point(turnType == TurnType.Right ? 0 : 1, 0.5);
            from.RenderTransformOrigin = origin;
            to.RenderTransformOrigin = origin;
            var fromScale = new ScaleTransform();
            from.RenderTransform = fromScale;
            var fold = new DoubleAnimation(1, 0, HalfTurn);
            fold.Completed += (s, e) =>
            {
                // Clearing the animation returns the old element's ScaleX to 1, so it is at full
                // width if it is shown again.
                fromScale.BeginAnimation(ScaleTransform.ScaleXProperty, null);
                host.Content = to;
                var toScale = new ScaleTransform(0, 1);
                to.RenderTransform = toScale;
                toScale.BeginAnimation(ScaleTransform.ScaleXProperty, new DoubleAnimation(0, 1, HalfTurn));
            };
            fromScale.BeginAnimation(ScaleTransform.ScaleXProperty, fold);
        }
    }
}
