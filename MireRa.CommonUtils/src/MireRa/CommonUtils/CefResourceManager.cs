using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace MireRa.CommonUtils
{
    public class CefResourceManager
    {
        /// <summary>
        /// 资源存放目录
        /// </summary>
        public static readonly string dumpImageDir;

        /// <summary>
        /// 锁对象
        /// </summary>
        private static readonly object lockObj = new object();
        /// <summary>
        /// 数据Uri映射表
        /// </summary>
        private static readonly Dictionary<Uri, string> ImageResourceDict = new Dictionary<Uri, string>();
        /// <summary>
        /// 初始化图片Uri映射
        /// </summary>
        static CefResourceManager()
        {
            // The path is relative to the assembly location, not the working directory: an
            // assembly in folder D gives D\CefCache\Image.
            dumpImageDir = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), @"CefCache\Image");
            if (!Directory.Exists(dumpImageDir))
            {
                Directory.CreateDirectory(dumpImageDir);
            }
            LoadAllInfo();
        }
        /// <summary>
        /// 加载所有的Uri信息
        /// </summary>
        private static void LoadAllInfo()
        {
            string[] infos = Directory.GetFiles(dumpImageDir, "*.info");
            foreach (string infofile in infos)
            {
                // Any unreadable or malformed sidecar, including one with an invalid URI, is
                // ignored, so one bad file does not stop loading.
                try
                {
                    string infoContent = File.ReadAllText(infofile);
                    if (!string.IsNullOrEmpty(infoContent))
                    {
                        string[] infoArray = infoContent.Split('|');
                        // Only contents that split into exactly two parts are used, so a name or
                        // URI containing '|' is skipped. The image is looked up by name in this
                        // folder and must still exist.
                        if (infoArray.Length == 2)
                        {
                            string disImageFile = Path.Combine(dumpImageDir, infoArray[0]);
                            if (File.Exists(disImageFile))
                            {
                                Uri uri = new Uri(infoArray[1], UriKind.RelativeOrAbsolute);
                                ImageResourceDict[uri] = disImageFile;
                            }
                        }
                    }

                }
                catch
                { }

            }
        }
        /// <summary>
        /// 通过一个Uri找到对应的文件路径
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public static string GetFileFromUri(Uri uri)
        {
            //传入的Uri格式为https://www.baidu.com/img/dong_f4154e6508cc0d60c0e7cecf1bf7b37b.gif
            //如果在字典中没有找到的话，格式可能为www.baidu.com/img/dong_f4154e6508cc0d60c0e7cecf1bf7b37b.gif
            //这里要通过ToString再生成一个不带协议头的Uri，然后再尝试获取一遍
            Uri strUri = new Uri(uri.ToString(), UriKind.RelativeOrAbsolute);
            // The dictionary is read here under lockObj, the same lock SetFileUri writes under.
            lock (lockObj)
            {
                if(ImageResourceDict.ContainsKey(uri))
                {
                    return ImageResourceDict[uri];
                }
                if(ImageResourceDict.ContainsKey(strUri))
                {
                    return ImageResourceDict[strUri];
                }
            }
            return null;
        }
        /// <summary>
        /// 设置一个Uri和一个文件的关联
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="file"></param>
        public static void SetFileUri(Uri uri, string file)
        {
            lock (lockObj)
            {
                // The map and the sidecar are updated together under the lock. A mapping survives
                // a restart only if file lies in dumpImageDir, because LoadAllInfo reads sidecars
                // only there.
                ImageResourceDict[uri] = file;
                FileInfo uriFile = new FileInfo(file);
                // FileInfo's ToString gives the path as it was passed, so "x\a.gif" produces
                // "x\a.gif.info" containing "a.gif|" followed by the URI; an existing sidecar is
                // overwritten.
                string uriInfoFile = uriFile + ".info";
                string uriInfo = uriFile.Name + "|" + uri;
                File.WriteAllText(uriInfoFile, uriInfo);
            }
        }
    }
}
