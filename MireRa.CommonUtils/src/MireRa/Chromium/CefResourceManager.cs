/*
 * Keeps a process-wide map from request Uris to cached image files under CefCache\Image in the
 * application root, persisted as one .info file per image. The static constructor creates the
 * folder and reloads the map from those .info files. SetFileUri adds an entry and writes its .info
 * file, and GetFileFromUri looks entries up. All map access after startup is guarded by one lock
 * object.
 */
using System;
using System.Collections.Generic;

namespace MireRa.Chromium
{
    /// <summary>
    /// 外部请求资源管理
    /// </summary>
    public class CefResourceManager
    {
        public static readonly string dumpImageDir;

        private static readonly object lockObj = new object();

        /// <summary>
        /// Static field initializers run before this body, so ImageResourceDict, declared further
        /// down, already exists when LoadAllInfo fills it.
        /// </summary>
        static CefResourceManager()
        {
            dumpImageDir = System.IO.Path.Combine(CommonUtils.ManageFileFolder.ConfigAppPath.ApplicationRootPath, "CefCache\\Image");
            if (!System.IO.Directory.Exists(dumpImageDir))
                System.IO.Directory.CreateDirectory(dumpImageDir);
            LoadAllInfo();
        }

        static void LoadAllInfo()
        {
            // Each .info file holds "fileName|uri", and the name is resolved against dumpImageDir;
            // entries that do not split into exactly two parts, whose file is gone, or that throw
            // are skipped without notice.
            foreach (var infoFile in System.IO.Directory.GetFiles(dumpImageDir, "*.info"))
            {
                try
                {
                    var fileInfo = System.IO.File.ReadAllText(infoFile);
                    if (!string.IsNullOrEmpty(fileInfo))
                    {
                        var ss = fileInfo.Split('|');
                        if (ss.Length == 2)
                        {
                            var file = System.IO.Path.Combine(dumpImageDir, ss[0]);
                            if (System.IO.File.Exists(file))
                            {
                                ImageResourceDict[new Uri(ss[1], UriKind.RelativeOrAbsolute)] = file;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// 获取指定Url请求的物理路径
        /// </summary>
        public static string GetFileFromUri(Uri uri)
        {
            // When the given Uri object is not found, a second key is tried, built from its string
            // with RelativeOrAbsolute the same way reloaded keys are built.
            Uri relativeUri = new Uri(uri.ToString(), UriKind.RelativeOrAbsolute);
            lock (lockObj)
            {
                if (ImageResourceDict.ContainsKey(uri))
                {
                    return ImageResourceDict[uri];
                }
                else if(ImageResourceDict.ContainsKey(relativeUri))
                {
                    return ImageResourceDict[relativeUri];
                }
            }
            return null;
        }

        private static readonly Dictionary<Uri, string> ImageResourceDict = new Dictionary<Uri, string>();
        /// <summary>
        /// 设置指定Url路径
        /// </summary>
        public static void SetFileUri(Uri uri, string file)
        {
            lock(lockObj)
            {
                ImageResourceDict[uri] = file;
                // The .info file sits next to the image as its path plus ".info"; only the file
                // name is stored, so on the next start the image is looked up inside dumpImageDir.
                System.IO.File.WriteAllText(new System.IO.FileInfo(file) + ".info", new System.IO.FileInfo(file).Name + "|" + uri);
            }
        }
    }
}
