/*
 * Converts primitive values to and from big-endian byte arrays by wrapping BitConverter, which
 * uses the host's byte order. Each multi-byte GetBytes reverses the BitConverter result when the
 * host is little-endian. Each multi-byte To* reader reverses a copied slice before decoding, so
 * the two sides round-trip on any host. Bool and the hex ToString overloads pass straight through,
 * since a single byte or a hex dump in array order has no byte order to fix.
 */
using System;
using System.Text;

namespace System
{
    /// <summary>
    /// Mirrors the static BitConverter members but fixes byte order to most-significant byte first;
    /// it holds no state.
    /// </summary>
    public class BigBitConverter
    {
        /// <summary>
        /// A bool is one byte, so there is nothing to reorder.
        /// </summary>
        public static byte[] GetBytes(bool value)
        {
            return BitConverter.GetBytes(value);
        }

        /// <summary>
        /// A char is written as its two UTF-16 code-unit bytes, high byte first; for 'A' (0x0041)
        /// the result is {0x00, 0x41}.
        /// </summary>
        public static byte[] GetBytes(char value)
        {
            byte[] retBytes = null;
            retBytes = BitConverter.GetBytes(value);
            // BitConverter.GetBytes returns a fresh array, so reversing it in place affects only
            // the returned copy.
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(retBytes);
            }
            return retBytes;
        }

        public static byte[] GetBytes(short value)
        {
            byte[] retBytes = null;
            retBytes = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(retBytes);
            }
            return retBytes;
        }

        /// <summary>
        /// Worked example: 1 gives {01,00,00,00} from BitConverter on a little-endian host, which
        /// is reversed to {00,00,00,01}; on a big-endian host the first array is already in this
        /// order.
        /// </summary>
        public static byte[] GetBytes(int value)
        {
            byte[] retBytes = null;
            retBytes = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(retBytes);
            }
            return retBytes;
        }

        /// <summary>
        /// Same pattern over 8 bytes: the most significant byte of the long lands at index 0.
        /// </summary>
        public static byte[] GetBytes(long value)
        {
            byte[] retBytes = null;
            retBytes = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(retBytes);
            }
            return retBytes;
        }

        public static byte[] GetBytes(ushort value)
        {
            byte[] retBytes = null;
            retBytes = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(retBytes);
            }
            return retBytes;
        }

        public static byte[] GetBytes(uint value)
        {
            byte[] retBytes = null;
            retBytes = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(retBytes);
            }
            return retBytes;
        }

        public static byte[] GetBytes(ulong value)
        {
            byte[] retBytes = null;
            retBytes = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(retBytes);
            }
            return retBytes;
        }

        /// <summary>
        /// Floating-point values are reversed as raw IEEE 754 bytes, so the byte holding the sign
        /// and high exponent bits comes first.
        /// </summary>
        public static byte[] GetBytes(float value)
        {
            byte[] retBytes = null;
            retBytes = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(retBytes);
            }
            return retBytes;
        }

        public static byte[] GetBytes(double value)
        {
            byte[] retBytes = null;
            retBytes = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(retBytes);
            }
            return retBytes;
        }

        public static bool ToBoolean(byte[] value, int startIndex)
        {
            return BitConverter.ToBoolean(value, startIndex);
        }

        /// <summary>
        /// Reads the two bytes at startIndex as high byte then low byte.
        /// </summary>
        public static char ToChar(byte[] value, int startIndex)
        {
            char ret;
            if (BitConverter.IsLittleEndian)
            {
                // The slice is copied into a temporary array before reversing, so the caller's
                // buffer is never reordered in place; BlockCopy throws if fewer than 2 bytes
                // remain after startIndex.
                byte[] tmp = new byte[2];
                Buffer.BlockCopy(value, startIndex, tmp, 0, 2);
                Array.Reverse(tmp);
                ret = BitConverter.ToChar(tmp, 0);
            }
            else
            {
                ret = BitConverter.ToChar(value, startIndex);
            }
            return ret;
        }

        /// <summary>
        /// Inverse of GetBytes(double): the 8 bytes at startIndex are taken most significant first.
        /// </summary>
        public static double ToDouble(byte[] value, int startIndex)
        {
            double ret;
            if (BitConverter.IsLittleEndian)
            {
                byte[] tmp = new byte[8];
                Buffer.BlockCopy(value, startIndex, tmp, 0, 8);
                Array.Reverse(tmp);
                ret = BitConverter.ToDouble(tmp, 0);
            }
            else
            {
                ret = BitConverter.ToDouble(value, startIndex);
            }
            return ret;
        }

        public static short ToInt16(byte[] value, int startIndex)
        {
            short ret;
            if (BitConverter.IsLittleEndian)
            {
                byte[] tmp = new byte[2];
                Buffer.BlockCopy(value, startIndex, tmp, 0, 2);
                Array.Reverse(tmp);
                ret = BitConverter.ToInt16(tmp, 0);
            }
            else
            {
                ret = BitConverter.ToInt16(value, startIndex);
            }
            return ret;
        }

        /// <summary>
        /// Example: {00,00,01,02} at index 0 is copied, reversed to {02,01,00,00}, and decoded as
        /// 0x0102 = 258.
        /// </summary>
        public static int ToInt32(byte[] value, int startIndex)
        {
            int ret;
            if (BitConverter.IsLittleEndian)
            {
                byte[] tmp = new byte[4];
                Buffer.BlockCopy(value, startIndex, tmp, 0, 4);
                Array.Reverse(tmp);
                ret = BitConverter.ToInt32(tmp, 0);
            }
            else
            {
                ret = BitConverter.ToInt32(value, startIndex);
            }
            return ret;
        }

        /// <summary>
        /// Needs 8 bytes from startIndex; fewer makes the copy throw before any decoding.
        /// </summary>
        public static long ToInt64(byte[] value, int startIndex)
        {
            long ret;
            if (BitConverter.IsLittleEndian)
            {
                byte[] tmp = new byte[8];
                Buffer.BlockCopy(value, startIndex, tmp, 0, 8);
                Array.Reverse(tmp);
                ret = BitConverter.ToInt64(tmp, 0);
            }
            else
            {
                ret = BitConverter.ToInt64(value, startIndex);
            }
            return ret;
        }

        public static float ToSingle(byte[] value, int startIndex)
        {
            float ret;
            if (BitConverter.IsLittleEndian)
            {
                byte[] tmp = new byte[4];
                Buffer.BlockCopy(value, startIndex, tmp, 0, 4);
                Array.Reverse(tmp);
                ret = BitConverter.ToSingle(tmp, 0);
            }
            else
            {
                ret = BitConverter.ToSingle(value, startIndex);
            }
            return ret;
        }

        /// <summary>
        /// The hex ToString overloads print bytes in array order as two uppercase hex digits per
        /// byte separated by hyphens, so no reordering applies.
        /// </summary>
        public static string ToString(byte[] value, int startIndex, int length)
        {
            return BitConverter.ToString(value, startIndex, length);
        }

        public static string ToString(byte[] value)
        {
            return BitConverter.ToString(value);
        }

        public static string ToString(byte[] value, int startIndex)
        {
            return BitConverter.ToString(value, startIndex);
        }

        /// <summary>
        /// Unsigned readers follow the same copy, reverse and decode steps; the top bit of the
        /// first byte counts as magnitude, not sign.
        /// </summary>
        public static ushort ToUInt16(byte[] value, int startIndex)
        {
            ushort ret;
            if (BitConverter.IsLittleEndian)
            {
                byte[] tmp = new byte[2];
                Buffer.BlockCopy(value, startIndex, tmp, 0, 2);
                Array.Reverse(tmp);
                ret = BitConverter.ToUInt16(tmp, 0);
            }
            else
            {
                ret = BitConverter.ToUInt16(value, startIndex);
            }
            return ret;
        }

        public static uint ToUInt32(byte[] value, int startIndex)
        {
            uint ret;
            if (BitConverter.IsLittleEndian)
            {
                byte[] tmp = new byte[4];
                Buffer.BlockCopy(value, startIndex, tmp, 0, 4);
                Array.Reverse(tmp);
                ret = BitConverter.ToUInt32(tmp, 0);
            }
            else
            {
                ret = BitConverter.ToUInt32(value, startIndex);
            }
            return ret;
        }

        /// <summary>
        /// Reads back the 8 bytes written by GetBytes(ulong) in the same most-significant-first
        /// order.
        /// </summary>
        public static ulong ToUInt64(byte[] value, int startIndex)
        {
            ulong ret;
            if (BitConverter.IsLittleEndian)
            {
                byte[] tmp = new byte[8];
                Buffer.BlockCopy(value, startIndex, tmp, 0, 8);
                Array.Reverse(tmp);
                ret = BitConverter.ToUInt64(tmp, 0);
            }
            else
            {
                ret = BitConverter.ToUInt64(value, startIndex);
            }
            return ret;
        }
    }
}
