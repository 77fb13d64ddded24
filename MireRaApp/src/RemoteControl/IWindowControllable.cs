/*
 * A window acts on one local operation command per call.
 */
namespace MireRa.RemoteControl
{
    /// <summary>
    /// 可被移动讲台、蓝牙笔遥控的窗口
    /// </summary>
    public interface IWindowControllable
    {
        void ResponseToControl(LocalWindowOperCommandData remoteControllerCommand);
    }
}
