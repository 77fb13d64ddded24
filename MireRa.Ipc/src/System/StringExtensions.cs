/*
 * Extension helpers that turn strings and byte arrays into UTF-8, hex and Base64 text, digests,
 * GZip data and AES ciphertext. Several helpers return null for null or empty input instead of
 * throwing, but the Base64, HMAC, SHA-256 byte, compression and AES helpers pass their input to
 * the framework unchecked. The string hash overloads go through ToUTF8Bytes first. Both AES-CBC
 * methods derive their IV from ToMD5Bytes of the key, so encryption and decryption only match when
 * both are given the same key bytes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;

namespace System
{
    public static class StringExtensions
    {
        /// <summary>
        /// 转UTF-8编码字节
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static byte[] ToUTF8Bytes(this string val)
        {
            // Null and empty both yield null, so callers such as the string hash overloads below
            // cannot tell them apart.
            if (!string.IsNullOrEmpty(val))
            {
                return Encoding.UTF8.GetBytes(val);
            }

            return null;
        }
        /// <summary>
        /// 转UTF-8字符串
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static string ToUTF8String(this byte[] bytes)
        {
            // Returns null, not an empty string, for an empty array.
            if (bytes != null && bytes.Length > 0)
            {
                return Encoding.UTF8.GetString(bytes);
            }
            return null;
        }
        /// <summary>
        /// 转Hex字符串
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static string ToHexString(this byte[] bytes)
        {
            if (bytes != null && bytes.Length > 0)
            {
                // BitConverter.ToString gives uppercase pairs joined by hyphens, so {0x0A,0xFF}
                // becomes "0A-FF" and then "0AFF" once the hyphens are removed.
                return BitConverter.ToString(bytes).Replace("-", "");
            }
            return null;
        }
        /// <summary>
        /// 转小写Hex字符串
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static string ToLHexString(this byte[] bytes)
        {
            // The null-conditional keeps null and empty arrays returning null instead of throwing.
            return bytes.ToHexString()?.ToLower();
        }
        /// <summary>
        /// 转大写Hex字符串
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static string ToUHexString(this byte[] bytes)
        {
            return bytes.ToHexString()?.ToUpper();
        }

        /// <summary>
        /// hex字符串转字节数组
        /// </summary>
        /// <param name="hexStr"></param>
        /// <returns></returns>
        public static byte[] HexStringToBytes(this string hexStr)
        {
            if (string.IsNullOrEmpty(hexStr))
            {
                return null;
            }

            // An odd-length string drops its last character, so "ABC" gives the one byte 0xAB; any
            // pair that is not valid hex makes Convert.ToByte throw a FormatException.
            var byteCnt = hexStr.Length / 2;
            var retBytes = new byte[byteCnt];

            for (int i = 0; i < byteCnt; i++)
            {
                retBytes[i] = Convert.ToByte(hexStr.Substring(i * 2, 2), 16);
            }

            return retBytes;
        }
        /// <summary>
        /// 计算字节数组SHA256值
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static byte[] ToSHA256Bytes(this byte[] bytes)
        {
            // There is no null check here: a null array makes ComputeHash throw, while an empty
            // array is hashed normally.
            return (new SHA256Managed()).ComputeHash(bytes);
        }
        /// <summary>
        /// 计算字符串SHA256值
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static byte[] ToSHA256Bytes(this string str)
        {
            // Null and empty strings return null rather than a digest, because ToUTF8Bytes maps
            // both to null.
            var enBytes = str.ToUTF8Bytes();
            if (enBytes == null)
            {
                return null;
            }
            return enBytes.ToSHA256Bytes();
        }
        /// <summary>
        /// 计算字节数组MD5
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static byte[] ToMD5Bytes(this byte[] bytes)
        {
            if (bytes != null && bytes.Length > 0)
            {
                // Unlike the byte-array ToSHA256Bytes, an empty array returns null here instead of
                // a digest.
                return (new MD5CryptoServiceProvider()).ComputeHash(bytes); ;
            }
            return null;
        }
        /// <summary>
        /// 计算字符串的MD5值
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static byte[] ToMD5Bytes(this string str)
        {
            var bytes = str.ToUTF8Bytes();
            if(bytes == null)
            {
                return null;
            }
            return bytes.ToMD5Bytes();
        }

        /// <summary>
        /// These are thin wrappers: Convert throws on null input, and FromBase64String throws a
        /// FormatException on malformed text.
        /// </summary>
        public static string ToBase64String(this byte[] bytes)
        {
            return Convert.ToBase64String(bytes);
        }
        public static byte[] ToBase64Bytes(this string base64Str)
        {
            return Convert.FromBase64String(base64Str);
        }

        /// <summary>
        /// 计算HMACSHA1值
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="secretKey"></param>
        /// <returns></returns>
        public static byte[] ToHMACSHA1(this byte[] bytes, byte[] secretKey)
        {
            // The using block disposes the HMAC instance after its single ComputeHash call.
            using (var mac = new HMACSHA1(secretKey))
            {
                return mac.ComputeHash(bytes);
            }
        }
        /// <summary>
        /// 计算HMACSHA256
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="secretKey"></param>
        /// <returns></returns>
        public static byte[] ToHMACSHA256(this byte[] bytes, byte[] secretKey)
        {
            // Same steps as ToHMACSHA1, but the output is the 32-byte SHA-256 MAC.
            using (var mac = new HMACSHA256(secretKey))
            {
                return mac.ComputeHash(bytes);
            }
        }

        /// <summary>
        /// Utf8编码的字节数组转字符串
        /// </summary>
        /// <param name="msgBytes"></param>
        /// <returns></returns>
        public static string GetUtf8String(this byte[] msgBytes)
        {
            string msg = null;
            // Encoding.UTF8 replaces invalid sequences rather than throwing, so the fixed fallback
            // text is mainly reached when msgBytes is null.
            try
            {
                msg = System.Text.Encoding.UTF8.GetString(msgBytes);
            }
            catch
            {
                msg = "非UTF8字符串";
            }
            return msg;
        }
        /// <summary>
        /// 字节数据的16进制字符串
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static string GetHexString(this byte[] bytes)
        {
            // Unlike ToHexString, null and empty arrays yield an empty string and the output is
            // lowercase, so {0x0A,0xFF} gives "0aff".
            string str = string.Empty;
            if (bytes != null)
            {
                var sb = new StringBuilder();
                for (int i = 0; i < bytes.Length; i++)
                {
                    sb.Append(bytes[i].ToString("x2"));
                }
                str = sb.ToString();
            }
            return str;
        }

        /// <summary>
        /// 压缩
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static byte[] ToCompressBytes(this byte[] bytes)
        {
            byte[] compressBytes = null;
            using (var compressStream = new MemoryStream())
            {
                // leaveOpen is true, so compressStream stays readable after the GZip stream is
                // closed.
                var zipStream = new GZipStream(compressStream, CompressionMode.Compress, true);
                zipStream.Write(bytes, 0, bytes.Length);
                // Closing flushes the remaining compressed data and the GZip trailer; calling
                // ToArray before this would return incomplete output.
                zipStream.Close();
                compressBytes = compressStream.ToArray();
            }
            return compressBytes;
        }

        /// <summary>
        /// 解压
        /// </summary>
        /// <param name="compressBytes"></param>
        /// <returns></returns>
        public static byte[] ToDecompressBytes(this byte[] compressBytes)
        {
            byte[] bytes = null;

            using (var rawStream = new MemoryStream())
            {
                // This constructor sits outside the try, so a null input throws instead of
                // returning null.
                using (var decompressionStream = new MemoryStream(compressBytes))
                {
                    try
                    {
                        var zipStream = new GZipStream(decompressionStream, CompressionMode.Decompress);
                        zipStream.CopyTo(rawStream);
                        zipStream.Close();
                        bytes = rawStream.ToArray();
                    }
                    catch (Exception)
                    {
                        // Corrupt or non-GZip input surfaces as an exception from CopyTo and is
                        // reported as a null result.
                        bytes = null;
                    }
                }
            }

            return bytes;
        }
        /// <summary>
        /// AES加密
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="aesKey"></param>
        /// <returns></returns>
        public static byte[] ToAESEncryptBytes(this byte[] bytes, byte[] aesKey)
        {
            byte[] encrypted = null;

            try
            {
                using (Aes aesAlg = Aes.Create())
                {
                    // The key must have a length that AES accepts (16, 24 or 32 bytes), or this
                    // setter throws.
                    aesAlg.Key = aesKey;
                    // The IV is the 16-byte MD5 of the key, which matches the AES block size; the
                    // same key always yields the same IV, and ToAESDecryptBytes derives it the
                    // same way.
                    aesAlg.IV = aesKey.ToMD5Bytes();
                    aesAlg.Mode = CipherMode.CBC;
                    // ISO10126 padding fills the last block with arbitrary bytes plus a length
                    // byte; the decryptor uses the same mode and padding to undo it.
                    aesAlg.Padding = PaddingMode.ISO10126;

                    // 创建加密的对象
                    ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                    // 创建用于加密的流  
                    using (MemoryStream msEncrypt = new MemoryStream())
                    {
                        using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                        {
                            // Disposing the CryptoStream at the end of this block writes the final
                            // padded block, so ToArray must come after the block and not inside
                            // it.
                            csEncrypt.Write(bytes, 0, bytes.Length);
                        }
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }
            catch
            {
                // Rethrows unchanged, so callers see the original exception and its stack trace.
                throw ;
            }

            return encrypted;
        }

        public static byte[] ToAESDecryptBytes(this byte[] encryptBytes, byte[] aesKey)
        {
            // Decrypts the whole array by delegating with index 0 and the full length.
            return encryptBytes.ToAESDecryptBytes(aesKey, 0, encryptBytes.Length);
        }

        /// <summary>
        /// AES解密
        /// </summary>
        /// <param name="encryptBytes"></param>
        /// <param name="aesKey"></param>
        /// <returns></returns>
        public static byte[] ToAESDecryptBytes(this byte[] encryptBytes, byte[] aesKey, int index, int count)
        {
            byte[] result = null;

            try
            {
                using (Aes aesAlg = Aes.Create())
                {
                    aesAlg.Key = aesKey;
                    aesAlg.IV = aesKey.ToMD5Bytes();
                    aesAlg.Mode = CipherMode.CBC;
                    aesAlg.Padding = PaddingMode.ISO10126;

                    // 创建解密对象
                    ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                    // 创建用于解密的流及向流中写入解密数据
                    using (MemoryStream msDecrypt = new MemoryStream())
                    {
                        // Only count bytes starting at index are fed in, so the ciphertext can sit
                        // inside a larger buffer; the padding is removed when this stream is
                        // disposed, before ToArray reads the result.
                        using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Write))
                        {
                            csDecrypt.Write(encryptBytes, index, count);
                        }
                        result = msDecrypt.ToArray();
                    }
                }

            }
            catch
            {
                throw ;
            }

            return result;
        }
        /// <summary>
        /// AES解密(ECB+PKCS7) for IOS
        /// </summary>
        /// <param name="enBytes"></param>
        /// <param name="keyBytes"></param>
        /// <returns></returns>
        public static byte[] ToAESDecryptECB_PKCS7(this byte[] enBytes, byte[] keyBytes)
        {
            byte[] data = null;
            try
            {
                // ECB takes no IV, and TransformFinalBlock decrypts the whole array in one call
                // and strips the PKCS7 padding.
                var aesProvider = new RijndaelManaged();
                aesProvider.Key = keyBytes;
                aesProvider.Mode = CipherMode.ECB;
                aesProvider.Padding = PaddingMode.PKCS7;
                var transform = aesProvider.CreateDecryptor();
                data = transform.TransformFinalBlock(enBytes, 0, enBytes.Length);
            }
            catch
            {
                throw ;
            }
            return data;
        }

        /// <summary>
        /// 获取前缀URL部分
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string GetPrefixUrl(this string val)
        {
            // Strings shorter than 9 characters are returned unchanged; a null value throws on
            // Length.
            if (val.Length < 9)
            {
                return val;
            }
            // The search starts at index 8, past a scheme prefix of up to 8 characters; if the
            // first slash from there is at index 15, the first 15 characters are returned, and
            // with no such slash the whole string is returned.
            var index = val.IndexOf('/', 8);
            if (index < 0)
            {
                return val;
            }
            return val.Substring(0, index);
        }
    }
}
