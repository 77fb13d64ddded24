/*
 * Lays out one to six children in fixed slots, with the slots chosen by the number of children.
 * The measure and arrange passes both look up the table row for the current count. Child i is
 * first measured with the size of a rectangle and then arranged at that same rectangle. With no
 * children, or with more than six, neither pass touches any child.
 */
using System.Windows;
using System.Windows.Controls;

namespace MireRa.Windows.Controls
{
    /// <summary>
    /// 用于电子教室显示框布局算法的面板.
    /// </summary>
    internal sealed class DisplayPanel : Panel
    {
        /// <summary>
        /// Row n-1 lists the slots for n children, in child order. Coordinates are fixed and do not
        /// scale with the panel: for example, three children get one 128x80 slot centered on top
        /// and two below it.
        /// </summary>
        private static readonly Rect[][] knownRects = new[]
            {
                new[]{ new Rect(73, 26, 266, 166)},
                new[]{ new Rect(26, 56, 168, 105),
                       new Rect(218, 56, 168, 105)},
                new[]{ new Rect(142,18,128,80),
                       new Rect(60,112,128,80),
                       new Rect(224,112,128,80)},
                new[]{ new Rect(60,18,128,80),
                       new Rect(224,18,128,80),
                       new Rect(60,112,128,80),
                       new Rect(224,112,128,80)},
                new[]{ new Rect(87,22,108,67),
                       new Rect(217,22,108,67),
                       new Rect(22,119,108,67),
                       new Rect(152,119,108,67),
                       new Rect(282,119,108,67)},
                new[]{ new Rect(22,22,108,67),
                       new Rect(152,22,108,67),
                       new Rect(282,22,108,67),
                       new Rect(22,119,108,67),
                       new Rect(152,119,108,67),
                       new Rect(282,119,108,67)},
            };

        public DisplayPanel()
        {
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var children = InternalChildren;
            var count = children.Count;
            if (count > 0 && count <= 6)
            {
                // Count is 1 to 6 here, so this row exists and its length equals count.
                var rects = knownRects[count - 1];
                for (var i = 0; i < count; i += 1)
                {
                    children[i].Measure(rects[i].Size);
                }
            }
            // Claims the whole offered size, whatever the children asked for.
            return (availableSize);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var children = InternalChildren;
            var count = children.Count;
            if (count > 0 && count <= 6)
            {
                var rects = knownRects[count - 1];
                for (var i = 0; i < count; i += 1)
                {
                    children[i].Arrange(rects[i]);
                }
            }
            return (finalSize);
        }
    }
}
