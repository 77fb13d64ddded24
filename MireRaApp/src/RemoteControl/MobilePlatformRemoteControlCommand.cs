/*
 * Wraps a remote command read from JSON under the keys "command" and "params" and turns it into
 * local window operations. Both conversion methods cast the remote enum to LocalWindowOperType,
 * and that cast keeps the numeric value, so each remote command must share its number with the
 * matching local operation. The parameter object is passed through unchanged.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace MireRa.RemoteControl
{
    /// <summary>
    /// 移动平台遥控指令
    /// </summary>
    public class MobilePlatformRemoteControlCommand : IRemoteControlCommandConverter
    {
        /// <summary>
        /// 遥控指令
        /// </summary>
        [JsonProperty("command")]
        public MobilePlatformRemoteOperType Command { get; set; }

        /// <summary>
        /// 指令参数
        /// </summary>
        [JsonProperty("params")]
        public object CommandParams { get; set; }

        /// <summary>
        /// 遥控指令转换成本地指令
        /// </summary>
        /// <returns></returns>
        public List<LocalWindowOperCommandData> RemoteControlCommand2LocalCommands()
        {
            return new List<LocalWindowOperCommandData>()
            {
                new LocalWindowOperCommandData(){ Command=(LocalWindowOperType)this.Command,CommandParams=this.CommandParams}
            };
        }

        /// <summary>
        /// Puts the given close command ahead of the converted command so the consumer receives it
        /// first; a null close command yields a one-item list like the parameterless overload.
        /// </summary>
        public List<LocalWindowOperCommandData> RemoteControlCommand2LocalCommands(LocalWindowOperCommandData preexecuteLocalCloseCommandData)
        {
            List<LocalWindowOperCommandData> res = new List<LocalWindowOperCommandData>();
            if (preexecuteLocalCloseCommandData != null)
            {
                res.Add(preexecuteLocalCloseCommandData);
            }
            res.Add(new LocalWindowOperCommandData()
            {
                Command = (LocalWindowOperType)this.Command,
                CommandParams = this.CommandParams
            });
            return res;
        }
    }
}
