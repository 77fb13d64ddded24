/*
 * Reads one parameter value out of a query-like string. Without a list of names, a value runs from
 * the '=' after the name to the next '&', with HTML entities shielded first. With a list, a value
 * runs until an '&' that begins another listed name, so values may themselves contain '&'. Returns
 * null for null or empty input or a missing name, and an empty string when the name is found but
 * nothing follows it.
 */
using System;
using System.Collections.Generic;

namespace MireRa.Chromium
{
    public class CefBrowserHelper
    {
        /// <summary>
        /// pName是要取得的参数名字;从请求的URL中取参数
        /// </summary>
        public static string GetParameter(string str, string pName, List<string> paraNames = null)
        {
            // A null or empty input yields null rather than an empty string.
            if (string.IsNullOrEmpty(str) || string.IsNullOrEmpty(pName))
            {
                return null;
            }

            string value = "";
            if (paraNames == null || paraNames.Count <= 0)
            {//这里的逻辑是基于参数内部都不含有&；无法取值时页面程序做了编码处理，先进行还原
                // Entities such as "&amp;" become "#amp;" so their '&' is not taken as a
                // separator. They are restored after reading.
                string code = str;
                string[] decode = { "&nbsp;", "&quot;", "&amp;", "&lt;", "&gt;" };
                string[] encode = { "#nbsp;", "#quot;", "#amp;", "#lt;", "#gt;" };
                for (int i = 0; i < encode.Length; i++)
                {
                    code = code.Replace(decode[i], encode[i]);
                }

                // Finds the first occurrence of the name that starts a parameter and is followed by '='.
                int index = code.IndexOf(pName);
                // The name counts only at the start of the string or after '&' or '?', and only if
                // it ends the string or is followed by '='; e.g. in "a=1&xname=2&name=3", the
                // "name" inside "xname" is skipped and the match at index 12 is used.
                while (index >= 0 && !((index == 0 || code[index - 1] == '&' || code[index - 1] == '?')
                    && (index + pName.Length == code.Length || code[index + pName.Length] == '=')))
                {
                    index = code.IndexOf(pName, index + 1);
                }
                if (index < 0)
                {
                    return null;
                }
                // 从pName最后后面取值，直到遇见&符号结束
                for (int i = index + pName.Length + 1; i < code.Length; i++)
                {
                    // Stops at the first real '&'; e.g. "a=1&name=x&amp;y&b=2" with pName "name"
                    // becomes "a=1&name=x#amp;y&b=2", reading yields "x#amp;y", and the restore
                    // loop below turns it back into "x&amp;y".
                    if (code[i] == '&')
                    {
                        break;
                    }
                    value += code[i];
                }

                // 还原解码
                for (int i = 0; i < decode.Length; i++)
                {
                    value = value.Replace(encode[i], decode[i]);
                }
            }
            else
            {
                // This branch skips the entity step and takes the first occurrence of pName
                // anywhere in str; reading again starts one character past the name, skipping the
                // '='.
                int index = str.IndexOf(pName);
                if (index < 0)
                {
                    return null;
                }
                // 从pName最后后面取值，遇见其它参数名或字符串结束
                for (int i = index + pName.Length + 1; i < str.Length; i++)
                {
                    bool find = false;
                    if (str[i] == '&')
                    {
                        // Only names other than pName end the value; e.g. for "q=a&b&c=1" with
                        // names q and c, the '&' before b is kept and the value is "a&b".
                        foreach (var v in paraNames)
                        {
                            if (v == pName)
                            {
                                continue;
                            }
                            // The search starts at this position, so only an "&name" beginning
                            // exactly here counts as a separator.
                            if (str.IndexOf("&" + v, i) == i)
                            {
                                find = true;
                                break;
                            }
                        }

                        if (find)
                        {
                            break;
                        }
                    }
                    value += str[i];
                }
            }

            return value;
        }

    }
}
