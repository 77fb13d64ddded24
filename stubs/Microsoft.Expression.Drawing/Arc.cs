// Small replacement for the Blend SDK's Arc shape (Microsoft.Expression.Shapes.Arc): a ring segment or pie
// from StartAngle to EndAngle (degrees, 0 at the top, clockwise), ArcThickness thick in pixels or as a
// fraction of the radius (ArcThicknessUnit), filling the space it is arranged in. Written from the program's
// XAML (xmlns http://schemas.microsoft.com/expression/2010/drawing) and callers (EndAngle animation,
// RenderedGeometry used as a clip).
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Expression.Drawing.Core;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/drawing", "Microsoft.Expression.Shapes")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/drawing", "Microsoft.Expression.Media")]

namespace Microsoft.Expression.Media
{
    public enum UnitType
    {
        Pixel,
        Percent
    }
}

namespace Microsoft.Expression.Shapes
{
    using Microsoft.Expression.Media;

    public sealed class Arc : Shape
    {
        private const FrameworkPropertyMetadataOptions Affects =
            FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange |
            FrameworkPropertyMetadataOptions.AffectsRender;

        public static readonly DependencyProperty StartAngleProperty = DependencyProperty.Register(
            "StartAngle", typeof(double), typeof(Arc), new FrameworkPropertyMetadata(0d, Affects));

        public static readonly DependencyProperty EndAngleProperty = DependencyProperty.Register(
            "EndAngle", typeof(double), typeof(Arc), new FrameworkPropertyMetadata(90d, Affects));

        public static readonly DependencyProperty ArcThicknessProperty = DependencyProperty.Register(
            "ArcThickness", typeof(double), typeof(Arc), new FrameworkPropertyMetadata(0d, Affects));

        public static readonly DependencyProperty ArcThicknessUnitProperty = DependencyProperty.Register(
            "ArcThicknessUnit", typeof(UnitType), typeof(Arc), new FrameworkPropertyMetadata(UnitType.Pixel, Affects));

        private Size arrangedSize;

        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }

        public double EndAngle
        {
            get { return (double)GetValue(EndAngleProperty); }
            set { SetValue(EndAngleProperty, value); }
        }

        public double ArcThickness
        {
            get { return (double)GetValue(ArcThicknessProperty); }
            set { SetValue(ArcThicknessProperty, value); }
        }

        public UnitType ArcThicknessUnit
        {
            get { return (UnitType)GetValue(ArcThicknessUnitProperty); }
            set { SetValue(ArcThicknessUnitProperty, value); }
        }

        // The arc takes the size it is given; it asks for none of its own.
        protected override Size MeasureOverride(Size constraint)
        {
            return new Size(0, 0);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            arrangedSize = finalSize;
            return base.ArrangeOverride(finalSize);
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                double inset = Stroke == null ? 0 : StrokeThickness / 2;
                Rect bounds = new Rect(inset, inset,
                    Math.Max(0, arrangedSize.Width - 2 * inset), Math.Max(0, arrangedSize.Height - 2 * inset));
                double radius = Math.Min(bounds.Width, bounds.Height) / 2;
                double thickness = ArcThicknessUnit == UnitType.Percent ? ArcThickness * radius : ArcThickness;
                return ArcGeometry.Create(bounds, StartAngle, EndAngle, thickness);
            }
        }
    }
}

namespace Microsoft.Expression.Drawing.Core
{
    /// <summary>Builds the ring segment (or pie, when the thickness reaches the centre) of an arc.</summary>
    public static class ArcGeometry
    {
        public static Geometry Create(Rect bounds, double startAngle, double endAngle, double thickness)
        {
            double rx = bounds.Width / 2, ry = bounds.Height / 2;
            if (rx <= 0 || ry <= 0 || startAngle == endAngle) return Geometry.Empty;
            Point c = new Point(bounds.X + rx, bounds.Y + ry);
            double irx = rx - thickness, iry = ry - thickness;
            bool pie = irx <= 0 || iry <= 0;
            double sweep = endAngle - startAngle;

            if (Math.Abs(sweep) >= 360)
            {
                var outer = new EllipseGeometry(c, rx, ry);
                if (pie) return outer;
                var ring = new GeometryGroup { FillRule = FillRule.EvenOdd };
                ring.Children.Add(outer);
                ring.Children.Add(new EllipseGeometry(c, irx, iry));
                return ring;
            }

            bool large = Math.Abs(sweep) > 180;
            var dir = sweep > 0 ? SweepDirection.Clockwise : SweepDirection.Counterclockwise;
            var back = sweep > 0 ? SweepDirection.Counterclockwise : SweepDirection.Clockwise;
            var figure = new PathFigure { StartPoint = At(c, rx, ry, startAngle), IsClosed = true, IsFilled = true };
            figure.Segments.Add(new ArcSegment(At(c, rx, ry, endAngle), new Size(rx, ry), 0, large, dir, true));
            if (pie)
            {
                figure.Segments.Add(new LineSegment(c, true));
            }
            else
            {
                figure.Segments.Add(new LineSegment(At(c, irx, iry, endAngle), true));
                figure.Segments.Add(new ArcSegment(At(c, irx, iry, startAngle), new Size(irx, iry), 0, large, back, true));
            }
            var geometry = new PathGeometry();
            geometry.Figures.Add(figure);
            return geometry;
        }

        private static Point At(Point c, double rx, double ry, double angle)
        {
            double r = angle * Math.PI / 180;
            return new Point(c.X + rx * Math.Sin(r), c.Y - ry * Math.Cos(r));
        }
    }
}
