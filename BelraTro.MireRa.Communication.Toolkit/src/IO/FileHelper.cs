/*
 * Sanitises file names and hashes file contents with MD5. GetFileMD5 streams the file through MD5
 * under shared read access, returning null on bad input or on any failure. GetFileMD5Hex hands
 * that result, null included, to ToHex.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using BelraTro.MireRa.Communication.Toolkit.Extension;

namespace BelraTro.MireRa.Communication.Toolkit.IO
{
    /// <summary>
    /// 文件处理助手
    /// </summary>
    public static class FileHelper
    {
        /// <summary>
        /// 有效化文件名
        /// </summary>
        /// <param name="invalidFileName"></param>
        /// <returns></returns>
        public static string ValidFileName(string invalidFileName, string replaceStr = "")
        {
            if (string.IsNullOrWhiteSpace(invalidFileName))
            {
                return null;
            }
            StringBuilder result = new StringBuilder(invalidFileName);
            var invalidChars = Path.GetInvalidFileNameChars();
            if (invalidChars != null)
            {
                foreach (var invalidChar in invalidChars)
                {
                    // Each character that Path.GetInvalidFileNameChars reports is replaced
                    // everywhere it occurs; with the default empty replaceStr on Windows,
                    // "a:b?.txt" becomes "ab.txt".
                    result.Replace(invalidChar.ToString(), replaceStr);
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// 获得文件MD5
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static byte[] GetFileMD5(string filePath)
        {
            byte[] result = null;
            if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath))
            {
                return result;
            }
            try
            {
                // FileShare.Read lets other readers open the file during hashing, but the open
                // fails while another process holds the file open for writing.
                using (FileStream file = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    using (MD5 md5 = new MD5CryptoServiceProvider())
                    {
                        result = md5.ComputeHash(file);
                        md5.Clear();
                    }
                    file.Close();
                }
            }
            catch
            {
            }
            // An exception from opening or reading leaves result null, so callers cannot tell a
            // failed read from a missing file.
            return result;
        }

        /// <summary>
        /// 获得文件十六进制MD5
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static string GetFileMD5Hex(string filePath)
        {
            return GetFileMD5(filePath).ToHex();
        }
    }
}
