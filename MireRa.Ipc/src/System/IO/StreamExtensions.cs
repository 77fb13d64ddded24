/*
 * Extension methods that read and write fixed-size integers, booleans, timestamps and
 * length-prefixed UTF-8 strings and byte arrays on any Stream, in both synchronous and Task-based
 * forms. Numbers pass through BigBitConverter, and each Read method consumes exactly the bytes its
 * matching Write produced. A reader must therefore call them in the same order, and with the same
 * prefix widths, as the writer did. The 1, 2 and 4 suffixes give the width of the length prefix. A
 * zero prefix stands for null, so empty strings and empty arrays read back as null.
 */
using System.Threading.Tasks;

namespace System.IO
{
    public static class StreamExtensions
    {
        #region Sync

        /// <summary>
        /// Loops because Stream.Read may return fewer bytes than asked. If the stream ends early
        /// the loop stops and the unread tail stays zero, so there is no exception. Example: asking
        /// for 4 bytes with 3 left returns those 3 followed by one 0.
        /// </summary>
        public static byte[] Read(this Stream stream, uint length)
        {
            byte[] buffer = new byte[length];
            int offset = 0;
            while (offset < (int)length)
            {
                int read = stream.Read(buffer, offset, (int)length - offset);
                if (read == 0) break;
                offset += read;
            }
            return buffer;
        }

        #region Int16

        /// <summary>
        /// Consumes 2 bytes, the count WriteInt16 emits. A short stream gives zero-filled bytes, as
        /// in Read.
        /// </summary>
        public static short ReadInt16(this Stream stream)
        {
            return BigBitConverter.ToInt16(stream.Read(2), 0);
        }

        public static ushort ReadUInt16(this Stream stream)
        {
            return BigBitConverter.ToUInt16(stream.Read(2), 0);
        }

        #endregion Int16

        #region Int32

        /// <summary>
        /// Consumes 4 bytes, the count WriteInt32 emits, so the two round-trip.
        /// </summary>
        public static int ReadInt32(this Stream stream)
        {
            return BigBitConverter.ToInt32(stream.Read(4), 0);
        }

        public static uint ReadUInt32(this Stream stream)
        {
            return BigBitConverter.ToUInt32(stream.Read(4), 0);
        }

        #endregion Int32

        #region Int64

        public static long ReadInt64(this Stream stream)
        {
            return BigBitConverter.ToInt64(stream.Read(8), 0);
        }

        public static ulong ReadUInt64(this Stream stream)
        {
            return BigBitConverter.ToUInt64(stream.Read(8), 0);
        }

        /// <summary>
        /// Consumes a single byte, matching the one byte WriteBoolean writes.
        /// </summary>
        public static bool ReadBoolean(this Stream stream)
        {
            return BigBitConverter.ToBoolean(stream.Read(1), 0);
        }

        /// <summary>
        /// 读取unix时间戳
        /// </summary>
        public static DateTime ReadDateTime(this Stream stream)
        {
            // Pairs with WriteDateTime, which stores dt.ToUnixMilliseconds() as an 8-byte integer.
            return stream.ReadInt64().ToDateTime();
        }

        #endregion Int64

        #region String

        public static string ReadString1(this Stream stream)
        {
            // Stream.ReadByte gives -1 at end of stream. That fails the length > 0 test and
            // returns null, as a zero prefix does, so lengths run from 1 to 255.
            int length = stream.ReadByte();
            return length > 0 ? stream.Read((uint)length).ToUTF8String() : null;
        }

        public static string ReadString2(this Stream stream)
        {
            // A 2-byte prefix allows up to 65535 bytes of text. A zero prefix returns null.
            ushort length = stream.ReadUInt16();
            return length > 0 ? stream.Read(length).ToUTF8String() : null;
        }

        public static string ReadString4(this Stream stream)
        {
            // The layout read here is the one WriteString4 writes, and ReadValue<string> reads it
            // too.
            uint length = stream.ReadUInt32();
            return length > 0 ? stream.Read(length).ToUTF8String() : null;
        }

        #endregion String

        #region Bytes

        public static byte[] ReadBytes4(this Stream stream)
        {
            uint length = stream.ReadUInt32();
            // A zero prefix returns null, not an empty array. WriteBytes4 writes 0 for both null
            // and empty input.
            return length > 0 ? stream.Read(length) : null;
        }

        #endregion Bytes

        /// <summary>
        /// Chooses a reader by typeof(T): int, short and long by size, bool as one byte, and string
        /// and byte[] with 4-byte prefixes. Any other T, including uint, ushort and DateTime,
        /// throws. Example: ReadValue&lt;int&gt;() consumes the same 4 bytes as ReadInt32.
        /// </summary>
        public static T ReadValue<T>(this Stream stream)
        {
            var type = typeof(T);

            if (type == typeof(int))
            {
                return (T)(object)stream.ReadInt32();
            }
            else if (type == typeof(short))
            {
                return (T)(object)stream.ReadInt16();
            }
            else if (type == typeof(long))
            {
                return (T)(object)stream.ReadInt64();
            }
            else if (type == typeof(string))
            {
                return (T)(object)stream.ReadString4();
            }
            else if (type == typeof(bool))
            {
                return (T)(object)stream.ReadBoolean();
            }
            else if (type == typeof(byte[]))
            {
                return (T)(object)stream.ReadBytes4();
            }

            throw new Exception("未受支持的类型(" + type + ")");
        }

        #region Int

        /// <summary>
        /// Each integer writer emits exactly the byte count its reader consumes: 2, 4 or 8.
        /// </summary>
        public static void WriteInt16(this Stream stream, Int16 s)
        {
            stream.Write(BigBitConverter.GetBytes(s), 0, 2);
        }

        public static void WriteUInt16(this Stream stream, UInt16 s)
        {
            stream.Write(BigBitConverter.GetBytes(s), 0, 2);
        }

        public static void WriteInt32(this Stream stream, Int32 i)
        {
            stream.Write(BigBitConverter.GetBytes(i), 0, 4);
        }

        public static void WriteUInt32(this Stream stream, UInt32 i)
        {
            stream.Write(BigBitConverter.GetBytes(i), 0, 4);
        }

        public static void WriteInt64(this Stream stream, Int64 l)
        {
            stream.Write(BigBitConverter.GetBytes(l), 0, 8);
        }

        public static void WriteUInt64(this Stream stream, UInt64 l)
        {
            stream.Write(BigBitConverter.GetBytes(l), 0, 8);
        }

        public static void WriteBoolean(this Stream stream, bool b)
        {
            // Writes one byte, which ReadBoolean reads back.
            stream.Write(BigBitConverter.GetBytes(b), 0, 1);
        }

        /// <summary>
        /// 写入unix时间戳
        /// </summary>
        public static void WriteDateTime(this Stream stream, DateTime dt)
        {
            // An 8-byte value, read back by ReadDateTime.
            stream.WriteInt64(dt.ToUnixMilliseconds());
        }

        #endregion Int

        #region String

        public static void WriteString1(this Stream stream, string s)
        {
            // Null writes a zero prefix, and an empty string also produces a zero prefix, so both
            // read back as null. The (byte) cast keeps only the low 8 bits of the length, so text
            // must stay within 255 UTF-8 bytes. A 300-byte string would be prefixed 44 yet written
            // in full.
            byte[] utf8Bytes = s?.ToUTF8Bytes();
            if (utf8Bytes is null)
            {
                stream.WriteByte(0);
            }
            else
            {
                stream.WriteByte((byte)utf8Bytes.Length);
                stream.Write(utf8Bytes, 0, utf8Bytes.Length);
            }
        }

        public static void WriteString2(this Stream stream, string s)
        {
            // Same layout with a 2-byte prefix. Keep text within 65535 UTF-8 bytes, since the
            // (UInt16) cast drops higher bits.
            byte[] utf8Bytes = s?.ToUTF8Bytes();
            if (utf8Bytes is null)
            {
                stream.WriteUInt16(0);
            }
            else
            {
                stream.WriteUInt16((UInt16)utf8Bytes.Length);
                stream.Write(utf8Bytes, 0, utf8Bytes.Length);
            }
        }

        public static void WriteString4(this Stream stream, string s)
        {
            // Null or empty text writes only the 4-byte zero prefix.
            byte[] utf8Bytes = s?.ToUTF8Bytes();
            if (utf8Bytes is null)
            {
                stream.WriteUInt32(0);
            }
            else
            {
                stream.WriteUInt32((UInt32)utf8Bytes.Length);
                stream.Write(utf8Bytes, 0, utf8Bytes.Length);
            }
        }

        #endregion String

        #region Bytes

        /// <summary>
        /// Writes raw bytes without a prefix, so the reader must already know the length. Null or
        /// empty input writes nothing.
        /// </summary>
        public static void WriteBytes(this Stream stream, byte[] bytes)
        {
            if (bytes is null || bytes.Length == 0)
            {
                return;
            }
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Null and empty input both write a lone 0 prefix with no payload.
        /// </summary>
        public static void WriteBytes4(this Stream stream, byte[] bytes)
        {
            if (bytes is null || bytes.Length == 0)
            {
                stream.WriteUInt32(0);
            }
            else
            {
                stream.WriteUInt32((UInt32)bytes.Length);
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        #endregion Bytes

        #endregion Sync

        #region Async

        /// <summary>
        /// Same loop as Read: it stops early at end of stream and leaves the rest zero. The token
        /// reaches every ReadAsync call.
        /// </summary>
        public static async Task<byte[]> ReadAsync(this Stream stream, uint length, System.Threading.CancellationToken token = default)
        {
            byte[] buffer = new byte[length];
            int offset = 0;
            while (offset < (int)length)
            {
                int read = await stream.ReadAsync(buffer, offset, (int)length - offset, token);
                if (read == 0) break;
                offset += read;
            }
            return buffer;
        }

        /// <summary>
        /// Unlike Stream.ReadByte this never returns -1. At end of stream the zero-filled buffer
        /// gives 0, which the string readers treat as a zero prefix.
        /// </summary>
        public static async Task<byte> ReadByteAsync(this Stream stream, System.Threading.CancellationToken token = default)
        {
            return (await stream.ReadAsync(1, token))[0];
        }

        #region Int16

        /// <summary>
        /// Awaits exactly 2 bytes, or zeros in place of any missing ones, and converts them like
        /// ReadInt16.
        /// </summary>
        public static async Task<short> ReadInt16Async(this Stream stream, System.Threading.CancellationToken token = default)
        {
            return BigBitConverter.ToInt16(await stream.ReadAsync(2, token), 0);
        }

        public static async Task<ushort> ReadUInt16Async(this Stream stream, System.Threading.CancellationToken token = default)
        {
            return BigBitConverter.ToUInt16(await stream.ReadAsync(2, token), 0);
        }

        #endregion Int16

        #region Int32

        /// <summary>
        /// Consumes 4 bytes, as WriteInt32Async and WriteInt32 both emit.
        /// </summary>
        public static async Task<int> ReadInt32Async(this Stream stream, System.Threading.CancellationToken token = default)
        {
            return BigBitConverter.ToInt32(await stream.ReadAsync(4, token), 0);
        }

        public static async Task<uint> ReadUInt32Async(this Stream stream, System.Threading.CancellationToken token = default)
        {
            return BigBitConverter.ToUInt32(await stream.ReadAsync(4, token), 0);
        }

        #endregion Int32

        #region Int64

        public static async Task<long> ReadInt64Async(this Stream stream, System.Threading.CancellationToken token = default)
        {
            return BigBitConverter.ToInt64(await stream.ReadAsync(8, token), 0);
        }

        public static async Task<ulong> ReadUInt64Async(this Stream stream, System.Threading.CancellationToken token = default)
        {
            return BigBitConverter.ToUInt64(await stream.ReadAsync(8, token), 0);
        }

        /// <summary>
        /// Consumes one byte, as written by WriteBooleanAsync.
        /// </summary>
        public static async Task<bool> ReadBooleanAsync(this Stream stream, System.Threading.CancellationToken token = default)
        {
            return BigBitConverter.ToBoolean(await stream.ReadAsync(1, token), 0);
        }

        #endregion Int64

        #region String

        public static async Task<string> ReadString1Async(this Stream stream, System.Threading.CancellationToken token = default)
        {
            // End of stream reads as length 0 here, so it returns null just as a written null
            // does.
            byte length = await stream.ReadByteAsync(token);
            return length > 0 ? (await stream.ReadAsync(length)).ToUTF8String() : null;
        }

        public static async Task<string> ReadString2Async(this Stream stream, System.Threading.CancellationToken token = default)
        {
            ushort length = await stream.ReadUInt16Async(token);
            return length > 0 ? (await stream.ReadAsync(length)).ToUTF8String() : null;
        }

        public static async Task<string> ReadString4Async(this Stream stream, System.Threading.CancellationToken token = default)
        {
            uint length = await stream.ReadUInt32Async(token);
            return length > 0 ? (await stream.ReadAsync(length)).ToUTF8String() : null;
        }

        #endregion String

        #region Bytes

        public static async Task<byte[]> ReadBytes4Async(this Stream stream, System.Threading.CancellationToken token = default)
        {
            uint length = await stream.ReadUInt32Async(token);
            return length > 0 ? (await stream.ReadAsync(length)) : null;
        }

        #endregion Bytes

        /// <summary>
        /// Wraps the byte in a one-element array, because Stream offers only a synchronous
        /// single-byte write.
        /// </summary>
        public static async Task WriteByteAsync(this Stream stream, byte b, System.Threading.CancellationToken token = default)
        {
            await stream.WriteAsync(new[] { b }, 0, 1, token);
        }

        #region Int16

        public static async Task WriteInt16Async(this Stream stream, Int16 s, System.Threading.CancellationToken token = default)
        {
            await stream.WriteAsync(BigBitConverter.GetBytes(s), 0, 2, token);
        }

        public static async Task WriteUInt16Async(this Stream stream, UInt16 s, System.Threading.CancellationToken token = default)
        {
            await stream.WriteAsync(BigBitConverter.GetBytes(s), 0, 2, token);
        }

        #endregion Int16

        #region Int32

        public static async Task WriteInt32Async(this Stream stream, Int32 i, System.Threading.CancellationToken token = default)
        {
            await stream.WriteAsync(BigBitConverter.GetBytes(i), 0, 4, token);
        }

        public static async Task WriteUInt32Async(this Stream stream, UInt32 i, System.Threading.CancellationToken token = default)
        {
            await stream.WriteAsync(BigBitConverter.GetBytes(i), 0, 4, token);
        }

        #endregion Int32

        #region Int64

        public static async Task WriteInt64Async(this Stream stream, Int64 l, System.Threading.CancellationToken token = default)
        {
            await stream.WriteAsync(BigBitConverter.GetBytes(l), 0, 8, token);
        }

        public static async Task WriteUInt64Async(this Stream stream, UInt64 l, System.Threading.CancellationToken token = default)
        {
            await stream.WriteAsync(BigBitConverter.GetBytes(l), 0, 8, token);
        }

        public static async Task WriteBooleanAsync(this Stream stream, bool b, System.Threading.CancellationToken token = default)
        {
            await stream.WriteAsync(BigBitConverter.GetBytes(b), 0, 1, token);
        }

        #endregion Int64

        #region String

        public static async Task WriteString1Async(this Stream stream, string s, System.Threading.CancellationToken token = default)
        {
            byte[] b = s?.ToUTF8Bytes();
            if (b is null)
            {
                await stream.WriteByteAsync(0, token);
            }
            else
            {
                // Prefix and payload are built in memory so the target stream receives them in one
                // WriteAsync call. The (byte) cast keeps the 255-byte limit of WriteString1.
                using (var ms = new MemoryStream())
                {
                    ms.WriteByte((byte)b.Length);
                    ms.WriteBytes(b);
                    await stream.WriteBytesAsync(ms.ToArray(), token);
                }
            }
        }

        /// <summary>
        /// The bytes match what WriteString2 writes, so synchronous and asynchronous sides can be
        /// mixed freely.
        /// </summary>
        public static async Task WriteString2Async(this Stream stream, string s, System.Threading.CancellationToken token = default)
        {
            byte[] b = s?.ToUTF8Bytes();
            if (b is null)
            {
                await stream.WriteUInt16Async(0, token);
            }
            else
            {
                using (var ms = new MemoryStream())
                {
                    ms.WriteUInt16((ushort)b.Length);
                    ms.WriteBytes(b);
                    await stream.WriteBytesAsync(ms.ToArray(), token);
                }
            }
        }

        public static async Task WriteString4Async(this Stream stream, string s, System.Threading.CancellationToken token = default)
        {
            byte[] b = s?.ToUTF8Bytes();
            if (b is null)
            {
                await stream.WriteUInt32Async(0, token);
            }
            else
            {
                using (var ms = new MemoryStream())
                {
                    ms.WriteUInt32((uint)b.Length);
                    ms.WriteBytes(b);
                    await stream.WriteBytesAsync(ms.ToArray(), token);
                }
            }
        }

        #endregion String

        #region Bytes

        /// <summary>
        /// Null or empty input completes without touching the stream.
        /// </summary>
        public static async Task WriteBytesAsync(this Stream stream, byte[] bytes, System.Threading.CancellationToken token = default)
        {
            if (bytes is null || bytes.Length == 0)
            {
                return;
            }
            await stream.WriteAsync(bytes, 0, bytes.Length, token);
        }

        /// <summary>
        /// Null and empty input both send a lone 0 prefix, which ReadBytes4Async turns into null.
        /// </summary>
        public static async Task WriteBytes4Async(this Stream stream, byte[] bytes, System.Threading.CancellationToken token = default)
        {
            if (bytes is null || bytes.Length == 0)
            {
                await stream.WriteUInt32Async(0, token);
            }
            else
            {
                using (var ms = new MemoryStream())
                {
                    ms.WriteUInt32((uint)bytes.Length);
                    ms.WriteBytes(bytes);
                    await stream.WriteBytesAsync(ms.ToArray(), token);
                }
            }
        }

        #endregion Bytes

        #endregion Async
    }
}
