/*
 * Resizes every selected top-level designer item while this thumb is dragged; the thumb's vertical
 * and horizontal alignment tell which corner or edge it stands for. Drag start caches the
 * DataContext item, its parent DesignerCanvas and the selection, and marks the item's action as
 * Resize. DragDelta and DragCompleted read those fields, so they depend on a drag having started.
 * Each delta step works out a new size per item and moves the location for top and left handles so
 * the opposite edge stays put. The new size is applied only when it stays within the item's
 * limits. Drag completion copies the dragged item's final size into its model.
 */
using MireRa.CommonUtils;
using MireRa.DrawingBoard.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using DesignerItem = MireRa.DrawingBoard.Core.DesignerItem;

namespace MireRa.DrawingBoard.Core.Controls
{
    public class ResizeThumb : Thumb
    {
        private DesignerItem designerItem;
        private DesignerCanvas designerCanvas;
        /// <summary>
        /// A deferred LINQ query, so each pass during a drag reads the selection as it stands at
        /// that moment.
        /// </summary>
        private IEnumerable<DesignerItem> selectedDesignerItems;
        /// <summary>
        /// The default minimum width and height, 20 divided by GlobalConstantCU.Scale, used when
        /// the content sets no minimum of its own.
        /// </summary>
        private double MinValue = 20 / GlobalConstantCU.Scale;
        public ResizeThumb()
        {
            DragDelta += new DragDeltaEventHandler(ResizeThumb_DragDelta);
            DragCompleted += new DragCompletedEventHandler(ResizeThumb_DragCompleted);
            DragStarted += new DragStartedEventHandler(ResizeThumb_DragStarted);
            this.TouchDown += new System.EventHandler<TouchEventArgs>(RotateThumb_TouchDown);
            this.StylusDown += new StylusDownEventHandler(RotateThumb_StylusDown);
        }

        /// <summary>
        /// Capturing the stylus to this thumb keeps its input routed here for the rest of the
        /// press, and marking it handled stops the event from going further.
        /// </summary>
        private void RotateThumb_StylusDown(object sender, StylusDownEventArgs e)
        {
            e.StylusDevice.Capture(this);
            e.Handled = true;
        }

        private void RotateThumb_TouchDown(object sender, TouchEventArgs e)
        {
            // Same capture as for the stylus, for touch input.
            e.TouchDevice.Capture(this);
            e.Handled = true;
        }

        void ResizeThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            designerItem = this.DataContext as DesignerItem;
            // Records that the item is being resized before any delta arrives.
            designerItem.actionType = Core.Model.ActionType.Resize;
            designerCanvas = VisualTreeHelper.GetParent(designerItem) as DesignerCanvas;
            selectedDesignerItems = designerCanvas.SelectionService.CurrentSelection.OfType<DesignerItem>();

        }

        void ResizeThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (designerItem != null)
            {
                // Only the item whose thumb was dragged has its model updated. The cast to uint
                // drops the fraction, so a width of 120.7 is stored as 120.
                designerItem.ItemArrangementModel.Width = (uint)designerItem.Width;
                designerItem.ItemArrangementModel.Height = (uint)designerItem.Height;
            }
        }

        void ResizeThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            designerItem.IsPropertyChanged = true;
            if (designerItem != null && designerCanvas != null && designerItem.IsSelected)
            {
                double deltaVertical = 0;
                double deltaHorizontal = 0;
                double scaleProportion = 1;

                foreach (DesignerItem item in selectedDesignerItems)
                {
                    // Only selected items without a parent (ParentID == Guid.Empty) are resized,
                    // and each of them uses the same drag delta.
                    if (item != null && item.ParentID == Guid.Empty)
                    {
                        double width = designerCanvas.ActualWidth;
                        double height = designerCanvas.ActualHeight;
                        double minWidth = MinValue;
                        double minHeight = MinValue;
                        // A UserControl's own MinWidth and MinHeight, divided by the scale,
                        // replace the default; 0 counts as unset and falls back to MinValue.
                        // Groups always use MinValue.
                        if (!item.IsGroup && item.Content is UserControl)
                        {
                            minWidth = (item.Content as UserControl).MinWidth == 0 ? MinValue : (item.Content as UserControl).MinWidth / GlobalConstantCU.Scale;
                            minHeight = (item.Content as UserControl).MinHeight == 0 ? MinValue : (item.Content as UserControl).MinHeight / GlobalConstantCU.Scale;
                        }

                        // Top and left handles keep the delta's sign and bottom and right handles
                        // flip it, so in every case a positive value shrinks the item. Dragging a
                        // bottom handle down by 10 gives -10, which adds 10 to the height.
                        switch (VerticalAlignment)
                        {
                            case System.Windows.VerticalAlignment.Top:
                                deltaVertical = e.VerticalChange;
                                break;
                            case System.Windows.VerticalAlignment.Bottom:
                                deltaVertical = -e.VerticalChange;
                                break;
                            default:
                                break;
                        }

                        deltaHorizontal = 0;
                        switch (HorizontalAlignment)
                        {
                            case System.Windows.HorizontalAlignment.Left:
                                deltaHorizontal = e.HorizontalChange;
                                break;
                            case System.Windows.HorizontalAlignment.Right:
                                deltaHorizontal = -e.HorizontalChange;
                                break;
                            default:
                                break;
                        }

                        scaleProportion = 1;
                        // With a fixed scale the vertical drag drives both axes: the width changes
                        // by deltaVertical and the height by deltaVertical times height/width.
                        if (item.IsFixScale)
                        {
                            deltaHorizontal = deltaVertical;
                            scaleProportion = item.ActualHeight / item.ActualWidth;
                        }
                        double x = 0, y = 0;
                        // Only items that can change both width and height are resized. x and y
                        // are how far the location moves, nonzero only on a side whose edge is
                        // dragged, so the opposite edge stays fixed.
                        if (item.CanResizeWidth && item.CanResizeHeight)
                        {
                            //调整大小的拉钉在左上角
                            if (VerticalAlignment == System.Windows.VerticalAlignment.Top && HorizontalAlignment == System.Windows.HorizontalAlignment.Left)
                            {
                                x = deltaHorizontal;
                                y = deltaVertical * scaleProportion;
                            }
                            //调整大小的拉钉在左下角
                            else if (VerticalAlignment == System.Windows.VerticalAlignment.Bottom && HorizontalAlignment == System.Windows.HorizontalAlignment.Left)
                            {
                                x = deltaHorizontal;
                                y = 0;
                            }
                            //调整大小的拉钉在右上角
                            else if (VerticalAlignment == System.Windows.VerticalAlignment.Top && HorizontalAlignment == System.Windows.HorizontalAlignment.Right)
                            {
                                x = 0;
                                y = deltaVertical * scaleProportion;
                            }
                            //调整大小的拉钉在右下角
                            else if (VerticalAlignment == System.Windows.VerticalAlignment.Bottom && HorizontalAlignment == System.Windows.HorizontalAlignment.Right)
                            {
                                x = 0;
                                y = 0;
                            }

                            // Example: a 200×100 fixed-scale item dragged by its bottom-right
                            // handle with VerticalChange 10 gets deltas of -10 and a proportion of
                            // 0.5, so its new size is 210×105.
                            double tmpActWidth = item.ActualWidth - deltaHorizontal;
                            double tmpActHeight = item.ActualHeight - deltaVertical * scaleProportion;
                            if (item.IsFixScale)
                            {
                                // A nonzero OriginalProportion sets the height to that ratio times
                                // the new width, taking the place of the current ratio.
                                if (item.OriginalProportion != 0)
                                {
                                    tmpActHeight = item.OriginalProportion * tmpActWidth;
                                }
                            }
                            //约束X轴和Y轴的调整大小到预设范围
                            if ((tmpActWidth <= item.MaxWidth) && (tmpActHeight <= item.MaxHeight) && tmpActWidth > minWidth && tmpActHeight > minHeight)
                            {
                                item.Width = tmpActWidth;
                                item.Height = tmpActHeight;
                                item.ItemArrangementModel.LocationX += x;
                                item.ItemArrangementModel.LocationY += y;
                            }
                        }
                    }
                }
                // The event is marked handled even when no item changed size.
                e.Handled = true;
            }
        }

    }
}
