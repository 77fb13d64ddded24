/*
 * Values are fixed explicitly because the messages carry them as numbers.
 */
namespace MireRa.Modules.Tools.Mark
{
    /// <summary>
    /// 标注笔迹消息（MouseInfo.status）的阶段：按下、抬起、移动（移动讲台以数值发来）
    /// </summary>
    public enum DrawStatus
    {
        Start = 0,
        End = 1,
        Move = 2
    }
}
