/*
 * Converts objects and strings to and from byte arrays, files, Base64, XML and JSON, with optional
 * GZip compression on the byte path. The file loaders read the whole file into one buffer, pass it
 * through UnCompress when asked, then hand it to ByteToObject or a UTF-8 decode. The savers run
 * the same chain backwards through ObjectToByte and Compress and replace any existing file. Binary
 * reads go through the nested UBinder, which admits only types reachable from the target type's
 * serialized fields. Clone chains ObjectToByte and ByteToObject for a deep copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using MireRa.Transports;

namespace MireRa.CommonUtils
{
    /// <summary>
    /// Holds no fields: every helper is static and no state is shared between calls.
    /// </summary>
    public class SerializableHelper
    {
        #region "二进制序列化"

        /** <summary>
         * 从本地文件读取二进制数据并反序列化成对象
         * </summary>
         * <typeparam name="T">反序列化的对象</typeparam>
         * <param name="path">路径</param>
         * <returns>返回对象</returns>
         */
        public static T LoadBinaryFile<T>(string path, bool hascompress) where T : class
        {
            // A missing file gives null (the default of a reference type) rather than an
            // exception, so callers must check the result.
            if (!File.Exists(path))
                return default(T);
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                BinaryReader br = new BinaryReader(fs);
                // The buffer is sized to the whole file and its length is cast to int for Read.
                byte[] fileBuffer = new byte[fs.Length];
                br.Read(fileBuffer, 0, (int)fs.Length);
                // hascompress must match the flag used when saving: gzip bytes given straight to
                // ByteToObject, or plain bytes given to UnCompress, both throw.
                if (hascompress)
                    return ByteToObject<T>(UnCompress(fileBuffer));
                else
                    return ByteToObject<T>(fileBuffer);
            }
        }

        /** <summary>
        * 将对象序列化成二进制数据保存到本地文件
        * </summary>
        * <typeparam name="T">序列化对象</typeparam>
        * <param name="objectToSave">对象</param>
        * <param name="path">保存路径</param>     
        * <returns>成功失败</returns>
        */
        public static bool SaveAsBinary<T>(T objectToSave, String path, bool hascompress) where T : class
        {
            // A null object writes nothing and returns false, and any existing file at path is
            // left as it was.
            if (objectToSave != null)
            {
                // BinaryFormatter throws for types not marked serializable, and that happens here,
                // before the file is deleted.
                byte[] buffer = ObjectToByte(objectToSave);
                if (hascompress)
                    buffer = Compress(buffer);
                if (buffer != null)
                {
                    // The old file is removed first so the OpenOrCreate below always starts from
                    // an empty file and no leftover tail bytes remain.
                    if (File.Exists(path))
                        File.Delete(path);
                    using (FileStream fs = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write))
                    {
                        using (BinaryWriter bw = new BinaryWriter(fs))
                        {
                            bw.Write(buffer);
                            // Returning inside the using blocks still disposes the writer and the
                            // stream, which flushes the bytes to the file before the caller sees
                            // true.
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /** <summary>
        * 加载文本文件
        * </summary>
        * <param name="path">路径</param>
        * <returns>返回文本文件读取内容</returns>
        */
        public static String LoadTxtFile(string path, bool hascompress)
        {
            if (!File.Exists(path))
                return null;
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                BinaryReader br = new BinaryReader(fs);
                byte[] fileBuffer = new byte[fs.Length];
                br.Read(fileBuffer, 0, (int)fs.Length);
                // Both branches decode as UTF-8, matching the encoding SaveTxtFile writes.
                if (hascompress)
                    return Encoding.UTF8.GetString(UnCompress(fileBuffer));
                else
                    return Encoding.UTF8.GetString(fileBuffer);
            }
        }

        /** <summary>
         * 保存为文本文件
         * </summary>
         * <param name="txt">要保存的字符串</param>
         * <param name="path">保存路径</param>
         */
        public static bool SaveTxtFile(string txt, string path, bool hascompress)
        {
            // A null string returns false without touching the file; an empty string still writes
            // a file, which is empty or, when compressed, a gzip stream with no payload.
            if (txt != null)
            {
                byte[] buffer = Encoding.UTF8.GetBytes(txt);
                if (hascompress)
                    buffer = Compress(buffer);
                if (buffer != null)
                {
                    if (File.Exists(path))
                        File.Delete(path);
                    using (FileStream fs = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write))
                    {
                        using (BinaryWriter bw = new BinaryWriter(fs))
                        {
                            bw.Write(buffer);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        #region "数据压缩"   
        /// <summary>
        /// 压缩数据
        /// </summary>
        public static byte[] Compress(byte[] data)
        {
            // leaveOpen is true, so closing the GZip stream writes the gzip footer into ms;
            // ToArray still returns a MemoryStream's contents after it is closed. Even an empty
            // input yields a non-empty array holding the header and footer.
            MemoryStream ms = new MemoryStream();
            GZipStream zipStream = new GZipStream(ms, CompressionMode.Compress, true);
            zipStream.Write(data, 0, data.Length);
            zipStream.Close();
            zipStream.Dispose();
            ms.Close();
            ms.Dispose();
            return ms.ToArray();
        }

        /// <summary>
        /// 解压数据
        /// </summary>
        public static byte[] UnCompress(byte[] data)
        {
            // Reads in 4 KB chunks until Read returns 0, because the decompressed size is not
            // known before reading. Input that is not gzip data throws from Read.
            GZipStream s = new GZipStream(new MemoryStream(data), CompressionMode.Decompress, true);
            byte[] t = new byte[1024 * 4];
            int n;
            MemoryStream ms = new MemoryStream();
            while ((n = s.Read(t, 0, t.Length)) != 0)
            {
                ms.Write(t, 0, n);
            }
            ms.Position = 0;
            return ms.ToArray();
        }
        #endregion

        /// <summary>
        /// 对象转二进制内容
        /// </summary>

        public static byte[] ObjectToByte(object obj)
        {
            // The binder is set here too, but UBinder only overrides BindToType, which the
            // formatter consults when reading, so it does not restrict what gets written.
            BinaryFormatter binaryFormater = new BinaryFormatter();
            MemoryStream stream = new MemoryStream();
            binaryFormater.Binder = new UBinder(obj.GetType());
            binaryFormater.Serialize(stream, obj);
            // Rewinds before copying; without this, Read would start at the end of the stream and
            // copy nothing.
            stream.Position = 0;

            byte[] buffer = new byte[(int)stream.Length];
            stream.Read(buffer, 0, buffer.Length);
            stream.Close();
            stream.Dispose();
            return buffer;
        }
        /// <summary>
        /// 二进制内容转对象
        /// </summary>
        public static object ByteToObject(byte[] data, Type type)
        {
            // Deserialization goes through UBinder, so data naming any type outside the set
            // reachable from type throws SerializationException instead of loading it.
            BinaryFormatter formater = new BinaryFormatter();
            formater.Binder = new UBinder(type);
            MemoryStream stream = new MemoryStream();
            stream.Write(data, 0, data.Length);
            // Deserialize reads from the current position, which is at the end after Write, so the
            // stream must be rewound first.
            stream.Position = 0;
            return formater.Deserialize(stream);
        }

        /// <summary>
        /// 二进制内容转BASE64字符串
        /// </summary>
        public static string ByteToString(byte[] data)
        {
            // Base64 grows the data by a third: every 3 bytes become 4 characters.
            return Convert.ToBase64String(data);
        }


        /// <summary>
        /// BASE64字符串内容转二进制
        /// </summary>
        public static byte[] StringToByte(string byteStr)
        {
            return Convert.FromBase64String(byteStr);
        }


        /// <summary>
        /// The as cast gives null when the deserialized root is not a T, instead of throwing.
        /// </summary>
        public static T ByteToObject<T>(byte[] data) where T : class
        {
            return ByteToObject(data, typeof(T)) as T;
        }
        /// <summary>
        /// Malformed Base64 throws FormatException before any deserialization is attempted.
        /// </summary>
        public static T ByteStringToObject<T>(string data) where T : class
        {
            return ByteToObject(StringToByte(data), typeof(T)) as T;
        }
        /// <summary>
        /// Restricts binary deserialization to the bound type and to every type found by walking
        /// the fields it is made of.
        /// </summary>
        public class UBinder : SerializationBinder
        {
            /// <summary>
            /// Its assembly is searched first for the type names found in the data.
            /// </summary>
            private Type type;
            /// <summary>
            /// Filled once by the constructor through Expect and afterwards only read by
            /// BindToType.
            /// </summary>
            private HashSet<Type> expected = new HashSet<Type>();
            public UBinder(Type t)
            {
                this.type = t;
                this.Expect(t);
            }
            // A saved object of the bound type holds the types its serialized fields are declared with,
            // their element and generic argument types, and theirs in turn.
            private void Expect(Type t)
            {
                // Add returns false for a type already visited, which stops the recursion on
                // self-referencing types, such as a node that holds a list of nodes. The null
                // check absorbs the null returned for non-array element types.
                if (t == null || !this.expected.Add(t))
                    return;
                // For an array such as Foo[] this adds Foo.
                this.Expect(t.GetElementType());
                // Generic arguments count too: for Dictionary<string, Foo>, both string and Foo
                // are added.
                foreach (Type argument in t.GetGenericArguments())
                    this.Expect(argument);
                // Walks the base-type chain with DeclaredOnly, so each class's private fields are
                // seen once. Fields marked NonSerialized are skipped because the formatter does
                // not write them.
                for (Type declaring = t; declaring != null; declaring = declaring.BaseType)
                    foreach (FieldInfo field in declaring.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!field.IsNotSerialized)
                            this.Expect(field.FieldType);
            }
            /// <summary>
            /// The bare type name is tried in the bound type's assembly first, then the
            /// assembly-qualified name from the data. This second lookup is how core types such as
            /// System.String are found.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Any other type named in the data is refused, not left to the formatter's own lookup.
                Type found = Assembly.GetAssembly(this.type).GetType(typeName) ?? Type.GetType(typeName + ", " + assemblyName);
                // A failed lookup and an unlisted type are treated alike: both throw and abort the
                // whole Deserialize call.
                if (found == null || !this.expected.Contains(found))
                    throw new SerializationException("Unexpected type " + typeName);
                return found;
            }
        }
        #endregion

        #region "XML序列化"

        /// <summary>
        /// 序列化XML
        /// </summary>
        public static T Deserialize<T>(string Xml)
        {
            // Gives default(T) when the parsed root is not a T; parse errors still surface as the
            // ApplicationException thrown below.
            object obj = Deserialize(Xml, typeof(T));
            if (obj is T)
                return (T)obj;
            return default(T);

        }


        /// <summary>
        /// 序列化XML
        /// </summary>
        public static Object Deserialize(string Xml, Type ThisType)
        {
            // The serializer is built outside the try, so a type XmlSerializer cannot handle
            // throws its own exception rather than the wrapped one.
            XmlSerializer _xmlser = new XmlSerializer(ThisType);
            object obj;
            try
            {
                using (TextReader tr = new StringReader(Xml))
                {
                    obj = _xmlser.Deserialize(tr);
                }
            }
            catch (Exception e)
            {
                bool hasPreamble = false;
                // A null Xml also lands in this catch, thrown by the StringReader constructor, so
                // the null check keeps the BOM test from throwing a second time.
                if (Xml != null && Xml.StartsWith(Encoding.UTF8.GetString(Encoding.UTF8.GetPreamble())))
                    hasPreamble = true;

                // The whole input string is copied into the message, so a large document produces
                // equally large exception text.
                throw new System.ApplicationException(string.Format("Couldn't parse XML: '{0}'; Contains BOM: {1}; Type: {2}.",
                    Xml, hasPreamble, ThisType.FullName), e);
            }
            return obj;
        }


        /// <summary>
        /// 返回XML字符串值
        /// </summary>
        public static string Serialize(Object ObjectToSerialize)
        {
            string result = null;

            try
            {
                XmlSerializer xs = new XmlSerializer(ObjectToSerialize.GetType());

                using (MemoryStream ms = new MemoryStream())
                {
                    // UTF8Encoding(false) writes no BOM, so the returned string starts with the
                    // XML declaration and can be passed back to Deserialize.
                    XmlTextWriter xtWriter = new XmlTextWriter(ms, new UTF8Encoding(false));
                    xtWriter.Formatting = Formatting.Indented;

                    xs.Serialize(xtWriter, ObjectToSerialize);
                    // Flush and Close must come before ms.ToArray, otherwise output still buffered
                    // in the writer would be missing from the result.
                    xtWriter.Flush();
                    xtWriter.Close();

                    // The second argument makes decoding throw on invalid bytes instead of
                    // inserting replacement characters.
                    result = new UTF8Encoding(false, true).GetString(ms.ToArray());
                }
            }
            catch (Exception exc)
            {
                throw new ApplicationException("Couldn't Serialize Object:" + ObjectToSerialize.GetType().Name, exc);
            }

            return result;
        }

        #endregion

        /// <summary>
        /// FileShare.ReadWrite lets the hash be taken while another handle has the file open for
        /// writing. The result is 32 lowercase hex characters.
        /// </summary>
        public static string GetMD5HashFromFile(string fileName)
        {
            FileStream file = new FileStream(fileName, System.IO.FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] retVal = md5.ComputeHash(file);
            file.Close();
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < retVal.Length; i++)
            {
                // x2 pads each byte to two digits: 0x0A becomes 0a, not a.
                sb.Append(retVal[i].ToString("x2"));
            }
            return sb.ToString();
        }
        /// <summary>
        /// 深复制，此方法需要类型支持序列化
        /// </summary>
        public static T Clone<T>(T obj) where T : class
        {
            // Every reachable object is rebuilt, so the whole graph must be binary-serializable.
            // The data may only name types reachable from T's declared fields, because
            // ByteToObject binds UBinder to typeof(T).
            return SerializableHelper.ByteToObject<T>(SerializableHelper.ObjectToByte(obj));
        }

        public static T CloneByJsonWay<T>(T obj) where T : class
        {
            // The JSON round trip through Newtonsoft.Json copies what that serializer writes by
            // default, public properties and fields, and needs no Serializable attribute.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(Newtonsoft.Json.JsonConvert.SerializeObject(obj));
        }

        public static string GZIPCompress(string str)
        {
            // The text is encoded with Encoding.Default rather than UTF-8, so GZIPDecompress must
            // run with the same default encoding to give back the same string.
            return Convert.ToBase64String(Compress(Encoding.Default.GetBytes(str)));

        }
        public static string GZIPDecompress(string str)
        {
            byte[] bytes = Convert.FromBase64String(str);
            return Encoding.Default.GetString(UnCompress(bytes));
        }
    }
}
