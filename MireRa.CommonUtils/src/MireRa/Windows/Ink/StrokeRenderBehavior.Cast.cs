using System.Windows.Ink;
using System.Windows.Media;

namespace MireRa.Windows.Ink
{
    public sealed partial class StrokeRenderBehavior
    {
        /// <summary>
        /// Decoded strokes (in CanvasWidth x CanvasHeight units) made fit for the scaled canvas:
        /// the parts outside the canvas rectangle are cut off, the rest is scaled by Scale.
        /// </summary>
        private StrokeCollection CastStrokeCollection(StrokeCollection source)
        {
            Matrix matrix = Matrix.Identity;
            matrix.Scale(scale, scale);
            StrokeCollection result = new StrokeCollection();
            foreach (Stroke stroke in source)
            {
                foreach (Stroke clipped in stroke.GetClipResult(clipGeometry.Rect))
                {
                    clipped.Transform(matrix, false);
                    result.Add(clipped);
                }
            }
            return result;
        }
    }
}
