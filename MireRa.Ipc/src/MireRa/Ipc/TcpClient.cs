/*
 * Connects this process to the local TcpServer on the loopback port and rebuilds incoming
 * length-prefixed frames, raising MessageReceived for each complete payload. Receiving is a chain
 * of BeginReceive callbacks over ClientInfo.Buffer: first the 4-byte prefix, then exactly the
 * payload length, after which the next prefix read is posted. Outgoing frames are sent through
 * ClientInfo.Send on the same ClientInfo. The single instance is reached through the static
 * Instance field.
 */
using MireRa.Logger;
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace MireRa.Ipc
{
    /// <summary>
    /// Tcp客户端
    /// </summary>
    public class TcpClient
    {
        AsyncCallback _receiveDataCallback;
        // 消息收到事件
        public event Action<ClientInfo, byte[]> MessageReceived;
        // 连接到的客户端信息
        public readonly ClientInfo ClientInfo = new ClientInfo();
        private TcpClient()
        {
            _receiveDataCallback = new AsyncCallback(ReceiveData);
        }
        /// <summary>
        /// 连接
        /// </summary>
        public void Connect()
        {
            try
            {
                ClientInfo.Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // A failed connect is logged and not retried; calling Connect again replaces
                // Socket with a new one.
                ClientInfo.Socket.Connect(new IPEndPoint(IPAddress.Loopback, TcpServer.Port));
                // 开始接收数据
                ClientInfo.Socket.BeginReceive(ClientInfo.Buffer, 0, 4, SocketFlags.None, _receiveDataCallback, ClientInfo);
                Log<IPC>.Info("连接上服务端");
            }
            catch (Exception ex)
            {
                Log<IPC>.Error(ex.ToString());
            }
        }
        /// <summary>
        /// 断开，客户端调用（无任何回调响应事件）
        /// </summary>
        public void DisConnect()
        {
            try
            {
                // Socket is null before the first Connect, and the resulting exception is
                // swallowed here like any other close error.
                ClientInfo.Socket.Close();
            }
            catch
            { }
        }
        /// <summary>
        /// 接收到信息
        /// </summary>
        /// <param name="iar"></param>
        private void ReceiveData(IAsyncResult iar)
        {
            ClientInfo clientInfo = iar.AsyncState as ClientInfo;
            Socket socket = clientInfo.Socket;
            try
            {
                int read = socket.EndReceive(iar);
                // 服务端关闭
                if (read == 0)
                {
                    // Zero bytes means the server closed the connection. RecvCount is reset so
                    // that framing starts from zero on a later Connect, because Connect itself
                    // does not reset it.
                    clientInfo.RecvCount = 0;
                    socket.Close();
                    return;
                }
                clientInfo.RecvCount += read;
                // 当前接收数小于4
                if (clientInfo.RecvCount < 4)
                {
                    // For a partial prefix, only the missing bytes are requested; after 3 bytes,
                    // for example, it asks for 1 more at offset 3.
                    socket.BeginReceive(clientInfo.Buffer, clientInfo.RecvCount, 4 - clientInfo.RecvCount, SocketFlags.None, _receiveDataCallback, clientInfo);
                }
                // 大于等于4
                else
                {
                    // The buffer is 2097152 bytes, so the largest payload accepted after the
                    // 4-byte prefix is 2097148.
                    int length = BigBitConverter.ToInt32(clientInfo.Buffer, 0);
                    // 长度非法（负数或超出接收缓冲区）
                    if (length < 0 || length > clientInfo.Buffer.Length - 4)
                    {
                        Log<IPC>.Error(string.Format("接收到的数据长度非法，即将关闭socket连接，接收到数据长度为：{0}", length));
                        socket.Close();
                        return;
                    }
                    // 如果当前接收数小于总长度+4
                    if (clientInfo.RecvCount - 4 < length)
                    {
                        // Requests exactly the rest of the frame so that no bytes of the next
                        // frame land in this buffer; with a 10-byte payload and RecvCount 6, it
                        // asks for 10 + 4 - 6 = 8 bytes.
                        socket.BeginReceive(clientInfo.Buffer, clientInfo.RecvCount, length + 4 - clientInfo.RecvCount, SocketFlags.None, _receiveDataCallback, clientInfo);
                    }
                    else
                    {
                        // 获取真正消息数据
                        byte[] msg = new byte[length];
                        // The payload is copied out because the next frame overwrites Buffer. The
                        // handler runs on a pool task so it does not delay the next receive.
                        Buffer.BlockCopy(clientInfo.Buffer, 4, msg, 0, length);
                        clientInfo.RecvCount = 0;
                        // 消息接收到
                        if (MessageReceived != null)
                        {
                            Task.Factory.StartNew(() => { MessageReceived(clientInfo, msg); }, CancellationToken.None, TaskCreationOptions.PreferFairness, TaskScheduler.Default);
                        }
                        socket.BeginReceive(clientInfo.Buffer, 0, 4, SocketFlags.None, _receiveDataCallback, clientInfo);
                    }
                }
            }
            catch (SocketException socketex)
            {
                // After any exception no further receive is posted, so this connection delivers no
                // more messages.
                if (socketex.SocketErrorCode == SocketError.ConnectionReset)
                {
                    Log<IPC>.Info(socketex.Message);
                }
                else
                {
                    Log<IPC>.Error(socketex.ToString());
                }
            }
            catch (Exception ex)
            {
                Log<IPC>.Error(ex.ToString());
            }
        }
        // 实例
        public static TcpClient Instance = new TcpClient();
    }
}
