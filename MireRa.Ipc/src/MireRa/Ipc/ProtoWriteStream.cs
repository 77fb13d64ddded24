/*
 * Serializes values into an in-memory buffer in the field layout that ProtoReadStream reads back,
 * using BigBitConverter for the numeric bytes. Fixed-size values are written without a prefix,
 * while strings and byte arrays get a 4-byte length in front of their bytes, with zero standing
 * for null or empty. The synchronous methods block on their async versions. CombineDataAsync packs
 * a parameter list into one array in order, choosing each item's encoding from its runtime type.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace MireRa.Ipc
{
    public class ProtoWriteStream : MemoryStream
    {
        /// <summary>
        /// 写入一个short
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public async Task WriteShortAsync(short s)
        {
            // Writes 2 bytes, which ReadInt16 or ReadUInt16 reads back on the other side.
            await WriteAsync(BigBitConverter.GetBytes(s), 0, 2);
        }
        /// <summary>
        /// 写入一个整型
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public async Task WriteInt32Async(int param)
        {
            await WriteAsync(BigBitConverter.GetBytes(param), 0, 4);
        }
        /// <summary>
        /// 写入一个字符（[int型长度][字符串]）
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public async Task WriteStringAsync(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                await WriteInt32Async(0);
            }
            else
            {
                // The prefix is the UTF-8 byte count, not the character count; "中文" has 2
                // characters but 6 bytes, so its prefix is 6.
                byte[] strBytes = Encoding.UTF8.GetBytes(str);
                await WriteInt32Async(strBytes.Length);
                await WriteAsync(strBytes, 0, strBytes.Length);
            }
        }
        /// <summary>
        /// 写入一个字节数组（[int型长度][字符串]）
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public async Task WriteBytesAsync(byte[] bytes)
        {
            // Null and empty arrays both produce only a zero prefix, so ReadBytes returns null for
            // either.
            if (bytes == null || bytes.Length == 0)
            {
                await WriteInt32Async(0);
            }
            else
            {
                await WriteInt32Async(bytes.Length);
                await WriteAsync(bytes, 0, bytes.Length);
            }
        }
        /// <summary>
        /// 写入一个long
        /// </summary>
        /// <param name="l"></param>
        /// <returns></returns>
        public async Task WriteLongAsync(long l)
        {
            await WriteAsync(BigBitConverter.GetBytes(l), 0, 8);
        }
        /// <summary>
        /// 写入一个bool
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        public async Task WriteBooleanAsync(bool b)
        {
            // Only one byte of the converted bool is written, matching the single byte ReadBoolean
            // consumes.
            await WriteAsync(BigBitConverter.GetBytes(b), 0, 1);
        }
        /// <summary>
        /// 写入一个整型
        /// </summary>
        /// <param name="i"></param>
        public void WriteInt32(int i)
        {
            // Wait blocks the caller until the write finishes and rethrows any failure wrapped in
            // an AggregateException.
            WriteInt32Async(i).Wait();
        }
        /// <summary>
        /// 写入一个字符（[int型长度][字符串]）
        /// </summary>
        /// <param name="str"></param>
        public void WriteString(string str)
        {
            WriteStringAsync(str).Wait();
        }
        /// <summary>
        /// 写入一个字节数组（[int型长度][字符串]）
        /// </summary>
        /// <param name="bytes"></param>
        public void WriteBytes(byte[] bytes)
        {
            WriteBytesAsync(bytes).Wait();
        }
        /// <summary>
        /// 写入一个long
        /// </summary>
        /// <param name="l"></param>
        public void WriteLong(long l)
        {
            WriteLongAsync(l).Wait();
        }
        /// <summary>
        /// 写入一个bool
        /// </summary>
        /// <param name="b"></param>
        public void WriteBoolean(bool b)
        {
            WriteBooleanAsync(b).Wait();
        }
        /// <summary>
        /// 组合数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static async Task<byte[]> CombineDataAsync(params object[] data)
        {
            byte[] bytes = null;
            using (var pws = new ProtoWriteStream())
            {
                foreach (var item in data)
                {
                    // A null item becomes a 4-byte zero, which reads back as 0 from ReadInt32 or
                    // as null from ReadString or ReadBytes, so the reader's expected type decides
                    // what it means.
                    if (item == null)
                    {
                        await pws.WriteInt32Async(0);
                        continue;
                    }
                    // Matching uses the exact runtime type, so items of any other type, such as a
                    // boxed IpcCommand value or a byte, are skipped and nothing is written for
                    // them; an enum value has to be cast to int to be written.
                    var type = item.GetType();
                    if (type == typeof(int))
                    {
                        await pws.WriteInt32Async(int.Parse(item.ToString()));
                    }
                    else if (type == typeof(short))
                    {
                        await pws.WriteShortAsync(short.Parse(item.ToString()));
                    }
                    else if (type == typeof(long))
                    {
                        await pws.WriteLongAsync(long.Parse(item.ToString()));
                    }
                    else if (type == typeof(string))
                    {
                        await pws.WriteStringAsync(item.ToString());
                    }
                    else if (type == typeof(bool))
                    {
                        await pws.WriteBooleanAsync((bool)item);
                    }
                    else if (type == typeof(byte[]))
                    {
                        await pws.WriteBytesAsync((byte[])item);
                    }
                }
                // ToArray copies the written bytes out before the using block disposes the stream.
                bytes = pws.ToArray();
            }
            return bytes;
        }
    }
}
