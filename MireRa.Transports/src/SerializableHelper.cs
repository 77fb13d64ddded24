/*
 * Static helpers that convert objects to and from files, byte arrays, Base64 strings and XML, with
 * optional GZip. The file savers follow one pattern: serialize to bytes, optionally compress,
 * delete any existing file, then write the bytes raw. The loaders read the whole file, optionally
 * decompress, and deserialize, so the hascompress flag must match the one used when saving. Binary
 * conversion uses BinaryFormatter with a UBinder tied to the expected type in both directions, and
 * Clone chains the two. A missing file loads as null, and a null input saves nothing and returns
 * false.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace MireRa.Transports
{
    //c# 实体对象与文件，字符串之间的相互转化！
    class SerializableHelper
    {
        /// <summary>
        /// 从文件读取一个实体类对象
        /// </summary>
        public static T LoadBinaryFile<T>(string path, bool hascompress) where T : class
        {
            if (!File.Exists(path))
            {
                return null;
            }

            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                BinaryReader br = new BinaryReader(stream);
                byte[] bytes = new byte[stream.Length];
                // The whole file is read in a single call. The length is cast to int, so the file
                // must stay under 2 GB.
                br.Read(bytes, 0, (int)stream.Length);

                if (hascompress)
                {
                    // Decompression comes first because SaveAsBinary compresses after serializing.
                    return ByteToObject<T>(UnCompress(bytes));
                }
                return ByteToObject<T>(bytes);
            }
        }

        /// <summary>
        /// 把实体类对象保存到文件
        /// </summary>
        public static bool SaveAsBinary(object objectToSave, string path, bool hascompress)
        {
            if (objectToSave != null)
            {
                byte[] bytes = ObjectToByte(objectToSave);
                if (hascompress)
                {
                    bytes = Compress(bytes);
                }

                if (bytes != null)
                {
                    if (!Directory.Exists(Path.GetDirectoryName(path)))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(path));
                    }

                    // Deleting first means OpenOrCreate starts from an empty file, so a shorter
                    // payload leaves no tail of the old content behind.
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }

                    using (FileStream steam = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write))
                    {
                        using (BinaryWriter binarywrite = new BinaryWriter(steam))
                        {
                            // Write(byte[]) emits the bytes with no length prefix, which is why
                            // the loaders can treat the whole file length as payload.
                            binarywrite.Write(bytes);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 从文件读取一个实体类对象
        /// </summary>
        public static T LoadJsonFile<T>(string path, bool hascompress) where T : class
        {
            if (!File.Exists(path))
            {
                return null;
            }

            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                BinaryReader br = new BinaryReader(stream);
                byte[] bytes = new byte[stream.Length];
                br.Read(bytes, 0, (int)stream.Length);
                if (hascompress)
                {
                    bytes = UnCompress(bytes);
                }

                // UTF-8 here matches the encoding SaveAsJson used. A null result from the JSON
                // parser is returned as is.
                return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(System.Text.Encoding.UTF8.GetString(bytes));
            }
        }

        /// <summary>
        /// 把实体类对象以JSon格式保存到文件
        /// </summary>
        public static bool SaveAsJson(object objectToSave, string path, bool hascompress)
        {
            if (objectToSave != null)
            {
                string json = Newtonsoft.Json.JsonConvert.SerializeObject(objectToSave);
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(json);
                if (hascompress)
                {
                    bytes = Compress(bytes);
                }

                if (bytes != null)
                {
                    if (!Directory.Exists(Path.GetDirectoryName(path)))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(path));
                    }

                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }

                    using (FileStream steam = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write))
                    {
                        using (BinaryWriter binarywrite = new BinaryWriter(steam))
                        {
                            binarywrite.Write(bytes);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 从文件读取字符串
        /// </summary>
        public static string LoadTxtFile(string path, bool hascompress)
        {
            if (!File.Exists(path))
            {
                return null;
            }

            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                BinaryReader br = new BinaryReader(stream);
                byte[] bytes = new byte[stream.Length];
                br.Read(bytes, 0, (int)stream.Length);
                if (hascompress)
                {
                    return System.Text.Encoding.UTF8.GetString(UnCompress(bytes));
                }
                return System.Text.Encoding.UTF8.GetString(bytes);
            }
        }

        /// <summary>
        /// 把字符串保存字符串到文件中
        /// </summary>
        public static bool SaveTxtFile(string txt, string path, bool hascompress)
        {
            if (txt != null)
            {
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(txt);
                if (hascompress)
                {
                    bytes = Compress(bytes);
                }

                // Unlike the two savers above, the parent directory is not created, so it must
                // already exist.
                if (bytes != null)
                {
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }

                    using (FileStream steam = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write))
                    {
                        using (BinaryWriter binarywrite = new BinaryWriter(steam))
                        {
                            binarywrite.Write(bytes);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 压缩
        /// </summary>
        /// <param name="data">压缩的数据</param>
        /// <returns>压缩后的byte数组</returns>
        public static byte[] Compress(byte[] data)
        {
            MemoryStream ms = new MemoryStream();

            // leaveOpen is true so ms survives the GZip close. Closing zip before ToArray flushes
            // the GZip footer, and MemoryStream.ToArray still returns the data after the stream is
            // closed.
            System.IO.Compression.GZipStream zip = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionMode.Compress, true);
            zip.Write(data, 0, data.Length);
            zip.Close();
            zip.Dispose();
            ms.Close();
            ms.Dispose();
            return ms.ToArray();
        }

        /// <summary>
        /// 解压
        /// </summary>
        /// <param name="data">解压的数据</param>
        /// <returns>解压后的byte数组</returns>
        public static byte[] UnCompress(byte[] data)
        {
            MemoryStream ms = new MemoryStream(data);
            System.IO.Compression.GZipStream gzip = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionMode.Decompress, true);

            byte[] buffer = new byte[1024 * 4];
            int n = 0;
            MemoryStream tempms = new MemoryStream();
            // Decompresses in 4 KB chunks until Read returns 0, so the output size need not be
            // known in advance.
            while ((n = gzip.Read(buffer, 0, buffer.Length)) != 0)
            {
                tempms.Write(buffer, 0, n);
            }
            tempms.Position = 0;
            return tempms.ToArray();
        }

        #region 3、把实体对象转化为byte数组，byte数组转化为实体对象；把实体对象转化byte数组的字符串，byte数组的字符串转化为实体对象

        /// <summary>
        /// 对象转byte数组
        /// </summary>
        public static byte[] ObjectToByte(object obj)
        {
            // UBinder reads back only the types an object of the given type is made of.
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            MemoryStream ms = new MemoryStream();
            // The binder is built from the object's own runtime type, and ByteToObject must be
            // given a compatible type to read the bytes back.
            formatter.Binder = new UBinder(obj.GetType());
            formatter.Serialize(ms, obj);
            ms.Position = 0;
            // The serialized length is cast to int, so the payload must fit a single array.
            byte[] bytes = new byte[(int)ms.Length];
            ms.Read(bytes, 0, bytes.Length);
            ms.Close();
            ms.Dispose();
            return bytes;
        }

        /// <summary>
        /// byte数组转成对象
        /// </summary>
        public static object ByteToObject(byte[] data, System.Type type)
        {
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            formatter.Binder = new UBinder(type);
            MemoryStream ms = new MemoryStream();
            ms.Write(data, 0, data.Length);
            ms.Position = 0; // 此句不能少，少了无法反序列化
            return formatter.Deserialize(ms);
        }

        /// <summary>
        /// byte数组转字符串
        /// </summary>
        public static string ByteToString(byte[] data)
        {
            return Convert.ToBase64String(data);
        }

        /// <summary>
        /// 从字符串转byte数组
        /// </summary>
        public static byte[] StringToByte(string byteStr)
        {
            return Convert.FromBase64String(byteStr);
        }

        /// <summary>
        /// byte数组转成对象
        /// </summary>
        public static T ByteToObject<T>(byte[] data) where T : class
        {
            // The as cast yields null when the result is not a T, instead of throwing.
            return ByteToObject(data, typeof(T)) as T;
        }

        /// <summary>
        /// 字符串转成对象
        /// </summary>
        public static T ByteStringToObject<T>(string data) where T : class
        {
            // Base64 text from ByteToString is decoded and then deserialized in binary.
            return ByteToObject(StringToByte(data), typeof(T)) as T;
        }

        /// <summary>
        /// 静态泛型方法：将Xml字符串反序列化为一个对象
        /// </summary>
        /// <remarks>
        /// 使用示例:
        /// <example>
        /// YourObjectType yourObject = Deserialize<YourObjectType>(yourXmlString);
        /// </example>
        /// </remarks>
        /// <typeparam name="T">返回对象的类型</typeparam>
        /// <param name="Xml">串行化的Xml字符串</param>
        /// <returns>反序列化后的对象实例。如果失败，返回默认值</returns>
        public static T Deserialize<T>(string Xml)
        {

            object result = Deserialize(Xml, typeof(T));
            // A null or mismatched result gives default(T), which is null for reference types and
            // zero-like values for value types.
            if (result is T)
            {
                return (T)result;
            }

            return default(T);
        }

        /// <summary>
        /// 通用反序列化方法
        /// </summary>
        public static object Deserialize(string Xml, Type ThisType)
        {
            XmlSerializer xs = null;
            object result;

            xs = new XmlSerializer(ThisType);

            try
            {
                using (System.IO.StringReader read = new System.IO.StringReader(Xml))
                {
                    result = xs.Deserialize(read);
                }
            }
            catch (Exception ex)
            {
                bool hasBOM = false;
                // Only builds the error text. It reports whether the input starts with the UTF-8
                // preamble decoded as a string, together with the full XML and the target type.
                if (Xml != null && Xml.StartsWith(System.Text.Encoding.UTF8.GetString(System.Text.Encoding.UTF8.GetPreamble())))
                {
                    hasBOM = true;
                }

                throw new System.ApplicationException(string.Format("Couldn't parse XML: '{0}'; Contains BOM: {1}; Type: {2}.", Xml, hasBOM, ThisType.FullName), ex);
            }

            return result;
        }

        /// <summary>
        /// 将一个对象序列化为XML字符串
        /// </summary>
        /// <param name="ObjectToSerialize">要序列化的对象</param>
        /// <returns>序列化产生的XML字符串</returns>
        public static string Serialize(object ObjectToSerialize)
        {
            string retVal = null;

            try
            {
                var xs = new XmlSerializer(ObjectToSerialize.GetType());
                using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                {
                    // UTF8Encoding(false) writes no preamble, so Serialize output does not trip
                    // the preamble check in Deserialize.
                    var xtw = new XmlTextWriter(ms, new System.Text.UTF8Encoding(false));
                    xtw.Formatting = Formatting.Indented;
                    xs.Serialize(xtw, ObjectToSerialize);
                    xtw.Flush();
                    xtw.Close();
                    // The second argument makes the decoder throw on invalid bytes rather than
                    // substitute them, and that exception is wrapped by the catch below.
                    retVal = new System.Text.UTF8Encoding(false, true).GetString(ms.ToArray());
                }
            }
            catch (Exception ex)
            {
                throw new System.ApplicationException("Couldn't Serialize Object:" + ObjectToSerialize.GetType().Name, ex);
            }

            return retVal;
        }


        /// <summary>
        /// 验证文件
        /// </summary>
        /// <param name="fileName">文件路径</param>
        /// <returns>文件的MD5值</returns>
        public static String GetMD5HashFromFile(String fileName)
        {
            // FileShare.ReadWrite allows hashing a file that another stream still has open for
            // writing. The 16-byte MD5 becomes 32 lowercase hex characters, two per byte via "x2".
            System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
            System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] hash = md5.ComputeHash(fs);
            fs.Close();

            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("x2"));
            }

            return sb.ToString();
        }

        /// <summary>
        /// 对一个序列化对象实现深拷贝（即创建一个新的副本，它与原始对象不共享任何内容）
        /// </summary>
        public static T Clone<T>(T obj) where T : class
        {
            // A binary round trip, so obj and everything it references must be serializable and
            // accepted by the binder for T.
            return ByteToObject<T>(ObjectToByte(obj));
        }

        #region GZIP

        /// <summary>
        /// GZIP压缩
        /// </summary>
        public static string GZIPCompress(string str)
        {
            // Encoding.Default is the system code page. GZIPDecompress uses the same encoding, so
            // the pair round-trips under the same system setting.
            return System.Convert.ToBase64String(Compress(System.Text.Encoding.Default.GetBytes(str)));
        }

        /// <summary>
        /// GZIP解压
        /// </summary>
        public static string GZIPDecompress(string str)
        {
            byte[] bytes = System.Convert.FromBase64String(str);
            return System.Text.Encoding.Default.GetString(UnCompress(bytes));
        }

        #endregion
        public class UBinder : System.Runtime.Serialization.SerializationBinder
        {
            /// <summary>
            /// All binding decisions are delegated to the CommonUtils binder built for the same
            /// type.
            /// </summary>
            MireRa.CommonUtils.SerializableHelper.UBinder expected;

            public UBinder(Type t)
            {
                expected = new MireRa.CommonUtils.SerializableHelper.UBinder(t);
            }

            public override Type BindToType(string assemblyName, string typeName)
            {
                // The type name is looked up in the bound type's assembly, then in the named one,
                // and a type that an object of the bound type is not made of is refused.
                return expected.BindToType(assemblyName, typeName);
            }
        }

        #endregion
    }
}
