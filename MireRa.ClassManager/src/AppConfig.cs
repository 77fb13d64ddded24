/*
 * Builds service URLs from app.config settings. Each property joins a domain setting (HTDomain for
 * content, ClassDomain for classes and students) with a path setting read through Get. Nothing is
 * cached in this class, so every property access reads AppSettings again.
 */
using System.Configuration;

namespace MireRa.ClassManager
{
    internal static class AppConfig
    {
        internal static string StudentGetContentUrl
        {
            get { return ConfigurationManager.AppSettings["HTDomain"] + Get("StudentGetContentUrl"); }
        }

        internal static string StudentUpdateContentUrl
        {
            get { return ConfigurationManager.AppSettings["HTDomain"] + Get("StudentUpdateContent"); }
        }

        internal static string StudentGetClassesUrl
        {
            get { return ConfigurationManager.AppSettings["ClassDomain"] + Get("StudentGetClassesUrl"); }
        }

        internal static string StudentUpdateClassesUrl
        {
            get { return ConfigurationManager.AppSettings["ClassDomain"] + Get("StudentUpdateClassesUrl"); }
        }

        internal static string StudentGetStudensUrl
        {
            get { return ConfigurationManager.AppSettings["ClassDomain"] + Get("StudentGetStudensUrl"); }
        }

        internal static string StudentUpdateStudensUrl
        {
            get { return ConfigurationManager.AppSettings["ClassDomain"] + Get("StudentUpdateStudensUrl"); }
        }

        /// <summary>
        /// A missing key gives null. The + operator treats null as empty, so a URL property then
        /// returns only the part that exists instead of throwing.
        /// </summary>
        public static string Get(string name)
        {
            return ConfigurationManager.AppSettings[name];
        }
    }
}
