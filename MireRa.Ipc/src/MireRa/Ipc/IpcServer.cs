/*
 * Makes the TCP server act as a broadcast hub: each message of at least 4 bytes received from any
 * connected client is sent back out, with a new length prefix from ClientInfo.Send, to every
 * client in the list, including the sender. Start creates the single instance, which subscribes to
 * TcpServer before starting it, and returns the task that completes once the port is bound and
 * listening.
 */
using MireRa.Logger;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace MireRa.Ipc
{
    /// <summary>
    /// Ipc服务端（广播）
    /// </summary>
    public class IpcServer
    {
        // tcpServer
        TcpServer _tcpServer;
        private IpcServer()
        {
            _tcpServer = TcpServer.Instance;
            _tcpServer.MessageReceived += _tcpServer_MessageReceived;
            _tcpServer.Start();
        }
        // 保存单例
        private static IpcServer _Instance;
        // 服务端接收到消息
        private void _tcpServer_MessageReceived(ClientInfo clientInfo, byte[] rawBytes)
        {
            // Shorter messages are logged and dropped without being relayed to anyone.
            if (rawBytes.Length < 4)
            {
                Log<IPC>.Error($"接收数据长度 {rawBytes.Length} 小于4，返回");
                return;
            }
            // ClientList is locked because TcpServer adds and removes entries from its socket
            // callbacks while this loop runs.
            lock (_tcpServer.ClientList)
            {
                _tcpServer.ClientList.ForEach(client =>
                {
                    client.Send(rawBytes);
                });
            }
        }
        /// <summary>
        /// 服务端发送消息超时时间
        /// </summary>
        public static int ReplyTimeOut { get; set; } = 10000;
        /// <summary>
        /// 启动（需要等待）
        /// </summary>
        public static Task Start()
        {
            _Instance = new IpcServer();
            Log<IPC>.Info("IPC服务启动，监听端口：31875");
            // The returned task is TcpServer.BindTask, which completes only after binding
            // succeeds; binding is retried every 5 seconds on failure.
            return TcpServer.Instance.BindTask;
        }
        public static void Stop()
        {
            _Instance?._tcpServer.Stop();
        }
    }
}
