/*
 * Moves selected canvas items so they line up with, or spread evenly across, a given rectangle,
 * and records the moves for undo. SingleObjectAlign and MultiObjectAlign choose the direction. The
 * per-direction methods turn an item's Canvas.Left/Top into an offset; for rotated items they use
 * the point from GetRotatePointByAngle and the swapped size from GetRotateLocationByAngle instead.
 * AlignOffSet or ObjectDistribute then subtracts that offset, first pushing an undo record into
 * ListChangeRepresentationObjectForMove and recursing into selected group members. Scratch fields
 * such as xOffset, yOffset and wrapperNewMargin are overwritten by every call.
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
    /// Alignment对象
    /// </summary>
    public partial class Alignment
    {
        /// <summary>
        /// 旋转后对象的坐标
        /// </summary>
        private Point rotatePointByAngle = new Point();
        /// <summary>
        /// 原始的对象的Margin值
        /// </summary>
        private double wrapperLeft = 0;
        /// <summary>
        /// 新建的对象的Margin值
        /// </summary>
        private double wrapperNewMargin = 0;
        /// <summary>
        /// 原始的对象的Margin值
        /// </summary>
        private double wrapperTop = 0;
        /// <summary>
        /// X轴偏移量
        /// </summary>
        private double xOffset = 0;
        /// <summary>
        /// Y轴偏移量
        /// </summary>
        private double yOffset = 0;

        /// <summary>
        /// 画布对象
        /// </summary>
        private DesignerCanvas designerCanvas;

        /// <summary>
        /// Alignment构造函数
        /// </summary>
        /// <param name="pageCanvas">画布对象</param>
        public Alignment(DesignerCanvas pageCanvas)
        {
            // The canvas supplies the selection, which is used to find group members and the items
            // to distribute, and the UndoRedo service that receives the recorded moves.
            designerCanvas = pageCanvas;
        }

        /// <summary>
        /// Align执行方法
        /// </summary>
        /// <param name="list">所选对象</param>
        /// <param name="xOffset"> xOffset-偏移量</param>
        /// <param name="yOffset"> yOffset-偏移量</param>
        private void AlignOffSet(List<DesignerItem> list, double xOffset, double yOffset)
        {
            // Each listed item is moved by subtracting the offsets from its Canvas.Left/Top, so a
            // positive xOffset moves it left and a positive yOffset moves it up; for example, Left
            // 120 with xOffset 70 ends at 50.
            list.ForEach(wrapper =>
            {
                double oldLeft = double.Parse(wrapper.GetValue(Canvas.LeftProperty).ToString()); //left
                double oldTop = double.Parse(wrapper.GetValue(Canvas.TopProperty).ToString()); //top

                Point oldPoint = new Point(oldLeft, oldTop);
                // The undo record is built from the position before any change, kept in
                // ChangeRepresentationObjectForMove and added to the batch list.
                this.ChangeRepresentationObjectForMove = designerCanvas.UndoRedo.PushInUndoForMove(oldPoint, wrapper);
                this.ListChangeRepresentationObjectForMove.Add(this.ChangeRepresentationObjectForMove);

                // Group members are looked up only among the current selection, by ParentID
                // matching the group's ID, and they receive the same offsets as the group.
                if (wrapper.IsGroup)
                {
                    //组合里的元素也改变
                    var wrapperList = designerCanvas.SelectionService.CurrentSelection.Where(wrapperChild => ((wrapperChild as DesignerItem).ParentID == wrapper.ID)).Select(wrapperChild => wrapperChild as DesignerItem).ToList();
                    // Members are recorded and moved before the group's own position is changed on
                    // the following lines.
                    AlignOffSet(wrapperList, xOffset, yOffset);
                }

                wrapper.SetValue(Canvas.LeftProperty, oldLeft - xOffset); //left
                wrapper.SetValue(Canvas.TopProperty, oldTop - yOffset); //top
            });
        }

        /// <summary>
        /// 根据旋转角度求外接正矩形的大小
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public Size GetRotateLocationByAngle(DesignerItem item)
        {
            Size size = new Size(0, 0);
            // The laid-out size is used first; Width/Height are the fallback when
            // ActualWidth/ActualHeight is 0 or NaN.
            double designW = !double.IsNaN(item.ActualWidth) && item.ActualWidth != 0 ? item.ActualWidth : item.Width;
            double designH = !double.IsNaN(item.ActualHeight) && item.ActualHeight != 0 ? item.ActualHeight : item.Height;
            // Any angle that isn't a multiple of 180 swaps width and height. For example, a 100x40
            // item at 90° reports 40 wide by 100 high, at 180° it stays 100x40, and at 45° it also
            // swaps, since only the remainder is tested.
            if (item.ItemArrangementModel.RotateAngle % 180 != 0)
            {
                size.Height = designW;
                size.Width = designH;
            }
            else
            {
                size.Height = designH;
                size.Width = designW;
            }
            return size;
        }

        /// <summary>
        /// 对齐直线集合
        /// </summary>
        /// <param name="wrapperList"></param>
        /// <param name="rect"></param>
        /// <param name="directon"></param>
        public void MultiObjectAlign(List<DesignerItem> wrapperList, Rect rect, AlignDirection directon)
        {
            // The six edge and centre directions align the given items one at a time against the
            // shared rect; the two distribute directions ignore wrapperList and build their own
            // ordered list from the selection.
            switch (directon)
            {
                case AlignDirection.Left:
                    wrapperList.ForEach(wrapper => { this.ObjectAlignLeft(wrapper, rect); this.ListChangeRepresentationObjectForMove.Add(this.ChangeRepresentationObjectForMove); });
                    break;
                case AlignDirection.Right:
                    wrapperList.ForEach(wrapper => { this.ObjectAlignRight(wrapper, rect); this.ListChangeRepresentationObjectForMove.Add(this.ChangeRepresentationObjectForMove); });
                    break;
                case AlignDirection.HorizontalCenters:
                    wrapperList.ForEach(wrapper => { this.ObjectAlignHorizontalCenters(wrapper, rect); this.ListChangeRepresentationObjectForMove.Add(this.ChangeRepresentationObjectForMove); });
                    break;
                case AlignDirection.Top:
                    wrapperList.ForEach(wrapper => { this.ObjectAlignTop(wrapper, rect); this.ListChangeRepresentationObjectForMove.Add(this.ChangeRepresentationObjectForMove); });
                    break;
                case AlignDirection.Bottom:
                    wrapperList.ForEach(wrapper => { this.ObjectAlignBottom(wrapper, rect); this.ListChangeRepresentationObjectForMove.Add(this.ChangeRepresentationObjectForMove); });
                    break;
                case AlignDirection.VerticalCenters:
                    wrapperList.ForEach(wrapper => { this.ObjectAlignVerticalCenters(wrapper, rect); this.ListChangeRepresentationObjectForMove.Add(this.ChangeRepresentationObjectForMove); });
                    break;
                case AlignDirection.DistributeHorizontal:
                    this.MultiObjectAlignDistributeHorizontal(rect);
                    break;
                case AlignDirection.DistributeVertical:
                    this.MultiObjectAlignDistributeVertical(rect);
                    break;
            }
            // The collected records go to UndoRedo in one call, and the call is skipped while the
            // list is empty.
            if (this.ListChangeRepresentationObjectForMove.Count > 0)
            {
                designerCanvas.UndoRedo.InsertObjectforUndoRedo(this.ListChangeRepresentationObjectForMove);
            }
        }

        /// <summary>
        /// 对象横向分布
        /// </summary>
        /// <param name="rect"></param>
        private void MultiObjectAlignDistributeHorizontal(Rect rect)
        {
            // Top-level items (ParentID Guid.Empty) from the selection are ordered by their
            // current Canvas.Left, so the leftmost keeps first place and lands on rect.Left; group
            // members follow their group through ObjectDistribute.
            var wrapperList = designerCanvas.SelectionService.CurrentSelection.Where(wrapper => { return ((wrapper as DesignerItem).ParentID == Guid.Empty); }).Select(wrapper => new { wrapper = wrapper, wrapperLeft = (wrapper as DesignerItem).GetValue(Canvas.LeftProperty) }).OrderBy(b => b.wrapperLeft).Select(b => (b.wrapper as DesignerItem)).ToList();
            double Left = rect.Left;

            double ActualWidthSum = wrapperList.Sum(wrapper => { return wrapper.ActualWidth; });
            // The gap is the width left after subtracting all item widths, spread over count − 1
            // gaps; for example, rect width 500 with three 100-wide items gives (500 − 300) / 2 =
            // 100.
            this.Distance = (rect.Width - ActualWidthSum) / (wrapperList.Count() - 1);
            // xOffset is the running target left edge, starting at the rect's left edge.
            double xOffset = Left;
            wrapperList.ForEach(wrapper =>
            {
                double oldLeft = double.Parse(wrapper.GetValue(Canvas.LeftProperty).ToString()); //left


                double oldTop = double.Parse(wrapper.GetValue(Canvas.TopProperty).ToString()); //top

                double distanceX = xOffset - oldLeft;

                // xMargin is the signed shift that ObjectDistribute subtracts to bring the item to
                // xOffset; for example, oldLeft 230 with target 200 gives 30.
                double xMargin = oldLeft - xOffset;
                List<DesignerItem> wrappers = new List<DesignerItem> { wrapper };
                ObjectDistribute(wrappers, xMargin, 0);

                // The item ends with Left equal to the target (oldLeft + distanceX) and its
                // original Top.
                wrapper.SetValue(Canvas.LeftProperty, oldLeft + distanceX); //left
                wrapper.SetValue(Canvas.TopProperty, oldTop); //top

                // The next target is this item's right edge plus the gap; in the example above
                // with rect.Left 0, the targets are 0, 200 and 400.
                xOffset += wrapper.ActualWidth + Distance;
            });
        }

        /// <summary>
        /// 对象纵向分布
        /// </summary>
        /// <param name="rect"></param>
        private void MultiObjectAlignDistributeVertical(Rect rect)
        {
            // Top-level selected items are ordered by current Canvas.Top, so the topmost one lands
            // on rect.Top.
            var wrapperList = designerCanvas.SelectionService.CurrentSelection.Where(wrapper => { return ((wrapper as DesignerItem).ParentID == Guid.Empty); }).Select(wrapper => new { wrapper = wrapper, wrapperTop = (wrapper as DesignerItem).GetValue(Canvas.TopProperty) }).OrderBy(b => b.wrapperTop).Select(b => (b.wrapper as DesignerItem)).ToList();
            double Top = rect.Top;

            double ActualHeightSum = wrapperList.Sum(wrapper => { return wrapper.ActualHeight; });
            // For example, rect height 300 with three 50-high items gives a gap of (300 − 150) / 2
            // = 75, so the targets are rect.Top, +125 and +250.
            this.Distance = (rect.Height - ActualHeightSum) / (wrapperList.Count() - 1);
            double yOffset = Top;
            wrapperList.ForEach(wrapper =>
            {
                double oldLeft = double.Parse(wrapper.GetValue(Canvas.LeftProperty).ToString()); //left


                double oldTop = double.Parse(wrapper.GetValue(Canvas.TopProperty).ToString()); //top

                double distanceY = yOffset - oldTop;
                // yMargin is the signed shift handed to ObjectDistribute; the horizontal shift is
                // 0, and Left is written back unchanged.
                double yMargin = oldTop - yOffset;

                List<DesignerItem> wrappers = new List<DesignerItem> { wrapper };
                ObjectDistribute(wrappers, 0, yMargin);

                wrapper.SetValue(Canvas.LeftProperty, oldLeft); //left
                wrapper.SetValue(Canvas.TopProperty, oldTop + distanceY); //top
                // The next target top is this item's bottom edge plus the gap.
                yOffset += wrapper.ActualHeight + Distance;
            });
        }

        /// <summary>
        /// 对象底端对齐
        /// </summary>
        /// <param name="wrapper">对象</param>
        /// <param name="rect">矩形</param>
        private void ObjectAlignBottom(DesignerItem wrapper, Rect rect)
        {
            // Failures such as an unparsable position are logged and caught here, so a caller
            // looping over items carries on with the next one.
            try
            {
                wrapperTop = double.Parse(wrapper.GetValue(Canvas.TopProperty).ToString()); //top
                // Items that allow rotation and are rotated are measured by their rotated outline:
                // the point from GetRotatePointByAngle stands in for Canvas.Top, and the swapped
                // size gives the height.
                if (wrapper.AllowedRotate && wrapper.ItemArrangementModel.RotateAngle != 0)
                {
                    rotatePointByAngle = GetRotatePointByAngle(wrapper);
                    Size size = GetRotateLocationByAngle(wrapper);
                    // The target top puts the outline's bottom on rect's bottom edge.
                    wrapperNewMargin = rect.Top + rect.Height - size.Height;
                    yOffset = rotatePointByAngle.Y - wrapperNewMargin;
                }
                else
                {
                    // For example, rect.Top 0 with height 400 and an item 100 high gives a target
                    // top of 300.
                    wrapperNewMargin = rect.Top + rect.Height - (wrapper as DesignerItem).ActualHeight;
                    // The offset is current minus target, which AlignOffSet subtracts; for
                    // example, top 120 with target 300 gives −180, which moves the item down to
                    // 300.
                    yOffset = wrapperTop - wrapperNewMargin;
                }
                var wrapperList = new List<DesignerItem> { wrapper };
                // An x offset of 0 keeps the horizontal position.
                AlignOffSet(wrapperList, 0, yOffset);
            }
            catch (Exception ex)
            {
                MireRa.CommonUtils.Logger.Log.Error("SObjAlignBottom Error[{0}].", ex.Message);
            }
        }

        /// <summary>
        /// 对象水平方向中心对齐
        /// </summary>
        /// <param name="wrapper">对象</param>
        /// <param name="rect">矩形</param>
        private void ObjectAlignHorizontalCenters(DesignerItem wrapper, Rect rect)
        {
            try
            {
                double oldLeft = double.Parse(wrapper.GetValue(Canvas.LeftProperty).ToString()); //left
                if (wrapper.AllowedRotate && wrapper.ItemArrangementModel.RotateAngle != 0)
                {
                    rotatePointByAngle = GetRotatePointByAngle(wrapper);
                    Size size = GetRotateLocationByAngle(wrapper);
                    // The target left edge centres the rotated outline's width inside rect.
                    wrapperNewMargin = rect.Left + (rect.Width - size.Width) / 2;
                    // The offset is measured from the rotated outline's X rather than Canvas.Left,
                    // so that corner is what lands on the target.
                    xOffset = rotatePointByAngle.X - wrapperNewMargin;
                }
                else
                {
                    // For example, rect 0..400 with a 100-wide item gives a target left of 150.
                    wrapperNewMargin = rect.Left + (rect.Width - (wrapper as DesignerItem).ActualWidth) / 2;
                    xOffset = oldLeft - wrapperNewMargin;
                }
                var wrapperList = new List<DesignerItem> { wrapper };
                AlignOffSet(wrapperList, xOffset, 0);
            }
            catch (Exception ex)
            {
                MireRa.CommonUtils.Logger.Log.Error("SObjAlignHorizontalCenters Error[{0}].", ex.Message);
            }
        }

        /// <summary>
        /// 对象左端对齐
        /// </summary>
        /// <param name="wrapper">对象</param>
        /// <param name="rect">矩形</param>
        private void ObjectAlignLeft(DesignerItem wrapper, Rect rect)
        {
            try
            {
                // Left alignment needs no size: the target is rect.Left for rotated and unrotated
                // items alike.
                wrapperNewMargin = rect.Left;
                wrapperLeft = double.Parse(wrapper.GetValue(Canvas.LeftProperty).ToString()); //left
                if (wrapper.AllowedRotate && wrapper.ItemArrangementModel.RotateAngle != 0)
                {
                    rotatePointByAngle = GetRotatePointByAngle(wrapper);
                    // For a rotated item, the offset starts from the outline X from
                    // GetRotatePointByAngle, so the rotated outline's left edge meets rect.Left.
                    xOffset = rotatePointByAngle.X - wrapperNewMargin;
                }
                else
                {
                    // For example, Left 120 with rect.Left 50 gives 70, and AlignOffSet then puts
                    // the item at 50.
                    xOffset = wrapperLeft - wrapperNewMargin;
                }
                var wrapperList = new List<DesignerItem> { wrapper };
                AlignOffSet(wrapperList, xOffset, 0);
            }
            catch (Exception ex)
            {
                MireRa.CommonUtils.Logger.Log.Error("SObjAlignLeft_Executed Error[{0}].", ex.Message);
            }

        }

        /// <summary>
        /// 对象右端对齐
        /// </summary>
        /// <param name="wrapper">对象</param>
        /// <param name="rect">矩形</param>
        private void ObjectAlignRight(DesignerItem wrapper, Rect rect)
        {
            try
            {
                wrapperLeft = double.Parse(wrapper.GetValue(Canvas.LeftProperty).ToString()); //left
                if (wrapper.AllowedRotate && wrapper.ItemArrangementModel.RotateAngle != 0)
                {
                    rotatePointByAngle = GetRotatePointByAngle(wrapper);
                    Size size = GetRotateLocationByAngle(wrapper);
                    // The rotated outline's right edge, using the swapped width, is placed on
                    // rect's right edge.
                    wrapperNewMargin = rect.Left + rect.Width - size.Width;
                    xOffset = rotatePointByAngle.X - wrapperNewMargin;
                }
                else
                {
                    // For example, rect 0..400 with a 100-wide item gives a target of 300; Left
                    // 120 then gives an offset of −180, moving the item right.
                    wrapperNewMargin = rect.Left + rect.Width - (wrapper as DesignerItem).ActualWidth;
                    xOffset = wrapperLeft - wrapperNewMargin;
                }
                var wrapperList = new List<DesignerItem> { wrapper };
                AlignOffSet(wrapperList, xOffset, 0);
            }
            catch (Exception ex)
            {
                MireRa.CommonUtils.Logger.Log.Error("SObjAlignRight_Executed Error[{0}].", ex.Message);
            }

        }

        /// <summary>
        /// 对象上方对齐
        /// </summary>
        /// <param name="wrapper">对象</param>
        /// <param name="rect">矩形</param>
        private void ObjectAlignTop(DesignerItem wrapper, Rect rect)
        {
            try
            {
                wrapperTop = double.Parse(wrapper.GetValue(Canvas.TopProperty).ToString()); //top
                // As with left alignment, only the top edge matters, so no size is read.
                wrapperNewMargin = rect.Top;
                if (wrapper.AllowedRotate && wrapper.ItemArrangementModel.RotateAngle != 0)
                {
                    rotatePointByAngle = GetRotatePointByAngle(wrapper);
                    // The rotated outline's Y is what lands on rect.Top.
                    yOffset = rotatePointByAngle.Y - wrapperNewMargin;
                }
                else
                {
                    yOffset = wrapperTop - wrapperNewMargin;
                }
                var wrapperList = new List<DesignerItem> { wrapper };
                AlignOffSet(wrapperList, 0, yOffset);
            }
            catch (Exception ex)
            {
                MireRa.CommonUtils.Logger.Log.Error("SObjAlignTop Error[{0}].", ex.Message);
            }

        }

        /// <summary>
        /// 对象垂直方向中心对齐
        /// </summary>
        /// <param name="wrapper">对象</param>
        /// <param name="rect">矩形</param>
        private void ObjectAlignVerticalCenters(DesignerItem wrapper, Rect rect)
        {
            try
            {
                wrapperTop = double.Parse(wrapper.GetValue(Canvas.TopProperty).ToString()); //top
                if (wrapper.AllowedRotate && wrapper.ItemArrangementModel.RotateAngle != 0)
                {
                    rotatePointByAngle = GetRotatePointByAngle(wrapper);
                    Size size = GetRotateLocationByAngle(wrapper);
                    // The target top centres the rotated outline's height inside rect.
                    wrapperNewMargin = rect.Top + (rect.Height - size.Height) / 2;
                    yOffset = rotatePointByAngle.Y - wrapperNewMargin;
                }
                else
                {
                    // For example, rect.Top 0 with height 400 and an item 100 high gives a target
                    // top of 150.
                    wrapperNewMargin = rect.Top + (rect.Height - (wrapper as DesignerItem).ActualHeight) / 2;
                    yOffset = wrapperTop - wrapperNewMargin;
                }
                var wrapperList = new List<DesignerItem> { wrapper };
                AlignOffSet(wrapperList, 0, yOffset);
            }
            catch (Exception ex)
            {
                MireRa.CommonUtils.Logger.Log.Error("SObjAlignHorizontalCenters Error[{0}].", ex.Message);
            }

        }

        /// <summary>
        /// 对象分布
        /// </summary>
        /// <param name="list"></param>
        /// <param name="xMargin"></param>
        /// <param name="yMargin"></param>
        private void ObjectDistribute(List<DesignerItem> list, double xMargin, double yMargin)
        {
            // This follows the same steps as AlignOffSet: record undo from the old position, move
            // group members found in the selection, then subtract the margins from Left/Top.
            list.ForEach(wrapper =>
            {
                double oldLeft = double.Parse(wrapper.GetValue(Canvas.LeftProperty).ToString()); //left
                double oldTop = double.Parse(wrapper.GetValue(Canvas.TopProperty).ToString()); //top
                Point oldPoint = new Point(oldLeft, oldTop);
                this.ChangeRepresentationObjectForMove = designerCanvas.UndoRedo.PushInUndoForMove(oldPoint, wrapper);
                this.ListChangeRepresentationObjectForMove.Add(this.ChangeRepresentationObjectForMove);
                if (wrapper.IsGroup)
                {
                    //组合里的元素也改变
                    var wrapperList = designerCanvas.SelectionService.CurrentSelection.Where(wrapperChild => ((wrapperChild as DesignerItem).ParentID == wrapper.ID)).Select(wrapperChild => wrapperChild as DesignerItem).ToList();
                    ObjectDistribute(wrapperList, xMargin, yMargin);
                }
                wrapper.SetValue(Canvas.LeftProperty, oldLeft - xMargin); //left
                wrapper.SetValue(Canvas.TopProperty, oldTop - yMargin); //top
            });
        }

        /// <summary>
        /// 对齐直线
        /// </summary>
        /// <param name="wrapper"></param>
        /// <param name="rect"></param>
        /// <param name="directon"></param>
        public void SingleObjectAlign(DesignerItem wrapper, Rect rect, AlignDirection directon)
        {
            // With a single item, the two distribute directions fall back to centring, so
            // distributing one item centres it in rect.
            switch (directon)
            {
                case AlignDirection.Left:
                    this.ObjectAlignLeft(wrapper, rect);
                    break;
                case AlignDirection.Right:
                    this.ObjectAlignRight(wrapper, rect);
                    break;
                case AlignDirection.HorizontalCenters:
                    this.ObjectAlignHorizontalCenters(wrapper, rect);
                    break;
                case AlignDirection.Top:
                    this.ObjectAlignTop(wrapper, rect);
                    break;
                case AlignDirection.Bottom:
                    this.ObjectAlignBottom(wrapper, rect);
                    break;
                case AlignDirection.VerticalCenters:
                    this.ObjectAlignVerticalCenters(wrapper, rect);
                    break;
                case AlignDirection.DistributeHorizontal:
                    this.ObjectAlignHorizontalCenters(wrapper, rect);
                    break;
                case AlignDirection.DistributeVertical:
                    this.ObjectAlignVerticalCenters(wrapper, rect);
                    break;
            }
            // As in MultiObjectAlign, the collected records go to UndoRedo in one call, and only
            // when the list isn't empty.
            if (this.ListChangeRepresentationObjectForMove.Count > 0)
            {
                designerCanvas.UndoRedo.InsertObjectforUndoRedo(this.ListChangeRepresentationObjectForMove);
            }
        }

        /// <summary>
        /// 原始对象List
        /// </summary>
        private List<ChangeRepresentationObject> _listChangeRepresentationObjectForMove;
        /// <summary>
        /// 原始对象
        /// </summary>
        private ChangeRepresentationObject ChangeRepresentationObjectForMove { get; set; }
        /// <summary>
        /// 原始对象List
        /// </summary>
        private List<ChangeRepresentationObject> ListChangeRepresentationObjectForMove
        {
            get
            {
                // The list is created on first access, so callers add to it without a null check;
                // later accesses return the same instance.
                if (this._listChangeRepresentationObjectForMove == null)
                    this._listChangeRepresentationObjectForMove = new List<ChangeRepresentationObject>();
                return this._listChangeRepresentationObjectForMove;
            }
        }
        /// <summary>
        /// 距离
        /// </summary>
        private double Distance { get; set; }
    }
}
