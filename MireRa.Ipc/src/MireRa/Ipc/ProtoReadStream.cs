/*
 * Decodes a byte array field by field with a forward-only cursor, using the layout
 * ProtoWriteStream produces: 4-byte ints, 2-byte shorts, 8-byte longs, 1-byte bools, and strings
 * and byte arrays preceded by a 4-byte length. The data carries no type markers, so callers must
 * read fields in the same order and with the same types they were written. Each read first checks
 * the cursor against the end of the array and returns the type's default or null instead of
 * reading, and a stored length of 0 decodes as null. ReadValue picks a reader from the generic
 * type, and ReadList repeatedly calls a caller-supplied element reader over a byte range.
 */
using System;
using System.Collections;
using System.Text;

namespace MireRa.Ipc
{
    public class ProtoReadStream
    {
        /// <summary>
        /// 当前读取下标
        /// </summary>
        int _currentIndex = 0;
        /// <summary>
        /// 数据包
        /// </summary>
        byte[] msg;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="start"></param>
        public ProtoReadStream(byte[] msg, int start = 0)
        {
            // start lets decoding begin after a header; for example, start 4 skips one leading
            // Int32.
            _currentIndex = start;
            this.msg = msg;
        }
        /// <summary>
        /// 读取一个int
        /// </summary>
        /// <returns></returns>
        public int ReadInt32()
        {
            // This guard, also used in the other multi-byte reads, returns the default without
            // moving the cursor when the cursor is at the last byte or beyond, so later multi-byte
            // reads keep returning defaults.
            if (_currentIndex >= msg.Length - 1)
            {
                return default(int);
            }
            int i = BigBitConverter.ToInt32(msg, _currentIndex);
            _currentIndex += 4;
            return i;
        }
        /// <summary>
        /// 读取一个uint
        /// </summary>
        /// <returns></returns>
        public uint ReadUInt32()
        {
            if (_currentIndex >= msg.Length - 1)
            {
                return default(uint);
            }
            uint i = BigBitConverter.ToUInt32(msg, _currentIndex);
            _currentIndex += 4;
            return i;
        }
        /// <summary>
        /// 读取一个Int16
        /// </summary>
        /// <returns></returns>
        public Int16 ReadInt16()
        {
            if (_currentIndex >= msg.Length - 1)
            {
                return default(Int16);
            }
            Int16 i = BigBitConverter.ToInt16(msg, _currentIndex);
            _currentIndex += 2;
            return i;
        }
        /// <summary>
        /// 读取一个UInt16
        /// </summary>
        /// <returns></returns>
        public UInt16 ReadUInt16()
        {
            if (_currentIndex >= msg.Length - 1)
            {
                return default(UInt16);
            }
            UInt16 i = BigBitConverter.ToUInt16(msg, _currentIndex);
            _currentIndex += 2;
            return i;
        }
        /// <summary>
        /// 读取一个long
        /// </summary>
        /// <returns></returns>
        public long ReadLong()
        {
            if (_currentIndex >= msg.Length - 1)
            {
                return default(long);
            }
            long l = BigBitConverter.ToInt64(msg, _currentIndex);
            _currentIndex += 8;
            return l;
        }
        /// <summary>
        /// 读取一个bool
        /// </summary>
        /// <returns></returns>
        public bool ReadBoolean()
        {
            // Single-byte reads compare against msg.Length rather than Length - 1, because one
            // remaining byte is enough.
            if (_currentIndex >= msg.Length)
            {
                return default(bool);
            }
            bool l = BigBitConverter.ToBoolean(msg, _currentIndex);
            _currentIndex += 1;
            return l;
        }
        /// <summary>
        /// 读取一个sbyte
        /// </summary>
        /// <returns></returns>
        public sbyte ReadByte()
        {
            if (_currentIndex >= msg.Length)
            {
                return default(sbyte);
            }
            // The cast reinterprets the byte, so values from 128 to 255 come back negative; for
            // example, 200 becomes -56.
            sbyte b = (sbyte)msg[_currentIndex];
            _currentIndex += 1;
            return b;
        }
        /// <summary>
        /// 读取一个字符
        /// </summary>
        /// <returns></returns>
        public string ReadString()
        {
            if (_currentIndex >= msg.Length - 1)
            {
                return null;
            }
            int length = BigBitConverter.ToInt32(msg, _currentIndex);
            _currentIndex += 4;
            // A zero length returns null, so any string written with a zero prefix, including null
            // or empty, reads back as null. A prefix of 3 followed by "abc" moves the cursor 7
            // bytes.
            if (length == 0)
            {
                return null;
            }
            string str= Encoding.UTF8.GetString(msg, _currentIndex, length);
            _currentIndex += length;
            return str;
        }
        /// <summary>
        /// 读取一个数组
        /// </summary>
        /// <param name="bitLength">第一个字节占用</param>
        /// <returns></returns>
        public byte[] ReadBytes(int bitLength = 4)
        {
            if (_currentIndex >= msg.Length - 1)
            {
                return null;
            }
            int length = 0;
            // bitLength 2 reads an unsigned 16-bit prefix, up to 65535. Any other value reads an
            // Int32 prefix, but the cursor still advances by bitLength.
            if (bitLength == 2)
            {
                length = BigBitConverter.ToUInt16(msg, _currentIndex);
            }
            else
            {
                length = BigBitConverter.ToInt32(msg, _currentIndex);
            }
            // The length prefix is always consumed, so an empty array moves _currentIndex past its
            // prefix and the next read starts after it.
            _currentIndex += bitLength;
            if (length ==0)
            {
                return null;
            }
            byte[] bytes = new byte[length];
            Buffer.BlockCopy(msg, _currentIndex, bytes, 0, length);
            _currentIndex += length;
            return bytes;
        }
        /// <summary>
        /// 读取一个列表
        /// </summary>
        /// <returns></returns>
        public object ReadList(Type type, Func<object> toListFun)
        {
            if (_currentIndex >= msg.Length - 1)
            {
                return null;
            }
            // The Int32 prefix counts bytes, not elements. Elements are read through toListFun,
            // which has to read from this same stream so the cursor moves, until the cursor
            // reaches the end of that range. Unlike ReadBytes, a zero or negative length gives an
            // empty list rather than null.
            int length = BigBitConverter.ToInt32(msg, _currentIndex);
            _currentIndex += 4;
            // The list type is built at runtime from type, so toListFun must return objects
            // assignable to it; IList.Add on a List<T> rejects other types.
            IList list = (IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(type));
            if (length <= 0)
            {
                return list;
            }
            int lastIndex = _currentIndex + length;
            // The loop reads up to the end. For example, with length 8 starting at index
            // 10, it reads while the index is below 18.
            while (_currentIndex < lastIndex)
            {
                list.Add(toListFun.Invoke());
            }
            return list;
        }
        /// <summary>
        /// 读取一个值（T可选[int,short,long,string,bool]）
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T ReadValue<T>()
        {
            // Supports only int, short, long, string and bool. Any other type throws, including
            // byte[], which CombineDataAsync can write, so byte arrays have to be read with
            // ReadBytes.
            Type type = typeof(T);
            if (type == typeof(int))
            {
                return (T)(object)ReadInt32();
            }
            else if (type == typeof(short))
            {
                return (T)(object)ReadInt16();
            }
            else if (type == typeof(long))
            {
                return (T)(object)ReadLong();
            }
            else if (type == typeof(string))
            {
                return (T)(object)ReadString();
            }
            else if (type == typeof(bool))
            {
                return (T)(object)ReadBoolean();
            }
            else
            {
                throw new Exception("未受支持的类型(" + type.ToString() + ")");
            }
        }
    }
}
