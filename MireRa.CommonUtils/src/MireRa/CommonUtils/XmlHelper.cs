/*
 * Converts objects to and from XML strings with XmlSerializer, using UTF-8 in both directions; any
 * exception is caught, and the caller gets an empty string or default(T) instead.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml.Serialization;
namespace MireRa.CommonUtils
{
    public class XmlHelper
    {

        public static string Serialize<T>(T t)
        {
            try
            {
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                // Mapping the empty prefix to the empty namespace stops the serializer from adding
                // the xsi and xsd namespace declarations to the root element.
                ns.Add(@"", "");
                MemoryStream stream = new MemoryStream();
                XmlSerializer xml = new XmlSerializer(typeof(T));
                xml.Serialize(stream, t, ns);
                byte[] bytes = stream.ToArray();
                stream.Close();
                // Replace adds an encoding attribute only when the declaration matches the
                // version-only form exactly; otherwise the decoded text is returned unchanged.
                return Encoding.UTF8.GetString(bytes, 0, bytes.Length)
                    .Replace(@"<?xml version=""1.0""?>", @"<?xml version=""1.0"" encoding=""utf-8""?>");
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public static T DeSerialize<T>(string ByteStream)
        {
            try
            {
                MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(ByteStream));
                XmlSerializer xml = new XmlSerializer(typeof(T));
                object obj = xml.Deserialize(ms);
                return (T)obj;
            }
            catch (Exception)
            {
                return default(T);
            }
        }
    }
}
