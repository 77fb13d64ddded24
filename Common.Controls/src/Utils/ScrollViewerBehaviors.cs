/*
 * Attached properties that scroll a ScrollViewer. CurrentVerticalOffset is a settable, animatable
 * mirror of the vertical offset: every change is pushed into ScrollToVerticalOffset.
 * CaptureMouseMoveTarget turns a left-button drag into panning. Pressing on the viewer's content
 * captures the mouse on the target element, and moving the mouse shifts both offsets by the
 * pointer's travel. The capture ends on button release.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media;

namespace Common.Controls.Utils
{
    public static class ScrollViewerBehaviors
    {
        /// <summary>
        /// The scroll viewer's own VerticalOffset is read-only, so animations target this property
        /// and rely on the change callback to do the scrolling.
        /// </summary>
        public static DependencyProperty CurrentVerticalOffsetProperty = DependencyProperty.RegisterAttached(
"CurrentVerticalOffset",
typeof(double), // Type of value associated with this property
typeof(ScrollViewerBehaviors), // Class associated with this property
new PropertyMetadata(OnCurrentVerticalOffsetChanged));

        /// <summary>
        /// Expects the property to be set on a ScrollViewer; the new value goes straight to
        /// ScrollToVerticalOffset.
        /// </summary>
        private static void OnCurrentVerticalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sv = d as ScrollViewer;
            sv.ScrollToVerticalOffset((double)e.NewValue);
        }
        public static double GetCurrentVerticalOffset(DependencyObject dependencyObject)
        {
            return (double)dependencyObject.GetValue(CurrentVerticalOffsetProperty);
        }

        public static void SetCurrentVerticalOffset(DependencyObject dependencyObject, double value)
        {
            dependencyObject.SetValue(CurrentVerticalOffsetProperty, value);
        }

        public static DependencyProperty CaptureMouseMoveTargetProperty = DependencyProperty.RegisterAttached(
"CaptureMouseMoveTarget",
typeof(object), // Type of value associated with this property
typeof(ScrollViewerBehaviors), // Class associated with this property
new PropertyMetadata(OnCaptureMouseMoveTargetChanged));

        private static void OnCaptureMouseMoveTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var oldValue = e.OldValue as FrameworkElement;
            var newValue = e.NewValue as FrameworkElement;

            // Clearing the target (null or a non-FrameworkElement) wires nothing.
            if (newValue == null)
                return;

            var scrollViewer = d as ScrollViewer;

            // The wiring waits for Loaded because the viewer's visual child exists only once its
            // template has been applied.
            scrollViewer.Loaded += (ss, ee) =>
                {
                    // These locals are shared by the handlers below, one set for each Loaded run,
                    // and hold the drag state between mouse down, move and release.
                    var IsCaptureMouse = false;
                    Point StartMousePoint = new Point();
                    Point StartScrollerPostion = new Point();

                    // The first visual child of the viewer is its template root, so presses
                    // anywhere on the viewer start a drag.
                    var grid = VisualTreeHelper.GetChild(scrollViewer, 0) as UIElement;

                    // Registered with handledEventsToo false and checked again, so a press that a
                    // child control already handled, such as a button click, does not start
                    // panning.
                    grid.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(
                        (s1, e1) =>
                        {
                            if (e1.Handled) return;
                            if (newValue.CaptureMouse())
                            {
                                IsCaptureMouse = true;
                                // Both points are taken relative to the window root, so they stay
                                // comparable while the content scrolls underneath.
                                StartMousePoint = e1.GetPosition(null);
                                StartScrollerPostion = new Point(scrollViewer.HorizontalOffset, scrollViewer.VerticalOffset);
                            }

                        }),false);

                    newValue.MouseMove += (s1, e1) =>
                        {
                            if (IsCaptureMouse)
                            {
                                var p = e1.GetPosition(null);
                                // The offset moves against the pointer so the content follows it:
                                // with a start offset of 200 and a 50-pixel downward drag, the new
                                // offset is 200 - 50 = 150.
                                scrollViewer.ScrollToVerticalOffset(StartScrollerPostion.Y - (p.Y - StartMousePoint.Y));
                                scrollViewer.ScrollToHorizontalOffset(StartScrollerPostion.X - (p.X - StartMousePoint.X));

                            }
                        };
                    newValue.MouseLeftButtonUp += (s1, e1) => newValue.ReleaseMouseCapture();
                    // Resetting the flag on LostMouseCapture also ends the drag when capture is
                    // lost for any reason other than button release.
                    newValue.LostMouseCapture += (s1, e1) => IsCaptureMouse = false;
                };
        }
        public static object GetCaptureMouseMoveTarget(DependencyObject dependencyObject)
        {
            return dependencyObject.GetValue(CaptureMouseMoveTargetProperty);
        }

        public static void SetCaptureMouseMoveTarget(DependencyObject dependencyObject, object value)
        {
            dependencyObject.SetValue(CaptureMouseMoveTargetProperty, value);
        }
    }
}
