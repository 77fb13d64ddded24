/*
 * Converts bitmaps to and from encoded bytes and computes row stride. ToArray encodes through a
 * BitmapEncoder into memory, and ToBitmapSource decodes bytes into a fully loaded frame.
 */
using System.IO;

namespace System.Windows.Media.Imaging
{
    /// <summary>包含 <see cref="BitmapSource"/> 的扩展方法。</summary>
    public static class BitmapSourceExtensions
    {
        #region Instance Members

        /// <summary>将当前 <see cref="BitmapSource"/> 对象编码为一个 <see cref="Array"/> 对象。</summary>
        /// <typeparam name="TEncoder">编码器的类型。</typeparam>
        /// <param name="source">当前 <see cref="BitmapSource"/>。</param>
        /// <param name="encoder">编码器。</param>
        /// <returns>一个包含编码数据的 <see cref="Array"/>。</returns>
        public static byte[] ToArray<TEncoder>(this BitmapSource source, TEncoder encoder = default) where TEncoder : BitmapEncoder, new()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                // A supplied encoder is used as is, and this bitmap is added to the frames it
                // already holds.
                encoder = encoder ?? new TEncoder();
                encoder.Frames.Add(BitmapFrame.Create(source));
                encoder.Save(stream);
                return stream.ToArray();
            }
        }

        /// <summary>获取当前 <see cref="BitmapSource"/> 每行所占用的字节数。</summary>
        /// <param name="source">当前 <see cref="BitmapSource"/>。</param>
        /// <returns><see cref="BitmapSource"/> 的单行所占用的字节数。</returns>
        /// <exception cref="ArgumentNullException"><paramref name="source"/> 不可以为 <c>null</c>。</exception>
        public static int GetStride(this BitmapSource source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            // Bits per row are rounded up to whole bytes, with no padding to a 4-byte boundary.
            // For example, 3 pixels at 1 bit gives (3 + 7) / 8 = 1, and 10 pixels at 24 bits gives
            // (240 + 7) / 8 = 30.
            return (source.PixelWidth * source.Format.BitsPerPixel + 7) / 8;
        }

        #endregion

        /// <summary>将原始内存快照复制到对象中。</summary>
        /// <param name="rawData">原始内存快照。</param>
        /// <param name="throwOnFailed">指示是否在加载失败时抛出异常。</param>
        /// <returns>保存了函数快照数据的对象。</returns>
        /// <exception cref="FileFormatException">无法转换数据格式。</exception>
        public static BitmapSource ToBitmapSource(this byte[] rawData, bool throwOnFailed = true)
        {
            // Null or empty input returns null, even when throwOnFailed is true.
            if (rawData == null || rawData.Length == 0)
            {
                return null;
            }
            using (MemoryStream stream = new MemoryStream(rawData))
            {
                try
                {
                    // OnLoad decodes the whole image before the using block disposes the stream.
                    // Frozen then freezes the frame when it can.
                    return BitmapFrame.Create(stream, BitmapCreateOptions.IgnoreColorProfile | BitmapCreateOptions.IgnoreImageCache, BitmapCacheOption.OnLoad).Frozen();
                }
                catch (Exception)
                {
                    // When throwOnFailed is false, any decoding exception becomes a null result.
                    if (throwOnFailed)
                    {
                        throw;
                    }
                    return null;
                }
            }
        }
    }
}
