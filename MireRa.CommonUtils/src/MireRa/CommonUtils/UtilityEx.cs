/*
 * GetExtensionFromURL returns the last extension after the final '/', dot included, so
 * "x/a/b.tar.gz" gives ".gz"; without a '/' it returns an empty string.
 */
using MireRa.Framework;
using System.Text.RegularExpressions;
using System.Windows;

namespace MireRa.CommonUtils
{
    public class UtilityEx
    {
        public static string GetExtensionFromURL(string uri)
        {
            string pattern = ".*/(.*?)(\\.\\w+)$";
            Match m = Regex.Match(uri.ToString(), pattern);
            if (m.Success && m.Groups.Count>0)
                return m.Groups[m.Groups.Count - 1].Value;
            return string.Empty;
        }


    }
}
