/*
 * One remote command can become several local window commands, hence the list.
 */
using System.Collections.Generic;

namespace MireRa.RemoteControl
{
    /// <summary>
    /// 遥控指令转换成本地窗口指令
    /// </summary>
    public interface IRemoteControlCommandConverter
    {
        List<LocalWindowOperCommandData> RemoteControlCommand2LocalCommands();
    }
}
