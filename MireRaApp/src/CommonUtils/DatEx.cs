/*
 * Keeps named sections of key-to-object data in memory and loads or saves each whole section as
 * one BinaryFormatter file. Every read and write of a section goes through Section under syncRoot,
 * which creates a missing section as empty, so reading an unknown section returns null instead of
 * throwing. Nothing is written to disk until SaveDataInfo is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace MireRa.CommonUtils
{
    /// <summary>
    /// 分节的本地数据文件：每节是一个 键→对象 的字典，整节以二进制序列化存成一个文件。
    /// 只给节名的 GetData/SetData 读写该节的默认键。
    /// </summary>
    public static class DatEx
    {
        /// <summary>
        /// One lock for all sections; Section itself takes no lock, so every caller holds this one.
        /// </summary>
        private static readonly object syncRoot = new object();
        private static readonly Dictionary<string, Dictionary<string, object>> sections = new Dictionary<string, Dictionary<string, object>>();

        private static Dictionary<string, object> Section(string section)
        {
            Dictionary<string, object> data;
            if (!sections.TryGetValue(section, out data))
            {
                data = new Dictionary<string, object>();
                sections[section] = data;
            }
            return data;
        }

        public static void LoadDataInfo(string section, string path)
        {
            try
            {
                using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    // A file that holds something other than this dictionary type leaves an empty
                    // section; a missing or unreadable file is only logged, and the section keeps
                    // its previous content.
                    var data = new BinaryFormatter().Deserialize(fs) as Dictionary<string, object>;
                    lock (syncRoot)
                    {
                        sections[section] = data ?? new Dictionary<string, object>();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error("LoadDataInfo failed! " + path, ex);
            }
        }

        public static void SaveDataInfo(string section, string path)
        {
            try
            {
                lock (syncRoot)
                {
                    // Create truncates any existing file, and the lock is held during the write,
                    // so the section cannot change while it is being serialized.
                    using (var fs = new FileStream(path, FileMode.Create, FileAccess.Write))
                    {
                        new BinaryFormatter().Serialize(fs, Section(section));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error("SaveDataInfo failed! " + path, ex);
            }
        }

        /// <summary>
        /// 先建好文件所在目录再保存
        /// </summary>
        public static void SaveDataInfo1(string section, string path)
        {
            var dir = Path.GetDirectoryName(path);
            // For "data\\x.dat" the missing "data" directory is created first; a bare file name
            // has no directory and creates nothing.
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            SaveDataInfo(section, path);
        }

        public static object GetData(string section, string key)
        {
            lock (syncRoot)
            {
                object value;
                // Returns null both for a missing key and for a stored null; IsExist tells the two
                // apart.
                return Section(section).TryGetValue(key, out value) ? value : null;
            }
        }

        public static object GetData(string section)
        {
            return GetData(section, string.Empty);
        }

        public static void SetData(string section, string key, object data)
        {
            lock (syncRoot)
            {
                Section(section)[key] = data;
            }
        }

        public static void SetData(string section, object data)
        {
            SetData(section, string.Empty, data);
        }

        public static bool IsExist(string section, string key)
        {
            lock (syncRoot)
            {
                return Section(section).ContainsKey(key);
            }
        }
    }
}
