/*
 * Renders a stroke as a trail of brush-tip images instead of the default ink geometry. The
 * constructor sizes the stamp from the pen width and loads a tip bitmap chosen by pen colour.
 * DrawCore then walks the stored points and steps one unit at a time across each gap, stamping the
 * bitmap centred on each step, with wider stamps where points lie close together.
 */
using System;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MireRa.Ink
{
    public class ChineseBrushStroke : CustomStroke
    {
        private StylusPointCollection spc;
        private ImageSource brushImg = null;
        public double StrokeWidth = 10;
        public ChineseBrushStroke(StylusPointCollection stylusPoints, DrawingAttributes drawingAttributes, int type = 3) : base(stylusPoints, drawingAttributes, type)
        {
            StrokeWidth = drawingAttributes.Width / 6.0 * 10;
            spc = stylusPoints;
            // The image name is the colour's hexadecimal string, lowercased and without its
            // leading '#', so each pen colour needs a bitmap of its own.
            brushImg = new BitmapImage(new Uri(string.Format("pack://application:,,,/MireRa.Ink;component/Images/DrawPen/ChineseBrush/{0}.png", drawingAttributes.Color.ToString().ToLower().Replace("#", ""))))
            {
                CacheOption = BitmapCacheOption.OnLoad
            };
            brushImg.Freeze();
        }

        protected override void DrawCore(DrawingContext drawingContext, DrawingAttributes drawingAttributes)
        {
            Point oldPoint = new Point(double.NegativeInfinity, double.NegativeInfinity);

            // Widths below 6 are raised to 6, and that clamped case is then scaled by 0.6, giving
            // a base of 3.6 and a maximum of 9.6; otherwise the maximum is the base plus 10.
            double sWidthOld = StrokeWidth < 6 ? 6 : StrokeWidth;
            double maxWidth = sWidthOld + 10;
            if (sWidthOld == 6)
            {
                sWidthOld = sWidthOld * 0.6;
                maxWidth = maxWidth * 0.6;
            }
            Point newPoint = new Point(0, 0);
            Vector distance = new Vector();
            double distance1 = 0, distance2 = 0, sWidth = sWidthOld;
            double pscty = 0, pscta = 0, sWidth1 = 0;
            for (int i = 0; i < spc.Count - 1; i++)
            {
                newPoint = (Point)spc[i];
                distance = Point.Subtract(oldPoint, newPoint);
                distance1 = (newPoint.Y - oldPoint.Y) / distance.Length;
                distance2 = (newPoint.X - oldPoint.X) / distance.Length;

                // Shorter gaps give wider stamps: with base 10 and maximum 20, a gap of 4 gives 20
                // - 4 = 16, while any gap over 10, or the infinite first gap, keeps the base of
                // 10.
                if (maxWidth - distance.Length < sWidthOld)
                {
                    sWidth = sWidthOld;
                }
                else
                {
                    sWidth = maxWidth - Convert.ToInt32(distance.Length);
                }
                // One stamp per unit of gap length, each one unit further along, so oldPoint ends
                // near newPoint and the next gap is measured from there.
                for (double j = 0; j < distance.Length; j++)
                {
                    sWidth1 = 0;
                    pscta = 0;
                    pscty = 0;

                    if (oldPoint.X == double.NegativeInfinity || oldPoint.Y == double.NegativeInfinity || (double.PositiveInfinity == oldPoint.X) || (double.PositiveInfinity == oldPoint.Y))
                    {
                        pscty = newPoint.Y;
                        pscta = newPoint.X;
                    }
                    else
                    {
                        pscty = oldPoint.Y + distance1;
                        pscta = oldPoint.X + distance2;
                    }
                    drawingContext.DrawImage(brushImg, new Rect(pscta - sWidth / 2, pscty - sWidth / 2, sWidth, sWidth));
                    oldPoint = new Point(pscta, pscty);
                    // The first point's gap is infinite, so only one stamp is drawn for it,
                    // exactly on the point.
                    if (double.IsNegativeInfinity(distance.Length) || double.IsPositiveInfinity(distance.Length))
                    {
                        break;
                    }
                }
            }
        }
    }
}
