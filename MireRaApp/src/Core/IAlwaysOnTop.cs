namespace MireRa.Core
{
    /// <summary>
    /// 始终置顶的工具窗口（计时器、评分、挑人、弹幕、直播等）的标记
    /// </summary>
    public interface IAlwaysOnTop
    {
    }
}
