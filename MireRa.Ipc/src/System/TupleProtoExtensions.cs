/*
 * Bridges single values and tuples of up to five items to the MireRa.Ipc proto byte format.
 * GetBytes passes the items to ProtoWriteStream.CombineDataAsync and blocks on its task. GetValue
 * reads them back with one ProtoReadStream. Null or empty input to GetValue yields default, which
 * for the tuple overloads is a tuple of default elements.
 */
namespace System
{
    public static class TupleProtoExtensions
    {
        public static byte[] GetBytes(this object obj)
        {
            // Result blocks the calling thread until the task completes and wraps any failure in
            // an AggregateException.
            return MireRa.Ipc.ProtoWriteStream.CombineDataAsync(obj).Result;
        }

        public static byte[] GetBytes(this (object, object) tuple)
        {
            // Items are passed in tuple order, starting with Item1.
            return MireRa.Ipc.ProtoWriteStream.CombineDataAsync(tuple.Item1, tuple.Item2).Result;
        }

        public static byte[] GetBytes(this (object, object, object) tuple)
        {
            return MireRa.Ipc.ProtoWriteStream.CombineDataAsync(tuple.Item1, tuple.Item2, tuple.Item3).Result;
        }

        public static byte[] GetBytes(this (object, object, object, object) tuple)
        {
            return MireRa.Ipc.ProtoWriteStream.CombineDataAsync(tuple.Item1, tuple.Item2, tuple.Item3, tuple.Item4).Result;
        }

        public static byte[] GetBytes(this (object, object, object, object, object) tuple)
        {
            return MireRa.Ipc.ProtoWriteStream.CombineDataAsync(tuple.Item1, tuple.Item2, tuple.Item3, tuple.Item4, tuple.Item5).Result;
        }

        public static T GetValue<T>(this byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
            {
                return default;
            }
            // A single ProtoReadStream serves every ReadValue call in this method.
            var rs = new MireRa.Ipc.ProtoReadStream(bytes, 0);
            return rs.ReadValue<T>();
        }

        public static (T1, T2) GetValue<T1, T2>(this byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
            {
                return default;
            }
            var rs = new MireRa.Ipc.ProtoReadStream(bytes, 0);
            // Tuple elements are evaluated left to right, so ReadValue runs for T1 before T2, and
            // the type arguments are consumed in that order.
            return (rs.ReadValue<T1>(), rs.ReadValue<T2>());
        }

        public static (T1, T2, T3) GetValue<T1, T2, T3>(this byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
            {
                return default;
            }
            var rs = new MireRa.Ipc.ProtoReadStream(bytes, 0);
            return (rs.ReadValue<T1>(), rs.ReadValue<T2>(), rs.ReadValue<T3>());
        }

        public static (T1, T2, T3, T4) GetValue<T1, T2, T3, T4>(this byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
            {
                return default;
            }
            var rs = new MireRa.Ipc.ProtoReadStream(bytes, 0);
            return (rs.ReadValue<T1>(), rs.ReadValue<T2>(), rs.ReadValue<T3>(), rs.ReadValue<T4>());
        }

        public static (T1, T2, T3, T4, T5) GetValue<T1, T2, T3, T4, T5>(this byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
            {
                return default;
            }
            var rs = new MireRa.Ipc.ProtoReadStream(bytes, 0);
            return (rs.ReadValue<T1>(), rs.ReadValue<T2>(), rs.ReadValue<T3>(), rs.ReadValue<T4>(), rs.ReadValue<T5>());
        }
    }
}
