/*
 * Converts between 32-bit integers and 4-byte big-endian sequences, reversing the bytes only when
 * the host is little-endian, so the result is the same on any host.
 */
using System;
using System.Linq;
using System.Text;

namespace MireRa.Ipc
{
    public class BigBitConverter
    {
        /// <summary>
        /// 获取4字节的大端字节序列
        /// 适合 .NET 与非 .NET 平台通讯协议（非 .NET 平台通常为大端字节序列）
        /// </summary>
        public static byte[] GetBytes(int value)
        {
            byte[] bytes = null;
            bytes = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
            {
                // On a little-endian host, 1 comes out of BitConverter as 01 00 00 00 and is
                // reversed here to 00 00 00 01.
                Array.Reverse(bytes);
            }

            return bytes;
        }

        /// <summary>
        /// 转换为32位整数，此方法内部会自动判断字节序列
        /// 适合 .NET 与非 .NET 平台通讯协议（非 .NET 平台通常为大端字节序列）
        /// </summary>
        public static int ToInt32(byte[] value, int startIndex)
        {
            int result = 0;
            if (BitConverter.IsLittleEndian)
            {
                // The four bytes are copied out first, so reversing never alters the caller's
                // buffer. startIndex + 4 must lie within value.
                var valueTemp = new byte[4];
                Buffer.BlockCopy(value, startIndex, valueTemp, 0, 4);
                Array.Reverse(valueTemp);
                result = BitConverter.ToInt32(valueTemp, 0);
            }
            else
            {
                result = BitConverter.ToInt32(value, startIndex);
            }

            return result;
        }
    }
}
