using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;

namespace MireRa.WithInnerBoard
{
    /// <summary>
    /// Screen capture of the screenshot tool.
    /// </summary>
    public class ImgeTool
    {
        private static readonly ImgeTool instance = new ImgeTool();

        public static ImgeTool GetInstanse()
        {
            return instance;
        }

        /// <summary>
        /// Copies the screen area of width by height pixels whose top left corner is at (x, y).
        /// </summary>
        public Bitmap ShotScreen(int width, int height, int x, int y)
        {
            var bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.CopyFromScreen(x, y, 0, 0, new Size(width, height));
            }
            return bitmap;
        }

        /// <summary>
        /// The bitmap as a frozen WPF image (a copy, so the bitmap may be disposed afterwards).
        /// </summary>
        public BitmapSource ToBitmapSource(Bitmap bitmap)
        {
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                return MireRa.CommonUtils.Utils.GetThumbnailImage(stream.ToArray(), 0, 0);
            }
        }
    }
}
