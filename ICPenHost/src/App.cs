using System;
using MireRa.Core.Pipe;
using NamedPipeWrapper;
using Logger = Quanevel.Common.Utility.Logger;

namespace Quanevel.InteractiveClassroom.BuletoothPen.ICPenHost
{
    /// <summary>
    /// The pen host: a pipe server on PipeNames.BuletoothPenPipeName serving the main program's
    /// ICPenServiceController. Requests are answered on the connection they came by, with the
    /// request's Id, which is how the controller matches a reply.
    /// </summary>
    public class App
    {
        public static App Current { get; } = new App();

        private readonly PenDevice pens = new PenDevice();
        private NamedPipeServer<PipeMessage> server;

        /// <summary>
        /// Starts the pipe server and returns; messages are served on the pipe's own threads.
        /// </summary>
        public void Run()
        {
            server = new NamedPipeServer<PipeMessage>(PipeNames.BuletoothPenPipeName);
            server.ClientMessage += Server_ClientMessage;
            server.Error += ex => Logger.Log.Error(ex);
            server.Start();
        }

        public void Shutdown()
        {
            if (server != null)
            {
                server.Stop();
                server = null;
            }
        }

        private void Server_ClientMessage(NamedPipeConnection<PipeMessage, PipeMessage> connection, PipeMessage message)
        {
            switch (message.Id)
            {
                case "BuletoothPenShutdown":
                    // The main program is closing: the host ends as the watchdog ends it.
                    Shutdown();
                    Logger.Log.Info("蓝牙笔服务已关闭");
                    Environment.Exit(0);
                    break;
                case "ChangedNetworkState":
                    // Message is the main program's LocalNetworkStateChangedType as a number.
                    pens.ChangedNetworkState(message.Message);
                    break;
                case "TeacherHeartbeatData":
                    pens.SendTeacherHeartbeatData(message.Message);
                    break;
                case "TeacherCommandData":
                    pens.SendTeacherCommandData(message.Message);
                    break;
                case "GetPageByStuId":
                    // Message is the student's pad code; the reply is Base64 of the page's ink,
                    // empty when that pad has no page (the caller then gets no strokes).
                    connection.PushMessage(new PipeMessage { Id = message.Id, Message = pens.GetPageData(message.Message) });
                    break;
                case "GetDefaultWidth":
                    connection.PushMessage(new PipeMessage { Id = message.Id, Message = pens.DefaultWidth.ToString() });
                    break;
                case "GetDefaultHeight":
                    connection.PushMessage(new PipeMessage { Id = message.Id, Message = pens.DefaultHeight.ToString() });
                    break;
                default:
                    Logger.Log.Warn("未知的管道消息:" + message.Id);
                    break;
            }
        }
    }
}
