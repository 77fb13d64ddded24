/*
 * Base stroke for the custom pens: it holds the pen type passed to its constructor, an Id that
 * starts at -1, and an overridable Dispose that does nothing here.
 */
using System.Windows.Ink;
using System.Windows.Input;

namespace MireRa.Ink
{
    public class CustomStroke : Stroke
    {
        public int PenType { get; set; }
        public int Id { get; set; } = -1;
        public CustomStroke(StylusPointCollection stylusPoints, DrawingAttributes drawingAttributes, int type = 0) : base(stylusPoints, drawingAttributes)
        {
            PenType = type;
        }

        public virtual void Dispose()
        {
        }
    }
}
