/*
 * Wraps one or two values so that they serialize under the fixed property names Item1 and Item2,
 * whatever their types.
 */
namespace MireRa.CommonUtils.JsonObject
{
    /// <summary>
    /// 通知移动讲台的单项命令参数（序列化成 JSON）
    /// </summary>
    public class ParamSingle<T>
    {
        public ParamSingle(T item1)
        {
            Item1 = item1;
        }

        public T Item1 { get; set; }
    }

    /// <summary>
    /// 通知移动讲台的两项命令参数（序列化成 JSON）
    /// </summary>
    public class ParamPair<T1, T2>
    {
        public ParamPair(T1 item1, T2 item2)
        {
            Item1 = item1;
            Item2 = item2;
        }

        public T1 Item1 { get; set; }

        public T2 Item2 { get; set; }
    }
}
