/*
 * Draws a right triangle with its right angle at the top-left. The path runs from (0,0) to the
 * top-right corner and on to the bottom-left, left unclosed, and is exposed as the read-only
 * Geometry. Height is coerced from Width. Each render size change moves the two vertices in place
 * through the shared segmentPoints collection.
 */
using System.Windows;
using System.Windows.Media;

using MireRa.Windows.Controls.Primitives;


namespace MireRa.Windows.Controls
{
    public class RightTriangle : Matlab
    {
        private static readonly DependencyPropertyKey GeometryPropertyKey;

        public static readonly DependencyProperty GeometryProperty;

        public Geometry Geometry
        {
            get => (Geometry)GetValue(GeometryProperty);
            private set => SetValue(GeometryPropertyKey, value);
        }

        private readonly PointCollection segmentPoints;


        public virtual GridLength LastLength => new GridLength(2, GridUnitType.Star);


        static RightTriangle()
        {
            GeometryPropertyKey = DependencyProperty.RegisterReadOnly("Geometry", typeof(Geometry), typeof(RightTriangle), new PropertyMetadata(null));
            GeometryProperty = GeometryPropertyKey.DependencyProperty;

            DefaultStyleKeyProperty.OverrideMetadata(typeof(RightTriangle), new FrameworkPropertyMetadata(typeof(RightTriangle)));

            // A Width change re-coerces Height, so Height follows Width; both properties default
            // to NaN.
            WidthProperty.OverrideMetadata(typeof(RightTriangle), new FrameworkPropertyMetadata(double.NaN,
                FrameworkPropertyMetadataOptions.AffectsMeasure, OnWidthChanged));
            HeightProperty.OverrideMetadata(typeof(RightTriangle), new FrameworkPropertyMetadata(double.NaN,
                FrameworkPropertyMetadataOptions.AffectsMeasure, null, CoerceHeight));
        }

        public RightTriangle()
        {
            Geometry = InitializeComponent(out segmentPoints);
        }


        /// <summary>
        /// Example: a Width of 120 gives a Height of about 69.28, and a NaN Width yields NaN.
        /// </summary>
        protected virtual object CoerceHeight() => (double)GetValue(WidthProperty) * 0.5773502691896257;

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            Size newSize = sizeInfo.NewSize;

            segmentPoints[0] = new Point(newSize.Width, 0);
            segmentPoints[1] = new Point(0, newSize.Height);

            base.OnRenderSizeChanged(sizeInfo);
        }


        /// <summary>
        /// The segment starts with two placeholder points and is created with isStroked false, so a
        /// stroke does not draw its lines. Its point collection is handed out so that
        /// OnRenderSizeChanged can replace the points.
        /// </summary>
        private static Geometry InitializeComponent(out PointCollection points)
        {
            PolyLineSegment segment = new PolyLineSegment(new Point[2], false);
            points = segment.Points;

            return new PathGeometry(new PathFigure[]
            {
                new PathFigure(new Point(), new PathSegment[]
                {
                    segment
                }, false)
            });
        }

        private static object CoerceHeight(DependencyObject d, object baseValue) => ((RightTriangle)d).CoerceHeight();

        private static void OnWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => d.CoerceValue(HeightProperty);
    }
}
