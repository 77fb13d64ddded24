/*
 * Builds request URLs by joining IPConfig.ProtocolIPEndPoint with a relative path. The class is
 * marked obsolete with the error flag set, so any code that references it fails to compile.
 */
using System;
using System.Security.Cryptography;
using MireRa.CommonUtils;

namespace MireRa.CommonUtils
{
    [Obsolete("已经作废此类，请使用HttpHelper类", true)]
    internal class Address
    {

        /// <summary>
        /// 私有构造
        /// </summary>
        private Address()
        {

        }

        /// <summary>
        /// 获取请求Url
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private static string GetUrl(string str)
        {
            if (string.IsNullOrWhiteSpace(str))
            { str = string.Empty; }
            else
            {
                // Removing leading slashes keeps a single separator in the join, so " /netbk/x"
                // becomes "netbk/x" and the URL ends ".../netbk/x".
                str = str.Trim().TrimStart(new char[] { '/' });
            }
            return string.Format("{0}/{1}", IPConfig.ProtocolIPEndPoint, str);
        }
        /// <summary>
        /// 获取请求Url
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string GetUrl(AdressEnum type)
        {
            if (type == AdressEnum.QueryEbookStatus)
            { return GetUrl("netbk/queryEbook"); }

            // Any enum value other than QueryEbookStatus yields an empty string rather than a URL.
            return "";
        }
    }
}
