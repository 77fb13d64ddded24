using System;
using NamedPipeWrapper;

namespace MireRa.Core.Pipe
{
    /// <summary>
    /// 到蓝牙笔进程（PipeNames.BuletoothPenPipeName）的长连接：断开后自动重连；
    /// 服务端消息由 ServerMessageEvent 抛出，其中 Id 为 "PenNumber" 的消息（笔号）另交给 PenEvent。
    /// </summary>
    public class BulePenClient
    {
        /// <summary>
        /// Guards the creation and teardown of client. PushMessage reads the field without the
        /// lock.
        /// </summary>
        private readonly object syncRoot = new object();
        private NamedPipeClient<PipeMessage, PipeMessage> client;

        public event Action<PipeMessage> ServerMessageEvent;

        /// <summary>
        /// 收到笔号
        /// </summary>
        public Action<string> PenEvent { get; set; }

        /// <summary>
        /// 底层管道客户端（未启动时为 null）
        /// </summary>
        public object Client
        {
            get { return client; }
        }

        /// <summary>
        /// 连接（已连接时直接返回）；1 秒内连上返回 true。
        /// </summary>
        public bool Start()
        {
            NamedPipeClient<PipeMessage, PipeMessage> current;
            lock (syncRoot)
            {
                if (client == null)
                {
                    client = new NamedPipeClient<PipeMessage, PipeMessage>(PipeNames.BuletoothPenPipeName);
                    client.ServerMessage += Client_ServerMessage;
                    client.Start();
                }
                current = client;
            }
            // The wait runs outside the lock, so Stop is not blocked for up to 1000 ms. A false
            // result keeps the client, and a later Start waits on the same one.
            return current.WaitForConnection(1000);
        }

        public void Stop()
        {
            lock (syncRoot)
            {
                if (client == null)
                    return;
                // Unsubscribed before Stop, so a stopped client no longer raises events here.
                client.ServerMessage -= Client_ServerMessage;
                client.Stop();
                client = null;
            }
        }

        public void PushMessage(PipeMessage message)
        {
            // The local copy guards against a concurrent Stop nulling the field between the check
            // and the call.
            var current = client;
            if (current != null)
                current.PushMessage(message);
        }

        private void Client_ServerMessage(NamedPipeConnection<PipeMessage, PipeMessage> connection, PipeMessage message)
        {
            if (message == null)
                return;
            // Every message, including PenNumber ones, reaches ServerMessageEvent before PenEvent.
            ServerMessageEvent?.Invoke(message);
            if (message.Id == "PenNumber")
                PenEvent?.Invoke(message.Message);
        }
    }
}
