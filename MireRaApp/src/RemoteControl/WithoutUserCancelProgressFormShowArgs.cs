/*
 * Wraps one value of any type, set in the constructor and read-only from outside afterwards.
 */
namespace MireRa.RemoteControl
{
    /// <summary>
    /// 指令参数：执行时显示一个用户不能取消的进度窗体，Value 为其参数
    /// </summary>
    public class WithoutUserCancelProgressFormShowArgs<T>
    {
        public WithoutUserCancelProgressFormShowArgs(T value)
        {
            Value = value;
        }

        public T Value { get; private set; }
    }
}
