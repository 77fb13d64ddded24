/*
 * Keeps two in-memory indexes of previously received files under a ClassRemote folder in the
 * system temp path: one keyed by MD5 for streamed files, one keyed by URL for downloads. The
 * static constructor creates the folder and rebuilds both indexes from JSON sidecar files, .minfo
 * for MD5 entries and .uinfo for URL entries. Entries whose data file no longer exists are
 * skipped. Lookups and updates share one lock, and each Set call updates an index and writes a new
 * sidecar, so the entry is reloaded on the next start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
namespace MireRa.RemoteControl.RemoteFile
{
    /// <summary>
    /// 本地下载文件缓存基本类
    /// </summary>
    public class RemoteFileCacheManager
    {
        private static object lockObj = new object();
        private static Dictionary<string, StandFile> FileResourceDict = new Dictionary<string, StandFile>();
        public static readonly string FilesDir = Path.Combine(Path.GetTempPath(), "ClassRemote");

        private static Dictionary<string, StandFile> UrlResourceDict = new Dictionary<string, StandFile>();

        static RemoteFileCacheManager()
        {
            if (!Directory.Exists(FilesDir))
            {
                Directory.CreateDirectory(FilesDir);
            }
            LoadAllInfo();
        }

        /// <summary>
        /// 加载已有文件
        /// </summary>
        private static void LoadAllInfo()
        {
            // Unreadable or malformed sidecars are skipped, so one bad file does not stop loading.
            // When two sidecars share a key, the one enumerated later wins.
            foreach (var infoFile in Directory.GetFiles(FilesDir, "*.minfo"))
            {
                try
                {
                    var json = File.ReadAllText(infoFile);
                    if (!string.IsNullOrEmpty(json))
                    {
                        var standFile = JsonConvert.DeserializeObject<StandFile>(json);
                        if (standFile != null && File.Exists(standFile.fullName))
                        {
                            lock (lockObj)
                            {
                                FileResourceDict[standFile.md5] = standFile;
                            }
                        }
                    }
                }
                catch { }
            }
            foreach (var infoFile in Directory.GetFiles(FilesDir, "*.uinfo"))
            {
                try
                {
                    var json = File.ReadAllText(infoFile);
                    if (!string.IsNullOrEmpty(json))
                    {
                        var standFile = JsonConvert.DeserializeObject<StandFile>(json);
                        if (standFile != null && File.Exists(standFile.fullName))
                        {
                            lock (lockObj)
                            {
                                UrlResourceDict[standFile.url] = standFile;
                            }
                        }
                    }
                }
                catch { }
            }
        }


        /// <summary>
        /// 获取文件对象
        /// </summary>
        /// <param name="url"></param>
        public static StandFile GetFileFromUrl(string url)
        {
            lock (lockObj)
            {
                if (UrlResourceDict.ContainsKey(url))
                {
                    return UrlResourceDict[url];
                }
                return null;
            }
        }
        /// <summary>
        /// 获取文件对象
        /// </summary>
        /// <param name="md5"></param>
        public static StandFile GetFileFromMd5(string md5)
        {
            lock (lockObj)
            {
                if (FileResourceDict.ContainsKey(md5))
                {
                    return FileResourceDict[md5];
                }
                return null;
            }
        }

        /// <summary>
        /// 根据md5生成一个完整文件路径
        /// </summary>
        /// <param name="md5"></param>
        /// <returns></returns>
        public static string CreateRandomFileFromMd5(string md5, string filename)
        {
            // The MD5 arrives in the peer's JSON, so the combined path is checked to stay inside
            // FilesDir. A value such as "..\x", or a rooted path, would resolve elsewhere and is
            // replaced by a fresh GUID folder.
            var dir = Path.Combine(FilesDir, md5);
            if (!IsUnderFilesDir(dir))
            {
                dir = Path.Combine(FilesDir, Guid.NewGuid().ToString());
            }
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            // Path.GetFileName drops any directory part of the name. An existing file at that path
            // is deleted, so reception starts from an empty file.
            var filePath = Path.Combine(dir, Path.GetFileName(filename));
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            return filePath;
        }
        /// <summary>
        /// Compares full paths case-insensitively after trimming trailing separators. Appending a
        /// separator to root keeps a sibling such as ClassRemote2 from matching ClassRemote.
        /// </summary>
        private static bool IsUnderFilesDir(string path)
        {
            var root = Path.GetFullPath(FilesDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            var full = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            return string.Equals(full, root, StringComparison.OrdinalIgnoreCase)
                || full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 根据URl生成临时路径
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static string CreateRandomFileFromUrl(string filename)
        {
            var dir = Path.Combine(FilesDir, Guid.NewGuid().ToString());
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            return Path.Combine(dir, Path.GetFileName(filename));
        }

        /// <summary>
        /// 设置文件对象
        /// </summary>
        public static void SetFileUrl(string uri, StandFile file)
        {
            lock (lockObj)
            {
                //缓存
                var idx = Path.GetDirectoryName(file.fullName).TrimEnd('\\').TrimEnd('/') + ".uinfo";
                // The .uinfo sidecar takes the name of the download's GUID folder and sits beside
                // it in FilesDir. For example, folder ClassRemote\{guid} gives
                // ClassRemote\{guid}.uinfo, which LoadAllInfo finds on the next start.
                UrlResourceDict[uri] = file;
                File.WriteAllText(idx, JsonConvert.SerializeObject(file));
            }
        }
        /// <summary>
        /// 设置文件对象
        /// </summary>
        public static void SetFileMd5(string md5, StandFile file)
        {
            lock (lockObj)
            {
                //缓存
                var idx = Path.Combine(FilesDir, Guid.NewGuid().ToString() + ".minfo");
                // Every call writes a new GUID-named .minfo, even for an MD5 already cached, so
                // one key can gain several sidecars.
                FileResourceDict[md5] = file;
                File.WriteAllText(idx, JsonConvert.SerializeObject(file));
            }
        }
    }
}
