using MireRa.Framework.Events;

namespace MireRa.Modules.ShowMessage
{
    /// <summary>
    /// 停止老师屏幕共享事件
    /// </summary>
    public class StopTeacherScreenShareEvent : CompositePresentationEvent<bool>
    {
    }
}
