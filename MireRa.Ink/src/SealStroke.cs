/*
 * Draws a stroke as repeated stamps of a seal image picked by seal type. The constructor loads the
 * image and chooses stamp positions from the points through GetSealPoints. DrawCore stamps a
 * 135-unit image centred on each chosen position that still matches a current stylus point.
 * Transform moves the chosen positions along with the stroke so that this matching keeps working.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MireRa.Ink
{
    public class SealStroke : CustomStroke
    {
        private StylusPointCollection spc;
        private ImageSource brushImg = null;
        public int StrokeWidth = 135;
        private int SealType = 1;
        public List<Point> SealPoints = new List<Point>();
        public SealStroke(StylusPointCollection stylusPoints, DrawingAttributes drawingAttributes, int sealType = 1,int type = 8) : base(stylusPoints, drawingAttributes, type)
        {
            SealType = sealType;
            spc = stylusPoints;
            brushImg = new BitmapImage(new Uri(string.Format("pack://application:,,,/MireRa.Ink;component/Images/DrawPen/SealBrush/{0}.png", SealType)))
            {
                CacheOption = BitmapCacheOption.OnLoad
            };
            brushImg.Freeze();

            // The points are computed once, from the construction-time points, and later edits
            // other than transforms do not update them.
            SealPoints = GetSealPoints(spc,StrokeWidth);
        }

        protected override void DrawCore(DrawingContext drawingContext, DrawingAttributes drawingAttributes)
        {
            // A single point gets one stamp on it, with no spacing to work out.
            if (spc?.Count <= 1)
            {
                drawingContext.DrawImage(brushImg, new Rect(spc[0].X - StrokeWidth / 2, spc[0].Y - StrokeWidth / 2, StrokeWidth, StrokeWidth));
                return;
            }
            List<Point> pts = new List<Point>();
            for (int i = 0; i < spc.Count; i++)
            {
                pts.Add((Point)spc[i]);
            }
            // Intersect compares exact coordinates, so only chosen positions still found among the
            // current points are stamped.
            foreach (Point pt in SealPoints.Intersect(pts).ToList())
            {
                drawingContext.DrawImage(brushImg, new Rect(pt.X - StrokeWidth / 2, pt.Y - StrokeWidth / 2, StrokeWidth, StrokeWidth));
            }
        }

        public override void Transform(Matrix transformMatrix, bool applyToStylusTip)
        {
            base.Transform(transformMatrix, applyToStylusTip);
            for (int i = 0; i < SealPoints.Count; i++)
            {
                // Applying the same matrix that the base class applies to the stylus points keeps
                // both sets of coordinates equal for the Intersect in DrawCore.
                SealPoints[i] = transformMatrix.Transform(SealPoints[i]);
            }
        }

        /// <summary>
        /// Keeps a point only if it differs from, and lies more than strokeWidth from, the last
        /// kept point; the first point passes because oldPoint starts at the origin. With 135,
        /// points at x = 10, 100, 200 and 300 on one line keep 10 and 200, since 100 is 90 from 10
        /// and 300 is 100 from 200.
        /// </summary>
        public List<Point> GetSealPoints(StylusPointCollection spc, int strokeWidth)
        {
            List<Point> spcs = new List<Point>();
            Point oldPoint = new Point();
            for (int i = 0; i < spc.Count; i++)
            {
                Point newPoint = (Point)spc[i];
                if (oldPoint == newPoint)
                {
                    continue;
                }
                if (!GetAbs(oldPoint, newPoint, strokeWidth))
                {
                    continue;
                }
                if (!spcs.Contains((Point)spc[i]))
                {
                    spcs.Add((Point)spc[i]);
                }
                oldPoint = newPoint;
            }
            return spcs;
        }

        /// <summary>
        /// 判断两点间距离是否大于指定距离
        /// </summary>
        bool GetAbs(Point p1, Point p2, double distance)
        {
            // The origin stands for "no previous point", so any point passes against it.
            if (p1.X == 0 && p1.Y == 0)
            {
                return true;
            }
            double isScarl = Math.Sqrt(Math.Abs(p1.X - p2.X) * Math.Abs(p1.X - p2.X) + Math.Abs(p1.Y - p2.Y) * Math.Abs(p1.Y - p2.Y));
            return isScarl > distance;
        }
    }
}
