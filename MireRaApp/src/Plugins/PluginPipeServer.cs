using MireRa.Core.Pipe;
using MireRa.Framework.Events;
using NamedPipeWrapper;
using AppContext = MireRa.Framework.AppContext;

namespace MireRa.Plugins
{
    /// <summary>
    /// Names of the functions the program registers on AppContext.EventFacade for plug-in messages.
    /// </summary>
    public static class PluginFuncName
    {
        /// <summary>
        /// Func&lt;string&gt; that gets each PipeMessage a plug-in process sends to the program (the
        /// screen recorder's "Error"/"Success" replies); its result goes back to the plug-in.
        /// </summary>
        public const string PluginFunc = "PluginFunc";
    }

    /// <summary>
    /// The program's pipe server for its plug-in processes (pipe "MireRa.Plugins"): each message is
    /// handed to the PluginFunc function registered on the event facade, and a non-null result is sent
    /// back to the plug-in as a PipeMessage with the same Id and Command.
    /// </summary>
    public class PluginPipeServer
    {
        public const string PipeName = "MireRa.Plugins";

        public static readonly PluginPipeServer Instance = new PluginPipeServer();

        private NamedPipeServer<PipeMessage> server;

        private PluginPipeServer()
        {
        }

        public void Start()
        {
            if (server != null) return;
            server = new NamedPipeServer<PipeMessage>(PipeName);
            server.ClientMessage += OnClientMessage;
            server.Error += ex => Logger.Log.Error(ex);
            server.Start();
            Logger.Log.Info("PluginPipeServer Start:" + PipeName);
        }

        /// <summary>
        /// Does nothing when the server was never started.
        /// </summary>
        public void Stop()
        {
            if (server == null) return;
            server.Stop();
            server = null;
        }

        private void OnClientMessage(NamedPipeConnection<PipeMessage, PipeMessage> connection, PipeMessage message)
        {
            string result = ((IFuncAggregator)AppContext.EventFacade).Func<string>(PluginFuncName.PluginFunc, message);
            if (result != null)
            {
                connection.PushMessage(new PipeMessage { Id = message.Id, Command = message.Command, Message = result });
            }
        }
    }
}
