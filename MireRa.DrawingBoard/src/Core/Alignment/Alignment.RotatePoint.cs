/*
 * Finds the top-left corner of a rotated item's bounding box so that the box shares the item's
 * centre.
 */
using System.Windows;
using System.Windows.Controls;

namespace MireRa.DrawingBoard.Core.Alignment
{
    public partial class Alignment
    {
        /// <summary>
        /// Top-left corner of a rotated item's bounding box (GetRotateLocationByAngle), which keeps
        /// the item's centre.
        /// </summary>
        public Point GetRotatePointByAngle(DesignerItem item)
        {
            double left = Canvas.GetLeft(item);
            double top = Canvas.GetTop(item);
            // Before layout ActualWidth is 0, so the set Width is used.
            double width = !double.IsNaN(item.ActualWidth) && item.ActualWidth != 0 ? item.ActualWidth : item.Width;
            double height = !double.IsNaN(item.ActualHeight) && item.ActualHeight != 0 ? item.ActualHeight : item.Height;
            Size size = GetRotateLocationByAngle(item);
            // Example: left 100, width 200 and rotated box width 280 give 100 + (200 − 280) / 2 =
            // 60.
            return new Point(left + (width - size.Width) / 2, top + (height - size.Height) / 2);
        }
    }
}
