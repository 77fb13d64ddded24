/*
 * Computes a file's MD5 as a 32-character lowercase hex string, logging the error and returning an
 * empty string when the file cannot be read; Downloader uses it to skip files already present.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Update
{
    public static class MD5Helper
    {
        /// <summary>
        /// 获取本地文件Md5
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string GetMD5(string fileName)
        {
            try
            {
                FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                Byte[] retVal = md5.ComputeHash(file);
                file.Close();

                var stringBuilder = new StringBuilder();
                // Each hash byte becomes two lowercase hex digits, e.g. 0x0A gives "0a".
                for (int i = 0; i < retVal.Length; i++)
                {
                    stringBuilder.Append(retVal[i].ToString("x2"));
                }
                return stringBuilder.ToString();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "验证文件MD5遇到错误!");
                return "";
            }
        }
    }
}
