/*
 * Works out the rectangle that the selected top-level canvas items are aligned against and passes
 * it to a lazily created Alignment. One selected item is aligned within the whole canvas; two or
 * more are aligned within the union of their bounds, where rotated items contribute their rotated
 * outline. The four bounding edges live in the LeftMargin, RightMargin, TopMargin and BottomMargin
 * properties and are seeded from the first item on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MireRa.CommonUtils.Logger;

namespace MireRa.DrawingBoard.Core.Alignment
{
    /// <summary>
    /// 数据对齐管理器
    /// </summary>
    public class AlignmentManager
    {
        /// <summary>
        /// 画布对象
        /// </summary>
        private DesignerCanvas designerCanvas;

        /// <summary>
        /// Align对象类型
        /// </summary>
        private Alignment alignStrategy;

        /// <summary>
        /// 数据对齐管理器构造函数
        /// </summary>
        /// <param name="pageCanvas">要管理的画布对象</param>
        public AlignmentManager(DesignerCanvas pageCanvas)
        {
            designerCanvas = pageCanvas;
        }

        /// <summary>
        /// 对象对齐
        /// </summary>
        /// <param name="direction">对齐方向</param>
        public void ObjectAlign(AlignDirection direction)
        {
            double Left, Top, Right, Bottom;
            // Only items with no parent (ParentID Guid.Empty) take part; grouped members are moved
            // along with their group inside Alignment.
            List<DesignerItem> wrapperList = designerCanvas.SelectionService.CurrentSelection.Where(wrapper => { return ((wrapper as DesignerItem).ParentID == Guid.Empty); }).Select(wrapper => { return wrapper as DesignerItem; }).ToList();
            Rect rect = new Rect(0, 0, 0, 0);
            bool isFirstCount = true;
            // With no top-level items selected, both branches are skipped and nothing moves.
            if (wrapperList.Count == 1)
            {
                // A lone item has no neighbours to align with, so the canvas's current
                // ActualWidth/ActualHeight form the rectangle.
                rect = new Rect(0, 0, designerCanvas.ActualWidth, designerCanvas.ActualHeight);
                this.AlignStrategy.SingleObjectAlign(wrapperList[0], rect, direction);
            }
            else if (wrapperList.Count > 1)
            {
                Left = 0;
                Right = 0;
                Top = 0;
                Bottom = 0;
                wrapperList.ForEach(wrapper =>
               {
                   Left = double.Parse(wrapper.GetValue(Canvas.LeftProperty).ToString());
                   Top = double.Parse(wrapper.GetValue(Canvas.TopProperty).ToString());
                   Right = Left + wrapper.ActualWidth;
                   Bottom = Top + wrapper.ActualHeight;
                   // A rotated item replaces its plain box with the rotated outline's corner and
                   // swapped size; for example, a 100x40 item at 90° spans 40 across and 100 down
                   // from that corner.
                   if (wrapper.AllowedRotate && wrapper.ItemArrangementModel.RotateAngle != 0)
                   {
                       Point rotateP = this.AlignStrategy.GetRotatePointByAngle(wrapper);
                       Size size = this.AlignStrategy.GetRotateLocationByAngle(wrapper);
                       Left = rotateP.X;
                       Top = rotateP.Y;
                       Right = Left + size.Width;
                       Bottom = Top + size.Height;
                   }
                   // The first item seeds all four edges, so values left from an earlier call
                   // don't enter the Min/Max below.
                   if (isFirstCount)
                   {
                       LeftMargin = Left;
                       RightMargin = Right;
                       TopMargin = Top;
                       BottomMargin = Bottom;
                       isFirstCount = false;
                   }
                   // For example, items at (10,20) sized 100x50 and at (200,80) sized 60x40 give
                   // edges 10, 260, 20 and 120, so the rect becomes (10, 20, 250, 100).
                   LeftMargin = Math.Min(Left, LeftMargin);
                   RightMargin = Math.Max(Right, RightMargin);
                   TopMargin = Math.Min(Top, TopMargin);
                   BottomMargin = Math.Max(Bottom, BottomMargin);
               });

                // Bounds that are all zero are skipped here, and bounds with zero width or height
                // on the next check, so no alignment runs and no undo entry is recorded.
                if (this.LeftMargin != 0 || this.RightMargin != 0 || this.TopMargin != 0 || this.BottomMargin != 0)
                {
                    double width = this.RightMargin - this.LeftMargin;   //定义对齐矩形外框宽度
                    double height = this.BottomMargin - this.TopMargin;  //定义对齐矩形外框高度
                    if (width != 0 && height != 0)
                    {
                        rect = new Rect(this.LeftMargin, this.TopMargin, width, height);
                        AlignStrategy.MultiObjectAlign(wrapperList, rect, direction);
                    }
                }
            }
        }

        /// <summary>
        /// 对象左位置
        /// </summary>
        private double LeftMargin { get; set; }
        /// <summary>
        /// 对象右位置
        /// </summary>
        private double RightMargin { get; set; }
        /// <summary>
        /// 对象上位置
        /// </summary>
        private double TopMargin { get; set; }
        /// <summary>
        /// 对象下位置
        /// </summary>
        private double BottomMargin { get; set; }
        /// <summary>
        /// 对象管理器
        /// </summary>
        private Alignment AlignStrategy
        {
            get
            {
                // The Alignment is created on first use and then reused, so its undo list and
                // scratch fields carry over between ObjectAlign calls.
                if (alignStrategy == null)
                {
                    alignStrategy = new Alignment(designerCanvas);
                }
                return alignStrategy;
            }
            set { alignStrategy = value; }
        }
    }
}
