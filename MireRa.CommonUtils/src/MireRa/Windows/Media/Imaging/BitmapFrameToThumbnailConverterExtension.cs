using System;
using System.Globalization;
using System.Windows.Media.Imaging;
namespace MireRa.Windows.Media.Imaging
{
    /// <summary>
    /// 表示将 <see cref="BitmapFrame"/> 对象转换为内部缓存图像对象的扩展方法。
    /// </summary>
    public sealed class BitmapFrameToThumbnailConverterExtension : Data.ValueConverterExtension
    {
        /// <summary>
        /// 初始化 <see cref="BitmapFrameToThumbnailConverterExtension"/> 类的新实例。
        /// </summary>
        public BitmapFrameToThumbnailConverterExtension() { }
        /// <inheritdoc/>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is BitmapFrame frame && frame.Thumbnail != null ? frame.Thumbnail : value;
    }
}
