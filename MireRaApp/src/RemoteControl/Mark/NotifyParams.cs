/*
 * Generic pairs and triples of notice values, built with all their items at once. The three-item
 * form inherits Item1 and Item2, so both shapes serialize with the same names.
 */
namespace MireRa.RemoteControl.Mark
{
    /// <summary>
    /// 通知参数的两项组合（序列化成 JSON 发给移动讲台）
    /// </summary>
    public class NotifyParams<T1, T2>
    {
        public NotifyParams(T1 item1, T2 item2)
        {
            Item1 = item1;
            Item2 = item2;
        }

        public T1 Item1 { get; set; }

        public T2 Item2 { get; set; }
    }

    /// <summary>
    /// 通知参数的三项组合（序列化成 JSON 发给移动讲台）
    /// </summary>
    public class NotifyParams<T1, T2, T3> : NotifyParams<T1, T2>
    {
        public NotifyParams(T1 item1, T2 item2, T3 item3)
            : base(item1, item2)
        {
            Item3 = item3;
        }

        public T3 Item3 { get; set; }
    }
}
