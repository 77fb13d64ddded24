/*
 * Every value is cast from LocalWindowOperType, so if that enum is renumbered these values follow
 * and the two stay aligned. A mobile command can only be declared here if LocalWindowOperType has
 * a member with the same name.
 */
namespace MireRa.RemoteControl
{
    /// <summary>
    /// 移动讲台发来的遥控指令。RemoteControlCommand2LocalCommands 按数值转换成 LocalWindowOperType，
    /// 所以每个值都取同名的 LocalWindowOperType 的值；其余指令按数值原样转换。
    /// </summary>
    public enum MobilePlatformRemoteOperType
    {
        None = (int)LocalWindowOperType.None,
        SendPicture = (int)LocalWindowOperType.SendPicture,
        SendStandFileList = (int)LocalWindowOperType.SendStandFileList,
        SendStandFileUrl = (int)LocalWindowOperType.SendStandFileUrl,
        SendVideo = (int)LocalWindowOperType.SendVideo,
        UploadImageData = (int)LocalWindowOperType.UploadImageData
    }
}
