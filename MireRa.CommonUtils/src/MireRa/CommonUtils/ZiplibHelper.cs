using System;
using ICSharpCode.SharpZipLib.Zip;
using MireRa.CommonUtils.Logger;

namespace MireRa.CommonUtils
{
    /// <summary>
    /// Zip packages (courseware, tool packages, updates, classroom uploads), optionally with a
    /// password; an empty password means none.
    /// </summary>
    public static class ZiplibHelper
    {
        /// <summary>
        /// Extracts the whole package into targetDir (created when missing); throws on failure.
        /// </summary>
        public static void UnZip(string zipFile, string targetDir, string password = null)
        {
            FastZip fastZip = new FastZip();
            if (!string.IsNullOrEmpty(password))
            {
                fastZip.Password = password;
            }
            fastZip.ExtractZip(zipFile, targetDir, null);
        }

        /// <summary>
        /// Same as UnZip.
        /// </summary>
        public static void UnZipFile(string zipFile, string targetDir, string password = null)
        {
            UnZip(zipFile, targetDir, password);
        }

        /// <summary>
        /// Packs sourceDir with its sub-folders into zipFile; throws on failure.
        /// </summary>
        public static void Zip(string sourceDir, string zipFile, string password = null)
        {
            FastZip fastZip = new FastZip();
            if (!string.IsNullOrEmpty(password))
            {
                fastZip.Password = password;
            }
            fastZip.CreateZip(zipFile, sourceDir, true, null);
        }

        /// <summary>
        /// Packs a folder like Zip, but answers false (and logs) instead of throwing.
        /// </summary>
        public static bool ZipFileDictory(string sourceDir, string zipFile, string password = null)
        {
            try
            {
                Zip(sourceDir, zipFile, password);
                return true;
            }
            catch (Exception ex)
            {
                Log.Error("压缩文件夹失败:" + sourceDir, ex);
                return false;
            }
        }
    }
}
