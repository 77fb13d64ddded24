/*
 * Listens on the loopback port, accepts local connections and rebuilds length-prefixed frames from
 * each one, raising MessageReceived with the sender's ClientInfo and the payload. Start binds on a
 * background task, retrying every 5 seconds, and then posts the first accept. Each accept callback
 * sets up the client, starts its receive chain, adds it to ClientList and posts the next accept.
 * Each client's receive chain reads the 4-byte prefix, then the payload, then repeats; on close,
 * an out-of-range length or an error, the client is removed from ClientList. ClientList is shared
 * with callers such as IpcServer, so additions and removals take a lock on it.
 */
using MireRa.Logger;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace MireRa.Ipc
{
    /// <summary>
    /// Tcp服务端
    /// </summary>
    public class TcpServer
    {
        public const int Port = 31875;
        /// <summary>
        /// Matches ClientInfo's 2097152-byte receive buffer; because of the 4-byte prefix, the
        /// effective payload limit in ReceiveData is 2097148.
        /// </summary>
        public const int ReceiveBufferSize = 1024 * 1024 * 2;
        /// <summary>
        /// Applied as SendBufferSize to every accepted socket, giving 204800 bytes.
        /// </summary>
        public const int SendBufferSize = 1024 * 200;
        Socket _listenSocket;
        AsyncCallback _receiveDataCallback;
        AsyncCallback _receiveConnectCallback;
        // 绑定任务
        public Task BindTask;
        // 消息收到事件
        public event Action<ClientInfo, byte[]> MessageReceived;
        // 客户端列表（socket连接上）
        public readonly List<ClientInfo> ClientList = new List<ClientInfo>();
        private TcpServer()
        {

        }
        /// <summary>
        /// 启动
        /// </summary>
        public void Start()
        {
            // BindTask completes only after a successful bind and the first BeginAccept, so
            // awaiting it (IpcServer.Start returns it) means the port is listening. It stays null
            // until Start is called.
            BindTask = Task.Run(() =>
            {
                bool bindOk = false;
                while (!bindOk)
                {
                    try
                    {
                        _listenSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                        // The socket is bound to the loopback address, so only processes on this
                        // machine can connect.
                        _listenSocket.Bind(new IPEndPoint(IPAddress.Loopback, Port));
                        _listenSocket.Listen(50);
                        bindOk = true;
                    }
                    catch (Exception ex)
                    {
                        Log<IPC>.Error("IPAddress.Any端口绑定失败，异常信息：" + ex.ToString());
                        // After a failed bind, for example while another process holds the port,
                        // it waits 5 seconds and creates a fresh socket on the next pass; the loop
                        // never gives up.
                        Thread.Sleep(5000);
                    }
                }
                // The callbacks are created before BeginAccept because ReceiveConnect and
                // ReceiveData pass them to every later accept and receive.
                _receiveDataCallback = new AsyncCallback(ReceiveData);
                _receiveConnectCallback = new AsyncCallback(ReceiveConnect);
                try
                {
                    _listenSocket.BeginAccept(_receiveConnectCallback, _listenSocket);
                }
                catch (Exception ex)
                {
                    Log<IPC>.Error(ex);
                }
            });
        }
        /// <summary>
        /// 关闭TCP
        /// </summary>
        public void Stop()
        {
            try
            {
                // Only the listening socket is closed; connected clients in ClientList stay open
                // and keep receiving. If Start has not bound yet, _listenSocket is null and the
                // exception is swallowed.
                _listenSocket.Close();
            }
            catch
            { }
        }
        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="clientInfo"></param>
        /// <param name="msg"></param>
        /// <returns>发送的字节数，出错时为0</returns>
        public static int Send(ClientInfo clientInfo, byte[] msg)
        {
            // Writes msg exactly as given, with no length prefix, unlike ClientInfo.Send, so the
            // caller must frame it. It returns the byte count Socket.Send reports, or 0 if the
            // call threw.
            int length = 0;
            try
            {
                length = clientInfo.Socket.Send(msg, 0, msg.Length, SocketFlags.None);
            }
            catch (Exception ex)
            {
                Log<IPC>.Info(ex.ToString());
            }
            return length;
        }
        /// <summary>
        /// 异步发送数据
        /// </summary>
        /// <param name="clientInfo"></param>
        /// <param name="msg"></param>
        public static void BeginSend(ClientInfo clientInfo, byte[] msg)
        {
            try
            {
                // No completion callback is passed and no prefix is added; only exceptions thrown
                // by BeginSend itself are logged.
                clientInfo.Socket.BeginSend(msg, 0, msg.Length, SocketFlags.None, null, clientInfo);
            }
            catch (Exception ex)
            {
                Log<IPC>.Info(ex.Message);
            }
        }
        /// <summary>
        /// 接收到连接
        /// </summary>
        /// <param name="iar"></param>
        private void ReceiveConnect(IAsyncResult iar)
        {
            Socket socket = null;
            try
            {
                socket = _listenSocket.EndAccept(iar);
            }
            catch (Exception ex)
            {
                // When EndAccept fails, for example after Stop has closed the listener, another
                // accept is posted on the same socket, and a failure there is logged too.
                Log<IPC>.Error(ex.Message);
                try
                {
                    ((Socket)iar.AsyncState).BeginAccept(_receiveConnectCallback, iar.AsyncState);
                }
                catch (Exception acceptEx)
                {
                    Log<IPC>.Error(acceptEx.Message);
                }
                return;
            }
            socket.SendBufferSize = SendBufferSize;
            // 创建对象
            ClientInfo clientInfo = new ClientInfo()
            {
                Socket = socket,
            };
            // 开始接收数据
            socket.BeginReceive(clientInfo.Buffer, 0, 4, SocketFlags.None, _receiveDataCallback, clientInfo);
            // 加入ClientList
            lock (ClientList)
            {
                ClientList.Add(clientInfo);
            }
            Log<IPC>.Info($"客户端连接，当前客户端数：{ClientList.Count}");
            // Posting the next accept only after setting up this client keeps the server
            // accepting. If EndAccept throws above, the next accept is posted before returning.
            _listenSocket.BeginAccept(_receiveConnectCallback, _listenSocket);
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
                int received = socket.EndReceive(iar);
                // RecvCount adds up across partial reads and includes the prefix bytes; it goes
                // back to 0 only after a whole frame has been delivered.
                clientInfo.RecvCount += received;
                // 客户端关闭
                if (received == 0)
                {
                    // Zero bytes means the client shut down its side, so the socket is closed and
                    // the client removed, which ends its receive chain.
                    socket.Close();
                    lock (ClientList)
                    {
                        ClientList.Remove(clientInfo);
                    }
                    return;
                }
                // 当前接收数小于4
                if (clientInfo.RecvCount < 4)
                {
                    socket.BeginReceive(clientInfo.Buffer, clientInfo.RecvCount, 4 - clientInfo.RecvCount, SocketFlags.None, _receiveDataCallback, clientInfo);
                }
                // 大于等于4
                else
                {
                    // For example, a prefix of 100 with RecvCount 4 needs the whole payload, so
                    // the next receive asks for 100 + 4 - 4 = 100 bytes at offset 4. Any prefix
                    // above 2097148 closes the connection instead.
                    int length = BigBitConverter.ToInt32(clientInfo.Buffer, 0);
                    // 如果数据大于2M（或长度非法）
                    if (length < 0 || length > ReceiveBufferSize || length > clientInfo.Buffer.Length - 4)
                    {
                        Log<IPC>.Error(string.Format("数据长度不能大于2M，即将关闭socket连接，接收到数据长度为：{0}", length));
                        socket.Close();
                        lock (ClientList)
                        {
                            ClientList.Remove(clientInfo);
                        }
                        return;
                    }
                    // 如果当前接收数小于总长度+4
                    if (clientInfo.RecvCount - 4 < length)
                    {
                        socket.BeginReceive(clientInfo.Buffer, clientInfo.RecvCount, length + 4 - clientInfo.RecvCount, SocketFlags.None, _receiveDataCallback, clientInfo);
                    }
                    else
                    {
                        // 获取真正消息数据
                        byte[] msg = new byte[length];
                        // Copying frees Buffer for the next frame, and raising the event on a pool
                        // task lets the receive chain continue without waiting for handlers such
                        // as IpcServer's broadcast.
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
                // A reset by the peer is logged at Info level and other socket errors at Error. In
                // both cases the client is removed from the list and no further receive is posted
                // for it.
                if (socketex.SocketErrorCode == SocketError.ConnectionReset)
                {
                    Log<IPC>.Info(socketex.Message);
                }
                else
                {
                    Log<IPC>.Error(socketex.ToString());
                }
                lock (ClientList)
                {
                    ClientList.Remove(clientInfo);
                }
                Log<IPC>.Info($"客户端断开，当前客户端数：{ClientList.Count}");
            }
            catch (Exception ex)
            {
                Log<IPC>.Error(ex.ToString());
                lock (ClientList)
                {
                    ClientList.Remove(clientInfo);
                }
                Log<IPC>.Info($"客户端断开，当前客户端数：{ClientList.Count}");
            }
        }
        // 实例
        public static TcpServer Instance = new TcpServer();
    }
}
