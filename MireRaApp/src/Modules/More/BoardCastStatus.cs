/*
 * States of the screen broadcast bar as it opens, broadcasts, closes, or is absent.
 */
namespace MireRa.Modules.More
{
    /// <summary>
    /// 屏幕广播栏的状态
    /// </summary>
    public enum BoardCastStatus
    {
        None,
        Opening,
        BoardCasting,
        Closing
    }
}
