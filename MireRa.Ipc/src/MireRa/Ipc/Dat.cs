/*
 * Keeps one process-wide, string-keyed dictionary of arbitrary objects in static state and
 * persists it to disk with BinaryFormatter. LoadDataInfo replaces the whole dictionary with what
 * the file holds, and SaveDataInfo writes the current dictionary back. GetData, SetData and
 * IsExist touch memory only, so changes reach disk only when SaveDataInfo runs. Both file methods
 * use Default, which is config.dat in the application base directory, unless a path is passed.
 * Their errors are logged to the IPC channel and swallowed.
 */
using MireRa.Logger;

using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace MireRa.Ipc
{
    public class Dat
    {
        /// <summary>
        /// Starts empty, so lookups and writes work before any load. If the file's root object is
        /// not a Dictionary&lt;string, object&gt;, the as-cast in LoadDataInfo sets this to null.
        /// </summary>
        private static Dictionary<string, object> dic = new Dictionary<string, object>();

        private static string _default = AppDomain.CurrentDomain.BaseDirectory + "config.dat";

        public static string Default
        {
            get
            {
                return Dat._default;
            }
            set
            {
                // Null, empty and unchanged values are ignored, so Default can never become empty.
                if (Dat._default != value &&
                    !string.IsNullOrEmpty(value))
                {
                    Dat._default = value;
                }
            }
        }

        public static void LoadDataInfo(string path = "")
        {
            try
            {
                // An empty path falls back to Default. FileMode.Open throws on a missing file,
                // which lands in the catch and leaves the current dictionary untouched.
                using (var fs = new FileStream(string.IsNullOrEmpty(path) ? Dat.Default : path, FileMode.Open))
                {
                    var bf = new BinaryFormatter();
                    Dat.dic = bf.Deserialize(fs) as Dictionary<string, object>;
                }
            }
            catch(Exception ex)
            {
                Log<IPC>.Error("LoadDataInfo failed! " + ex.ToString());
            }
        }

        public static void SaveDataInfo(string path = "")
        {
            try
            {
                // OpenOrCreate makes the file if it does not exist. Stored values must be
                // serializable by BinaryFormatter, or Serialize throws and only a log entry
                // results.
                using (var fs = new FileStream(string.IsNullOrEmpty(path) ? Dat.Default : path, FileMode.OpenOrCreate))
                {
                    var bf = new BinaryFormatter();
                    bf.Serialize(fs, Dat.dic);
                }
            }
            catch(Exception ex)
            {
                Log<IPC>.Error("SaveDataInfo failed! " + ex.ToString());
            }
        }

        public static object GetData(string key)
        {
            object value = null;
            // A null dictionary, an empty one and a missing key all give null, so a stored null
            // looks the same as an absent key. IsExist tells them apart.
            if (Dat.dic == null || Dat.dic.Count == 0
                || !Dat.dic.ContainsKey(key))
            {
                return value;
            }
            value = Dat.dic[key];
            return value;
        }

        public static void SetData(string key, object data)
        {
            // Once a load has set the dictionary to null, writes are dropped without notice until
            // a later load succeeds.
            if (Dat.dic == null)
            {
                return;
            }
            // Replaces the value of an existing key rather than calling Add, which would throw on
            // a duplicate.
            if (Dat.dic.ContainsKey(key))
            {
                Dat.dic[key] = data;
            }
            else
            {
                Dat.dic.Add(key, data);
            }
        }

        public static bool IsExist(string key)
        {
            bool result = true;
            if (Dat.dic == null || Dat.dic.Count == 0
                || !Dat.dic.ContainsKey(key))
            {
                result = false;
            }
            return result;
        }
    }
}
