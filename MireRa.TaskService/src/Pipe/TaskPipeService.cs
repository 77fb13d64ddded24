using MireRa.Core.Pipe;
using NamedPipeWrapper;
using System;

namespace MireRa.TaskService.Pipe
{
    /// <summary>
    /// The service's pipe server on PipeNames.TaskServicePipeName (a name of its own: the main
    /// program's name is how the pen host sees that the program runs). Each message a client sends
    /// is raised as PipeMessageEvent on that connection's reader thread.
    /// </summary>
    public static class TaskPipeService
    {
        private static NamedPipeServer<PipeMessage> server;

        public static event Action<PipeMessage> PipeMessageEvent;

        public static void Start()
        {
            server = new NamedPipeServer<PipeMessage>(PipeNames.TaskServicePipeName);
            server.ClientMessage += (connection, message) => PipeMessageEvent?.Invoke(message);
            server.Error += ex => Logger.Log.Error(ex);
            server.Start();
            Logger.Log.Info("TaskPipeService Start:" + PipeNames.TaskServicePipeName);
        }

        public static void Stop()
        {
            if (server != null)
            {
                server.Stop();
                server = null;
            }
        }
    }
}
