using NamedPipeWrapper;

namespace MireRa.Core.Pipe
{
    /// <summary>
    /// The main program's pipe server on PipeNames.MireRaPipeName. The helper processes (the pen host
    /// ICPenHost.exe) poll it to know that the program still runs, and end themselves when it stops
    /// answering; messages sent to it are logged.
    /// </summary>
    public static class ICPipeService
    {
        private static NamedPipeServer<PipeMessage> server;

        public static void Start()
        {
            if (server != null) return;
            server = new NamedPipeServer<PipeMessage>(PipeNames.MireRaPipeName);
            server.ClientMessage += (connection, message) =>
                Logger.Log.Info("ICPipeService 收到消息：{0} {1} {2}", message.Id, message.Command, message.Message);
            server.Error += ex => Logger.Log.Error(ex);
            server.Start();
            Logger.Log.Info("ICPipeService Start:" + PipeNames.MireRaPipeName);
        }

        /// <summary>
        /// Does nothing when the server was never started.
        /// </summary>
        public static void Stop()
        {
            if (server == null) return;
            server.Stop();
            server = null;
        }
    }
}
