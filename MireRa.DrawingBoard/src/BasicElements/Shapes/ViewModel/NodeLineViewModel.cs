/*
 * Builds WPF path geometry for a connector line between two stored endpoints in a `LineDataModel`,
 * optionally with one or two arrow heads. Constructing with a name sets `LineName` first, which
 * sets opacity and dash pattern for some names. It then calls `GetShapeType`, which sets the
 * stroke colour, stores the matching draw method in the `DrawLineType` delegate, and runs it once
 * immediately. Because the delegate is public, callers can run it again after the endpoints
 * change, and it recomputes the geometry from the current model values. Arrow variants shorten the
 * line by 20 units at each arrowed end and store separate arrow geometries.
 */
using MireRa.DrawingBoard.Core;
using MireRa.DrawingBoard.Model;
using MireRa.DrawingBoard.Model.Line;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MireRa.DrawingBoard.BasicElements.Shapes.ViewModel
{
    public partial class NodeLineViewModel
    {
        /// <summary>
        /// Every draw method adds half this width to both stored coordinates. With the default of
        /// 10, a stored point (0,0) is drawn at (5,5).
        /// </summary>
        public double ThumbWidth=10;
        public double Left;
        public double Top;
        /// <summary>
        /// Holds the draw method chosen by `GetShapeType`. It is null until `GetShapeType` runs, so
        /// a parameterless construction has no delegate to invoke.
        /// </summary>
        public DrawShape DrawLineType;
        private string lineName = "";

        private LineDataModel lineModel = new LineDataModel();

        public NodeLineViewModel()
        {

        }

        /// <summary>
        /// `LineName` must run before `GetShapeType`. The first sets opacity and dashes, the second
        /// the stroke and geometry, and both write into the same `LineModel`.
        /// </summary>
        public NodeLineViewModel(string shapeName)
        {
            LineName = shapeName;
            GetShapeType(shapeName);
        }

        public DesignerItem Item
        {
            get; set;
        }

        /// <summary>
        /// Works like the shape border setter: only a changed value is acted on, and only three
        /// names alter the model. The names that `GetShapeType` accepts also include the arrow and
        /// arc kinds, which leave opacity and dashes as they were.
        /// </summary>
        public string LineName
        {
            get { return this.lineName; }
            set
            {
                if (value != this.lineName)
                {
                    this.lineName = value;
                    if (lineName == "直线")
                    {
                        LineModel.LineOpacity = 1;
                        LineModel.LineStrokeDashArray = new DoubleCollection(0);
                    }
                    if (lineName == "虚线")
                    {
                        LineModel.LineOpacity = 1;
                        LineModel.LineStrokeDashArray = new DoubleCollection() { 2, 1 };
                    }
                    if (lineName == "无")
                    {
                        // Opacity 0 hides the line but keeps its geometry and dash settings.
                        LineModel.LineOpacity = 0;
                    }
                }
            }
        }

        public LineDataModel LineModel{
            get
            {
                return lineModel;
            }
            set {
                lineModel =value;
            }
        }
        //连线类型
        public void GetShapeType(string shapeName)
        {
            switch (shapeName)
            {
                case "虚线":
                    DrawLineType = new DrawShape(DrawLine);
                    LineModel.LineStroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffcb06"));
                    break;
                case "直线":
                    DrawLineType = new DrawShape(DrawLine);
                    LineModel.LineStroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#21c0ff"));
                    break;
                case "单箭头":
                    DrawLineType = new DrawShape(DrawArrowLine);
                    LineModel.LineStroke= new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ff1100"));
                    break;
                case "双箭头":
                    DrawLineType = new DrawShape(DrawDoubleArrowLine);
                    LineModel.LineStroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ff1100"));
                    break;
                case "贝塞尔单箭头":
                    DrawLineType = new DrawShape(DrawArrowbezier);
                    LineModel.LineStroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ff1100"));
                    break;
                case "贝塞尔双箭头":
                    DrawLineType = new DrawShape(DrawDoubleArrowbezier);
                    LineModel.LineStroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ff1100"));
                    break;
                case "弧线":
                    DrawLineType = new DrawShape(DrawArc);
                    LineModel.LineStroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#007aff"));
                    break;
                default:
                    DrawLineType = new DrawShape(DoNothing);
                    break;
            }
            // The default branch assigns `DoNothing`, so the delegate is never null at this point.
            DrawLineType.Invoke();
        }

        private void DoNothing()
        {

        }

        /// <summary>
        /// Builds a cubic curve whose two control points are the corners (end X, start Y) and
        /// (start X, end Y), taken without the half-width offset. The curve ends 20 units short of
        /// the end point along the direction from the second control point, and the arrow head is
        /// built from that same pair of points.
        /// </summary>
        private void DrawArrowbezier()
        {
            Point point1 = new Point(LineModel.Point1_X + ThumbWidth / 2, LineModel.Point1_Y + ThumbWidth / 2);//起点
            Point point2 = new Point(LineModel.Point2_X + ThumbWidth / 2, LineModel.Point2_Y + ThumbWidth / 2);//终点
            Point point3 = new Point(LineModel.Point2_X, LineModel.Point1_Y);//控制点
            Point point4 = new Point(LineModel.Point1_X, LineModel.Point2_Y);//控制点
            Point point5 = GetDeletedArrowPoint(point4, point2);
            var figure = new PathFigure { StartPoint = point1 };//起点

            figure.Segments.Add(new BezierSegment(point3, point4, point5, true));//贝塞尔绘线
            var pathGeo = new PathGeometry { Figures = { figure } };
            LineModel.LineGraph = pathGeo;

            //箭头路径
            var figure1 = new StreamGeometry();
            figure1.FillRule = FillRule.EvenOdd;
            using (StreamGeometryContext ctx = figure1.Open())
            {
                InternalDrawArrowGeometry(ctx, point4, point2);
            }
            figure1.Freeze();
            LineModel.LineGraph_Arrow_1 = figure1;
        }

        private void DrawDoubleArrowbezier()
        {
            Point point1 = new Point(LineModel.Point1_X + ThumbWidth / 2, LineModel.Point1_Y + ThumbWidth / 2);//起点
            Point point2 = new Point(LineModel.Point2_X + ThumbWidth / 2, LineModel.Point2_Y + ThumbWidth / 2);//终点
            Point point3 = new Point(LineModel.Point2_X, LineModel.Point1_Y);//控制点
            Point point4 = new Point(LineModel.Point1_X, LineModel.Point2_Y);//控制点
            // Both ends are pulled back. The start moves 20 units toward the first control point
            // and the end 20 units toward the second, and each arrow is built from the matching
            // control/end pair.
            Point point5 = GetDeletedArrowPoint(point3, point1);
            Point point6 = GetDeletedArrowPoint(point4, point2);
            var figure = new PathFigure { StartPoint = point5 };//起点

            figure.Segments.Add(new BezierSegment(point3, point4, point6, true));//贝塞尔绘线
            var pathGeo = new PathGeometry { Figures = { figure } };
            LineModel.LineGraph = pathGeo;

            //箭头路径
            var figure1 = new StreamGeometry();
            figure1.FillRule = FillRule.EvenOdd;
            using (StreamGeometryContext ctx = figure1.Open())
            {
                InternalDrawArrowGeometry(ctx, point4, point2);
            }
            figure1.Freeze();
            LineModel.LineGraph_Arrow_1 = figure1;

            var figure2 = new StreamGeometry();
            figure2.FillRule = FillRule.EvenOdd;
            using (StreamGeometryContext ctx = figure2.Open())
            {
                InternalDrawArrowGeometry(ctx, point3, point1);
            }
            figure2.Freeze();
            LineModel.LineGraph_Arrow_2 = figure2;
        }

        /// <summary>
        /// Draws one clockwise small arc between the offset endpoints, using a circle whose centre
        /// lies on the horizontal line through the start point. Solving (dx − r)² + dy² = r² gives
        /// r = d² / (2·|dx|). For example, a start of (0,0) and an end of (6,8) give 100 / 6 / 2 ≈
        /// 8.33.
        /// </summary>
        private void DrawArc()//弧线
        {
            Point point1 = new Point(LineModel.Point1_X + ThumbWidth / 2, LineModel.Point1_Y + ThumbWidth / 2);//起点
            Point point2 = new Point(LineModel.Point2_X + ThumbWidth / 2, LineModel.Point2_Y + ThumbWidth / 2);//终点
            Size radius;

            var figure = new PathFigure { StartPoint = new Point(LineModel.Point1_X + ThumbWidth / 2, LineModel.Point1_Y + ThumbWidth / 2) }; //起点
            radius = new Size(0, 0);
            radius.Height = radius.Width = ((point1.Y - point2.Y) * (point1.Y - point2.Y)
                                       + (point1.X - point2.X) * (point1.X - point2.X)) / System.Math.Abs(1.0 * point1.X - point2.X) / 2;//圆角大小设置为利用勾股定理计算得到的弧半径  method1

            //绘制弧线
            figure.Segments.Add(new ArcSegment(point2, radius, 0, false, SweepDirection.Clockwise, true));
            var pathGeo = new PathGeometry { Figures = { figure } };//绘制路径
            LineModel.LineGraph = pathGeo;
        }

        /// <summary>
        /// Plain straight segment between the offset endpoints. There are no arrow geometries, so
        /// any earlier `LineGraph_Arrow_1` or `LineGraph_Arrow_2` values stay in the model.
        /// </summary>
        private void DrawLine()
        {
            Point point1 = new Point(LineModel.Point1_X + ThumbWidth / 2, LineModel.Point1_Y + ThumbWidth / 2);//起点
            Point point2 = new Point(LineModel.Point2_X + ThumbWidth / 2, LineModel.Point2_Y + ThumbWidth / 2);//终点

            var figure = new PathFigure { StartPoint = new Point(LineModel.Point1_X + ThumbWidth / 2, LineModel.Point1_Y + ThumbWidth / 2) }; //起点

            //绘制直线
            figure.Segments.Add(new LineSegment(point2, true));
            var pathGeo = new PathGeometry { Figures = { figure } };//绘制路径
            LineModel.LineGraph = pathGeo;
        }

        private void DrawArrowLine()//单箭头直线
        {
            Point point1 = new Point(LineModel.Point1_X + ThumbWidth / 2, LineModel.Point1_Y + ThumbWidth / 2);//起点
            Point point2 = new Point(LineModel.Point2_X + ThumbWidth / 2, LineModel.Point2_Y + ThumbWidth / 2);//终点
            // The line stops 20 units before the end point. The arrow is built from the full start
            // and end points.
            Point point3 = GetDeletedArrowPoint(point1, point2);
            var figure = new PathFigure { StartPoint = point1 };//起点

            figure.Segments.Add(new LineSegment(point3, true));//直线绘线
            var pathGeo = new PathGeometry { Figures = { figure } };
            LineModel.LineGraph = pathGeo;

            //箭头路径
            var figure1 = new StreamGeometry();
            pathGeo.FillRule = FillRule.EvenOdd;
            using (StreamGeometryContext ctx = figure1.Open())
            {
                InternalDrawArrowGeometry(ctx, point1, point2);
            }
            figure1.Freeze();
            LineModel.LineGraph_Arrow_1 = figure1;
        }

        private void DrawDoubleArrowLine()//双箭头直线
        {
            Point point1 = new Point(LineModel.Point1_X + ThumbWidth / 2, LineModel.Point1_Y + ThumbWidth / 2);//起点
            Point point2 = new Point(LineModel.Point2_X + ThumbWidth / 2, LineModel.Point2_Y + ThumbWidth / 2);//终点
            // Each end is pulled 20 units toward the other, and the segment runs between the two
            // shortened points.
            Point point3 = GetDeletedArrowPoint(point1, point2);
            Point point4 = GetDeletedArrowPoint(point2, point1);
            var figure = new PathFigure { StartPoint = point4 };//起点

            figure.Segments.Add(new LineSegment(point3, true));//直线绘线
            var pathGeo = new PathGeometry { Figures = { figure } };
            LineModel.LineGraph = pathGeo;

            //箭头路径
            StreamGeometry figure1 = new StreamGeometry();
            figure1.FillRule = FillRule.EvenOdd;
            using (StreamGeometryContext ctx = figure1.Open())
            {
                InternalDrawArrowGeometry(ctx, point1, point2);
            }
            figure1.Freeze();
            LineModel.LineGraph_Arrow_1 = figure1;

            StreamGeometry figure2 = new StreamGeometry();
            figure2.FillRule = FillRule.EvenOdd;
            using (StreamGeometryContext ctx = figure2.Open())
            {
                InternalDrawArrowGeometry(ctx, point2, point1);
            }
            figure2.Freeze();
            LineModel.LineGraph_Arrow_2 = figure2;
        }

        //指出线的终点
        private Point GetDeletedArrowPoint(Point point1, Point point2)
        {
            double width = Math.Sqrt((point1.X - point2.X) * (point1.X - point2.X) + (point1.Y - point2.Y) * (point1.Y - point2.Y));
            if (width != 0)
            {
                // `Point` is a struct, so these writes change only the local copy and the caller's
                // point is untouched.
                point2.X -= ((point2.X - point1.X) / width) * 20;
                point2.Y -= ((point2.Y - point1.Y) / width) * 20;
            }
            return point2;
        }

        //设置Canvas中元素的绝对位置
        public void SetPosition(double Left, double Top, DesignerItem item)
        {
            Canvas.SetLeft(item, Left);
            Canvas.SetTop(item, Top);
        }

        /// <summary>
        /// Parameterless signature shared by every draw method, which lets `GetShapeType` store any
        /// of them in `DrawLineType`.
        /// </summary>
        public delegate void DrawShape();
    }
}
