using System;
using MireRa.CommonUtils.Logger;
using MireRa.Core.Pipe;
using NamedPipeWrapper;

namespace MireRa.Plugins
{
    /// <summary>
    /// The pipe server of a helper process: it listens on the helper's PluginName and hands each PipeMessage a client
    /// sends (the main program's GlobalMethod.PipeSendCmdForWithInnerBoard for the side board) to the registered
    /// handlers, on the pipe's reader thread.
    /// </summary>
    public class PluginContextEx
    {
        private readonly string pluginName;
        private Action<PipeMessage> handlers;
        private NamedPipeServer<PipeMessage> server;

        public PluginContextEx(string pluginName)
        {
            this.pluginName = pluginName;
        }

        public void Register(Action<PipeMessage> handler)
        {
            handlers += handler;
        }

        public void StartServer()
        {
            server = new NamedPipeServer<PipeMessage>(pluginName);
            server.ClientMessage += (connection, message) => handlers?.Invoke(message);
            server.Error += ex => Log.Error(ex);
            server.Start();
        }
    }
}
