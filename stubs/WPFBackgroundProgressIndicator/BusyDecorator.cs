// Small replacement for WPFBackgroundProgressIndicator's BusyDecorator: a Decorator that draws a spinning
// busy ring over its child while IsBusyIndicatorShowing is true. Dispose stops the spinning. Written from the
// program's callers (XAML x:Name'd BusyDecorator, IsBusyIndicatorShowing, Dispose).
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace Heidesoft.Components.Controls
{
    public class BusyDecorator : Decorator, IDisposable
    {
        public static readonly DependencyProperty IsBusyIndicatorShowingProperty =
            DependencyProperty.Register("IsBusyIndicatorShowing", typeof(bool), typeof(BusyDecorator),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure, OnIsBusyChanged));

        private readonly Ellipse ring;
        private readonly RotateTransform rotate = new RotateTransform();

        public BusyDecorator()
        {
            // WPFBackgroundProgressIndicator's BusyDecorator shows its indicator from a separate
            // UI thread, so the indicator keeps turning while the main thread is blocked. In this
            // stub the ring and its animation live on this element's own thread, so the ring stops
            // turning whenever that thread is busy.
            ring = new Ellipse
            {
                Width = 32,
                Height = 32,
                StrokeThickness = 4,
                Stroke = new LinearGradientBrush(Colors.DodgerBlue, Colors.Transparent, 0),
                RenderTransformOrigin = new Point(0.5, 0.5),
                RenderTransform = rotate,
                Visibility = Visibility.Collapsed
            };
            AddVisualChild(ring);
            AddLogicalChild(ring);
        }

        public bool IsBusyIndicatorShowing
        {
            get { return (bool)GetValue(IsBusyIndicatorShowingProperty); }
            set { SetValue(IsBusyIndicatorShowingProperty, value); }
        }

        private static void OnIsBusyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var decorator = (BusyDecorator)d;
            bool busy = (bool)e.NewValue;
            decorator.ring.Visibility = busy ? Visibility.Visible : Visibility.Collapsed;
            decorator.rotate.BeginAnimation(RotateTransform.AngleProperty,
                busy ? new DoubleAnimation(0, 360, TimeSpan.FromSeconds(1)) { RepeatBehavior = RepeatBehavior.Forever } : null);
        }

        protected override int VisualChildrenCount
        {
            get { return Child == null ? 1 : 2; }
        }

        protected override Visual GetVisualChild(int index)
        {
            if (Child == null || index == 1) return ring;
            return Child;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            Size size = base.MeasureOverride(constraint);
            ring.Measure(constraint);
            if (IsBusyIndicatorShowing)
            {
                size.Width = Math.Max(size.Width, ring.DesiredSize.Width);
                size.Height = Math.Max(size.Height, ring.DesiredSize.Height);
            }
            return size;
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            base.ArrangeOverride(arrangeSize);
            Size r = ring.DesiredSize;
            ring.Arrange(new Rect((arrangeSize.Width - r.Width) / 2, (arrangeSize.Height - r.Height) / 2, r.Width, r.Height));
            return arrangeSize;
        }

        public void Dispose()
        {
            IsBusyIndicatorShowing = false;
        }
    }
}
