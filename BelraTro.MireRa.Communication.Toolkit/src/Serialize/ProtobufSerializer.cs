/*
 * Turns an object into protobuf bytes and back with protobuf-net's Serializer, using a new
 * MemoryStream for each call.
 */
using System.Linq;

using System.IO;
using ProtoBuf;

namespace BelraTro.MireRa.Communication.Toolkit.Serialize
{
    /// <summary>
    /// Protobuf序列化/反序列化器
    /// 需引用proto-net相关程序集, 支持.NET 4.0
    /// </summary>
    public static class ProtobufSerializer
    {
        /// <summary>
        /// 将对象类型序列化为Protobuf二进制数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="instance"></param>
        /// <returns></returns>
        public static byte[] Serialize<T>(T instance)
        {
            byte[] buffer = null;

            using (MemoryStream ms = new MemoryStream())
            {
                // T must be a type protobuf-net can serialize, for example one marked with
                // ProtoContract.
                Serializer.Serialize<T>(ms, instance);
                // ToArray copies the written bytes out, so the result stays valid after the stream
                // is disposed.
                buffer = ms.ToArray();
            }

            return buffer;
        }

        /// <summary>
        /// 将Protobuf二进制数据反序列化为对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="protobufData"></param>
        /// <returns></returns>
        public static T Deserialize<T>(byte[] protobufData)
        {
            T result;
            result = default(T);

            // The MemoryStream reads protobufData in place without copying it. A null array makes
            // this constructor throw ArgumentNullException.
            using (MemoryStream ms = new MemoryStream(protobufData))
            {
                result = Serializer.Deserialize<T>(ms);
            }

            return result;
        }
    }
}
