using System.Windows;
using System.Windows.Input;
using System.Windows.Input.StylusPlugIns;
using System.Windows.Media;

namespace MireRa.Controls.Drawing
{
    /// <summary>
    /// Live renderer of the 毛笔 pen: while the stroke is being written each point is drawn as a round dab of
    /// StrokeWidth, thinner where the pressure is lower.
    /// </summary>
    public class CustomDynamicRenderer : DynamicRenderer
    {
        public double StrokeWidth = 10;

        protected override void OnDraw(DrawingContext drawingContext, StylusPointCollection stylusPoints, Geometry geometry, Brush fillBrush)
        {
            foreach (StylusPoint point in stylusPoints)
            {
                double radius = StrokeWidth * point.PressureFactor / 2;
                drawingContext.DrawEllipse(fillBrush, null, (Point)point, radius, radius);
            }
        }
    }
}
