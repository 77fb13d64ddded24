/*
 * Wraps the data URI converter to produce an ImageBrush with the chosen Stretch. When no
 * BitmapSource results, the converter parameter is returned instead.
 */
using System;
using System.Globalization;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Markup;
namespace MireRa.Windows.Media.Imaging
{
    /// <summary>
    /// 表示将数据流转换为 <see cref="ImageBrush"/> 对象的扩展方法。
    /// </summary>
    [MarkupExtensionReturnType(typeof(Brush))]
    public sealed class DataImageToImageBrushConverterExtension : Data.ValueConverterExtension
    {
        /// <summary>
        /// One inner converter per extension instance, reused for every conversion.
        /// </summary>
        private readonly DataImageToBitmapSourceConverterExtension converter = new DataImageToBitmapSourceConverterExtension();
        /// <summary>
        /// 获取或设置图像展开的方式。
        /// </summary>
        public Stretch Stretch { get; set; }
        /// <summary>
        /// 初始化 <see cref="DataImageToImageBrushConverterExtension"/> 类的新实例。
        /// </summary>
        public DataImageToImageBrushConverterExtension() { }
        /// <summary>
        /// 初始化 <see cref="DataImageToImageBrushConverterExtension"/> 类的新实例。
        /// </summary>
        /// <param name="stretch">图像展开的方式。</param>
        public DataImageToImageBrushConverterExtension(Stretch stretch)
        {
            // Lets markup pass the stretch positionally; without it, Stretch stays at its default,
            // Stretch.None.
            Stretch = stretch;
        }
        /// <inheritdoc/>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => converter.Convert(value, typeof(BitmapSource), parameter, culture) is BitmapSource source ? new ImageBrush(source) { Stretch = Stretch } : parameter;
    }
}
