/*
 * Extension methods on byte arrays: value equality, compression through native Windows routines or
 * GZip streams, cutting bytes out of or splicing bytes into an array, MD5 hashing and hex text. No
 * state is kept between calls. Compress/Decompress and GZipCompress/GZipDeCompress are separate
 * pairs, and output of one pair is not read by the other.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using BelraTro.MireRa.Communication.Toolkit.Encrypt;
using BelraTro.MireRa.Communication.Toolkit.Win32Wrapper;

namespace BelraTro.MireRa.Communication.Toolkit.Extension
{
    public static class BytesExtension
    {
        /// <summary>
        /// Value equality: two nulls are equal and one null is not. Arrays of different length
        /// differ before any byte is compared.
        /// </summary>
        public static bool CompareBytes(this byte[] bytes, byte[] toCompareBytes)
        {
            //条件判断
            if (bytes == null && toCompareBytes == null)
            {
                return true;
            }
            if ((bytes == null || toCompareBytes == null))
            {
                return false;
            }
            if (bytes.Length == toCompareBytes.Length)
            {
                int count = bytes.Length;
                for (int i = 0; i < count; i++)
                {
                    if (bytes[i] != toCompareBytes[i])
                    {
                        return false;
                    }
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        public static byte[] Decompress(this byte[] bytes)
        {
            //数据流
            int outputLength = bytes.Length*6;
            // The buffer starts at six times the input length, e.g. 100 input bytes get a 600-byte
            // buffer; empty input gets an empty buffer. Input must not be null.
            byte[] outputBytes = new byte[outputLength];
            //参数
            uint bufferWorkSpaceSize = 0;
            uint bufferFragmentWorkSpaceSize = 0; 
            // RtlDecompressBuffer takes no workspace, so only this query's status matters; any
            // nonzero status returns null.
            uint decompressStatus = CompressionWin32Wrapper.RtlGetCompressionWorkSpaceSize((ushort)2, out bufferWorkSpaceSize, out bufferFragmentWorkSpaceSize);
            if (decompressStatus != 0)
            {
                return null;
            }
            uint outputFinalLength = 0;
            decompressStatus = CompressionWin32Wrapper.RtlDecompressBuffer((ushort)2, outputBytes, outputBytes.Length, bytes, bytes.Length, out outputFinalLength);
            // A result that exactly fills the buffer may have been cut short. The buffer is then
            // doubled and decompression rerun from the start (600, then 1200 bytes) until the
            // output leaves room. The length check keeps an empty buffer from looping forever.
            while (decompressStatus == 0 && outputBytes.Length > 0 && outputFinalLength == outputBytes.Length)
            {
                outputBytes = new byte[outputBytes.Length * 2];
                decompressStatus = CompressionWin32Wrapper.RtlDecompressBuffer((ushort)2, outputBytes, outputBytes.Length, bytes, bytes.Length, out outputFinalLength);
            }
            if (decompressStatus != 0)
            {
                return null;
            }
            // Shrinks the buffer to the bytes actually written.
            Array.Resize(ref outputBytes, (Int32)outputFinalLength);
            return outputBytes;
        }

        public static byte[] Compress(this byte[] bytes)
        {
            //数据流
            int outputBytesCount = bytes.Length * 6;
            byte[] outputBytes = new byte[outputBytesCount];
            //参数
            uint bufferWorkSpaceSize = 0;
            uint bufferFragmentWorkSpaceSize = 0;
            // Compression passes format value 258 where Decompress passes 2. The first size
            // returned here sizes the workspace allocated below.
            uint compressStatus = CompressionWin32Wrapper.RtlGetCompressionWorkSpaceSize((ushort)258, out bufferWorkSpaceSize, out bufferFragmentWorkSpaceSize);
            if (compressStatus != 0)
            {
                return null;
            }
            Int32 outputFinalLength = 0;
            // The workspace comes from the native heap and is freed right after the call, whether
            // or not compression succeeded.
            IntPtr buffer = CompressionWin32Wrapper.LocalAlloc(0, new IntPtr(bufferWorkSpaceSize));			
            compressStatus = CompressionWin32Wrapper.RtlCompressBuffer((ushort)258, bytes, bytes.Length, outputBytes, outputBytes.Length, 0, out outputFinalLength, buffer);
            CompressionWin32Wrapper.LocalFree(buffer);
            if (compressStatus != 0)
            {
                return null;
            }
            // outputFinalLength is the compressed size; the unused tail of the six-times buffer is
            // dropped.
            Array.Resize(ref outputBytes, outputFinalLength);
            return outputBytes;
        }

        /// <summary>
        /// GZip压缩字节数组
        /// </summary>
        public static byte[] GZipCompress(this byte[] bytes)
        {
            byte[] result = null;

            using (MemoryStream sourceMS = new MemoryStream())
            {
                // leaveOpen is true, so closing the GZip stream writes its final block and trailer
                // without disposing the MemoryStream. ToArray still works after the MemoryStream
                // itself is closed.
                using (GZipStream zipStream = new GZipStream(sourceMS, CompressionMode.Compress, true))
                {
                    zipStream.Write(bytes,0,bytes.Length);
                    zipStream.Close();
                }
                sourceMS.Close();
                result = sourceMS.ToArray();
            }
            return result;
        }

        /// <summary>
        /// GZIp解压缩字节数组
        /// </summary>
        public static byte[] GZipDeCompress(this byte[] bytes)
        {
            byte[] result = null;
            using (MemoryStream sourceMS=new MemoryStream(bytes))
            {
                using (GZipStream zipStream = new GZipStream(sourceMS, CompressionMode.Decompress, true))
                {
                    // Decompressed data is copied in 4096-byte chunks until Read returns 0, so
                    // output of any size is collected.
                    byte[] resultBytes = new byte[4096];
                    int partSize = 0;
                    using (MemoryStream desMS = new MemoryStream())
                    {
                        //将解压的内容复制到内存流中
                        while ((partSize = zipStream.Read(resultBytes, 0, resultBytes.Length)) > 0)
                        {
                            desMS.Write(resultBytes, 0, partSize);
                        }
                        result = desMS.ToArray();
                        desMS.Close();
                    }
                    zipStream.Close();
                }
                sourceMS.Close();
            }
            return result;
        }

        /// <summary>
        /// GZip压缩字节数组，压缩次数为2
        /// </summary>
        public static byte[] GZipCompress2M(this byte[] bytes)
        {
            byte[] result = null;
            if ((bytes != null) && ( bytes.Length != 0))
            {
                // Applies GZip twice, so only GZipDeCompress2M or two GZipDeCompress calls in turn
                // read the result. Null or empty input returns null instead of an empty archive.
                result = GZipCompress(GZipCompress(bytes));
            }
            return result;
        }

        /// <summary>
        /// GZIp解压缩字节数组，解压缩次数为2
        /// </summary>
        public static byte[] GZipDeCompress2M(this byte[] bytes)
        {
            byte[] result = null;
            if ((bytes != null) && (bytes.Length != 0))
            {
                // Unpacks the outer layer first, reversing GZipCompress2M.
                result = GZipDeCompress(GZipDeCompress(bytes));
            }
            return result;
        }

        /// <summary>
        /// 剔除从startIndex开始的trimBytesCount字节
        /// startIndex从0开始
        /// </summary>
        public static byte[] Trim(this byte[] bytes, uint startIndex, uint trimBytesCount)
        {
            //初始化
            byte[] result = null;
            
            // Keeps the bytes before startIndex and from startIndex + trimBytesCount on. For
            // example, 10 bytes with startIndex 3 and count 2 keep indices 0-2 and 5-9, 8 bytes in
            // all.
            if (bytes != null)
            {
                //获取第一块数据
                byte[] firstBytes = null;
                // startIndex must not exceed the array length, or the block copy throws.
                if (startIndex > 0)
                {
                    firstBytes = new byte[startIndex];
                    Buffer.BlockCopy(bytes, 0, firstBytes, 0, firstBytes.Length);
                }
                //获取第二块数据
                byte[] secondBytes = null;
                // When the removed range reaches or passes the end, there is no tail part.
                if (startIndex + trimBytesCount < bytes.Length)
                {
                    secondBytes = new byte[bytes.Length - startIndex - trimBytesCount];
                    Buffer.BlockCopy(bytes, (int)(startIndex + trimBytesCount), secondBytes, 0, secondBytes.Length);
                }
                //获取返回值
                int length = 0;
                if (firstBytes != null)
                {
                    length += firstBytes.Length;
                }
                if (secondBytes != null)
                {
                    length += secondBytes.Length;
                }

                // When nothing remains, e.g. startIndex 0 with a count covering the whole array,
                // null is returned instead of an empty array. Null input also returns null.
                if (length > 0)
                {
                    result = new byte[length];
                    if (firstBytes != null && firstBytes.Length != 0)
                    {
                        Buffer.BlockCopy(firstBytes, 0, result, 0, firstBytes.Length);
                    }
                    int firstLength = (firstBytes == null ? 0 : firstBytes.Length);
                    if (secondBytes != null && secondBytes.Length != 0)
                    {
                        Buffer.BlockCopy(secondBytes, 0, result, firstLength, secondBytes.Length);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 插入字节数组
        /// 将插入内容接在bytes['startIndex']之后(从0开始)
        /// </summary>
        public static byte[] Extend(this byte[] bytes, int extendStartIndex, byte[] extendBytes)
        {
            //验证输入数据
            if (extendBytes == null || extendBytes.Length == 0)
            {
                //无需插入
                return bytes;
            }
            // Both early returns hand back one of the caller's arrays itself rather than a copy;
            // null or empty bytes yields extendBytes.
            if (bytes == null || bytes.Length == 0)
            {
                return extendBytes;
            }
            //初始化
            byte[] result = null;
            byte[] firstBytes = null;
            byte[] secondBytes = null;
            //条件1
            if (extendStartIndex < 0)
            {
                // A negative index puts extendBytes in front.
                firstBytes = extendBytes;
                secondBytes = bytes;
            }
            else if (extendStartIndex < bytes.Length - 1)
            {
                //分割
                //获取第一块数据
                firstBytes = new byte[extendStartIndex + 1 + extendBytes.Length];
                // The insertion point lies inside the array. The head through extendStartIndex
                // plus the inserted bytes form the first part, and the rest forms the second. For
                // example, [A,B,C,D] with index 1 and [X,Y] gives [A,B,X,Y] and [C,D], joined as
                // [A,B,X,Y,C,D].
                Buffer.BlockCopy(bytes, 0, firstBytes, 0, extendStartIndex + 1);
                Buffer.BlockCopy(extendBytes, 0, firstBytes, extendStartIndex + 1, extendBytes.Length);
                //获取剩下的部分
                secondBytes = new byte[bytes.Length - extendStartIndex - 1];
                Buffer.BlockCopy(bytes, extendStartIndex + 1, secondBytes, 0, secondBytes.Length);
            }
            else
            {
                // An index at or past the last element appends extendBytes at the end.
                firstBytes = bytes;
                secondBytes = extendBytes;
            }
            //拷贝
            int length = 0;
            if (firstBytes != null)
            {
                length += firstBytes.Length;
            }
            if (secondBytes != null)
            {
                length += secondBytes.Length;
            }
            // Both parts are joined, in order, into a new array.
            result = new byte[length];
            if (firstBytes != null && firstBytes.Length != 0)
            {
                Buffer.BlockCopy(firstBytes, 0, result, 0, firstBytes.Length);
            }
            int firstBytesLength = (firstBytes == null ? 0 : firstBytes.Length);
            if (secondBytes != null && secondBytes.Length != 0)
            {
                Buffer.BlockCopy(secondBytes, 0, result, firstBytesLength, secondBytes.Length);
            }
            return result;
        }

        /// <summary>
        /// Returns the 16-byte MD5 digest, or null for null or empty input, so an empty array gets
        /// no hash here.
        /// </summary>
        public static byte[] GetMD5(this byte[] bytes)
        {
            byte[] result = null;
            if ( (bytes ==null) || (bytes.Length == 0 ))
            {
                return result;
            }
            //获取字节流
            using (MemoryStream memStream = new MemoryStream(bytes))
            {
                using (MD5 md5 = new MD5CryptoServiceProvider())
                {
                    //MD5 运算
                    result = md5.ComputeHash(memStream);
                    //清理
                    md5.Clear();
                }
                memStream.Close();
            }
            return result;
        }

        /// <summary>
        /// Writes each byte as two uppercase hex digits with no separator, e.g. {0x0A, 0xFF} gives
        /// "0AFF"; null gives an empty string.
        /// </summary>
        public static string ToHex(this byte[] bytes)
        {
            string result = string.Empty;
            if (bytes != null)
            {
                StringBuilder sb = new StringBuilder();
                foreach (var item in bytes)
                {
                    sb.Append(item.ToString("X2"));
                }
                result = sb.ToString();
            }
            return result;
        }
    }
}
