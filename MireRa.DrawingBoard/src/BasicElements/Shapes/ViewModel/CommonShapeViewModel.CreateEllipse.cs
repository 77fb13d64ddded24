using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace MireRa.DrawingBoard.BasicElements.Shapes.ViewModel
{
    public partial class CommonShapeViewModel
    {
        /// <summary>
        /// Ellipse around the captured points: centred on <paramref name="Center"/>, with half the
        /// points' width and height as radii. Needs two points or more.
        /// </summary>
        EllipseGeometry CreateEllipse(PointCollection hotPoints, Point Center)
        {
            if (hotPoints.Count < 2)
            {
                return null;
            }
            double radiusX = (hotPoints.Max(p => p.X) - hotPoints.Min(p => p.X)) / 2;
            double radiusY = (hotPoints.Max(p => p.Y) - hotPoints.Min(p => p.Y)) / 2;
            return new EllipseGeometry(Center, radiusX, radiusY);
        }
    }
}
