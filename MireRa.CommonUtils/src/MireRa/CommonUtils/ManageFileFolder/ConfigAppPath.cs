using System;
using System.IO;
using System.Reflection;

namespace MireRa.CommonUtils.ManageFileFolder
{
    /// <summary>
    /// Application folders: the program folder (where this assembly lies, as MireRaApp's
    /// GlobalConstant.ApplicationRootPath) and the named sub-folders under it.
    /// </summary>
    public static class ConfigAppPath
    {
        public static readonly string ApplicationRootPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        /// <summary>Per-user resource folder under the root (holds MyResource.db).</summary>
        public const string USERRESOURCE = "UserResource";

        /// <summary>Folder of class resources under a user's folder.</summary>
        public const string FolderName_ClassResource = "ClassResource";

        /// <summary>Cache of dictionary pronunciation audio.</summary>
        public static readonly string CiBaAudioPath = Path.Combine(ApplicationRootPath, "CiBaAudio");
    }

    /// <summary>
    /// Folder helpers used with ConfigAppPath.
    /// </summary>
    public static class FileOperateHelper
    {
        /// <summary>
        /// The program's temporary folder (%TEMP%\MireRa), created when missing.
        /// </summary>
        public static string GetTempPath()
        {
            return CreateDir(Path.Combine(Path.GetTempPath(), "MireRa"));
        }

        /// <summary>
        /// Creates the folder when missing and returns it.
        /// </summary>
        public static string CreateDir(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }
    }
}
