/*
 * Converts objects and strings to bytes and back, and stores those bytes in files. The Save and
 * Load pairs write and read raw bytes, with optional GZip through Compress and UnCompress, so a
 * file must be loaded with the same hascompress flag it was saved with. Binary object data goes
 * through BinaryFormatter with a UBinder built from the target type, and on reading that binder
 * admits only the types reachable from the target type's serialized fields. The XML, Base64, MD5
 * and JSON helpers stand alone and share no state.
 */
namespace MireRa.CommonUtils
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Security.Cryptography;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// 序列化相关的静态方法
    /// </summary>
    public class SerializableHelper
    {
        #region 二进制序列化
        /// <summary>
        /// 打开二进制文件
        /// </summary> 
        public static T LoadBinaryFile<T>(string path, bool hascompress) where T : class
        {
            // A missing file gives null rather than an exception; any other open, read or
            // deserialize failure throws.
            if (!File.Exists(path))
                return null;
            using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                BinaryReader binaryReader = new BinaryReader(fileStream);
                // The whole file is read into one buffer, since SaveAsBinary writes the bytes with
                // no length prefix and the file length is the data length.
                var bytes = new byte[fileStream.Length];
                binaryReader.Read(bytes, 0, (int)fileStream.Length);
                // hascompress must match the flag used when saving; otherwise GZip data is passed
                // to the formatter as it is.
                if (hascompress)
                    return ByteToObject<T>(UnCompress(bytes));
                else
                    return ByteToObject<T>(bytes);
            }
        }

        /// <summary>
        /// 二进制方式保存文件类,当集合中存在同一个对象的多个引用时会自动保持此关系
        /// </summary>
        /// <param name="objectToSave">指定类型，要保存的对象</param>
        /// <param name="path">保存的路径</param>
        /// <returns>true是成功，false是失败</returns>
        public static bool SaveAsBinary<T>(T objectToSave, string path, bool hascompress) where T : class
        {
            // False is returned only for a null object; serialization and file errors throw
            // instead.
            if (objectToSave != null)
            {
                byte[] bytes = ObjectToByte(objectToSave);
                if (hascompress)
                    bytes = Compress(bytes);
                if (bytes != null)
                {
                    // The old file is deleted first because FileMode.OpenOrCreate does not
                    // truncate, so a shorter new file would otherwise keep the tail of a longer
                    // earlier one.
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                    using (FileStream fileStream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write))
                    {
                        using (BinaryWriter binaryWriter = new BinaryWriter(fileStream))
                        {
                            // BinaryWriter.Write(byte[]) writes the raw bytes without a length
                            // prefix, which is the layout LoadBinaryFile reads back.
                            binaryWriter.Write(bytes);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 打开TXT文件
        /// </summary>
        public static string LoadTxtFile(string path, bool hascompress)
        {
            if (!File.Exists(path))
                return null;
            using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                BinaryReader binaryReader = new BinaryReader(fileStream);
                var bytes = new byte[fileStream.Length];
                binaryReader.Read(bytes, 0, (int)fileStream.Length);
                // Text here is always UTF-8, unlike GZIPCompress and GZIPDecompress, which use
                // Encoding.Default.
                if (hascompress)
                    return Encoding.UTF8.GetString(UnCompress(bytes));
                else
                    return Encoding.UTF8.GetString(bytes);
            }
        }

        /// <summary>
        /// 保存TXT文件，可选择压缩
        /// </summary>     
        /// <param name="txt">要保存的字符串</param>
        /// <param name="path">保存的路径</param>
        /// <returns>true是成功，false是失败</returns>
        public static bool SaveTxtFile(string txt, string path, bool hascompress)
        {
            if (txt != null)
            {
                var bytes = Encoding.UTF8.GetBytes(txt);
                if (hascompress)
                    bytes = Compress(bytes);
                if (bytes != null)
                {
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }

                    using (FileStream fileStream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write))
                    {
                        using (BinaryWriter binaryWriter = new BinaryWriter(fileStream))
                        {
                            binaryWriter.Write(bytes);
                            return true;
                        }
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// 压缩数据
        /// </summary>
        /// <param name="data">待压缩的数据</param>
        /// <returns>压缩后的数据</returns>
        public static byte[] Compress(byte[] data)
        {
            // The GZipStream is opened with leaveOpen true and closed first so its final block is
            // flushed into ms; MemoryStream.ToArray still returns the contents after the stream is
            // closed.
            MemoryStream ms = new MemoryStream();
            GZipStream compressedzipStream = new GZipStream(ms, CompressionMode.Compress, true);
            compressedzipStream.Write(data, 0, data.Length);
            compressedzipStream.Close();
            compressedzipStream.Dispose();
            ms.Close();
            ms.Dispose();
            return ms.ToArray();
        }
        /// <summary>
        /// 解压数据
        /// </summary>
        /// <param name="data">待解压的数据</param>
        /// <returns>解压后的数据</returns>
        public static byte[] UnCompress(byte[] data)
        {

            GZipStream compressedzipStream = new GZipStream(new MemoryStream(data), CompressionMode.Decompress, true);
            byte[] buffer = new byte[1024 * 4]; int i = 0;
            MemoryStream newms = new MemoryStream();
            // Copies in 4 KB chunks until Read returns 0, so the decompressed size need not be
            // known beforehand.
            while ((i = compressedzipStream.Read(buffer, 0, buffer.Length)) != 0)
            {
                newms.Write(buffer, 0, i);
            }
            newms.Position = 0;

            return newms.ToArray();
        }

        #endregion 二进制序列化


        #region 二进制转换

        /// <summary>
        /// 对象序列化二进制
        /// </summary>        
        public static byte[] ObjectToByte(object obj)
        {
            // A null obj throws at GetType. UBinder overrides only BindToType, so on writing the
            // formatter records type names as usual.
            BinaryFormatter bFormatter = new BinaryFormatter();
            MemoryStream mstream = new MemoryStream();
            bFormatter.Binder = new UBinder(obj.GetType());
            bFormatter.Serialize(mstream, obj);
            // Serialize leaves the position at the end, so it is rewound before copying from byte
            // 0.
            mstream.Position = 0;
            byte[] bytes = new byte[mstream.Length];
            mstream.Read(bytes, 0, bytes.Length);
            mstream.Close();
            mstream.Dispose();
            return bytes;
        }

        /// <summary>
        /// 二进制反序列化对象
        /// </summary> 
        public static object ByteToObject(byte[] data, Type type)
        {
            // The binder is built from the expected type, so data naming any type outside that
            // type's reachable set throws SerializationException.
            BinaryFormatter bFormatter = new BinaryFormatter();
            bFormatter.Binder = new UBinder(type);
            MemoryStream mstream = new MemoryStream();
            mstream.Write(data, 0, data.Length);
            mstream.Position = 0;
            return bFormatter.Deserialize(mstream);
        }

        /// <summary>
        /// 二进制序列成字符
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string ByteToString(byte[] data)
        {
            return Convert.ToBase64String(data);
        }

        /// <summary>
        /// 字符转成二进制序列
        /// </summary>
        /// <param name="byteStr"></param>
        /// <returns></returns>
        public static byte[] StringToByte(string byteStr)
        {
            return Convert.FromBase64String(byteStr);
        }

        /// <summary>
        /// 二进制反序列化对象
        /// </summary> 
        public static T ByteToObject<T>(byte[] data) where T : class
        {
            // The as cast gives null when the root object is some other type the binder still
            // admitted, such as one of T's field types.
            return ByteToObject(data, typeof(T)) as T;
        }

        /// <summary>
        /// 二进制序列化字符串反序列化对象
        /// </summary> 
        public static T ByteStringToObject<T>(string data) where T : class
        {
            return ByteToObject(StringToByte(data), typeof(T)) as T;
        }

        #endregion 二进制转换


        #region XML序列化、反序列化、保存和打开

        /// <summary>
        /// 将Xml字符串反序列化为给定类型的对象
        /// </summary>
        /// <typeparam name="T">	指定类型</typeparam>
        /// <param name="Xml"></param>  
        /// <returns>反序列化对象</returns>
        public static T Deserialize<T>(string Xml)
        {
            var obj = Deserialize(Xml, typeof(T));
            // An object that is not a T yields default(T) instead of an exception.
            if (obj is T)
                return (T)obj;
            else
                return default(T);
        }

        /// <summary>
        /// 将给定类型的Xml数据反序列化
        /// </summary>
        /// <param mName="Xml">Xml字符串</param>
        /// <returns>序列化对象</returns>
        public static object Deserialize(string Xml, Type ThisType)
        {
            XmlSerializer xmldes = new XmlSerializer(ThisType);
            try
            {
                using (StringReader sr = new StringReader(Xml))
                {
                    return xmldes.Deserialize(sr);
                }
            }
            catch (Exception e)
            {
                // Any parse failure is rethrown as ApplicationException carrying the XML text, the
                // type name and whether the text starts with the byte order mark U+FEFF, which is
                // what GetString makes of the UTF-8 preamble.
                bool hasPreamble = false; //必须包含字节顺序标记
                if (Xml != null && Xml.StartsWith(Encoding.UTF8.GetString(Encoding.UTF8.GetPreamble())))
                    hasPreamble = true;
                throw new ApplicationException(string.Format("Couldn't parse XML: '{0}'; Contains BOM: {1}; Type: {2}.", Xml, hasPreamble, ThisType.FullName), e);
            }
        }

        /// <summary>
        /// 将对象序列化为Xml数据返回数据字符串
        /// </summary>
        /// <param name="ObjectToSerialize"></param>
        /// <returns></returns>
        public static string Serialize(object ObjectToSerialize)
        {
            string Value = null;
            try
            {
                XmlSerializer xmldes = new XmlSerializer(ObjectToSerialize.GetType());
                using (MemoryStream memStream = new MemoryStream())
                {
                    // UTF8Encoding(false) writes no byte order mark, and decoding with
                    // throwOnInvalidBytes true makes bad bytes throw instead of becoming
                    // replacement characters; the result is indented XML text.
                    XmlTextWriter writer = new XmlTextWriter(memStream, new UTF8Encoding(false));
                    writer.Formatting = System.Xml.Formatting.Indented;
                    xmldes.Serialize(writer, ObjectToSerialize);
                    writer.Flush();
                    writer.Close();
                    Value = new UTF8Encoding(false, true).GetString(memStream.ToArray());
                }
            }
            catch (Exception e)
            {
                throw new ApplicationException("Couldn't Serialize Object:" + ObjectToSerialize.GetType().Name, e);
            }
            return Value;
        }

        #endregion XML序列化、反序列化、保存和打开

        #region 文件MD5哈希值
        /// <summary>
        /// FileStream获取文件的MD5哈希值
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string GetMD5HashFromFile(string fileName)
        {
            // FileShare.ReadWrite lets the hash be taken of a file another process holds open for
            // writing; the result is 32 lowercase hex digits.
            using (FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                MD5 md5 = new MD5CryptoServiceProvider();
                byte[] retVal = md5.ComputeHash(file);
                file.Close();
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < retVal.Length; i++)
                {
                    sb.Append(retVal[i].ToString("x2"));
                }
                return sb.ToString();
            }
        }
        #endregion

        #region 对象克隆

        /// <summary>
        /// 克隆对象。实现了ISerializable 接口，
        /// 或者标记了SerializableAttribute 特性 。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static T Clone<T>(T obj) where T : class
        {
            // Deep copy through BinaryFormatter: writing uses obj's runtime type but reading binds
            // to T, so an object of a derived class passed as T is refused unless that class is
            // reachable from T's fields.
            return ByteToObject<T>(ObjectToByte(obj));
        }
        #endregion 对象克隆

        #region JSON方法一:将对象序列化为JSON格式

        /// <summary>
        /// 通过JSON序列化的方式克隆对象
        /// </summary>
        /// <param name="obj">对象</param>
        /// <returns>克隆的对象</returns>
        public static T CloneByJsonWay<T>(T obj) where T : class
        {
            // Json.NET's default settings copy only what it serializes, and a reference held twice
            // inside obj becomes two separate copies.
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(obj));
        }
        #endregion JSON方法一:将对象序列化为JSON格式

        public static string GZIPCompress(string str)
        {
            // Encoding.Default is used here, not UTF-8, so text from GZIPCompress must be read
            // back with GZIPDecompress, not with a UTF-8 reader such as LoadTxtFile. The output is
            // Base64 of the GZip bytes.
            var bytes = Encoding.Default.GetBytes(str);
            return Convert.ToBase64String(Compress(bytes));
        }
        public static string GZIPDecompress(string str)
        {
            var bytes = Convert.FromBase64String(str);
            return Encoding.Default.GetString(UnCompress(bytes));
        }

        /// <summary>
        /// Restricts deserialization to a fixed set of types computed once in the constructor from
        /// the bound type.
        /// </summary>
        public class UBinder : SerializationBinder
        {
            /// <summary>
            /// The assembly of this type is searched first when a name from the data is resolved.
            /// </summary>
            private Type type;
            /// <summary>
            /// Every type BindToType will return; anything else is refused.
            /// </summary>
            private HashSet<Type> expected = new HashSet<Type>();
            public UBinder(Type t)
            {
                type = t;
                Expect(t);
            }
            // A saved object of the bound type holds the types its serialized fields are declared with,
            // their element and generic argument types, and theirs in turn.
            private void Expect(Type t)
            {
                // Add returning false means the type was already seen, which ends recursion on
                // self-referencing types such as a node class with a field of its own type;
                // GetElementType gives null for non-array types, ending that branch.
                if (t == null || !expected.Add(t))
                    return;
                Expect(t.GetElementType());
                foreach (Type argument in t.GetGenericArguments())
                    Expect(argument);
                // Walks every base class with DeclaredOnly so private fields of each level are
                // included, skipping fields marked NonSerialized. Only declared field types are
                // added, so an object held in a field typed as object or as an interface is
                // refused unless its class is reached some other way. Example: for a class with a
                // field List<Foo> items, the set gains List<Foo>, Foo and the declared types of
                // List<Foo>'s own fields.
                for (Type declaring = t; declaring != null; declaring = declaring.BaseType)
                    foreach (FieldInfo field in declaring.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!field.IsNotSerialized)
                            Expect(field.FieldType);
            }
            /// <summary>
            /// The name is looked up in the bound type's assembly first, then by Type.GetType with
            /// the assembly name from the data appended.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Any other type named in the data is refused, not left to the formatter's own lookup.
                Type found = Assembly.GetAssembly(type).GetType(typeName) ?? Type.GetType(typeName + ", " + assemblyName);
                if (found == null || !expected.Contains(found))
                    throw new SerializationException("Unexpected type " + typeName);
                return found;
            }
        }

    }

}
