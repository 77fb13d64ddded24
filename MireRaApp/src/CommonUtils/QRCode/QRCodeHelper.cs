using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media;
using QRCoder;

namespace MireRa.CommonUtils.QRCode
{
    /// <summary>
    /// QR codes shown on screen (the scan login, the pad-app download), made with QRCoder.
    /// </summary>
    public static class QRCodeHelper
    {
        /// <summary>
        /// A QR code of text, width x height pixels, with margin modules of quiet zone around it (0:
        /// none), drawn dark on light. encoding "UTF-8" forces UTF-8 text.
        /// </summary>
        public static ImageSource GenerateQRCodeEx(string text, uint width, uint height, int margin, System.Drawing.Color dark, System.Drawing.Color light, string encoding)
        {
            using (var generator = new QRCodeGenerator())
            using (var data = generator.CreateQrCode(text, QRCodeGenerator.ECCLevel.M, encoding == "UTF-8"))
            using (var code = new QRCoder.QRCode(data))
            using (var modules = code.GetGraphic(1, dark, light, false))
            using (var bitmap = new Bitmap((int)width, (int)height))
            using (var stream = new MemoryStream())
            {
                int size = modules.Width + 2 * margin;
                using (var g = Graphics.FromImage(bitmap))
                {
                    g.Clear(light);
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
                    g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;
                    float scaleX = width / (float)size, scaleY = height / (float)size;
                    g.DrawImage(modules, margin * scaleX, margin * scaleY, modules.Width * scaleX, modules.Height * scaleY);
                }
                bitmap.Save(stream, ImageFormat.Png);
                return Utils.GetThumbnailImage(stream.ToArray(), 0, 0);
            }
        }
    }
}
