/*
 * Moves the selected designer items on a DesignerCanvas while this thumb is dragged. Drag start
 * hides the decorator of the DesignerItem in the DataContext, and drag completion shows it again.
 * Each DragDelta finds the canvas as that item's visual parent and reads the current selection. It
 * then takes one of two paths: it turns the delta by the item's angle and shifts the top-level
 * items by it, or it passes the raw delta to MoveItemMethod, which keeps the selection inside the
 * canvas. New positions go into each item's ItemArrangementModel, and the canvas is then asked to
 * measure again.
 */
using MireRa.DrawingBoard.Core.Model;
using MireRa.DrawingBoard.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace MireRa.DrawingBoard.Core.Controls
{
    public class MoveThumb : Thumb
    {
        public MoveThumb()
        {
            // All three handlers act only when the thumb's DataContext is a DesignerItem.
            DragStarted += new DragStartedEventHandler(MoveThumb_DragStarted);
            DragDelta += new DragDeltaEventHandler(MoveThumb_DragDelta);
            DragCompleted += new DragCompletedEventHandler(MoveThumb_DragCompleted);
        }
        /// <summary>
        /// 拖动完成后显示装饰器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void MoveThumb_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            DesignerItem designerItem = this.DataContext as DesignerItem;
            if (designerItem != null)
            {
                designerItem.ShowDecorator = true;
            }
        }
        /// <summary>
        /// 拖动前隐藏装饰器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void MoveThumb_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            DesignerItem designerItem = this.DataContext as DesignerItem;
            if (designerItem != null)
            {
                designerItem.ShowDecorator = false;
            }
        }

        /// <summary>
        /// Collapses the thumb itself, so it takes no further drag input until it is made visible
        /// again.
        /// </summary>
        private void MoveThumb_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.Visibility = Visibility.Collapsed;
        }

        private void MoveThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            DesignerItem designerItem = this.DataContext as DesignerItem;
            designerItem.IsPropertyChanged = true;
            // The canvas is the item's direct visual parent, and the whole selection moves, not
            // only the item under this thumb.
            DesignerCanvas designer = VisualTreeHelper.GetParent(designerItem) as DesignerCanvas;
            List<DesignerItem> designerItems = designer.SelectionService.CurrentSelection.OfType<DesignerItem>().ToList();
            if (designerItem != null && designer != null && designerItem.IsSelected)
            {
                #region //解决拖动不流畅
                // For a rotated item, the delta is first turned by the item's angle; this path
                // does no check against the canvas edges.
                if (designerItem.ItemArrangementModel.RotateAngle != 0)
                {
                    double minLeft = 0;
                    double minTop = 0;
                    double left = 0;
                    double top = 0;
                    double x, y;
                    // Both rects are passed as Rect.Empty, so x and y come only from the drag
                    // delta and the item's angle.
                    MakeMoveRange(System.Windows.Rect.Empty, System.Windows.Rect.Empty, e, out x, out y);
                    foreach (DesignerItem item in designerItems)
                    {
                        left = Canvas.GetLeft(item);
                        top = Canvas.GetTop(item);
                        minLeft = left + x;
                        minTop = top + y;
                        // Only items with no parent (ParentID == Guid.Empty) get a location here;
                        // grouped children are skipped.
                        if (item.ParentID == Guid.Empty)
                        {
                            item.ItemArrangementModel.LocationX = minLeft;
                            item.ItemArrangementModel.LocationY = minTop;
                        }
                    }
                }
                else
                {
                    MoveItemMethod(e.HorizontalChange, e.VerticalChange, designerItems, designer);
                }
                #endregion
                // Re-measure so the canvas picks up the new item positions.
                designer.InvalidateMeasure();
                e.Handled = true;
            }
        }

        private void MakeMoveRange(Rect clientRect, Rect screenRect, DragDeltaEventArgs e, out double x, out double y)
        {
            x = 0;
            y = 0;
            // Example: an angle of 90 and a delta of (10, 0) become (0, 10) after the
            // RotateTransform. If the DataContext is not a DesignerItem, x and y stay 0 and
            // nothing moves.
            Point point = new Point() { X = e.HorizontalChange, Y = e.VerticalChange };
            DesignerItem designerItem = this.DataContext as DesignerItem;
            if (designerItem != null)
            {
                RotateTransform rotateTransform = new RotateTransform(designerItem.ItemArrangementModel.RotateAngle);
                point = rotateTransform.Transform(point);
                x = point.X;
                y = point.Y;
            }
        }

        /// <summary>
        /// 当有多个控件被选中时，以最上角的那个控件作为判断是否超出画布的标准
        /// </summary>
        /// <param name="deltaHorizontal"></param>
        /// <param name="deltaVertical"></param>
        /// <param name="designerItems"></param>
        /// <param name="designer"></param>
        public void MoveItemMethod(double deltaHorizontal, double deltaVertical, List<DesignerItem> designerItems, DesignerCanvas designer)
        {
            // MaxValue seeds the search for the minimum, and the first item with a numeric
            // position replaces it.
            double minLeft = double.MaxValue;
            double minTop = double.MaxValue;
            // The farthest right and bottom edges of the selection, an unset position counting as 0.
            double maxRight = 0;
            double maxBottom = 0;

            double left = 0;
            double top = 0;

            foreach (DesignerItem item in designerItems)
            {
                // Subtracting 5 makes the later clamp keep a 5-unit margin from the canvas's left
                // and top edges.
                left = Canvas.GetLeft(item) - 5;
                top = Canvas.GetTop(item) - 5;

                // An unset (NaN) position forces the minimum to 0, which leaves the whole
                // selection no room to move left or up.
                minLeft = double.IsNaN(left) ? 0 : Math.Min(left, minLeft);
                minTop = double.IsNaN(top) ? 0 : Math.Min(top, minTop);
                maxRight = Math.Max(maxRight, item.ActualWidth + (double.IsNaN(left) ? 0 : left + 5));
                maxBottom = Math.Max(maxBottom, item.ActualHeight + (double.IsNaN(top) ? 0 : top + 5));
            }

            // The clamped deltas carry over from one iteration to the next, so every item moves by
            // the same amount.
            foreach (DesignerItem item in designerItems)
            {
                left = Canvas.GetLeft(item);
                top = Canvas.GetTop(item);

                // A leftward or upward move is limited to the room above the margin. With the
                // leftmost item at 25, minLeft is 20, so a delta of -30 becomes -20 and the item
                // ends at 5.
                deltaHorizontal = Math.Max(-minLeft, deltaHorizontal);
                deltaVertical = Math.Max(-minTop, deltaVertical);
                if (double.IsNaN(left)) left = 0;
                if (double.IsNaN(top)) top = 0;


                // A positive move that would push any selected item past the canvas edge is dropped
                // for every item, so the selection keeps its layout.
                if (deltaHorizontal > 0)
                {
                    // Example: on a canvas 800 wide with maxRight at 790, a delta of 15 reaches
                    // 805, so the move is set to 0 rather than shortened to 10.
                    if (maxRight + deltaHorizontal > (designer).ActualWidth)
                    {
                        deltaHorizontal = 0;
                    }
                }

                if (deltaVertical > 0)
                {
                    if (maxBottom + deltaVertical > (designer).ActualHeight)
                    {
                        deltaVertical = 0;
                    }
                }
                // NaN positions were replaced by 0 above, so an unplaced item moves from the
                // canvas origin.
                item.ItemArrangementModel.LocationX = left + deltaHorizontal;
                item.ItemArrangementModel.LocationY = top + deltaVertical;
            }
        }
    }
}
