using NamedPipeWrapper;
using System;
using System.IO.Pipes;

namespace MireRa.Core.Pipe
{
    /// <summary>
    /// One message between the program's processes over a named pipe (NamedPipeWrapper sends it
    /// serialized, so every process uses this one type). Id names the receiver or the request,
    /// Command the action and Message its text.
    /// </summary>
    [Serializable]
    public class PipeMessage
    {
        public string Id { get; set; }

        public string Command { get; set; }

        public string Message { get; set; }
    }

    /// <summary>
    /// The pipe names the program's processes listen on.
    /// </summary>
    public static class PipeNames
    {
        /// <summary>
        /// The main program (MireRaApp.exe); the pen host stays alive while it answers.
        /// </summary>
        public const string MireRaPipeName = "MireRa.Pipe";

        /// <summary>
        /// The Bluetooth pen host (Externals\ICPenHost.exe).
        /// </summary>
        public const string BuletoothPenPipeName = "MireRa.BuletoothPen.Pipe";

        /// <summary>
        /// The teacher assistant.
        /// </summary>
        public const string TeacherAssistantPipeName = "MireRa.TeacherAssistant.Pipe";

        /// <summary>
        /// The task service (ICService): HTTP tasks ("FireHttpTask") and plug-in messages.
        /// </summary>
        public const string TaskServicePipeName = "MireRa.TaskService.Pipe";
    }

    /// <summary>
    /// Sends messages to the process listening on one pipe name; each message goes over its own
    /// short connection.
    /// </summary>
    public class PipeClientService
    {
        private readonly string pipeName;

        public PipeClientService(string pipeName)
        {
            this.pipeName = pipeName;
        }

        /// <summary>
        /// True when a server is listening on the pipe (tried by connecting and closing at once).
        /// </summary>
        public bool CanConnect
        {
            get
            {
                try
                {
                    using (var stream = new NamedPipeClientStream(".", pipeName))
                    {
                        stream.Connect(500);
                        return true;
                    }
                }
                catch
                {
                    return false;
                }
            }
        }

        public void PushMessage(string id, string message, Action<PipeMessage> callback)
        {
            PushMessage(new PipeMessage { Id = id, Message = message }, callback);
        }

        /// <summary>
        /// Sends the message; with a callback the connection stays open until the server's first
        /// reply, which the callback gets (on the pipe's reader thread). Nothing is sent when no
        /// server answers within 5 s.
        /// </summary>
        public void PushMessage(PipeMessage message, Action<PipeMessage> callback)
        {
            var client = new NamedPipeClient<PipeMessage>(pipeName) { AutoReconnect = false };
            if (callback != null)
            {
                client.ServerMessage += (connection, reply) =>
                {
                    client.Stop();
                    callback(reply);
                };
            }
            client.Start();
            if (!client.WaitForConnection(5000))
            {
                client.Stop();
                return;
            }
            client.PushMessage(message);
            if (callback == null)
            {
                client.Stop();
            }
        }
    }
}
