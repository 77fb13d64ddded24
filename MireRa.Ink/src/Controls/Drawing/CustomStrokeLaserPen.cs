using System.Windows.Ink;
using System.Windows.Input;
using MireRa.Ink;

namespace MireRa.Controls.Drawing
{
    /// <summary>
    /// 激光笔 stroke of MultiInkCanvas: the pulsing laser stroke; the caller sets its colour and size, and disposes
    /// it when it is replaced or erased.
    /// </summary>
    public class CustomStrokeLaserPen : LaserStroke
    {
        public CustomStrokeLaserPen(StylusPointCollection stylusPoints) : base(stylusPoints, new DrawingAttributes())
        {
        }
    }
}
