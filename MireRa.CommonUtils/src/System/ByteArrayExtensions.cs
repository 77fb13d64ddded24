/*
 * Byte-array helpers: a position-keyed XOR transform and conversions to uppercase hexadecimal or
 * Base64 text.
 */
using System.ComponentModel;
using System.Text;

namespace System
{
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public static class ByteArrayExtensions
    {
        /// <summary>
        /// 异或运算
        /// </summary>
        public static byte[] XOR(this byte[] rawData, int offset = 0)
        {
            var dataLength = rawData.Length;
            var outputData = new byte[dataLength];
            if (offset != 0)
            {
                Buffer.BlockCopy(rawData, 0, outputData, 0, offset);
            }
            // Each byte from offset on is XORed with (index + length) mod 256, while bytes before
            // offset are copied unchanged. For 4 bytes and offset 1, bytes 1 to 3 are XORed with
            // 5, 6 and 7, so running XOR again with the same offset restores the input.
            for (int i = offset; i < dataLength; ++i)
            {
                outputData[i] = (byte)(rawData[i] ^ ((i + dataLength) % 256));
            }
            return outputData;
        }

        public static string ToHexString(this byte[] rawData, string separator = null)
        {
            if (string.IsNullOrEmpty(separator))
            {
                var sb = new StringBuilder(rawData.Length * 2);
                foreach (var b in rawData)
                {
                    sb.Append(b.ToString("X2"));
                }
                return sb.ToString();
            }
            else
            {
                var sb = new StringBuilder(rawData.Length * (2 + separator.Length));
                foreach (var b in rawData)
                {
                    sb.AppendFormat("{0:X2}{1}", b, separator);
                }
                // Every byte is followed by the separator, so the last one is cut off: {0x0A,
                // 0xFF} with "-" gives "0A-FF", and Math.Max keeps an empty array at "".
                return sb.ToString(0, Math.Max(0, sb.Length - separator.Length));
            }
        }

        public static string ToBase64String(this byte[] rawData, Base64FormattingOptions options = Base64FormattingOptions.None)
        {
            return Convert.ToBase64String(rawData, options);
        }
    }
}
