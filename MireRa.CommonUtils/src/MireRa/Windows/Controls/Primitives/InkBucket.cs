/*
 * Extends the Matlab base control with a Draw drag action that measures a span along the control's
 * Orientation axis and turns it into ink. Drag start fixes X1 and X2 at the pointer offset. Each
 * delta moves X2 and refreshes the Tip text with the span length in centimetres. Completion adds a
 * two-point stroke to the control's ink canvas, then resets X1 and X2; other actions pass to the
 * base handlers. Layout reports a child TickBar's desired size when one is found, and the
 * read-only Geometry is recomputed by coercion whenever Chamfer or Orientation changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;

namespace MireRa.Windows.Controls.Primitives
{
    public sealed class InkBucket : Matlab
    {
        /// <summary>
        /// Points the default style key at this type, so the theme style keyed on InkBucket applies
        /// rather than the base control's style.
        /// </summary>
        static InkBucket()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(InkBucket), new FrameworkPropertyMetadata(typeof(InkBucket)));
        }

        public InkBucket()
        {
        }

        /// <summary>
        /// The base measure still runs so children are measured. A TickBar found by FindChild then
        /// replaces the result with its own desired size, read after that pass; without one, the
        /// base size is returned.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            TickBar tickBar = this.FindChild<TickBar>();
            Size desiredSize = base.MeasureOverride(constraint);
            return tickBar?.DesiredSize ?? desiredSize;
        }

        /// <summary>
        /// As in measuring, the returned size is the TickBar's desired size, not arrangeBounds,
        /// whenever a TickBar is found.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            TickBar tickBar = this.FindChild<TickBar>();
            Size desiredSize = base.ArrangeOverride(arrangeBounds);
            return tickBar?.DesiredSize ?? desiredSize;
        }

        /// <summary>
        /// For Draw, the pointer position relative to this control gives the start offset: its X
        /// when horizontal, its Y when vertical.
        /// </summary>
        protected override void Thumb_DragStarted(MatlabActions action, DragStartedEventArgs e)
        {
            if (action == MatlabActions.Draw)
            {
                Point point = Mouse.GetPosition(this);
                DrawStarted(Orientation == Orientation.Horizontal ? point.X : point.Y);
            }
            else
            {
                base.Thumb_DragStarted(action, e);
            }
        }

        /// <summary>
        /// The change on the Orientation axis is passed to DrawDelta, which adds it to X1, so it is
        /// treated as a distance from the drag's start offset.
        /// </summary>
        protected override void Thumb_DragDelta(MatlabActions action, DragDeltaEventArgs e)
        {
            if (action == MatlabActions.Draw)
            {
                DrawDelta(Orientation == Orientation.Horizontal ? e.HorizontalChange : e.VerticalChange);
            }
            else
            {
                base.Thumb_DragDelta(action, e);
            }
        }

        /// <summary>
        /// Passes true when vertical, the case where X1 and X2 were taken from Y coordinates.
        /// </summary>
        protected override void Thumb_DragCompleted(MatlabActions action, DragCompletedEventArgs e)
        {
            if (action == MatlabActions.Draw)
            {
                DrawCompleted(Orientation == Orientation.Vertical);
            }
            else
            {
                base.Thumb_DragCompleted(action, e);
            }
        }

        private void DrawStarted(double offsetX)
        {
            X1 = X2 = offsetX;
        }

        /// <summary>
        /// The text uses the absolute offset converted by ToMillimeters and divided by 10, with one
        /// decimal and a literal cm suffix. For example, offsets of -40 and 40 give the same text,
        /// while X2 lands 40 before or after X1.
        /// </summary>
        private void DrawDelta(double offsetX)
        {
            X2 = X1 + offsetX;
            Tip = Math.Abs(offsetX.ToMillimeters() / 10d).ToString("0.0cm");
        }

        /// <summary>
        /// Builds both endpoints as (X1, Y) and (X2, Y) and translates them into the ink canvas's
        /// coordinates using the swap flag. It adds them as one stroke with a clone of the canvas's
        /// drawing attributes, so later changes to those attributes leave this stroke as drawn.
        /// </summary>
        private void DrawCompleted(bool swap)
        {
            IInkCanvas inkCanvas = this.InkCanvas;
            // Without a canvas, or with one that is not a UIElement, no stroke is added, yet X1
            // and X2 are still cleared below.
            if (inkCanvas != null)
            {
                UIElement inkCanvasUIElement = inkCanvas as UIElement;
                if (inkCanvasUIElement != null)
                {
                    StylusPointCollection stylusPoints = new StylusPointCollection();
                    stylusPoints.Add(this.TranslatePoint(new Point(X1, Y), inkCanvasUIElement, swap).ToStylusPoint(0.5f));
                    stylusPoints.Add(this.TranslatePoint(new Point(X2, Y), inkCanvasUIElement, swap).ToStylusPoint(0.5f));
                    inkCanvas.AddStroke(new Stroke(stylusPoints, inkCanvas.DrawingAttributes.Clone()));
                }
            }

            // Clearing through the keys returns X1 and X2 to their 0 default after every Draw,
            // whether or not a stroke was added.
            this.ClearValue(X1PropertyKey);
            this.ClearValue(X2PropertyKey);
        }

        /// <summary>
        /// X1, X2 and Y are read-only to callers and can be written only through these private
        /// keys; Y is the cross-axis coordinate shared by both stroke endpoints.
        /// </summary>
        private static readonly DependencyPropertyKey X1PropertyKey =
            DependencyProperty.RegisterReadOnly(
                "X1",
                typeof(double),
                typeof(InkBucket),
                new PropertyMetadata(0d));

        public static readonly DependencyProperty X1Property =
            X1PropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey X2PropertyKey =
            DependencyProperty.RegisterReadOnly(
                "X2",
                typeof(double),
                typeof(InkBucket),
                new PropertyMetadata(0d));

        public static readonly DependencyProperty X2Property =
            X2PropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey YPropertyKey =
            DependencyProperty.RegisterReadOnly(
                "Y",
                typeof(double),
                typeof(InkBucket),
                new PropertyMetadata(0d));

        public static readonly DependencyProperty YProperty =
            YPropertyKey.DependencyProperty;

        /// <summary>
        /// Switching Chamfer recoerces Geometry, which is non-null only while Chamfer is true.
        /// </summary>
        public static readonly DependencyProperty ChamferProperty =
            DependencyProperty.Register(
                "Chamfer",
                typeof(bool),
                typeof(InkBucket),
                new PropertyMetadata(BooleanBoxes.FalseBox, OnChamferChanged));

        /// <summary>
        /// Defaults to null, but CoerceGeometry ignores the base value, so whatever is set,
        /// Geometry reflects only Chamfer and Orientation.
        /// </summary>
        private static readonly DependencyPropertyKey GeometryPropertyKey =
            DependencyProperty.RegisterReadOnly(
                "Geometry",
                typeof(Geometry),
                typeof(InkBucket),
                new PropertyMetadata(null, null, CoerceGeometry));

        public static readonly DependencyProperty GeometryProperty =
            GeometryPropertyKey.DependencyProperty;

        /// <summary>
        /// Reuses TickBar's Orientation property via AddOwner with a Horizontal default. A change
        /// remeasures, rearranges, rerenders and recoerces Geometry, and it also picks the axis
        /// that the Draw handlers read.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            TickBar.OrientationProperty.AddOwner(
                typeof(InkBucket),
                new FrameworkPropertyMetadata(
                    Orientation.Horizontal,
                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                    FrameworkPropertyMetadataOptions.AffectsArrange |
                    FrameworkPropertyMetadataOptions.AffectsRender,
                    OnOrientationChanged));

        /// <summary>
        /// This and the next two properties reuse TickBar's properties via AddOwner and only
        /// trigger a rerender on change; their defaults are 0, true and true.
        /// </summary>
        public static readonly DependencyProperty TextStartsWithProperty =
            TickBar.TextStartsWithProperty.AddOwner(
                typeof(InkBucket),
                new FrameworkPropertyMetadata(
                    0,
                    FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ShowBackgroundProperty =
            TickBar.ShowBackgroundProperty.AddOwner(
                typeof(InkBucket),
                new FrameworkPropertyMetadata(
                    BooleanBoxes.TrueBox,
                    FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ShowZeroTickProperty =
            TickBar.ShowZeroTickProperty.AddOwner(
                typeof(InkBucket),
                new FrameworkPropertyMetadata(
                    BooleanBoxes.TrueBox,
                    FrameworkPropertyMetadataOptions.AffectsRender));

        public double X1
        {
            get { return (double)GetValue(X1Property); }
            private set { SetValue(X1PropertyKey, value); }
        }

        public double X2
        {
            get { return (double)GetValue(X2Property); }
            private set { SetValue(X2PropertyKey, value); }
        }

        public double Y
        {
            get { return (double)GetValue(YProperty); }
            private set { SetValue(YPropertyKey, value); }
        }

        public bool Chamfer
        {
            get { return (bool)GetValue(ChamferProperty); }
            set { SetValue(ChamferProperty, value); }
        }

        public Geometry Geometry
        {
            get { return (Geometry)GetValue(GeometryProperty); }
            private set { SetValue(GeometryPropertyKey, value); }
        }

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public int TextStartsWith
        {
            get { return (int)GetValue(TextStartsWithProperty); }
            set { SetValue(TextStartsWithProperty, value); }
        }

        public bool ShowBackground
        {
            get { return (bool)GetValue(ShowBackgroundProperty); }
            set { SetValue(ShowBackgroundProperty, value); }
        }

        public bool ShowZeroTick
        {
            get { return (bool)GetValue(ShowZeroTickProperty); }
            set { SetValue(ShowZeroTickProperty, value); }
        }

        /// <summary>
        /// The horizontal figure starts at the origin, since default gives (0, 0). It runs along y
        /// = -10 to x = 4096, drops to y = 64, returns to x = 30 and rises to (30, 30). The
        /// vertical points are the horizontal ones with x and y swapped, listed in reverse order.
        /// Both segments are created unstroked and both figures open.
        /// </summary>
        private static object CoerceGeometry(DependencyObject d, object baseValue)
        {
            if ((bool)d.GetValue(ChamferProperty))
            {
                if ((Orientation)d.GetValue(OrientationProperty) == Orientation.Horizontal)
                {
                    return new PathGeometry(new[]
                    {
                        new PathFigure(default, new[]
                        {
                            new PolyLineSegment(new[]
                            {
                                new Point(0, -10),
                                new Point(4096, -10),
                                new Point(4096, 64),
                                new Point(30, 64),
                                new Point(30, 30)
                            }, false)
                        }, false)
                    });
                }
                else
                {
                    return new PathGeometry(new[]
                    {
                        new PathFigure(default, new[]
                        {
                            new PolyLineSegment(new[]
                            {
                                new Point(30, 30),
                                new Point(64, 30),
                                new Point(64, 4096),
                                new Point(-10, 4096),
                                new Point(-10, 0)
                            }, false)
                        }, false)
                    });
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Coercion reads both Chamfer and Orientation, so the change callbacks of each recoerce
        /// Geometry.
        /// </summary>
        private static void OnChamferChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(GeometryProperty);
        }

        private static void OnOrientationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(GeometryProperty);
        }
    }
}
