using System;
using System.Collections.Generic;
using System.Text;
using MireRa.CommonUtils;
using MireRa.Ipc;
using Newtonsoft.Json;

namespace MireRa.Core
{
    /// <summary>
    /// The board functions the integration SDK names (IpcFuncType): the board window registers the action of each
    /// one's control (Listen), the board's bars run them by value (Run), and so do the SDK's commands as they arrive
    /// (IpcIntegration.Execute sends them as IpcCommand.外部集成_客户端 over IpcChannel, once its key server has
    /// authorized the function; 开启 and 退出 the SDK runs itself).
    /// </summary>
    public static class BoardFunctions
    {
        private static IDictionary<IpcFuncType, Action> actions = new Dictionary<IpcFuncType, Action>();

        /// <summary>
        /// Runs an action on the board's thread (the SDK's commands arrive on a pool thread).
        /// </summary>
        private static Action<Action> invoke;

        public static void Listen(IDictionary<IpcFuncType, Action> boardActions, Action<Action> boardInvoke)
        {
            actions = boardActions;
            invoke = boardInvoke;
            IpcChannel.On(IpcCommand.外部集成_客户端, Receive);
        }

        /// <summary>
        /// Runs the action of the function; a function the board has no control for is only logged.
        /// </summary>
        public static void Run(IpcFuncType type)
        {
            Action action;
            if (actions.TryGetValue(type, out action))
            {
                action();
            }
            else
            {
                Logger.Log.Info("外部集成：白板没有此功能 " + type);
            }
        }

        private static void Receive(byte[] message)
        {
            var data = JsonConvert.DeserializeObject<IpcFuncData>(Encoding.UTF8.GetString(message));
            invoke(() => Run(data.Command));
        }
    }
}
