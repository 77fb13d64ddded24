/*
 * Converts a data URI string holding base64 image data into a decoded BitmapFrame, and returns the
 * converter parameter when the value is not such a string.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Media.Imaging;
using System.Windows.Markup;
namespace MireRa.Windows.Media.Imaging
{
    /// <summary>
    /// 表示将数据流转换为 <see cref="BitmapSource"/> 对象的扩展方法。
    /// </summary>
    [MarkupExtensionReturnType(typeof(BitmapSource))]
    public sealed class DataImageToBitmapSourceConverterExtension : Data.ValueConverterExtension
    {
        /// <summary>
        /// Captures everything after ";base64," as Data; the match may start anywhere in the
        /// string, and any image subtype is accepted.
        /// </summary>
        private static readonly Regex regex = new Regex(@"data:image/(?:.+);base64,(?<Data>.+)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        /// <summary>
        /// 初始化 <see cref="DataImageToBitmapSourceConverterExtension"/> 类的新实例。
        /// </summary>
        public DataImageToBitmapSourceConverterExtension() { }
        /// <inheritdoc/>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var match = regex.Match(value as string ?? string.Empty);
            // Invalid base64 throws FormatException from Convert.FromBase64String; the stream is
            // handed to BitmapFrame.Create and is not closed here.
            return !match.Success ? parameter : BitmapFrame.Create(new MemoryStream(System.Convert.FromBase64String(match.Groups["Data"].Value)));
        }
    }
}
