/*
 * Shifts a DesignerItem on a Canvas after its bounds change from startRect to endRect. The shift
 * depends on the item's rotation angle and on the alignment pair, which names the side or corner
 * the change was made from. SetLaocation truncates the angle to an int and picks one routine: one
 * each for 0, 90, 180 and 270, and one for each open quarter between them. The quarter routines
 * split again at their midpoint (45, 135, 225 or 315), comparing against the untruncated angle.
 * Each routine reads the item's current Canvas.Left and Canvas.Top and writes them back minus or
 * plus a delta of the two rectangles. That delta is either the near-edge change (X or Y) or the
 * far-edge change (right or bottom edge, written as Width + X or Height + Y). No state is kept
 * between calls, so applying the same call twice shifts the item twice.
 */
using MireRa.DrawingBoard.Core;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace MireRa.DrawingBoard
{
    /// <summary>
    /// Stateless holder of public static methods. It has no fields, and every method works only
    /// through the Canvas.Left and Canvas.Top attached properties of the element it is given.
    /// Callers may call a per-angle routine directly and skip the dispatcher, but then they must
    /// respect that routine's angle range themselves.
    /// </summary>
    public class SetLaocationForAngle
    {
        /// <summary>
        /// Entry point. It runs at most one positioning routine for the given angle and alignments,
        /// and runs none when the truncated angle is below 0 or above 359. The item should already
        /// have Canvas.Left and Canvas.Top set: WPF's default for both is NaN, and any NaN read
        /// below turns the written position into NaN too.
        /// </summary>
        public static void SetLaocation(DesignerItem item, double angle, Rect startRect, Rect endRect, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment)
        {
            // The cast truncates toward zero, so 89.9 becomes 89 and goes to the 1–89 routine,
            // while 90.4 becomes 90 and goes to the exact-90 routine. Likewise -0.5 becomes 0. The
            // unrounded angle is still passed on, and the quarter routines test that value against
            // their midpoints.
            int angleInt = (int)angle;
            // Only exact integer values after truncation land in these cases. Every other angle
            // falls through to the range checks below.
            switch (angleInt)
            {
                // At zero rotation, the routine chosen compares only the sizes of the two
                // rectangles, not their positions.
                case 0:
                    // This resolves to the Rect overload of SetNormalLoaction, because the
                    // argument order (item, double, Rect, Rect) matches it. The Rectangle overload
                    // takes (item, Rectangle, double) instead.
                    SetNormalLoaction(item, angle, startRect, endRect, horizontalAlignment, verticalAlignment);
                    break;
                case 90:
                    // The exact-quarter routines have no midpoint split; the alignment pair alone
                    // selects the deltas.
                    SetLoactionFor90(item, angle, startRect, endRect, horizontalAlignment, verticalAlignment);
                    break;
                case 180:
                    SetLoactionFor180(item, angle, startRect, endRect, horizontalAlignment, verticalAlignment);
                    break;
                case 270:
                    SetLoactionFor270(item, angle, startRect, endRect, horizontalAlignment, verticalAlignment);
                    break;
            }
            // Each range is open at both ends, so 0, 90, 180 and 270, already handled by the
            // switch, never reach a second routine. The switch and these four checks cover
            // disjoint values.
            if (angleInt > 0 && angleInt < 90)
            {
                // For example, angle 30.0 truncates to 30 and lands here. Inside, 30.0 > 45 is
                // false, so the lower-half formulas are used.
                SetLoactionBetween90(item, angle, startRect, endRect, horizontalAlignment, verticalAlignment);
            }
            // Angle 135.0 lands here with int 135. Inside, the test is angleValue > 135, so
            // exactly 135 takes the else branch.
            if (angleInt > 90 && angleInt < 180)
            {
                SetLoactionBetween180(item, angle, startRect, endRect, horizontalAlignment, verticalAlignment);
            }
            if (angleInt > 180 && angleInt < 270)
            {
                SetLoactionBetween270(item, angle, startRect, endRect, horizontalAlignment, verticalAlignment);
            }
            // The upper bound is inclusive at 359, so 359.9 (int 359) still lands here. A value of
            // 360.0 or more truncates to 360 or more and matches nothing, which leaves the item
            // unmoved.
            if (angleInt > 270 && angleInt <= 359)
            {
                SetLoactionBetween360(item, angle, startRect, endRect, horizontalAlignment, verticalAlignment);
            }
        }
        /// <summary>
        /// 设置正常的位置
        /// </summary>
        public static void SetNormalLoaction(DesignerItem item, Rectangle endRect, double angleValue, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment)
        {
            // This overload positions the Rectangle shape passed as endRect, using the item's
            // position as the reference. The item itself is never written here. The gaps are shape
            // size minus item size.
            double endRectWidthGap = endRect.Width - item.Width;
            double endRectHeightGap = endRect.Height - item.Height;
            // Only Top and Left alignments move the shape. Any other alignment leaves that axis of
            // the shape where it was.
            if (verticalAlignment == VerticalAlignment.Top)
            {
                // Example: item Top 300, item height 80, shape height 100 gives a gap of 20, so
                // the shape's Top becomes 280. The bottoms then line up, since 280 + 100 and 300 +
                // 80 are both 380.
                endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                // The write targets the shape (endRect), not the item, even though the position
                // was read from the item.
                Canvas.SetTop(endRect, endRectHeightGap);
            }
            if (horizontalAlignment == HorizontalAlignment.Left)
            {
                // Example: item Left 200, item width 50, shape width 70 gives a gap of 20, so the
                // shape's Left becomes 180. The right edges line up, since 180 + 70 and 200 + 50
                // are both 250.
                endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                Canvas.SetLeft(endRect, endRectWidthGap);
            }
        }
        /// <summary>
        /// 设置正常的位置
        /// </summary>
        public static void SetNormalLoaction(DesignerItem item, double angleValue, Rect startRect, Rect endRect, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment)
        {
            // Only the sizes of the two rectangles are compared; their X and Y play no part here.
            // Center, Bottom, Right and Stretch leave the matching axis unchanged.
            double endRectWidthGap = endRect.Width - startRect.Width;
            double endRectHeightGap = endRect.Height - startRect.Height;
            if (verticalAlignment == VerticalAlignment.Top)
            {
                // Example: start height 50, end height 40 gives a gap of -10, so Top 300 becomes
                // 310. If the item's height also goes from 50 to 40, its bottom stays put: 300 +
                // 50 and 310 + 40 are both 350.
                endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                Canvas.SetTop(item, endRectHeightGap);
            }
            if (horizontalAlignment == HorizontalAlignment.Left)
            {
                // Same rule horizontally. Start width 100 and end width 120 give a gap of 20, so
                // Left 200 becomes 180. If the item's width changes the same way, its right edge
                // stays at 300.
                endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                Canvas.SetLeft(item, endRectWidthGap);
            }
        }
        /// <summary>
        /// 设置第二种情况下的位置
        /// </summary>
        public static void SetLoactionFor90(DesignerItem item, double angleValue, Rect startRect, Rect endRect, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment)
        {
            // The width-and-height differences assigned here are overwritten before use in every
            // branch that moves the item. If no branch matches, the method returns without writing
            // anything. That happens when either alignment is Stretch, or when both are Center.
            // The worked numbers below use start (10,20,100,50), end (4,26,120,40) and an item at
            // Left 200, Top 300. That gives near X -6, far X 14, near Y 6 and far Y -4.
            double endRectWidthGap = endRect.Width - startRect.Width;
            double endRectHeightGap = endRect.Height - startRect.Height;
            // This first switch handles only Top and Bottom. Vertical Center is handled by the
            // switch on horizontal alignment at the end of the method.
            switch (verticalAlignment)
            {
                case VerticalAlignment.Top:
                    switch (horizontalAlignment)
                    {
                        case HorizontalAlignment.Left:
                            // Top with Left at 90 degrees: subtract the near X delta from Left,
                            // then subtract the far Y (bottom-edge) delta from Top. With the
                            // sample numbers, Left 200 - (-6) = 206 and Top 300 - (-4) = 304.
                            endRectWidthGap = endRect.X - startRect.X;
                            endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                            Canvas.SetLeft(item, endRectWidthGap);
                            endRectHeightGap = endRect.Height + endRect.Y - (startRect.Height + startRect.Y);
                            endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                            Canvas.SetTop(item, endRectHeightGap);
                            break;
                        case HorizontalAlignment.Center:
                            // Top with Center adds the far X delta instead of subtracting it, so
                            // Left becomes 200 + 14 = 214. The near Y delta is then subtracted,
                            // giving Top 300 - 6 = 294.
                            endRectWidthGap = endRect.Width + endRect.X - (startRect.Width + startRect.X);
                            endRectWidthGap = Canvas.GetLeft(item) + endRectWidthGap;
                            Canvas.SetLeft(item, endRectWidthGap);
                            endRectHeightGap = endRect.Y - startRect.Y;
                            endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                            Canvas.SetTop(item, endRectHeightGap);
                            break;
                        case HorizontalAlignment.Right:
                            // Top with Right uses the near deltas on both axes, both subtracted.
                            // With the sample numbers that gives Left 206 and Top 294.
                            endRectWidthGap = endRect.X - startRect.X;
                            endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                            Canvas.SetLeft(item, endRectWidthGap);
                            endRectHeightGap = endRect.Y - startRect.Y;
                            endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                            Canvas.SetTop(item, endRectHeightGap);
                            break;
                    }
                    break;
                case VerticalAlignment.Bottom:
                    switch (horizontalAlignment)
                    {
                        case HorizontalAlignment.Left:
                            // Bottom with Left uses the far deltas on both axes, both subtracted:
                            // Left 200 - 14 = 186 and Top 300 - (-4) = 304.
                            endRectWidthGap = endRect.Width + endRect.X - (startRect.Width + startRect.X);
                            endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                            Canvas.SetLeft(item, endRectWidthGap);
                            endRectHeightGap = endRect.Height + endRect.Y - (startRect.Height + startRect.Y);
                            endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                            Canvas.SetTop(item, endRectHeightGap);
                            break;
                        case HorizontalAlignment.Center:
                            // Bottom with Center subtracts the far X delta and the near Y delta,
                            // giving Left 186 and Top 294. Bottom with Right below computes
                            // exactly the same.
                            endRectWidthGap = endRect.Width + endRect.X - (startRect.Width + startRect.X);
                            endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                            Canvas.SetLeft(item, endRectWidthGap);
                            endRectHeightGap = endRect.Y - startRect.Y;
                            endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                            Canvas.SetTop(item, endRectHeightGap);
                            break;
                        case HorizontalAlignment.Right:
                            // Identical formulas to Bottom with Center: Left 186, Top 294 for the
                            // sample numbers.
                            endRectWidthGap = endRect.Width + endRect.X - (startRect.Width + startRect.X);
                            endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                            Canvas.SetLeft(item, endRectWidthGap);
                            endRectHeightGap = endRect.Y - startRect.Y;
                            endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                            Canvas.SetTop(item, endRectHeightGap);
                            break;
                    }
                    break;
            }
            // This switch acts only when the vertical alignment is Center. Top and Bottom pairs
            // were handled above and fail the Center check here, so no pair is shifted twice.
            // Horizontal Center and Stretch have no case.
            switch (horizontalAlignment)
            {
                case HorizontalAlignment.Left:
                    if (verticalAlignment == VerticalAlignment.Center)
                    {
                        // Center with Left subtracts the far X delta but adds the near Y delta:
                        // Left 186, Top 300 + 6 = 306.
                        endRectWidthGap = endRect.Width + endRect.X - (startRect.Width + startRect.X);
                        endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                        Canvas.SetLeft(item, endRectWidthGap);
                        endRectHeightGap = endRect.Y - startRect.Y;
                        endRectHeightGap = Canvas.GetTop(item) + endRectHeightGap;
                        Canvas.SetTop(item, endRectHeightGap);
                    }
                    break;
                case HorizontalAlignment.Right:
                    if (verticalAlignment == VerticalAlignment.Center)
                    {
                        // Center with Right subtracts both the far X and near Y deltas: Left 186,
                        // Top 294.
                        endRectWidthGap = endRect.Width + endRect.X - (startRect.Width + startRect.X);
                        endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                        Canvas.SetLeft(item, endRectWidthGap);
                        endRectHeightGap = endRect.Y - startRect.Y;
                        endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                        Canvas.SetTop(item, endRectHeightGap);
                    }
                    break;
            }
        }
        /// <summary>
        /// 设置第二种情况下的位置
        /// </summary>
        public static void SetLoactionBetween90(DesignerItem item, double angleValue, Rect startRect, Rect endRect, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment)
        {
            // Handles truncated angles 1 to 89. The 45-degree tests below use the double angle, so
            // 45.0 takes the else branch (45 > 45 is false) while 45.3 takes the first. The sample
            // numbers are the same as in the exact-90 routine: near X -6, far X 14, near Y 6, far
            // Y -4, item at 200, 300.
            double endRectWidthGap = endRect.Width - startRect.Width;
            double endRectHeightGap = endRect.Height - startRect.Height;
            switch (verticalAlignment)
            {
                case VerticalAlignment.Top:
                    switch (horizontalAlignment)
                    {
                        case HorizontalAlignment.Left:
                            // Above 45 this matches the exact-90 Top with Left (near X, far Y):
                            // Left 206, Top 304. At or below 45 it uses the far deltas on both
                            // axes: Left 186, Top 304.
                            if (angleValue > 45)
                            {
                                endRectWidthGap = endRect.X - startRect.X;
                                endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                                Canvas.SetLeft(item, endRectWidthGap);
                                endRectHeightGap = endRect.Height + endRect.Y - (startRect.Height + startRect.Y);
                                endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                                Canvas.SetTop(item, endRectHeightGap);
                            }
                            else
                            {
                                endRectWidthGap = endRect.Width + endRect.X - (startRect.Width + startRect.X);
                                endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                                Canvas.SetLeft(item, endRectWidthGap);
                                endRectHeightGap = endRect.Height + endRect.Y - (startRect.Height + startRect.Y);
                                endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                                Canvas.SetTop(item, endRectHeightGap);
                            }
                            break;
                        case HorizontalAlignment.Center:
                            // Top with Center ignores the angle. It adds the far X delta and
                            // subtracts the far Y delta: Left 214, Top 304. It differs from the
                            // exact-90 case only in using the bottom edge for Y.
                            endRectWidthGap = endRect.Width + endRect.X - (startRect.Width + startRect.X);
                            endRectWidthGap = Canvas.GetLeft(item) + endRectWidthGap;
                            Canvas.SetLeft(item, endRectWidthGap);
                            endRectHeightGap = endRect.Height + endRect.Y - (startRect.Height + startRect.Y);
                            endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                            Canvas.SetTop(item, endRectHeightGap);
                            break;
                        case HorizontalAlignment.Right:
                            // Above 45 this matches the exact-90 Top with Right: near deltas on
                            // both axes, giving Left 206, Top 294. At or below 45 the Y term
                            // switches to the far edge, giving Top 304.
                            if (angleValue > 45)
                            {
                                endRectWidthGap = endRect.X - startRect.X;
                                endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                                Canvas.SetLeft(item, endRectWidthGap);
                                endRectHeightGap = endRect.Y - startRect.Y;
                                endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                                Canvas.SetTop(item, endRectHeightGap);
                            }
                            else
                            {
                                endRectWidthGap = endRect.X - startRect.X;
                                endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                                Canvas.SetLeft(item, endRectWidthGap);
                                endRectHeightGap = endRect.Height + endRect.Y - (startRect.Height + startRect.Y);
                                endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                                Canvas.SetTop(item, endRectHeightGap);
                            }
                            break;
                    }
                    break;
                case VerticalAlignment.Bottom:
                    switch (horizontalAlignment)
                    {
                        case HorizontalAlignment.Left:
                            // Above 45 this matches the exact-90 Bottom with Left: far deltas on
                            // both axes, giving Left 186, Top 304. At or below 45 the near Y delta
                            // is added instead, giving Top 306.
                            if (angleValue > 45)
                            {
                                endRectWidthGap = endRect.Width + endRect.X - (startRect.Width + startRect.X);
                                endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                                Canvas.SetLeft(item, endRectWidthGap);
                                endRectHeightGap = endRect.Height + endRect.Y - (startRect.Height + startRect.Y);
                                endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                                Canvas.SetTop(item, endRectHeightGap);
                            }
                            else
                            {
                                endRectWidthGap = endRect.Width + endRect.X - (startRect.Width + startRect.X);
                                endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                                Canvas.SetLeft(item, endRectWidthGap);
                                endRectHeightGap = endRect.Y - startRect.Y;
                                endRectHeightGap = Canvas.GetTop(item) + endRectHeightGap;
                                Canvas.SetTop(item, endRectHeightGap);
                            }
                            break;
                        case HorizontalAlignment.Center:
                            // Bottom with Center ignores the angle. It subtracts the far X and
                            // near Y deltas: Left 186, Top 294, the same as at exactly 90.
                            endRectWidthGap = endRect.Width + endRect.X - (startRect.Width + startRect.X);
                            endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                            Canvas.SetLeft(item, endRectWidthGap);
                            endRectHeightGap = endRect.Y - startRect.Y;
                            endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                            Canvas.SetTop(item, endRectHeightGap);
                            break;
                        case HorizontalAlignment.Right:
                            // Above 45 this uses far X and near Y: Left 186, Top 294. At or below
                            // 45 it uses the near deltas on both axes: Left 206, Top 294.
                            if (angleValue > 45)
                            {
                                endRectWidthGap = endRect.Width + endRect.X - (startRect.Width + startRect.X);
                                endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                                Canvas.SetLeft(item, endRectWidthGap);
                                endRectHeightGap = endRect.Y - startRect.Y;
                                endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                                Canvas.SetTop(item, endRectHeightGap);
                            }
                            else
                            {
                                endRectWidthGap = endRect.X - startRect.X;
                                endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                                Canvas.SetLeft(item, endRectWidthGap);
                                endRectHeightGap = endRect.Y - startRect.Y;
                                endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                                Canvas.SetTop(item, endRectHeightGap);
                            }
                            break;
                    }
                    break;
            }
            // The Center-vertical cases below do not consult the angle, so both halves of the
            // quarter get the same shift.
            switch (horizontalAlignment)
            {
                case HorizontalAlignment.Left:
                    if (verticalAlignment == VerticalAlignment.Center)
                    {
                        // Center with Left matches the exact-90 formulas: subtract far X, add near
                        // Y, giving Left 186, Top 306.
                        endRectWidthGap = endRect.Width + endRect.X - (startRect.Width + startRect.X);
                        endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                        Canvas.SetLeft(item, endRectWidthGap);
                        endRectHeightGap = endRect.Y - startRect.Y;
                        endRectHeightGap = Canvas.GetTop(item) + endRectHeightGap;
                        Canvas.SetTop(item, endRectHeightGap);
                    }
                    break;
                case HorizontalAlignment.Right:
                    if (verticalAlignment == VerticalAlignment.Center)
                    {
                        // Center with Right subtracts the near X delta and adds the far Y delta:
                        // Left 206, Top 300 + (-4) = 296.
                        endRectWidthGap = endRect.X - startRect.X;
                        endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                        Canvas.SetLeft(item, endRectWidthGap);
                        endRectHeightGap = endRect.Height + endRect.Y - (startRect.Height + startRect.Y);
                        endRectHeightGap = Canvas.GetTop(item) + endRectHeightGap;
                        Canvas.SetTop(item, endRectHeightGap);
                    }
                    break;
            }
        }
        /// <summary>
        /// 设置第三种情况下的位置
        /// </summary>
        public static void SetLoactionFor180(DesignerItem item, double angleValue, Rect startRect, Rect endRect, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment)
        {
            // At exactly 180, some pairs move the item along one axis only. Sample numbers as
            // before: near X -6, far X 14, near Y 6, far Y -4, item at 200, 300.
            double endRectWidthGap = endRect.Width - startRect.Width;
            double endRectHeightGap = endRect.Height - startRect.Height;
            switch (verticalAlignment)
            {
                case VerticalAlignment.Top:
                    switch (horizontalAlignment)
                    {
                        case HorizontalAlignment.Left:
                            // Top with Left subtracts the near delta on both axes: Left 206, Top
                            // 294.
                            endRectWidthGap = endRect.X - startRect.X;
                            endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                            Canvas.SetLeft(item, endRectWidthGap);
                            endRectHeightGap = endRect.Y - startRect.Y;
                            endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                            Canvas.SetTop(item, endRectHeightGap);
                            break;
                        case HorizontalAlignment.Center:
                            // Top with Center changes only Top, by adding the near Y delta: 300 +
                            // 6 = 306. Left is not written.
                            endRectHeightGap = endRect.Y - startRect.Y;
                            endRectHeightGap = Canvas.GetTop(item) + endRectHeightGap;
                            Canvas.SetTop(item, endRectHeightGap);
                            break;
                        case HorizontalAlignment.Right:
                            // Top with Right subtracts the far X delta and the near Y delta: Left
                            // 186, Top 294.
                            endRectWidthGap = endRect.Width + endRect.X - (startRect.Width + startRect.X);
                            endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                            Canvas.SetLeft(item, endRectWidthGap);
                            endRectHeightGap = endRect.Y - startRect.Y;
                            endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                            Canvas.SetTop(item, endRectHeightGap);
                            break;
                    }
                    break;
                case VerticalAlignment.Bottom:
                    switch (horizontalAlignment)
                    {
                        case HorizontalAlignment.Left:
                            // Bottom with Left subtracts the near X delta and the far Y delta:
                            // Left 206, Top 304.
                            endRectWidthGap = endRect.X - startRect.X;
                            endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                            Canvas.SetLeft(item, endRectWidthGap);
                            endRectHeightGap = endRect.Height + endRect.Y - (startRect.Height + startRect.Y);
                            endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                            Canvas.SetTop(item, endRectHeightGap);
                            break;
                        case HorizontalAlignment.Center:
                            // Bottom with Center changes only Top: 300 - (-4) = 304. Left is not
                            // written.
                            endRectHeightGap = endRect.Height + endRect.Y - (startRect.Height + startRect.Y);
                            endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                            Canvas.SetTop(item, endRectHeightGap);
                            break;
                        case HorizontalAlignment.Right:
                            // Bottom with Right subtracts the far deltas on both axes: Left 186,
                            // Top 304.
                            endRectWidthGap = endRect.Width + endRect.X - (startRect.Width + startRect.X);
                            endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                            Canvas.SetLeft(item, endRectWidthGap);
                            endRectHeightGap = endRect.Height + endRect.Y - (startRect.Height + startRect.Y);
                            endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                            Canvas.SetTop(item, endRectHeightGap);
                            break;
                    }
                    break;
            }
            // With vertical Center at 180, only Left is written; Top keeps its current value in
            // both cases.
            switch (horizontalAlignment)
            {
                case HorizontalAlignment.Left:
                    if (verticalAlignment == VerticalAlignment.Center)
                    {
                        // Center with Left adds the near X delta: Left 200 + (-6) = 194.
                        endRectWidthGap = endRect.X - startRect.X;
                        endRectWidthGap = Canvas.GetLeft(item) + endRectWidthGap;
                        Canvas.SetLeft(item, endRectWidthGap);
                    }
                    break;
                case HorizontalAlignment.Right:
                    if (verticalAlignment == VerticalAlignment.Center)
                    {
                        // Center with Right subtracts the far X delta: Left 186.
                        endRectWidthGap = endRect.Width + endRect.X - (startRect.Width + startRect.X);
                        endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                        Canvas.SetLeft(item, endRectWidthGap);
                    }
                    break;
            }
        }
        /// <summary>
        /// 设置位置
        /// </summary>
        public static void SetLoactionBetween180(DesignerItem item, double angleValue, Rect startRect, Rect endRect, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment)
        {
            // Handles truncated angles 91 to 179, split at 135 on the double angle, so exactly
            // 135.0 takes each else branch. Sample numbers as before: near X -6, far X 14, near Y
            // 6, far Y -4, item at 200, 300.
            double endRectWidthGap = endRect.Width - startRect.Width;
            double endRectHeightGap = endRect.Height - startRect.Height;
            switch (verticalAlignment)
            {
                case VerticalAlignment.Top:
                    switch (horizontalAlignment)
                    {
                        case HorizontalAlignment.Left:
                            // Above 135 this matches the exact-180 Top with Left: near deltas,
                            // giving Left 206, Top 294. From 91 to 135 the Y term uses the far
                            // edge: Left 206, Top 304.
                            if (angleValue > 135)
                            {
                                endRectWidthGap = endRect.X - startRect.X;
                                endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                                Canvas.SetLeft(item, endRectWidthGap);
                                endRectHeightGap = endRect.Y - startRect.Y;
                                endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                                Canvas.SetTop(item, endRectHeightGap);
                            }
                            else
                            {
                                endRectWidthGap = endRect.X - startRect.X;
                                endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                                Canvas.SetLeft(item, endRectWidthGap);
                                endRectHeightGap = endRect.Height + endRect.Y - (startRect.Height + startRect.Y);
                                endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                                Canvas.SetTop(item, endRectHeightGap);
                            }
                            break;
                        case HorizontalAlignment.Center:
                            // Top with Center ignores the angle. It adds the far X delta and
                            // subtracts the near Y delta: Left 214, Top 294.
                            endRectWidthGap = endRect.Width + endRect.X - (startRect.Width + startRect.X);
                            endRectWidthGap = Canvas.GetLeft(item) + endRectWidthGap;
                            Canvas.SetLeft(item, endRectWidthGap);
                            endRectHeightGap = endRect.Y - startRect.Y;
                            endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                            Canvas.SetTop(item, endRectHeightGap);
                            break;
                        case HorizontalAlignment.Right:
                            // Above 135 this matches the exact-180 Top with Right: far X and near
                            // Y, giving Left 186, Top 294. Otherwise it uses the near deltas: Left
                            // 206, Top 294.
                            if (angleValue > 135)
                            {
                                endRectWidthGap = endRect.Width + endRect.X - (startRect.Width + startRect.X);
                                endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                                Canvas.SetLeft(item, endRectWidthGap);
                                endRectHeightGap = endRect.Y - startRect.Y;
                                endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                                Canvas.SetTop(item, endRectHeightGap);
                            }
                            else
                            {
                                endRectWidthGap = endRect.X - startRect.X;
                                endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                                Canvas.SetLeft(item, endRectWidthGap);
                                endRectHeightGap = endRect.Y - startRect.Y;
                                endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                                Canvas.SetTop(item, endRectHeightGap);
                            }
                            break;
                    }
                    break;
                case VerticalAlignment.Bottom:
                    switch (horizontalAlignment)
                    {
                        case HorizontalAlignment.Left:
                            // Either side of 135, Bottom with Left adds the near X delta and
                            // subtracts the far Y delta: Left 194, Top 304.
                            if (angleValue > 135)
                            {
                                endRectWidthGap = endRect.X - startRect.X;
                                endRectWidthGap = Canvas.GetLeft(item) + endRectWidthGap;
                                Canvas.SetLeft(item, endRectWidthGap);
                                endRectHeightGap = endRect.Height + endRect.Y - (startRect.Height + startRect.Y);
                                endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                                Canvas.SetTop(item, endRectHeightGap);
                            }
                            else
                            {
                                endRectWidthGap = endRect.X - startRect.X;
                                endRectWidthGap = Canvas.GetLeft(item) + endRectWidthGap;
                                Canvas.SetLeft(item, endRectWidthGap);
                                endRectHeightGap = endRect.Height + endRect.Y - (startRect.Height + startRect.Y);
                                endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                                Canvas.SetTop(item, endRectHeightGap);
                            }
                            break;
                        case HorizontalAlignment.Center:
                            // Bottom with Center uses the same formulas as Bottom with Left here:
                            // Left 194, Top 304.
                            endRectWidthGap = endRect.X - startRect.X;
                            endRectWidthGap = Canvas.GetLeft(item) + endRectWidthGap;
                            Canvas.SetLeft(item, endRectWidthGap);
                            endRectHeightGap = endRect.Height+endRect.Y - (startRect.Height + startRect.Y);
                            endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                            Canvas.SetTop(item, endRectHeightGap);
                            break;
                        case HorizontalAlignment.Right:
                            // Above 135 this matches the exact-180 Bottom with Right: far deltas,
                            // giving Left 186, Top 304. Otherwise the Y term uses the near edge:
                            // Top 294.
                            if (angleValue > 135)
                            {
                                endRectWidthGap = endRect.Width + endRect.X - (startRect.Width + startRect.X);
                                endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                                Canvas.SetLeft(item, endRectWidthGap);
                                endRectHeightGap = endRect.Height + endRect.Y - (startRect.Height + startRect.Y);
                                endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                                Canvas.SetTop(item, endRectHeightGap);
                            }
                            else
                            {
                                endRectWidthGap = endRect.Width + endRect.X - (startRect.Width + startRect.X);
                                endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                                Canvas.SetLeft(item, endRectWidthGap);
                                endRectHeightGap = endRect.Y - startRect.Y;
                                endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                                Canvas.SetTop(item, endRectHeightGap);
                            }
                            break;
                    }
                    break;
            }
            switch (horizontalAlignment)
            {
                case HorizontalAlignment.Left:
                    if (verticalAlignment == VerticalAlignment.Center)
                    {
                        // Center with Left subtracts the near X delta and the far Y delta: Left
                        // 206, Top 304. This applies regardless of angle within the quarter.
                        endRectWidthGap = endRect.X - startRect.X;
                        endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                        Canvas.SetLeft(item, endRectWidthGap);
                        endRectHeightGap = endRect.Height + endRect.Y - (startRect.Height + startRect.Y);
                        endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                        Canvas.SetTop(item, endRectHeightGap);
                    }
                    break;
                case HorizontalAlignment.Right:
                    if (verticalAlignment == VerticalAlignment.Center)
                    {
                        // Center with Right subtracts the far X delta but adds the far Y delta:
                        // Left 186, Top 300 + (-4) = 296.
                        endRectWidthGap = endRect.Width + endRect.X - (startRect.Width + startRect.X);
                        endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                        Canvas.SetLeft(item, endRectWidthGap);
                        endRectHeightGap = endRect.Height + endRect.Y - (startRect.Height + startRect.Y);
                        endRectHeightGap = Canvas.GetTop(item) + endRectHeightGap;
                        Canvas.SetTop(item, endRectHeightGap);
                    }
                    break;
            }
        }
        /// <summary>
        /// 设置第四种情况的位置
        /// </summary>
        public static void SetLoactionFor270(DesignerItem item, double angleValue, Rect startRect, Rect endRect, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment)
        {
            // At exactly 270, every handled pair writes both Left and Top. Sample numbers as
            // before: near X -6, far X 14, near Y 6, far Y -4, item at 200, 300.
            double endRectWidthGap = endRect.Width - startRect.Width;
            double endRectHeightGap = endRect.Height - startRect.Height;
            switch (verticalAlignment)
            {
                case VerticalAlignment.Top:
                    switch (horizontalAlignment)
                    {
                        case HorizontalAlignment.Left:
                            // Top with Left subtracts the far X delta and the near Y delta: Left
                            // 186, Top 294.
                            endRectWidthGap = endRect.Width + endRect.X - (startRect.Width + startRect.X);
                            endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                            Canvas.SetLeft(item, endRectWidthGap);
                            endRectHeightGap = endRect.Y - startRect.Y;
                            endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                            Canvas.SetTop(item, endRectHeightGap);
                            break;
                        case HorizontalAlignment.Center:
                            // Top with Center uses the same formulas as Top with Left: Left 186,
                            // Top 294.
                            endRectWidthGap = endRect.Width + endRect.X - (startRect.Width + startRect.X);
                            endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                            Canvas.SetLeft(item, endRectWidthGap);
                            endRectHeightGap = endRect.Y - startRect.Y;
                            endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                            Canvas.SetTop(item, endRectHeightGap);
                            break;
                        case HorizontalAlignment.Right:
                            // Top with Right subtracts the far deltas on both axes: Left 186, Top
                            // 304.
                            endRectWidthGap = endRect.Width + endRect.X - (startRect.Width + startRect.X);
                            endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                            Canvas.SetLeft(item, endRectWidthGap);
                            endRectHeightGap = endRect.Height + endRect.Y - (startRect.Height + startRect.Y);
                            endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                            Canvas.SetTop(item, endRectHeightGap);
                            break;
                    }
                    break;
                case VerticalAlignment.Bottom:
                    switch (horizontalAlignment)
                    {
                        case HorizontalAlignment.Left:
                            // Bottom with Left subtracts the near deltas on both axes: Left 206,
                            // Top 294.
                            endRectWidthGap = endRect.X - startRect.X;
                            endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                            Canvas.SetLeft(item, endRectWidthGap);
                            endRectHeightGap = endRect.Y - startRect.Y;
                            endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                            Canvas.SetTop(item, endRectHeightGap);
                            break;
                        case HorizontalAlignment.Center:
                            // Bottom with Center adds the far X delta and subtracts the near Y
                            // delta: Left 214, Top 294.
                            endRectWidthGap = endRect.Width + endRect.X - (startRect.Width + startRect.X);
                            endRectWidthGap = Canvas.GetLeft(item) + endRectWidthGap;
                            Canvas.SetLeft(item, endRectWidthGap);
                            endRectHeightGap = endRect.Y - startRect.Y;
                            endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                            Canvas.SetTop(item, endRectHeightGap);
                            break;
                        case HorizontalAlignment.Right:
                            // Bottom with Right subtracts the near X delta and the far Y delta:
                            // Left 206, Top 304.
                            endRectWidthGap = endRect.X - startRect.X;
                            endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                            Canvas.SetLeft(item, endRectWidthGap);
                            endRectHeightGap = endRect.Height + endRect.Y - (startRect.Height + startRect.Y);
                            endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                            Canvas.SetTop(item, endRectHeightGap);
                            break;
                    }
                    break;
            }
            switch (horizontalAlignment)
            {
                case HorizontalAlignment.Left:
                    if (verticalAlignment == VerticalAlignment.Center)
                    {
                        // Center with Left subtracts the near deltas on both axes: Left 206, Top
                        // 294.
                        endRectWidthGap = endRect.X - startRect.X;
                        endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                        Canvas.SetLeft(item, endRectWidthGap);
                        endRectHeightGap = endRect.Y - startRect.Y;
                        endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                        Canvas.SetTop(item, endRectHeightGap);
                    }
                    break;
                case HorizontalAlignment.Right:
                    if (verticalAlignment == VerticalAlignment.Center)
                    {
                        // Center with Right subtracts the near X delta and adds the near Y delta:
                        // Left 206, Top 306.
                        endRectWidthGap = endRect.X - startRect.X;
                        endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                        Canvas.SetLeft(item, endRectWidthGap);
                        endRectHeightGap = endRect.Y - startRect.Y;
                        endRectHeightGap = Canvas.GetTop(item) + endRectHeightGap;
                        Canvas.SetTop(item, endRectHeightGap);
                    }
                    break;
            }
        }
        /// <summary>
        /// 设置第四种情况下的位置
        /// </summary>
        public static void SetLoactionBetween270(DesignerItem item, double angleValue, Rect startRect, Rect endRect, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment)
        {
            // Handles truncated angles 181 to 269, split at 225 on the double angle. Sample
            // numbers as before: near X -6, far X 14, near Y 6, far Y -4, item at 200, 300.
            double endRectWidthGap = endRect.Width - startRect.Width;
            double endRectHeightGap = endRect.Height - startRect.Height;
            switch (verticalAlignment)
            {
                case VerticalAlignment.Top:
                    switch (horizontalAlignment)
                    {
                        case HorizontalAlignment.Left:
                            // Above 225 this matches the exact-270 Top with Left: far X and near
                            // Y, giving Left 186, Top 294. From 181 to 225 it adds the near X
                            // delta instead: Left 194, Top 294.
                            if (angleValue > 225)
                            {
                                endRectWidthGap = endRect.Width + endRect.X - (startRect.Width + startRect.X);
                                endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                                Canvas.SetLeft(item, endRectWidthGap);
                                endRectHeightGap = endRect.Y - startRect.Y;
                                endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                                Canvas.SetTop(item, endRectHeightGap);
                            }
                            else
                            {
                                endRectWidthGap = endRect.X - startRect.X;
                                endRectWidthGap = Canvas.GetLeft(item) + endRectWidthGap;
                                Canvas.SetLeft(item, endRectWidthGap);
                                endRectHeightGap = endRect.Y - startRect.Y;
                                endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                                Canvas.SetTop(item, endRectHeightGap);
                            }
                            break;
                        case HorizontalAlignment.Center:
                            // Top with Center ignores the angle. It subtracts the far X and near Y
                            // deltas: Left 186, Top 294, the same as at exactly 270.
                            endRectWidthGap = endRect.Width + endRect.X - (startRect.Width + startRect.X);
                            endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                            Canvas.SetLeft(item, endRectWidthGap);
                            endRectHeightGap = endRect.Y - startRect.Y;
                            endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                            Canvas.SetTop(item, endRectHeightGap);
                            break;
                        case HorizontalAlignment.Right:
                            // Above 225 this matches the exact-270 Top with Right: far deltas,
                            // giving Left 186, Top 304. Otherwise the Y term uses the near edge:
                            // Top 294.
                            if (angleValue > 225)
                            {
                                endRectWidthGap = endRect.Width + endRect.X - (startRect.Width + startRect.X);
                                endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                                Canvas.SetLeft(item, endRectWidthGap);
                                endRectHeightGap = endRect.Height + endRect.Y - (startRect.Height + startRect.Y);
                                endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                                Canvas.SetTop(item, endRectHeightGap);
                            }
                            else
                            {
                                endRectWidthGap = endRect.Width + endRect.X - (startRect.Width + startRect.X);
                                endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                                Canvas.SetLeft(item, endRectWidthGap);
                                endRectHeightGap = endRect.Y - startRect.Y;
                                endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                                Canvas.SetTop(item, endRectHeightGap);
                            }
                            break;
                    }
                    break;
                case VerticalAlignment.Bottom:
                    switch (horizontalAlignment)
                    {
                        case HorizontalAlignment.Left:
                            // Above 225 this matches the exact-270 Bottom with Left: near deltas,
                            // giving Left 206, Top 294. Otherwise the Y term uses the far edge:
                            // Top 304.
                            if (angleValue > 225)
                            {
                                endRectWidthGap = endRect.X - startRect.X;
                                endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                                Canvas.SetLeft(item, endRectWidthGap);
                                endRectHeightGap = endRect.Y - startRect.Y;
                                endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                                Canvas.SetTop(item, endRectHeightGap);
                            }
                            else
                            {
                                endRectWidthGap = endRect.X - startRect.X;
                                endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                                Canvas.SetLeft(item, endRectWidthGap);
                                endRectHeightGap = endRect.Height + endRect.Y - (startRect.Height + startRect.Y);
                                endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                                Canvas.SetTop(item, endRectHeightGap);
                            }
                            break;
                        case HorizontalAlignment.Center:
                            // Bottom with Center adds the far X delta and subtracts the far Y
                            // delta: Left 214, Top 304.
                            endRectWidthGap = endRect.Width + endRect.X - (startRect.Width + startRect.X);
                            endRectWidthGap = Canvas.GetLeft(item) + endRectWidthGap;
                            Canvas.SetLeft(item, endRectWidthGap);
                            endRectHeightGap = endRect.Height + endRect.Y - (startRect.Height + startRect.Y);
                            endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                            Canvas.SetTop(item, endRectHeightGap);
                            break;
                        case HorizontalAlignment.Right:
                            // Above 225 this matches the exact-270 Bottom with Right: near X and
                            // far Y, giving Left 206, Top 304. Otherwise both axes use the far
                            // edge: Left 186, Top 304.
                            if (angleValue > 225)
                            {
                                endRectWidthGap = endRect.X - startRect.X;
                                endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                                Canvas.SetLeft(item, endRectWidthGap);
                                endRectHeightGap = endRect.Height + endRect.Y - (startRect.Height + startRect.Y);
                                endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                                Canvas.SetTop(item, endRectHeightGap);
                            }
                            else
                            {
                                endRectWidthGap = endRect.Width + endRect.X - (startRect.Width + startRect.X);
                                endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                                Canvas.SetLeft(item, endRectWidthGap);
                                endRectHeightGap = endRect.Height + endRect.Y - (startRect.Height + startRect.Y);
                                endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                                Canvas.SetTop(item, endRectHeightGap);
                            }
                            break;
                    }
                    break;
            }
            switch (horizontalAlignment)
            {
                case HorizontalAlignment.Left:
                    if (verticalAlignment == VerticalAlignment.Center)
                    {
                        // Center with Left subtracts the near deltas on both axes, as at exactly
                        // 270: Left 206, Top 294.
                        endRectWidthGap = endRect.X - startRect.X;
                        endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                        Canvas.SetLeft(item, endRectWidthGap);
                        endRectHeightGap = endRect.Y - startRect.Y;
                        endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                        Canvas.SetTop(item, endRectHeightGap);
                    }
                    break;
                case HorizontalAlignment.Right:
                    if (verticalAlignment == VerticalAlignment.Center)
                    {
                        // Center with Right subtracts the far deltas on both axes: Left 186, Top
                        // 304.
                        endRectWidthGap = endRect.Width + endRect.X - (startRect.Width + startRect.X);
                        endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                        Canvas.SetLeft(item, endRectWidthGap);
                        endRectHeightGap = endRect.Height + endRect.Y - (startRect.Height + startRect.Y);
                        endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                        Canvas.SetTop(item, endRectHeightGap);
                    }
                    break;
            }
        }
        /// <summary>
        /// 设置第五种情况下的位置
        /// </summary>
        public static void SetLoactionBetween360(DesignerItem item, double angleValue, Rect startRect, Rect endRect, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment)
        {
            // Handles truncated angles 271 to 359, split at 315 on the double angle, so 315.0
            // takes each else branch. Sample numbers as before: near X -6, far X 14, near Y 6, far
            // Y -4, item at 200, 300.
            double endRectWidthGap = endRect.Width - startRect.Width;
            double endRectHeightGap = endRect.Height - startRect.Height;
            switch (verticalAlignment)
            {
                case VerticalAlignment.Top:
                    switch (horizontalAlignment)
                    {
                        case HorizontalAlignment.Left:
                            // Above 315 both axes use the far edge: Left 186, Top 304. From 271 to
                            // 315 this matches the exact-270 Top with Left: far X and near Y,
                            // giving Left 186, Top 294.
                            if (angleValue > 315)
                            {
                                endRectWidthGap = endRect.Width + endRect.X - (startRect.Width + startRect.X);
                                endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                                Canvas.SetLeft(item, endRectWidthGap);
                                endRectHeightGap = endRect.Height + endRect.Y - (startRect.Height + startRect.Y);
                                endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                                Canvas.SetTop(item, endRectHeightGap);
                            }
                            else
                            {
                                endRectWidthGap = endRect.Width + endRect.X - (startRect.Width + startRect.X);
                                endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                                Canvas.SetLeft(item, endRectWidthGap);
                                endRectHeightGap = endRect.Y - startRect.Y;
                                endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                                Canvas.SetTop(item, endRectHeightGap);
                            }
                            break;
                        case HorizontalAlignment.Center:
                            // Top with Center ignores the angle. It subtracts the far deltas on
                            // both axes: Left 186, Top 304.
                            endRectWidthGap = endRect.Width + endRect.X - (startRect.Width + startRect.X);
                            endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                            Canvas.SetLeft(item, endRectWidthGap);
                            endRectHeightGap = endRect.Height + endRect.Y - (startRect.Height + startRect.Y);
                            endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                            Canvas.SetTop(item, endRectHeightGap);
                            break;
                        case HorizontalAlignment.Right:
                            // Above 315, the X delta that reaches SetLeft is the near one assigned
                            // on the second line, combined with the far Y delta: Left 206, Top
                            // 304. Otherwise both axes use the far edge: Left 186, Top 304.
                            if (angleValue > 315)
                            {
                                endRectWidthGap = endRect.Width + endRect.X - (startRect.Width + startRect.X);
                                endRectWidthGap = endRect.X - startRect.X;
                                endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                                Canvas.SetLeft(item, endRectWidthGap);
                                endRectHeightGap = endRect.Height + endRect.Y - (startRect.Height + startRect.Y);
                                endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                                Canvas.SetTop(item, endRectHeightGap);
                            }
                            else
                            {
                                endRectWidthGap = endRect.Width + endRect.X - (startRect.Width + startRect.X);
                                endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                                Canvas.SetLeft(item, endRectWidthGap);
                                endRectHeightGap = endRect.Height + endRect.Y - (startRect.Height + startRect.Y);
                                endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                                Canvas.SetTop(item, endRectHeightGap);
                            }
                            break;
                    }
                    break;
                case VerticalAlignment.Bottom:
                    switch (horizontalAlignment)
                    {
                        case HorizontalAlignment.Left:
                            // Above 315 this subtracts the far X and near Y deltas: Left 186, Top
                            // 294. Otherwise it subtracts the near deltas: Left 206, Top 294.
                            if (angleValue > 315)
                            {
                                endRectWidthGap = endRect.Width + endRect.X - (startRect.Width + startRect.X);
                                endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                                Canvas.SetLeft(item, endRectWidthGap);
                                endRectHeightGap = endRect.Y - startRect.Y;
                                endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                                Canvas.SetTop(item, endRectHeightGap);
                            }
                            else
                            {
                                endRectWidthGap = endRect.X - startRect.X;
                                endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                                Canvas.SetLeft(item, endRectWidthGap);
                                endRectHeightGap = endRect.Y - startRect.Y;
                                endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                                Canvas.SetTop(item, endRectHeightGap);
                            }
                            break;
                        case HorizontalAlignment.Center:
                            // Bottom with Center adds the far X delta and subtracts the near Y
                            // delta: Left 214, Top 294.
                            endRectWidthGap = endRect.Width + endRect.X - (startRect.Width + startRect.X);
                            endRectWidthGap = Canvas.GetLeft(item) + endRectWidthGap;
                            Canvas.SetLeft(item, endRectWidthGap);
                            endRectHeightGap = endRect.Y - startRect.Y;
                            endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                            Canvas.SetTop(item, endRectHeightGap);
                            break;
                        case HorizontalAlignment.Right:
                            // Above 315, the near X delta from the second assignment is what gets
                            // used, together with the near Y delta: Left 206, Top 294. Otherwise
                            // it uses near X and far Y: Left 206, Top 304.
                            if (angleValue > 315)
                            {
                                endRectWidthGap = endRect.Width + endRect.X - (startRect.Width + startRect.X);
                                endRectWidthGap = endRect.X - startRect.X;
                                endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                                Canvas.SetLeft(item, endRectWidthGap);
                                endRectHeightGap = endRect.Y - startRect.Y;
                                endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                                Canvas.SetTop(item, endRectHeightGap);
                            }
                            else
                            {
                                endRectWidthGap = endRect.X - startRect.X;
                                endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                                Canvas.SetLeft(item, endRectWidthGap);
                                endRectHeightGap = endRect.Height + endRect.Y - (startRect.Height + startRect.Y);
                                endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                                Canvas.SetTop(item, endRectHeightGap);
                            }
                            break;
                    }
                    break;
            }
            // As in the other routines, these two cases run only for vertical Center and do not
            // look at the angle.
            switch (horizontalAlignment)
            {
                case HorizontalAlignment.Left:
                    if (verticalAlignment == VerticalAlignment.Center)
                    {
                        // Center with Left subtracts the far X delta and the near Y delta: Left
                        // 186, Top 294.
                        endRectWidthGap = endRect.Width + endRect.X - (startRect.Width + startRect.X);
                        endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                        Canvas.SetLeft(item, endRectWidthGap);
                        endRectHeightGap = endRect.Y - startRect.Y;
                        endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                        Canvas.SetTop(item, endRectHeightGap);
                    }
                    break;
                case HorizontalAlignment.Right:
                    if (verticalAlignment == VerticalAlignment.Center)
                    {
                        // Center with Right subtracts the near X delta and the far Y delta: Left
                        // 206, Top 304.
                        endRectWidthGap = endRect.X - startRect.X;
                        endRectWidthGap = Canvas.GetLeft(item) - endRectWidthGap;
                        Canvas.SetLeft(item, endRectWidthGap);
                        endRectHeightGap = endRect.Height + endRect.Y - (startRect.Height + startRect.Y);
                        endRectHeightGap = Canvas.GetTop(item) - endRectHeightGap;
                        Canvas.SetTop(item, endRectHeightGap);
                    }
                    break;
            }
        }
    }
}
