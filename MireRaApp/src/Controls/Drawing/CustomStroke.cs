/*
 * Renders a stroke as one of 27 preset figures instead of as freehand ink: lines, arcs, arrows,
 * rectangles, ellipses, triangles, polygons, a star and a few symbols. The constructor stores an
 * integer shape code plus fill, border and radius values. DrawCore later uses that code to pick
 * one private builder, which derives the figure from the stylus points and draws it on the
 * supplied DrawingContext. Most builders read only the first two stylus points as opposite corners
 * of a drag, so both must exist before the stroke is rendered; the hexagon builder reads six. A
 * group of public helpers computes the vertices of a regular star for the star builder.
 */
using System;
using System.Linq;
using System.Windows.Ink;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows;

namespace MireRa.Controls.Drawing
{
    /// <summary>
    /// Ink stroke whose rendering is picked by CreateFlag. It stays a Stroke, so the InkCanvas
    /// machinery (hit testing, selection, collections) keeps working on it, while the visual comes
    /// entirely from the builders below.
    /// </summary>
    public class CustomStroke : Stroke
    {
        /// <summary>
        /// Radius read only by CreateRoundLine (shape code 0); the two-argument constructor leaves
        /// it at 0, which draws a zero-radius circle.
        /// </summary>
        public double width;

        /// <summary>
        /// Pen brush for most filled shapes; the arc, hexagon and arrow builders hard-code black
        /// and ignore it.
        /// </summary>
        public Brush BorderValue = Brushes.Black;

        /// <summary>
        /// Interior brush for closed shapes; the default transparent brush leaves only the outline
        /// visible.
        /// </summary>
        public Brush FillValue = Brushes.Transparent;

        /// <summary>
        /// Shape code read by DrawCore, 0 through 26; any other value makes DrawCore draw nothing.
        /// </summary>
        public int CreateFlag;

        /// <summary>
        /// Minimal constructor: keeps the default black border, transparent fill and zero width.
        /// </summary>
        public CustomStroke(StylusPointCollection pts, int createFlag)
            : base(pts)
        {
            CreateFlag = createFlag;
            this.StylusPoints = pts;
        }
        /// <summary>
        /// Full constructor. A null fill or border leaves the matching default in place rather than
        /// storing null, so the brushes are never null at draw time.
        /// </summary>
        public CustomStroke(StylusPointCollection pts, int createFlag, Brush fill, Brush border, double mwidth)
            : base(pts)
        {
            CreateFlag = createFlag;
            if (border != null)
            {
                this.BorderValue = border;
            }
            if (fill != null)
            {
                this.FillValue = fill;
            }
            this.width = mwidth;
            this.StylusPoints = pts;
        }

        /// <summary>
        /// 是否已经选中。 此方法用于CustomStroke，但Stroke类未提供，所以使用了反射。
        /// </summary>
        public bool IsSelected
        {
            // Reads the base Stroke's non-public IsSelected property by reflection on each access
            // and unboxes the result to bool.
            get
            {

                return (bool)typeof(Stroke).GetProperty("IsSelected", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetProperty).GetValue(this, null);
            }
        }

        /// <summary>
        /// Overrides the whole rendering and never calls the base DrawCore, so the raw stylus
        /// points are never drawn as ink. Only shape code 26 uses drawingAttributes; every other
        /// builder takes its colors from this object or from hard-coded brushes.
        /// </summary>
        protected override void DrawCore(DrawingContext drawingContext, DrawingAttributes drawingAttributes)
        {
            // Each case maps one shape code to one builder. Adding a shape means adding a case
            // here and a builder method; unknown codes fall through and render nothing.
            switch (CreateFlag)
            {
                case 0:
                    CreateRoundLine(drawingContext);
                    break;
                case 1:
                    CreateArc(drawingContext);
                    break;
                case 2:
                    CreateOneArrowOfLine(drawingContext);
                    break;
                case 3:
                    CreateTwoArrowOfLine(drawingContext);
                    break;
                case 4:
                    CreateOneArrowOfbezier(drawingContext);
                    break;
                case 5:
                    CreateTwoArrowOfbezier(drawingContext);
                    break;
                case 6:
                    CreateSquare(drawingContext);
                    break;
                case 7:
                    CreateRoundedRectangle(drawingContext);
                    break;
                case 8:
                    CreateRectangle(drawingContext);
                    break;
                case 9:
                    CreateRound(drawingContext);
                    break;
                case 10:
                    CreateOval(drawingContext);
                    break;
                case 11:
                    CreateTriangle_1(drawingContext);
                    break;
                case 12:
                    CreateTriangle_2(drawingContext);
                    break;
                case 13:
                    CreateTriangle_3(drawingContext);
                    break;
                case 14:
                    CreateTriangle_5(drawingContext);
                    break;
                case 15:
                    CreateSemicircle(drawingContext);
                    break;
                case 16:
                    CreateDiamond(drawingContext);
                    break;
                case 17:
                    CreateHexagon(drawingContext);
                    break;
                case 18:
                    CreatePentagon(drawingContext);
                    break;
                case 19:
                    CreateParallelogram(drawingContext);
                    break;
                case 20:
                    CreateKeystone(drawingContext);
                    break;
                case 21:
                    CreateFive_pointedStar(drawingContext);
                    break;
                case 22:
                    CreateHollowArrow(drawingContext);
                    break;
                case 23:
                    CreateRight(drawingContext);
                    break;
                case 24:
                    CreateWrong(drawingContext);
                    break;
                case 25:
                    CreateBubble(drawingContext);
                    break;
                case 26:
                    // Plain lines take both color and thickness from the stroke's
                    // DrawingAttributes, so editing those attributes changes how this shape looks.
                    CreateLine(drawingContext, drawingAttributes);
                    break;
            }
        }

        /// <summary>
        /// Draws a solid disc of radius width centred on the first stylus point, with the border
        /// brush used for both fill and outline.
        /// </summary>
        private void CreateRoundLine(DrawingContext drawingContext)
        {

            Point centerPoint = new Point(StylusPoints[0].X, StylusPoints[0].Y);

            drawingContext.DrawEllipse(BorderValue, new Pen(BorderValue, 2), centerPoint, width, width);
        }

        /// <summary>
        /// Draws a straight segment from the first to the second stylus point. The figure is open,
        /// so although the brush is passed as fill, only the 2-point pen outline shows.
        /// </summary>
        private void CreateLine(DrawingContext drawingContext, DrawingAttributes drawingAttributes)
        {

            Point pointStylusPoints0 = new Point(StylusPoints[0].X, StylusPoints[0].Y);
            Point pointStylusPoints1 = new Point(StylusPoints[1].X, StylusPoints[1].Y);

            //进行这个操作，实现画线功能
            PathFigure figure = new PathFigure { StartPoint = pointStylusPoints0 };
            figure.Segments.Add(new LineSegment(pointStylusPoints1, true));

            PathGeometry geometry = new PathGeometry { Figures = { figure } };
            var mBrush = new SolidColorBrush(drawingAttributes.Color);
            drawingContext.DrawGeometry(mBrush, new Pen(mBrush, drawingAttributes.Width), geometry);
        }

        /// <summary>
        /// Draws a speech-bubble outline made of three elliptical arcs and a two-line tail. Every
        /// offset and both arc radii scale with the horizontal span w = second.X − first.X only.
        /// </summary>
        private void CreateBubble(DrawingContext drawingContext)
        {

            double LeftTopPointX = StylusPoints[0].X;
            double RightBottomPointX = StylusPoints[1].X;
            double LeftTopPointY = StylusPoints[0].Y;
            double RightBottomPointY = StylusPoints[1].Y;

            Point p0 = new Point(LeftTopPointX, LeftTopPointY);
            // Worked example with first point (0,0) and w = 80: p1 = (40,0), p2 = (20,10), p3 =
            // (12,16), p4 = (13.6,8); each arc uses radii 20 by 10.
            Point p1 = new Point(LeftTopPointX + (RightBottomPointX - LeftTopPointX) / 2, LeftTopPointY);
            Point p2 = new Point(LeftTopPointX + (RightBottomPointX - LeftTopPointX) / 4, LeftTopPointY + (RightBottomPointX - LeftTopPointX) / 8);
            Point p3 = new Point(LeftTopPointX + (RightBottomPointX - LeftTopPointX) * 1.5 / 10, LeftTopPointY + (RightBottomPointX - LeftTopPointX) * 2.0 / 10);
            Point p4 = new Point(LeftTopPointX + (RightBottomPointX - LeftTopPointX) * 1.7 / 10, LeftTopPointY + (RightBottomPointX - LeftTopPointX) / 10);

            // Path order: start at p0, arc clockwise to p1, arc to p2, then lines to p3 and p4
            // form the tail, and a last arc returns to p0; IsClosed seals the outline for filling.
            PathGeometry pathGeometry = new PathGeometry();
            pathGeometry.Figures = new PathFigureCollection()
            {
                new PathFigure
                {
                    IsClosed=true,
                    StartPoint=p0,
                    Segments=new PathSegmentCollection(){
                        new ArcSegment()
                        {
                            Point=p1,
                            Size=new Size(Math.Abs(RightBottomPointX-LeftTopPointX)/4,Math.Abs(RightBottomPointX-LeftTopPointX)/8),
                            RotationAngle=0,
                            IsLargeArc=false,
                            SweepDirection=SweepDirection.Clockwise,
                            IsStroked=true
                        },
                        new ArcSegment()
                        {
                            Point=p2,
                            Size=new Size(Math.Abs(RightBottomPointX-LeftTopPointX)/4,Math.Abs(RightBottomPointX-LeftTopPointX)/8),
                            RotationAngle=0,
                            IsLargeArc=false,
                            SweepDirection=SweepDirection.Clockwise,
                            IsStroked=true
                        },
                        new LineSegment(p3,true),
                        new LineSegment(p4,true),
                        new ArcSegment()
                        {
                            Point=p0,
                            Size=new Size(Math.Abs(RightBottomPointX-LeftTopPointX)/4,Math.Abs(RightBottomPointX-LeftTopPointX)/8),
                            RotationAngle=0,
                            IsLargeArc=false,
                            SweepDirection=SweepDirection.Clockwise,
                            IsStroked=true
                        }
                    }
                }

            };

            drawingContext.DrawGeometry(FillValue, new Pen(BorderValue, 2), pathGeometry);
        }

        /// <summary>
        /// Draws a twelve-vertex cross-like polygon laid out relative to the first point, with w =
        /// dx and h = dy taken from the second point. Most vertices subtract fractions of h, so
        /// when the second point is below the first the figure rises above the first point.
        /// </summary>
        private void CreateWrong(DrawingContext drawingContext)
        {

            double LeftTopPointX = StylusPoints[0].X;
            double RightBottomPointX = StylusPoints[1].X;
            double LeftTopPointY = StylusPoints[0].Y;
            double RightBottomPointY = StylusPoints[1].Y;

            // Worked example from (0,0) with w = h = 100: (0,0), (10,6.67), (30,−10), (50,10),
            // (60,0), (40,−20), (60,−40), (50,−60), (30,−30), (10,−60), (0,−40), (20,−20).
            Point[] pts = new Point[12];
            //第一个点
            pts[0] = new Point(LeftTopPointX, LeftTopPointY);
            //第二个点
            pts[1] = new Point(LeftTopPointX + (RightBottomPointX - LeftTopPointX) / 10, LeftTopPointY + (RightBottomPointY - LeftTopPointY) / 15);
            //第三个点
            pts[2] = new Point(LeftTopPointX + (RightBottomPointX - LeftTopPointX) * 3 / 10, LeftTopPointY - (RightBottomPointY - LeftTopPointY) / 10);
            //第四个点
            pts[3] = new Point(LeftTopPointX + (RightBottomPointX - LeftTopPointX) / 2, LeftTopPointY + (RightBottomPointY - LeftTopPointY) / 10);
            //第五个点
            pts[4] = new Point(LeftTopPointX + (RightBottomPointX - LeftTopPointX) * 6 / 10, LeftTopPointY);
            //第六个点
            pts[5] = new Point(LeftTopPointX + (RightBottomPointX - LeftTopPointX) * 4 / 10, LeftTopPointY - (RightBottomPointY - LeftTopPointY) * 2 / 10);
            //第七个点
            pts[6] = new Point(LeftTopPointX + (RightBottomPointX - LeftTopPointX) * 6 / 10, LeftTopPointY - (RightBottomPointY - LeftTopPointY) * 4 / 10);
            //第八个点
            pts[7] = new Point(LeftTopPointX + (RightBottomPointX - LeftTopPointX) / 2, LeftTopPointY - (RightBottomPointY - LeftTopPointY) * 6 / 10);
            //第九个点
            pts[8] = new Point(LeftTopPointX + (RightBottomPointX - LeftTopPointX) * 3 / 10, LeftTopPointY - (RightBottomPointY - LeftTopPointY) * 3 / 10);
            //第十个点
            pts[9] = new Point(LeftTopPointX + (RightBottomPointX - LeftTopPointX) / 10, LeftTopPointY - (RightBottomPointY - LeftTopPointY) * 6 / 10);
            //第十一个点
            pts[10] = new Point(LeftTopPointX, LeftTopPointY - (RightBottomPointY - LeftTopPointY) * 4 / 10);
            //第十二个点
            pts[11] = new Point(LeftTopPointX + (RightBottomPointX - LeftTopPointX) * 2 / 10, LeftTopPointY - (RightBottomPointY - LeftTopPointY) * 2 / 10);

            PathGeometry pathGeometry = new PathGeometry();
            PathSegmentCollection pathSegmentCollection = new PathSegmentCollection();
            //连接各点
            for (int i = 0; i < pts.Count(); i++)
            {
                // The loop also emits a segment to pts[0], which equals StartPoint, so the first
                // segment has zero length; IsClosed then joins the last vertex back to the start.
                pathSegmentCollection.Add(new LineSegment(pts[i], true));
            }
            PathFigure pathFigure = new PathFigure();
            pathFigure.IsClosed = true;
            pathFigure.StartPoint = pts[0];
            pathFigure.Segments = pathSegmentCollection;
            PathFigureCollection pathFigureCollection = new PathFigureCollection();
            pathFigureCollection.Add(pathFigure);
            pathGeometry.Figures = pathFigureCollection;
            drawingContext.DrawGeometry(FillValue, new Pen(BorderValue, 2), pathGeometry);
        }

        /// <summary>
        /// Draws a six-vertex check-mark polygon in the same way as CreateWrong: fixed fractions of
        /// dx and dy added to or subtracted from the first point, joined by line segments and
        /// closed.
        /// </summary>
        private void CreateRight(DrawingContext drawingContext)
        {

            double LeftTopPointX = StylusPoints[0].X;
            double RightBottomPointX = StylusPoints[1].X;
            double LeftTopPointY = StylusPoints[0].Y;
            double RightBottomPointY = StylusPoints[1].Y;

            // Worked example from (0,0) with w = h = 100: (0,0), (8.33,20), (30,−10), (70,60),
            // (80,40), (30,−40).
            Point[] pts = new Point[6];
            //第一个点
            pts[0] = new Point(LeftTopPointX, LeftTopPointY);
            //第二个点
            pts[1] = new Point(LeftTopPointX + (RightBottomPointX - LeftTopPointX) / 12, LeftTopPointY + (RightBottomPointY - LeftTopPointY) * 2 / 10);
            //第三个点
            pts[2] = new Point(LeftTopPointX + (RightBottomPointX - LeftTopPointX) * 3 / 10, LeftTopPointY - (RightBottomPointY - LeftTopPointY) / 10);
            //第四个点
            pts[3] = new Point(LeftTopPointX + (RightBottomPointX - LeftTopPointX) * 7 / 10, LeftTopPointY + (RightBottomPointY - LeftTopPointY) * 6 / 10);
            //第五个点
            pts[4] = new Point(LeftTopPointX + (RightBottomPointX - LeftTopPointX) * 8 / 10, LeftTopPointY + (RightBottomPointY - LeftTopPointY) * 4 / 10);
            //第六个点
            pts[5] = new Point(LeftTopPointX + (RightBottomPointX - LeftTopPointX) * 3 / 10, LeftTopPointY - (RightBottomPointY - LeftTopPointY) * 4 / 10);

            PathGeometry pathGeometry = new PathGeometry();
            PathSegmentCollection pathSegmentCollection = new PathSegmentCollection();
            //连接各点
            for (int i = 0; i < pts.Count(); i++)
            {
                pathSegmentCollection.Add(new LineSegment(pts[i], true));
            }
            PathFigure pathFigure = new PathFigure();
            pathFigure.IsClosed = true;
            pathFigure.StartPoint = pts[0];
            pathFigure.Segments = pathSegmentCollection;
            PathFigureCollection pathFigureCollection = new PathFigureCollection();
            pathFigureCollection.Add(pathFigure);
            pathGeometry.Figures = pathFigureCollection;
            drawingContext.DrawGeometry(FillValue, new Pen(BorderValue, 2), pathGeometry);
        }

        /// <summary>
        /// Draws a right-pointing block arrow whose tip sits at the second point's X. Shaft
        /// thickness is h/5 and the head spans from y0 + h/5 to y0 − 2h/5.
        /// </summary>
        private void CreateHollowArrow(DrawingContext drawingContext)
        {

            double LeftTopPointX = StylusPoints[0].X;
            double RightBottomPointX = StylusPoints[1].X;
            double LeftTopPointY = StylusPoints[0].Y;
            double RightBottomPointY = StylusPoints[1].Y;

            // Worked example from (0,0) with w = 90 and h = 50: (0,0), (60,0), (60,10), (90,−5),
            // (60,−20), (60,−10), (0,−10). The head starts two thirds of the way along.
            Point[] pts = new Point[7];
            //第一个点
            pts[0] = new Point(LeftTopPointX, LeftTopPointY);
            //第二个点
            pts[1] = new Point(LeftTopPointX + (RightBottomPointX - LeftTopPointX) * 2 / 3, LeftTopPointY);
            //第三个点
            pts[2] = new Point(LeftTopPointX + (RightBottomPointX - LeftTopPointX) * 2 / 3, LeftTopPointY + (RightBottomPointY - LeftTopPointY) / 5);
            //第四个点
            pts[3] = new Point(RightBottomPointX, LeftTopPointY - (RightBottomPointY - LeftTopPointY) / 10);
            //第五个点
            pts[4] = new Point(LeftTopPointX + (RightBottomPointX - LeftTopPointX) * 2 / 3, LeftTopPointY - (RightBottomPointY - LeftTopPointY) * 2 / 5);
            //第六个点
            pts[5] = new Point(LeftTopPointX + (RightBottomPointX - LeftTopPointX) * 2 / 3, LeftTopPointY - (RightBottomPointY - LeftTopPointY) / 5);
            //第七个点
            pts[6] = new Point(LeftTopPointX, LeftTopPointY - (RightBottomPointY - LeftTopPointY) / 5);

            PathGeometry pathGeometry = new PathGeometry();
            PathSegmentCollection pathSegmentCollection = new PathSegmentCollection();
            //连接各点
            for (int i = 0; i < pts.Count(); i++)
            {
                pathSegmentCollection.Add(new LineSegment(pts[i], true));
            }
            PathFigure pathFigure = new PathFigure();
            pathFigure.IsClosed = true;
            pathFigure.StartPoint = pts[0];
            pathFigure.Segments = pathSegmentCollection;
            PathFigureCollection pathFigureCollection = new PathFigureCollection();
            pathFigureCollection.Add(pathFigure);
            pathGeometry.Figures = pathFigureCollection;
            drawingContext.DrawGeometry(FillValue, new Pen(BorderValue, 2), pathGeometry);
        }

        /// <summary>
        /// Draws a five-pointed star. DrawStar supplies ten vertices alternating outer and inner,
        /// which are joined by lines and closed.
        /// </summary>
        private void CreateFive_pointedStar(DrawingContext drawingContext)
        {

            double LeftTopPointX = StylusPoints[0].X;
            double RightBottomPointX = StylusPoints[1].X;
            double LeftTopPointY = StylusPoints[0].Y;
            double RightBottomPointY = StylusPoints[1].Y;

            // The centre lies one third of the way from the first point to the second, not at
            // their midpoint.
            Point center = new Point(LeftTopPointX + (RightBottomPointX - LeftTopPointX) / 3, LeftTopPointY + (RightBottomPointY - LeftTopPointY) / 3);
            // The outer radius is the full distance between the two points; DrawStar halves it for
            // the inner vertices. Points 60 apart horizontally and 80 vertically give a radius of
            // 100 and an inner radius of 50.
            double length = Math.Sqrt(Math.Pow(RightBottomPointX - LeftTopPointX, 2) + Math.Pow(RightBottomPointY - LeftTopPointY, 2));
            Point[] pts = DrawStar(5, center, length);

            PathGeometry pathGeometry = new PathGeometry();
            PathSegmentCollection pathSegmentCollection = new PathSegmentCollection();

            //连接各点
            for (int i = 0; i < pts.Count(); i++)
            {
                pathSegmentCollection.Add(new LineSegment(pts[i], true));
            }
            PathFigure pathFigure = new PathFigure();
            pathFigure.IsClosed = true;
            pathFigure.StartPoint = pts[0];
            pathFigure.Segments = pathSegmentCollection;
            PathFigureCollection pathFigureCollection = new PathFigureCollection();
            pathFigureCollection.Add(pathFigure);
            pathGeometry.Figures = pathFigureCollection;
            drawingContext.DrawGeometry(FillValue, new Pen(BorderValue, 2), pathGeometry);

        }

        /// <summary>
        /// Polar-to-Cartesian step with the angle in radians. Because screen Y grows downward, −π/2
        /// lands directly above the centre.
        /// </summary>
        public Point GetPoint(Point ptCenter, double length, double angle)
        {
            double ptX = ptCenter.X + length * Math.Cos(angle);
            double ptY = ptCenter.Y + length * Math.Sin(angle);
            // Coordinates pass through float before becoming a Point, so they keep only single
            // precision.
            return new Point((float)ptX, (float)ptY);
        }

        /// <summary>
        /// Maps each angle to a point at the same distance from the centre, keeping the order of
        /// the angles.
        /// </summary>
        public Point[] GetPoints(Point ptCenter, double length, params double[] angles)
        {
            Point[] pts = new Point[(int)angles.Length];

            for (int i = 0; i < pts.Length; i++)
            {
                pts[i] = GetPoint(ptCenter, length, angles[i]);
            }
            return pts;
        }

        /// <summary>
        /// Produces pointed angles evenly spaced around a full turn, beginning at startAngle.
        /// pointed must be at least 1, because angles[0] is written unconditionally.
        /// </summary>
        public double[] GetAngles(double startAngle, int pointed)
        {
            double[] angles = new double[pointed];
            angles[0] = startAngle;
            for (int i = 1; i < angles.Length; i++)
            {
                // Each angle adds one step to the previous one; for pointed = 5 the step is 72°,
                // so starting at −90° gives −90°, −18°, 54°, 126°, 198°.
                angles[i] = angles[i - 1] + GetAngleLength(pointed);
            }
            return angles;
        }

        /// <summary>
        /// One full turn divided by the number of points, in radians.
        /// </summary>
        public double GetAngleLength(int pointed)
        {
            return Math.PI * 2 / pointed;

        }

        /// <summary>
        /// Builds the vertex ring of a star with pointed tips: outer points at full length and
        /// inner points at half length, offset by half a step, interleaved into an array of 2 ×
        /// pointed points.
        /// </summary>
        public Point[] DrawStar(int pointed, Point center, double length)
        {
            // Outer tips begin straight up, so the star's first point is at the top.
            double[] angles = GetAngles(-Math.PI / 2, pointed);
            // Inner vertices are shifted by π/pointed, halfway between neighbouring tips; for five
            // tips the first inner vertex is at −54°.
            double[] angles2 = GetAngles(-Math.PI / 2 + Math.PI / pointed, pointed);
            Point[] pts = GetPoints(center, length, angles);
            // Worked example with centre (0,0) and length 100: the first outer point is (0,−100)
            // and the first inner point is about (29.39,−40.45).
            Point[] pts2 = GetPoints(center, length / 2, angles2);
            Point[] final = new Point[pts.Length + pts2.Length];

            int j = 0;
            // Both source arrays hold pointed entries, so i steps by 2 and j by 1 until final is
            // full: final = outer0, inner0, outer1, inner1, and so on.
            for (int i = 0; i < final.Length; i += 2)
            {
                final[i] = pts[j];
                final[i + 1] = pts2[j];

                j++;
            }
            return final;
        }

        /// <summary>
        /// Draws a trapezoid with its top edge starting at the first point and its bottom edge on
        /// the second point's Y, wider than the top.
        /// </summary>
        private void CreateKeystone(DrawingContext drawingContext)
        {

            double LeftTopPointX = StylusPoints[0].X;
            double RightBottomPointX = StylusPoints[1].X;
            double LeftTopPointY = StylusPoints[0].Y;
            double RightBottomPointY = StylusPoints[1].Y;

            // Worked example from (0,0) with w = 90 and h = 60: p0 (0,0), p1 (60,0), p2 (90,60),
            // p3 (−30,60), so the top is 60 wide and the bottom 120.
            Point p0 = new Point(LeftTopPointX, LeftTopPointY);
            Point p1 = new Point(LeftTopPointX + (RightBottomPointX - LeftTopPointX) * 2 / 3, LeftTopPointY);
            Point p2 = new Point(LeftTopPointX + (RightBottomPointX - LeftTopPointX), RightBottomPointY);
            Point p3 = new Point(LeftTopPointX - (RightBottomPointX - LeftTopPointX) / 3, RightBottomPointY);

            PathGeometry pathGeometry = new PathGeometry();
            pathGeometry.Figures = new PathFigureCollection()
            {
                new PathFigure
                {
                    IsClosed=true,
                    StartPoint=p0,
                    Segments=new PathSegmentCollection(){
                        new LineSegment(p1,true),
                        new LineSegment(p2,true),
                        new LineSegment(p3,true)

                    }
                }
            };
            drawingContext.DrawGeometry(FillValue, new Pen(BorderValue, 2), pathGeometry);
        }

        /// <summary>
        /// Draws a parallelogram whose bottom edge is the top edge shifted left by w/3.
        /// </summary>
        private void CreateParallelogram(DrawingContext drawingContext)
        {

            double LeftTopPointX = StylusPoints[0].X;
            double RightBottomPointX = StylusPoints[1].X;
            double LeftTopPointY = StylusPoints[0].Y;
            double RightBottomPointY = StylusPoints[1].Y;

            // Worked example from (0,0) with w = 90 and h = 60: p0 (0,0), p1 (60,0), p2 (30,60),
            // p3 (−30,60); both horizontal edges are 60 wide.
            Point p0 = new Point(LeftTopPointX, LeftTopPointY);
            Point p1 = new Point(LeftTopPointX + (RightBottomPointX - LeftTopPointX) * 2 / 3, LeftTopPointY);
            Point p2 = new Point(LeftTopPointX + (RightBottomPointX - LeftTopPointX) / 3, RightBottomPointY);
            Point p3 = new Point(LeftTopPointX - (RightBottomPointX - LeftTopPointX) / 3, RightBottomPointY);

            PathGeometry pathGeometry = new PathGeometry();
            pathGeometry.Figures = new PathFigureCollection()
            {
                new PathFigure
                {
                    IsClosed=true,
                    StartPoint=p0,
                    Segments=new PathSegmentCollection(){
                        new LineSegment(p1,true),
                        new LineSegment(p2,true),
                        new LineSegment(p3,true)
                    }
                }
            };
            drawingContext.DrawGeometry(FillValue, new Pen(BorderValue, 2), pathGeometry);
        }

        /// <summary>
        /// Draws a pentagon with its apex at the first point and left-right symmetry about that
        /// point's X; the second point sets the bottom edge and the width.
        /// </summary>
        private void CreatePentagon(DrawingContext drawingContext)
        {

            double LeftTopPointX = StylusPoints[0].X;
            double RightBottomPointX = StylusPoints[1].X;
            double LeftTopPointY = StylusPoints[0].Y;
            double RightBottomPointY = StylusPoints[1].Y;

            // The shoulder vertices p1 and p4 sit one third of the way down. Worked example from
            // (0,0) with w = 90 and h = 60: (0,0), (60,20), (30,60), (−30,60), (−60,20).
            Point p0 = new Point(LeftTopPointX, LeftTopPointY);
            Point p1 = new Point(LeftTopPointX + (RightBottomPointX - LeftTopPointX) * 2 / 3, LeftTopPointY - (LeftTopPointY - RightBottomPointY) / 3);
            Point p2 = new Point(LeftTopPointX + (RightBottomPointX - LeftTopPointX) / 3, RightBottomPointY);
            Point p3 = new Point(LeftTopPointX - (RightBottomPointX - LeftTopPointX) / 3, RightBottomPointY);
            Point p4 = new Point(LeftTopPointX - (RightBottomPointX - LeftTopPointX) * 2 / 3, LeftTopPointY - (LeftTopPointY - RightBottomPointY) / 3);

            PathGeometry pathGeometry = new PathGeometry();
            pathGeometry.Figures = new PathFigureCollection()
            {
                new PathFigure
                {
                    IsClosed=true,
                    StartPoint=p0,
                    Segments=new PathSegmentCollection(){
                        new LineSegment(p1,true),
                        new LineSegment(p2,true),
                        new LineSegment(p3,true),
                        new LineSegment(p4,true)
                    }
                }
            };
            drawingContext.DrawGeometry(FillValue, new Pen(BorderValue, 2), pathGeometry);
        }

        /// <summary>
        /// Draws a rhombus with its top vertex at the first point. Its size comes only from the
        /// vertical distance h, so the second point's X has no effect.
        /// </summary>
        private void CreateDiamond(DrawingContext drawingContext)
        {

            Point p0 = new Point(StylusPoints[0].X, StylusPoints[0].Y);

            // The side vertices sit h/2 left and right at mid-height. Worked example with h = 80
            // from (0,0): (0,0), (40,40), (0,80), (−40,40).
            Point p1 = new Point(StylusPoints[0].X + (StylusPoints[1].Y - StylusPoints[0].Y) / 2
                                    , StylusPoints[0].Y + (StylusPoints[1].Y - StylusPoints[0].Y) / 2);
            Point p2 = new Point(StylusPoints[0].X, StylusPoints[1].Y);
            Point p3 = new Point(StylusPoints[0].X - (StylusPoints[1].Y - StylusPoints[0].Y) / 2
                                    , StylusPoints[0].Y + (StylusPoints[1].Y - StylusPoints[0].Y) / 2);

            PathGeometry pathGeometry = new PathGeometry();
            pathGeometry.Figures = new PathFigureCollection()
            {
                new PathFigure
                {
                    IsClosed=true,
                    StartPoint=p0,
                    Segments=new PathSegmentCollection(){
                        new LineSegment(p1,true),
                        new LineSegment(p2,true),
                        new LineSegment(p3,true)
                    }
                }
            };
            drawingContext.DrawGeometry(FillValue, new Pen(BorderValue, 2), pathGeometry);
        }

        /// <summary>
        /// Draws a circular arc from the first point to the second and closes it with the chord,
        /// giving a filled segment that uses the fill and border brushes.
        /// </summary>
        private void CreateSemicircle(DrawingContext drawingContext)
        {

            Point p0 = new Point((StylusPoints[0].X + StylusPoints[1].X) / 2, (StylusPoints[0].Y + StylusPoints[1].Y) / 2);
            Point p1 = new Point(StylusPoints[0].X, StylusPoints[0].Y);
            Point p2 = new Point(StylusPoints[1].X, StylusPoints[1].Y);
            Size size = new Size();

            PathFigure figure = new PathFigure();
            figure.StartPoint = new Point(StylusPoints[0].X, StylusPoints[0].Y);
            // Radius r = d² / (2·|dx|), where d is the distance between the points. Since d ≥
            // |dx|, r ≥ d/2, so the arc always fits. Two points on one horizontal line give r =
            // d/2, an exact half circle; (0,0) to (60,80) gives r = 10000/120 ≈ 83.3.
            size.Height = ((p1.Y - p2.Y) * (p1.Y - p2.Y) + (p1.X - p2.X) * (p1.X - p2.X)) / Math.Abs(p1.X - p2.X) / 2;
            size.Width = size.Height;

            figure.Segments.Add(new ArcSegment(p2, size, 0, false, SweepDirection.Clockwise, true));


            // Closing adds the straight chord back to the start, so the fill covers the region
            // between arc and chord.
            figure.IsClosed = true;
            PathGeometry geometry = new PathGeometry { Figures = { figure } };

            drawingContext.DrawGeometry(FillValue, new Pen(BorderValue, 2), geometry);

        }

        /// <summary>
        /// Draws a scalene triangle with its apex at the first point and its base on the second
        /// point's Y, running from w/3 left of the apex to the second point.
        /// </summary>
        private void CreateTriangle_5(DrawingContext drawingContext)
        {

            Point p0 = new Point(StylusPoints[0].X, StylusPoints[0].Y);

            // Worked example from (0,0) to (90,60): vertices (0,0), (−30,60), (90,60).
            Point p1 = new Point(StylusPoints[0].X - (StylusPoints[1].X - StylusPoints[0].X) / 3
                                    , StylusPoints[1].Y);
            Point p2 = new Point(StylusPoints[1].X, StylusPoints[1].Y);

            PathGeometry pathGeometry = new PathGeometry();
            pathGeometry.Figures = new PathFigureCollection()
            {
                new PathFigure
                {
                    IsClosed=true,
                    StartPoint=p0,
                    Segments=new PathSegmentCollection(){
                        new LineSegment(p1,true),
                        new LineSegment(p2,true)
                    }
                }
            };
            drawingContext.DrawGeometry(FillValue, new Pen(BorderValue, 2), pathGeometry);
        }

        /// <summary>
        /// Draws a right triangle whose right angle sits at (first.X, second.Y), with the two legs
        /// running to the two stylus points.
        /// </summary>
        private void CreateTriangle_3(DrawingContext drawingContext)
        {

            Point p0 = new Point(StylusPoints[0].X, StylusPoints[0].Y);

            // This corner shares its X with the first point and its Y with the second, which makes
            // the two legs axis-aligned.
            Point p1 = new Point(StylusPoints[0].X
                                    , StylusPoints[1].Y);
            Point p2 = new Point(StylusPoints[1].X, StylusPoints[1].Y);

            PathGeometry pathGeometry = new PathGeometry();
            pathGeometry.Figures = new PathFigureCollection()
            {
                new PathFigure
                {
                    IsClosed=true,
                    StartPoint=p0,
                    Segments=new PathSegmentCollection(){
                        new LineSegment(p1,true),
                        new LineSegment(p2,true)
                    }
                }
            };
            drawingContext.DrawGeometry(FillValue, new Pen(BorderValue, 2), pathGeometry);
        }

        /// <summary>
        /// Draws a right triangle with a vertical leg under the first point. The horizontal leg's
        /// length comes from the distance between the points, not from dx.
        /// </summary>
        private void CreateTriangle_2(DrawingContext drawingContext)
        {

            Point p0 = new Point(StylusPoints[0].X, StylusPoints[0].Y);

            Point p1 = new Point(StylusPoints[0].X, StylusPoints[1].Y);
            // half the point distance times √2 equals distance/√2. With (0,0) and (60,80), d = 100
            // and ax ≈ 70.71, giving vertices (0,0), (0,80), (70.71,80).
            double length = Math.Sqrt(Math.Pow(StylusPoints[1].X - StylusPoints[0].X, 2) + Math.Pow(StylusPoints[1].Y - StylusPoints[0].Y, 2)) / 2;
            double ax = Math.Sqrt(2) * length;
            Point p2 = new Point(StylusPoints[0].X + ax, StylusPoints[1].Y);

            PathGeometry pathGeometry = new PathGeometry();
            pathGeometry.Figures = new PathFigureCollection()
            {
                new PathFigure
                {
                    IsClosed=true,
                    StartPoint=p0,
                    Segments=new PathSegmentCollection(){
                        new LineSegment(p1,true),
                        new LineSegment(p2,true)
                    }
                }
            };
            drawingContext.DrawGeometry(FillValue, new Pen(BorderValue, 2), pathGeometry);
        }

        /// <summary>
        /// Draws an isosceles triangle centred horizontally on the midpoint of the two stylus
        /// points, with base and height both 2·ax, where ax = distance/√2.
        /// </summary>
        private void CreateTriangle_1(DrawingContext drawingContext)
        {

            Point p = new Point((StylusPoints[1].X - StylusPoints[0].X) / 2 + StylusPoints[0].X,
                                (StylusPoints[1].Y - StylusPoints[0].Y) / 2 + StylusPoints[0].Y);
            double length = Math.Sqrt(Math.Pow(StylusPoints[1].X - StylusPoints[0].X, 2) + Math.Pow(StylusPoints[1].Y - StylusPoints[0].Y, 2)) / 2;
            double ax = Math.Sqrt(2) * length;

            // Worked example with (0,0) and (60,80): midpoint (30,40), ax ≈ 70.71, so base corners
            // (−40.71,110.71) and (100.71,110.71) and apex (30,−30.71).
            Point p0 = new Point(p.X - ax, p.Y + ax);
            Point p1 = new Point(p.X + ax, p.Y + ax);
            Point p2 = new Point(p.X, p.Y - ax);

            PathGeometry pathGeometry = new PathGeometry();
            pathGeometry.Figures = new PathFigureCollection()
            {
                new PathFigure
                {
                    IsClosed=true,
                    StartPoint=p0,
                    Segments=new PathSegmentCollection(){
                        new LineSegment(p1,true),
                        new LineSegment(p2,true)
                    }
                }
            };
            drawingContext.DrawGeometry(FillValue, new Pen(BorderValue, 2), pathGeometry);
        }

        /// <summary>
        /// Draws the ellipse inscribed in the box spanned by the two points; Abs keeps the radii
        /// non-negative whichever way the drag went.
        /// </summary>
        private void CreateOval(DrawingContext drawingContext)
        {

            Point pPoint = new Point((StylusPoints[1].X + StylusPoints[0].X) / 2, (StylusPoints[1].Y + StylusPoints[0].Y) / 2);
            drawingContext.DrawEllipse(FillValue, new Pen(BorderValue, 2), pPoint,
                                        Math.Abs(StylusPoints[1].X - StylusPoints[0].X) / 2, Math.Abs(StylusPoints[1].Y - StylusPoints[0].Y) / 2);

        }

        /// <summary>
        /// Draws a circle centred at the midpoint of the two points with the distance between them
        /// as its diameter, so it passes through both points.
        /// </summary>
        private void CreateRound(DrawingContext drawingContext)
        {

            Point pPoint = new Point((StylusPoints[1].X + StylusPoints[0].X) / 2, (StylusPoints[1].Y + StylusPoints[0].Y) / 2);
            // (0,0) and (60,80) give a distance of 100, so the radius is 50.
            double lenth = Math.Sqrt(Math.Pow(StylusPoints[1].X - StylusPoints[0].X, 2) + Math.Pow(StylusPoints[1].Y - StylusPoints[0].Y, 2));
            drawingContext.DrawEllipse(FillValue, new Pen(BorderValue, 2), pPoint, lenth / 2, lenth / 2);
        }

        /// <summary>
        /// Draws an axis-aligned rectangle anchored at the first point and extending right and down
        /// whatever the drag direction.
        /// </summary>
        private void CreateRectangle(DrawingContext drawingContext)
        {

            // Width and height are half of |dx| and |dy|; (0,0) to (100,60) yields a 50 by 30
            // rectangle at (0,0).
            Rect rectangle = new Rect(StylusPoints[0].X, StylusPoints[0].Y, Math.Abs(StylusPoints[1].X - StylusPoints[0].X) / 2, Math.Abs(StylusPoints[1].Y - StylusPoints[0].Y) / 2);
            drawingContext.DrawRectangle(FillValue, new Pen(BorderValue, 2), rectangle);
        }

        /// <summary>
        /// Draws a square with side |dx|/2 anchored at the first point, with corners rounded by
        /// radius 4 on both axes.
        /// </summary>
        private void CreateRoundedRectangle(DrawingContext drawingContext)
        {

            // Both dimensions come from dx, so vertical movement of the second point does not
            // change the shape.
            Rect rectangle = new Rect(StylusPoints[0].X, StylusPoints[0].Y, Math.Abs(StylusPoints[1].X - StylusPoints[0].X) / 2, Math.Abs(StylusPoints[1].X - StylusPoints[0].X) / 2);
            drawingContext.DrawRoundedRectangle(FillValue, new Pen(BorderValue, 2), rectangle, 4, 4);
        }

        /// <summary>
        /// Same square as CreateRoundedRectangle, with sharp corners; side |dx|/2, so dragging 100
        /// across gives a 50-unit square.
        /// </summary>
        private void CreateSquare(DrawingContext drawingContext)
        {

            Rect rectangle = new Rect(StylusPoints[0].X, StylusPoints[0].Y, Math.Abs(StylusPoints[1].X - StylusPoints[0].X) / 2, Math.Abs(StylusPoints[1].X - StylusPoints[0].X) / 2);
            drawingContext.DrawRectangle(FillValue, new Pen(BorderValue, 2), rectangle);
        }

        /// <summary>
        /// Draws a cubic Bezier from the first to the second point with arrowheads at both ends,
        /// all in black with a 3.7 pen and transparent fill, so the heads appear as outlines.
        /// </summary>
        private void CreateTwoArrowOfbezier(DrawingContext drawingContext)
        {
            //转换为容易计算的Point类型
            Point ConvertStartPts = new Point(StylusPoints[0].X, StylusPoints[0].Y);

            //转换为容易计算的Point类型
            Point ConvertEndPts = new Point(StylusPoints[1].X, StylusPoints[1].Y);

            // The two control points are the remaining corners of the drag box: (second.X,
            // first.Y) and (first.X, second.Y).
            Point ConvertPt2 = new Point(StylusPoints[1].X, StylusPoints[0].Y);

            Point ConvertPt3 = new Point(StylusPoints[0].X, StylusPoints[1].Y);


            //进行这个操作，实现画线功能
            PathFigure figure = new PathFigure { StartPoint = ConvertStartPts };

            // A cubic Bezier ends tangent to the line from its last control point to its end, and
            // starts tangent to the line from its start to its first control point. That is why
            // the arrowheads below are aimed from ConvertPt3 and from ConvertPt2.
            figure.Segments.Add(new BezierSegment(ConvertPt2, ConvertPt3, ConvertEndPts, true));

            PathGeometry geometry = new PathGeometry { Figures = { figure } };

            // Each arrowhead gets its own StreamGeometry; its context must be disposed by the
            // using block before Freeze, because the geometry's content is only committed when the
            // context closes.
            StreamGeometry geometry2 = new StreamGeometry();
            geometry2.FillRule = FillRule.EvenOdd;
            using (StreamGeometryContext context = geometry2.Open())
            {
                //根据起点和终点坐标绘制箭头 和上面的一样
                InternalDrawArrowGeometry(context, ConvertPt3, ConvertEndPts);
            }
            geometry2.Freeze();
            // The second arrowhead has its tip at the start point, pointing away from the first
            // control point.
            StreamGeometry geometry3 = new StreamGeometry();
            geometry3.FillRule = FillRule.EvenOdd;
            using (StreamGeometryContext context = geometry3.Open())
            {
                //根据起点和终点坐标绘制箭头 和上面的一样
                InternalDrawArrowGeometry(context, ConvertPt2, ConvertStartPts);
            }
            geometry3.Freeze();
            GeometryGroup group = new GeometryGroup();
            group.Children.Add(geometry);
            group.Children.Add(geometry2);
            group.Children.Add(geometry3);
            // Combining the curve and both heads in one GeometryGroup lets a single DrawGeometry
            // call render them with one pen.
            drawingContext.DrawGeometry(Brushes.Transparent, new Pen(Brushes.Black, 3.7), group);
        }

        /// <summary>
        /// Same as CreateTwoArrowOfbezier with only the arrowhead at the end point.
        /// </summary>
        private void CreateOneArrowOfbezier(DrawingContext drawingContext)
        {
            //转换为容易计算的Point类型
            Point ConvertStartPts = new Point(StylusPoints[0].X, StylusPoints[0].Y);

            //转换为容易计算的Point类型
            Point ConvertEndPts = new Point(StylusPoints[1].X, StylusPoints[1].Y);

            Point ConvertPt2 = new Point(StylusPoints[1].X, StylusPoints[0].Y);

            Point ConvertPt3 = new Point(StylusPoints[0].X, StylusPoints[1].Y);


            //进行这个操作，实现画线功能
            PathFigure figure = new PathFigure { StartPoint = ConvertStartPts };

            // The control points are the other two corners of the drag box, as in the two-arrow
            // version.
            figure.Segments.Add(new BezierSegment(ConvertPt2, ConvertPt3, ConvertEndPts, true));

            PathGeometry geometry = new PathGeometry { Figures = { figure } };

            StreamGeometry geometry2 = new StreamGeometry();
            geometry2.FillRule = FillRule.EvenOdd;
            using (StreamGeometryContext context = geometry2.Open())
            {
                //根据起点和终点坐标绘制箭头 和上面的一样
                InternalDrawArrowGeometry(context, ConvertPt3, ConvertEndPts);
            }
            geometry2.Freeze();
            GeometryGroup group = new GeometryGroup();
            group.Children.Add(geometry);
            group.Children.Add(geometry2);
            // With a transparent fill and a 3.7 black pen, the arrowhead is drawn as an outline
            // only.
            drawingContext.DrawGeometry(Brushes.Transparent, new Pen(Brushes.Black, 3.7), group);
        }

        /// <summary>
        /// Draws a straight line with an arrowhead at each end; the heads use a black fill, so they
        /// appear solid.
        /// </summary>
        private void CreateTwoArrowOfLine(DrawingContext drawingContext)
        {
            //转换为容易计算的Point类型
            Point ConvertStartPts = new Point(StylusPoints[0].X, StylusPoints[0].Y);

            //转换为容易计算的Point类型
            Point ConvertEndPts = new Point(StylusPoints[1].X, StylusPoints[1].Y);

            //进行这个操作，实现画线功能
            PathFigure figure = new PathFigure { StartPoint = ConvertStartPts };

            // Each InternalDrawArrowGeometry call puts its tip on its second argument, so swapping
            // the arguments below turns the head toward the other end.
            figure.Segments.Add(new LineSegment(ConvertEndPts, true));

            PathGeometry geometry = new PathGeometry { Figures = { figure } };

            // The first head points at the end point, aimed along the direction coming from the
            // start point.
            StreamGeometry geometry2 = new StreamGeometry();
            geometry2.FillRule = FillRule.EvenOdd;
            using (StreamGeometryContext context = geometry2.Open())
            {
                //根据起点和终点坐标绘制箭头
                InternalDrawArrowGeometry(context, ConvertStartPts, ConvertEndPts);
            }
            geometry2.Freeze();
            StreamGeometry geometry3 = new StreamGeometry();
            geometry3.FillRule = FillRule.EvenOdd;
            using (StreamGeometryContext context = geometry3.Open())
            {
                //根据起点和终点坐标绘制箭头 和上面的一样
                InternalDrawArrowGeometry(context, ConvertEndPts, ConvertStartPts);
            }
            geometry3.Freeze();
            GeometryGroup group = new GeometryGroup();
            group.Children.Add(geometry);
            group.Children.Add(geometry2);
            group.Children.Add(geometry3);
            // The fill brush only affects the closed arrowhead figures; the open line figure has
            // no interior.
            drawingContext.DrawGeometry(Brushes.Black, new Pen(Brushes.Black, 2), group);
        }

        /// <summary>
        /// Single-headed version of CreateTwoArrowOfLine: the tip is at the second stylus point.
        /// </summary>
        private void CreateOneArrowOfLine(DrawingContext drawingContext)
        {
            //转换为容易计算的Point类型
            Point ConvertStartPts = new Point(StylusPoints[0].X, StylusPoints[0].Y);

            //转换为容易计算的Point类型
            Point ConvertEndPts = new Point(StylusPoints[1].X, StylusPoints[1].Y);

            //进行这个操作，实现画线功能
            PathFigure figure = new PathFigure { StartPoint = ConvertStartPts };

            // The shaft is an open figure from start to end; the arrowhead goes in a separate
            // geometry.
            figure.Segments.Add(new LineSegment(ConvertEndPts, true));

            PathGeometry geometry = new PathGeometry { Figures = { figure } };

            StreamGeometry geometry2 = new StreamGeometry();
            geometry.FillRule = FillRule.EvenOdd;
            using (StreamGeometryContext context = geometry2.Open())
            {
                //根据起点和终点坐标绘制箭头
                InternalDrawArrowGeometry(context, ConvertStartPts, ConvertEndPts);
            }
            GeometryGroup group = new GeometryGroup();
            group.Children.Add(geometry);
            group.Children.Add(geometry2);
            // Black fill and a 2-unit black pen give a solid arrowhead, as in the double-headed
            // line.
            drawingContext.DrawGeometry(Brushes.Black, new Pen(Brushes.Black, 2), group);
        }
        /// <summary>
        /// StreamGeometryContext上下文对象，封闭图形，也就是绘制封闭的图形，point1起点的坐标，point2终点的坐标。
        /// </summary>
        /// <param name="context"></param>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        private void InternalDrawArrowGeometry(StreamGeometryContext context, Point point1, Point point2)
        {
            // The head's base lies 15 units back from the tip along the line, and ArrowAngle is
            // used as a perpendicular half-width of 5 units, not as an angle.
            double ArrowLength = 15;          //箭头长度  

            double ArrowAngle = 5;            //箭头角度  

            // step is the direction from point2 back toward point1, so adding positive multiples
            // of its cosine and sine moves from the tip back along the shaft. Equal points give
            // Atan2(0,0) = 0, and the head then opens toward +X.
            double step = Math.Atan2(point1.Y - point2.Y, point1.X - point2.X);

            //setp:箭头角度
            double angle1 = Math.Sin(step);
            double angle2 = Math.Cos(step);

            //计算箭头两点坐标

            Point p3 = new Point(point2.X + (ArrowLength * angle2 - ArrowAngle * angle1), point2.Y + (ArrowLength * angle1 + ArrowAngle * angle2));

            // Worked example with point1 (0,0) and point2 (100,0): step = π, so sin = 0 and cos =
            // −1, giving p3 = (85,−5) and p4 = (85,5), a head 15 long and 10 wide.
            Point p4 = new Point(point2.X + (ArrowLength * angle2 + ArrowAngle * angle1), point2.Y - (ArrowAngle * angle2 - ArrowLength * angle1));

            //绘制箭头
            context.BeginFigure(point2, true, false);

            // The figure begins filled but not closed, so the final LineTo back to point2 is what
            // completes the triangle outline.
            context.LineTo(p3, true, true);

            context.LineTo(p4, true, true);

            context.LineTo(point2, true, true);

        }

        /// <summary>
        /// Draws an open circular arc between the two points with the same radius rule as
        /// CreateSemicircle. It ignores the fill and border fields and always uses a black 2-unit
        /// pen.
        /// </summary>
        private void CreateArc(DrawingContext drawingContext)
        {
            Point p0 = new Point((StylusPoints[0].X + StylusPoints[1].X) / 2, (StylusPoints[0].Y + StylusPoints[1].Y) / 2);
            Point p1 = new Point(StylusPoints[0].X, StylusPoints[0].Y);
            Point p2 = new Point(StylusPoints[1].X, StylusPoints[1].Y);
            Size size = new Size();

            PathFigure figure = new PathFigure();
            figure.StartPoint = new Point(StylusPoints[0].X, StylusPoints[0].Y);
            // r = d² / (2·|dx|) is never smaller than half the chord, so the arc reaches the
            // second point; (0,0) to (100,0) gives r = 50, a half circle.
            size.Height = ((p1.Y - p2.Y) * (p1.Y - p2.Y) + (p1.X - p2.X) * (p1.X - p2.X)) / Math.Abs(p1.X - p2.X) / 2;
            size.Width = size.Height;
            figure.Segments.Add(new ArcSegment(p2, size, 0, false, SweepDirection.Clockwise, true));


            PathGeometry geometry = new PathGeometry { Figures = { figure } };

            // The figure is left open, so only the curved edge is stroked, with no chord.
            drawingContext.DrawGeometry(Brushes.Transparent, new Pen(Brushes.Black, 2), geometry);
        }

        /// <summary>
        /// Draws a closed hexagon through six stylus points, so the collection must hold at least
        /// six; fewer makes the indexer throw ArgumentOutOfRangeException.
        /// </summary>
        private void CreateHexagon(DrawingContext drawingContext)
        {

            // The vertices are visited in the order 0, 2, 4, 5, 3, 1: the even-indexed points
            // going forward, then the odd-indexed points going back.
            Point p1 = new Point(StylusPoints[0].X, StylusPoints[0].Y);
            Point p2 = new Point(StylusPoints[2].X, StylusPoints[2].Y);
            Point p3 = new Point(StylusPoints[4].X, StylusPoints[4].Y);
            Point p4 = new Point(StylusPoints[5].X, StylusPoints[5].Y);
            Point p5 = new Point(StylusPoints[3].X, StylusPoints[3].Y);
            Point p6 = new Point(StylusPoints[1].X, StylusPoints[1].Y);


            PathGeometry pathGeometry = new PathGeometry();
            PathSegmentCollection pathSegmentCollection = new PathSegmentCollection();
            // The first vertex is the StartPoint, so only five segments are added; IsClosed
            // supplies the sixth edge back to point 0.
            pathSegmentCollection.Add(new LineSegment(p2, true));
            pathSegmentCollection.Add(new LineSegment(p3, true));
            pathSegmentCollection.Add(new LineSegment(p4, true));
            pathSegmentCollection.Add(new LineSegment(p5, true));
            pathSegmentCollection.Add(new LineSegment(p6, true));
            PathFigure pathFigure = new PathFigure();
            pathFigure.IsClosed = true;
            pathFigure.StartPoint = p1;
            pathFigure.Segments = pathSegmentCollection;
            PathFigureCollection pathFigureCollection = new PathFigureCollection();
            pathFigureCollection.Add(pathFigure);
            pathGeometry.Figures = pathFigureCollection;
            // Like CreateArc, the hexagon ignores FillValue and BorderValue and draws with a
            // transparent fill and a black pen.
            drawingContext.DrawGeometry(Brushes.Transparent, new Pen(Brushes.Black, 2), pathGeometry);
        }

        /// <summary>
        /// 获取左上角的一点，即x/y最小的点
        /// </summary>
        /// <returns></returns>
        private Point GetTheLeftTopPoint()
        {
            // A null collection raises ArgumentNullException before the scan.
            if (StylusPoints == null)
            {
                throw new ArgumentNullException("StylusPoints");
            }

            // The candidate starts at the largest coordinates, so the first point with a smaller X
            // or Y replaces it.
            StylusPoint theLeftTopStylusPoint = new StylusPoint(double.MaxValue, double.MaxValue);
            foreach (var pt in StylusPoints)
            {
                // A point replaces the candidate if it is smaller on either axis, not on both. For
                // points (5,1) then (1,5), (1,5) wins because 1 < 5 on X, so the result need not
                // be minimal in Y.
                if (pt.X < theLeftTopStylusPoint.X || pt.Y < theLeftTopStylusPoint.Y)
                {
                    theLeftTopStylusPoint = pt;
                    continue;
                }
            }

            return theLeftTopStylusPoint.ToPoint();
        }

        /// <summary>
        /// 获取右下角的一点
        /// </summary>
        /// <returns></returns>
        private Point GetTheRightBottomPoint()
        {
            if (StylusPoints == null)
            {
                throw new ArgumentNullException("StylusPoints");
            }

            // The candidate starts at the origin, so if every point is negative on both axes none
            // replaces it and (0,0) is returned.
            StylusPoint theRightTopStylusPoint = new StylusPoint(0, 0);
            foreach (var pt in StylusPoints)
            {
                // A point replaces the candidate if it is larger on either axis; points (9,1) then
                // (2,7) return (2,7), because 7 > 1 on Y.
                if (pt.X > theRightTopStylusPoint.X || pt.Y > theRightTopStylusPoint.Y)
                {
                    theRightTopStylusPoint = pt;
                    continue;
                }
            }

            return theRightTopStylusPoint.ToPoint();
        }
    }
}
