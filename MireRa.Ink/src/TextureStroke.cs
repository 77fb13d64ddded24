/*
 * Draws a stroke as a tiled bitmap texture. The constructor loads a packaged PNG chosen by texture
 * number and sizes the stroke from the attribute width. DrawCore widens the polyline of the stored
 * points into a round-capped outline, clips to it and paints the texture under the clip.
 */
using System;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using MireRa.CommonUtils;

namespace MireRa.Ink
{
    public class TextureStroke : CustomStroke
    {
        #region 属性
        private StylusPointCollection spc;
        private ImageSource brushImg;
        public double StrokeWidth = 10;
        private int TextureType = 1;
        #endregion
        #region 构造函数
        public TextureStroke(StylusPointCollection stylusPoints, DrawingAttributes drawingAttributes, int textureType = 1, int type = 5) : base(stylusPoints, drawingAttributes, type)
        {
            // E.g. an attribute width of 6 gives 6 / 6 * 10 = 10.
            this.StrokeWidth = drawingAttributes.Width / 6 * 10;
            this.spc = stylusPoints;
            this.TextureType = textureType;
            this.brushImg = new BitmapImage(new Uri(string.Format("pack://application:,,,/MireRa.Ink;component/Images/DrawPen/TextureBrush/{0}.png", this.TextureType)))
            {
                CacheOption = BitmapCacheOption.OnLoad
            };
            this.brushImg.Freeze();
        }
        #endregion
        #region 渲染
        protected override void DrawCore(DrawingContext drawingContext, DrawingAttributes drawingAttributes)
        {
            StreamGeometry streamGeometry = new StreamGeometry();
            using (StreamGeometryContext streamGeometryContext = streamGeometry.Open())
            {
                // Indexes the first point, so the collection must hold at least one.
                streamGeometryContext.BeginFigure(this.spc[0].ToPoint(), false, false);

                foreach (var item in this.spc)
                {
                    streamGeometryContext.LineTo(item.ToPoint(), true, true);
                }

                streamGeometryContext.Close();
            }
            var boundRect = streamGeometry.Bounds;
            DrawingBrush brush = new DrawingBrush(new ImageDrawing
            {
                Rect = boundRect,
                ImageSource = this.brushImg
            });

            brush.TileMode = TileMode.Tile;
            // An absolute viewport of the image's own size repeats the texture at its natural size
            // instead of stretching it over the stroke.
            brush.Viewport = new System.Windows.Rect(0, 0, this.brushImg.Width, this.brushImg.Height);
            brush.ViewportUnits = BrushMappingMode.Absolute;

            var geometry = streamGeometry.GetWidenedPathGeometry(new Pen { StartLineCap = PenLineCap.Round, EndLineCap = PenLineCap.Round, Thickness = this.StrokeWidth });

            var pen = new Pen(brush, 80);

            drawingContext.PushClip(geometry);
            // The rectangle spans only the centerline's bounds, while the outline reaches
            // StrokeWidth / 2 beyond them; the 80-wide pen paints up to 40 past each edge to cover
            // that margin.
            drawingContext.DrawRectangle(brush, pen, boundRect);
            drawingContext.Pop();
        }
        #endregion
    }
}
