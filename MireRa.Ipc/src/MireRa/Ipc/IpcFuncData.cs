/*
 * Holds one external function request and its optional parameters, which Json.NET serializes under
 * the names "command" and "params".
 */
using Newtonsoft.Json;

namespace MireRa.Ipc
{
    public sealed class IpcFuncData
    {
        /// <summary>
        /// 命令
        /// </summary>
        [JsonProperty("command")]
        public IpcFuncType Command { get; set; }
        /// <summary>
        /// 参数
        /// </summary>
        [JsonProperty("params")]
        public object CommandParams { get; set; }

        public IpcFuncData()
        {
        }
        public IpcFuncData(IpcFuncType command)
        {
            Command = command;
        }
        /// <summary>
        /// Json.NET builds instances through this constructor when it deserializes, passing in the
        /// command and its parameters.
        /// </summary>
        [JsonConstructor]
        public IpcFuncData(IpcFuncType command, object commandParams)
        {
            Command = command;
            CommandParams = commandParams;
        }
    }
}
