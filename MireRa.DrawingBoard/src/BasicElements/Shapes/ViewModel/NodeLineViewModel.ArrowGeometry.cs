using System.Windows;
using System.Windows.Media;

namespace MireRa.DrawingBoard.BasicElements.Shapes.ViewModel
{
    public partial class NodeLineViewModel
    {
        /// <summary>
        /// Closed arrowhead with its tip on <paramref name="end"/>, pointing the way from
        /// <paramref name="start"/> to it: 20 units long (the length the shaft is cut back by) and
        /// 16 units wide.
        /// </summary>
        private static void InternalDrawArrowGeometry(StreamGeometryContext ctx, Point start, Point end)
        {
            Vector direction = end - start;
            if (direction.Length == 0)
            {
                return;
            }
            direction.Normalize();
            Vector normal = new Vector(-direction.Y, direction.X);
            Point basePoint = end - direction * 20;
            ctx.BeginFigure(end, true, true);
            ctx.LineTo(basePoint + normal * 8, true, true);
            ctx.LineTo(basePoint - normal * 8, true, true);
        }
    }
}
