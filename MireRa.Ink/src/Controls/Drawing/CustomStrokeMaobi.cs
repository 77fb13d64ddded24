using System.Windows.Ink;
using System.Windows.Input;
using MireRa.Ink;

namespace MireRa.Controls.Drawing
{
    /// <summary>
    /// 毛笔 stroke of MultiInkCanvas: the Chinese brush stroke with the default (black) pen; StrokeWidth sets its
    /// size.
    /// </summary>
    public class CustomStrokeMaobi : ChineseBrushStroke
    {
        public CustomStrokeMaobi(StylusPointCollection stylusPoints) : base(stylusPoints, new DrawingAttributes())
        {
        }
    }
}
