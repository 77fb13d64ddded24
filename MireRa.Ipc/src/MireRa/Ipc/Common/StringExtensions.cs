/*
 * Holds string and byte-array helpers used by logging and IPC: hashing, joining paths and URLs,
 * quiet file and folder deletion, folder creation, a write-access probe, and readable byte output
 * for logs.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace MireRa.Ipc.Common
{
    public static class StringExtensions
    {
        /// <summary>
        /// Returns the MD5 of the string's UTF-8 bytes as 32 uppercase hex characters.
        /// </summary>
        public static string GetMD5Hash(this string s)
        {
            using (MD5 md5 = MD5.Create())
            {
                StringBuilder sb = new System.Text.StringBuilder(32);

                byte[] data = md5.ComputeHash(Encoding.UTF8.GetBytes(s));
                foreach (var item in data)
                {
                    sb.Append(item.ToString("X2"));
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// If either side is empty, the other is returned as is. Otherwise exactly one slash joins
        /// them, so "a/" and "/b" give "a/b".
        /// </summary>
        public static string UrlCombine(this string val, string append)
        {
            if (string.IsNullOrEmpty(val))
            {
                return append;
            }

            if (string.IsNullOrEmpty(append))
            {
                return val;
            }

            return val.TrimEnd('/') + "/" + append.TrimStart('/');
        }

        /// <summary>
        /// If either side is empty, the other is returned unchanged. Otherwise Path.Combine is
        /// used, which returns append alone when it is rooted.
        /// </summary>
        public static string PathCombine(this string val, string append)
        {
            if (string.IsNullOrEmpty(val))
            {
                return append;
            }

            if (string.IsNullOrEmpty(append))
            {
                return val;
            }

            return Path.Combine(val, append);
        }

        public static void DeleteFileIfExist(this string val)
        {
            if (string.IsNullOrEmpty(val))
            {
                return;
            }

            // Any exception is swallowed, so callers can't tell whether the file is still there.
            try
            {
                if (File.Exists(val))
                {
                    File.Delete(val);
                }
            }
            catch
            {
            }
        }

        public static void DeleteFolderIfExist(this string val)
        {
            if (string.IsNullOrEmpty(val))
            {
                return;
            }

            try
            {
                if (Directory.Exists(val))
                {
                    // Deletes recursively. Failures are swallowed as in DeleteFileIfExist.
                    Directory.Delete(val, true);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns val so calls can be chained, or null for an empty value. Errors from
        /// CreateDirectory propagate.
        /// </summary>
        public static string CreateFolderIfNotExist(this string val)
        {
            if (string.IsNullOrEmpty(val))
            {
                return null;
            }

            if (!Directory.Exists(val))
            {
                Directory.CreateDirectory(val);
            }

            return val;
        }

        /// <summary>
        /// Write access is probed by creating and then deleting a file with a new name. Should it
        /// already exist, deleting it is the probe, and success also counts as access.
        /// </summary>
        public static bool HasFolderAuth(this string val)
        {
            // A missing folder yields false without any log entry.
            if (!Directory.Exists(val))
            {
                return false;
            }

            var fileName = val.PathCombine(Guid.NewGuid().ToString("N") + ".txt");

            try
            {
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
                else
                {
                    File.Create(fileName).Close();

                    fileName.DeleteFileIfExist();
                }

                return true;
            }
            catch
            {
                // Any failure in creating or deleting the probe file is logged at Info level and
                // reported as no access.
                Log.Info("没有此文件夹 " + val + " 的写权限");
                return false;
            }
        }

        public static string GetUtf8String(this byte[] msgBytes)
        {
            string message = null;
            // The catch covers a null array, which GetString rejects. Invalid sequences do not
            // throw under the default UTF-8 decoder; they become replacement characters.
            try
            {
                message = Encoding.UTF8.GetString(msgBytes);
            }
            catch
            {
                message = "非UTF8字符串";
            }

            return message;
        }

        /// <summary>
        /// Writes two lowercase hex digits per byte and returns an empty string for null, so {
        /// 0x0A, 0xFF } gives "0aff".
        /// </summary>
        public static string GetHexString(this byte[] bytes)
        {
            string result = string.Empty;
            if (bytes != null)
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < bytes.Length; i++)
                {
                    sb.Append(bytes[i].ToString("x2"));
                }

                result = sb.ToString();
            }
            return result;
        }
    }
}
