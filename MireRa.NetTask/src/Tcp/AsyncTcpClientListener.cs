/*
 * Runs a TCP server that accepts clients asynchronously, buffers each client's bytes until that
 * connection ends, then raises TcpDataReceived with the whole payload and the sender's endpoint.
 * Start arms an accept loop in which each successfully accepted client gets its own TCPClientState
 * and a read loop. Each read callback appends the chunk to that client's entry in resultBuffs and
 * re-arms the read. A chunk ending in the five-character marker "#*#*#" is trimmed and answered
 * with "ok". Both loops check IsRunning, so Stop ends them and closes the tracked clients; Dispose
 * calls Stop once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace MireRa.NetTask.Tcp
{
    /// <summary>
    /// 异步的TCP监听类，支持IPv4和IPv6的TCP协议
    /// </summary>
    public class AsyncTcpClientListener : IDisposable
    {
        /// <summary>
        /// Guards only the ListenerPort and LocalEndPoint getters; the client collections are
        /// locked on themselves instead.
        /// </summary>
        object innerRootSynlock = new object();
        private int maxClient;

        #region 构造函数，初始化
        //每个已连接客户端各自的接收缓存
        private Dictionary<TCPClientState, byte[]> resultBuffs = new Dictionary<TCPClientState, byte[]>();
        /// <summary>
        /// 构造函数
        /// </summary>
        public AsyncTcpClientListener()
        {
            // Holds TCPClientState entries typed as object; CloseAllClient casts them back.
            this.clients = new List<object>();
            this.listener = NetClientHelper.CreateTcpListener(IPAddress.Any);
            // Lets the listener accept connections arriving through NAT traversal; this must be
            // set before the listener starts.
            this.listener.AllowNatTraversal(true);
            if (this.listener.Server != null)
            {
                if (this.IsEnableReuseAddress)
                {
                    //是否开启IP端口重用
                    try
                    {
                        // Failures setting address reuse are swallowed so construction still
                        // succeeds.
                        this.listener.Server.SetSocketOption(
                            SocketOptionLevel.Socket
                            , SocketOptionName.ReuseAddress
                            , true);
                    }
                    catch { }
                }
            }

        }
        #endregion

        #region Start/Stop
        /// <summary>
        /// 开始监听
        /// </summary>
        public void Start()
        {
            if (!IsRunning)
            {
                // Set before arming the accept so the first HandleTcpClientAccepted sees the
                // server as running; the IsRunning check also makes a second Start call do
                // nothing.
                this.IsRunning = true;
                this.listener.Start();
                // The listener is passed as async state and handed on by each callback when it
                // re-arms the accept.
                this.listener.BeginAcceptTcpClient(new AsyncCallback(HandleTcpClientAccepted)
                    , this.listener);
            }
        }
        /// <summary>
        /// 开始监听
        /// </summary>
        /// <param name="backlog">挂起连接队列的最大长度</param>
        public void Start(int backlog)
        {
            if (!IsRunning)
            {
                this.IsRunning = true;
                // backlog caps the connections waiting to be accepted; otherwise this behaves like
                // Start().
                this.listener.Start(backlog);
                this.listener.BeginAcceptTcpClient(new AsyncCallback(HandleTcpClientAccepted)
                    , this.listener);
            }
        }
        /// <summary>
        /// 停止监听
        /// </summary>
        public void Stop()
        {
            if (IsRunning)
            {
                // Cleared before stopping the listener so the accept callback that completes on
                // Stop, and any pending read callback, return without re-arming.
                this.IsRunning = false;
                this.listener.Stop();
                lock (this.clients)
                {
                    // Runs under the clients lock while Close removes entries from that same list
                    // on this thread.
                    CloseAllClient();
                }}
        }
        #endregion

        #region Send/Close
        /// <summary>
        /// 发送数据到已连接对象
        /// </summary>
        /// <param name="state">已连接的TCP对象</param>
        /// <param name="data">数据</param>
        public void Send(TCPClientState state, byte[] data)
        {
            // Delegates to the TcpClient overload using the client wrapped in state.
            Send(state.TcpClient, data);
        }
        /// <summary>
        /// 发送数据到已连接对象
        /// </summary>
        /// <param name="client">已连接的TCP对象</param>
        /// <param name="data">数据</param>
        public void Send(TcpClient client, byte[] data)
        {
            if (!IsRunning)
            {
                throw new InvalidProgramException("This TCP Scoket server has not been started.");
            }
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // The write is started without waiting; SendDataEnd completes it, so the caller gets
            // no result or error from the write itself.
            client.GetStream().BeginWrite(data, 0, data.Length, new AsyncCallback(SendDataEnd), client);
        }
        /// <summary>
        /// 从监控列表中移除并关闭指定的终结点连接
        /// </summary>
        /// <param name="state"></param>
        public void Close(TCPClientState state)
        {
            if (state != null)
            {
                // Closes the connection first, then drops its pending bytes so they are never
                // raised as an event.
                state.Close();
                lock (resultBuffs)
                {
                    resultBuffs.Remove(state);
                }

                clients.Remove(state); clientCount--;

            }
        }
        #endregion

        #region Count/IsRunning/ListenerPort
        private int clientCount;

        /// <summary>
        /// 关闭所有客户端
        /// </summary>
        public void CloseAllClient()
        {
            // Walks backwards because each Close removes the current entry, which would shift
            // later items under a forward index.
            for (int i = clients.Count() - 1; i >= 0; i--)
            {
                Close((TCPClientState)clients[i]);
            }

            clientCount = 0; clients.Clear();
        }

        /// <summary>
        /// 是否正在监听
        /// </summary>
        public bool IsRunning { get; private set; }
        /// <summary>
        /// 监听端口
        /// </summary>
        public ushort ListenerPort
        {
            get
            {
                lock (this.innerRootSynlock)
                {
                    ushort rtu = 0;

                    if (this.listener != null)
                    {
                        try
                        {
                            // Any failure reading the bound endpoint, such as a null endpoint, is
                            // caught and leaves the result at 0.
                            rtu = (ushort)(this.listener.Server.LocalEndPoint as IPEndPoint).Port;
                        }
                        catch
                        {
                        }
                    }

                    return rtu;
                }
            }
        }
        /// <summary>
        /// 本地端点，包含连接的IP和端口
        /// </summary>
        public IPEndPoint LocalEndPoint
        {
            get
            {
                lock (this.innerRootSynlock)
                {
                    IPEndPoint rtu = null;

                    if (this.listener != null)
                    {
                        try
                        {
                            // Stays null when the listener is gone or the endpoint can't be read.
                            rtu = this.listener.Server.LocalEndPoint as IPEndPoint;
                        }
                        catch
                        {
                        }
                    }

                    return rtu;
                }
            }
        }

        /// <summary>
        /// 是否开启服务器套接字重用
        /// </summary>
        public bool IsEnableReuseAddress { get; set; }
        #endregion
        //TCP监听对象
        private TcpListener listener;
        //TCP已连接客户端集合
        private List<object> clients;
        //关闭标记
        private bool disposed;

        /// <summary>
        /// TCP数据接收事件
        /// </summary>
        public event Action<byte[], IPEndPoint> TcpDataReceived;

        #region 事件处理（连接接受/数据接收/数据发送）
        /// <summary>
        /// 接受客户端请求
        /// </summary>
        /// <param name="ar"></param>
        void HandleTcpClientAccepted(IAsyncResult ar)
        {
            // Once the server has stopped, the callback returns without re-arming, which ends the
            // accept loop.
            if (IsRunning)
            {
                TcpClient client;
                try
                {
                    client = listener.EndAcceptTcpClient(ar);
                }
                catch (Exception)
                {
                    //接受失败时继续监听新的客户端
                    try { listener.BeginAcceptTcpClient(new AsyncCallback(HandleTcpClientAccepted), ar.AsyncState); }
                    catch (Exception) { }
                    return;
                }
                // Each client gets a read buffer sized to its socket receive buffer, and every
                // read for that client reuses it.
                byte[] buffer = new byte[client.ReceiveBufferSize];

                //创建对象状态
                TCPClientState state = new TCPClientState(client, buffer);
                lock (clients)
                {
                    // Tracked before reading starts so Stop can close it.
                    clients.Add(state);
                }

                //开始接收来自此客户端的数据
                state.NetworkStream.BeginRead(state.Buffer, 0, state.Buffer.Length,
                    new AsyncCallback(HandleDataReceived), state);

                //再次开始监听新的客户端
                listener.BeginAcceptTcpClient(new AsyncCallback(HandleTcpClientAccepted), ar.AsyncState);
            }
        }
        /// <summary>
        /// 数据接收回调
        /// </summary>
        /// <param name="ar"></param>
        void HandleDataReceived(IAsyncResult ar)
        {
            // After Stop the read is neither completed nor re-armed, so this client's read loop
            // ends.
            if (IsRunning)
            {
                TCPClientState state = (TCPClientState)ar.AsyncState;
                byte[] resultBuff;
                lock (resultBuffs)
                {
                    // A client with nothing buffered yet starts from an empty array.
                    if (!resultBuffs.TryGetValue(state, out resultBuff))
                    {
                        resultBuff = new byte[0];
                    }
                }
                NetworkStream stream = state.NetworkStream;
                int recv = 0;
                try
                {
                    recv = stream.EndRead(ar);
                }
                catch (Exception)
                {
                    // A read error is treated like the peer closing the connection: zero bytes.
                    recv = 0;
                }
                // Zero bytes means the connection is over, so the whole buffered payload is raised
                // once, then the client's buffer and tracking entry are removed and it is closed.
                // Example: reads of "abc" then "de#*#*#" followed by a close raise "abcde".
                if (recv == 0)
                {

                    if (resultBuff.Length != 0)
                    {
                        OnTcpDataReceived(resultBuff, (IPEndPoint)state.TcpClient.Client.RemoteEndPoint);
                    }
                    lock (resultBuffs)
                    {
                        resultBuffs.Remove(state);
                    }
                    lock (clients)
                    {
                        clients.Remove(state);
                    }
                    state.Close();
                    return;
                }

                byte[] destinationArray = new byte[recv];
                // Copies only the bytes read this time out of the reused buffer.
                Buffer.BlockCopy((Array)state.Buffer, 0, (Array)destinationArray, 0, recv);
                //判断此次传送的信息是否是单次数据传送结尾，是则进行回馈
                byte[] temp = destinationArray.Skip(destinationArray.Length - 5).Take(5).ToArray();

                // Looks only at the last five bytes of this read, so the marker counts only when
                // it ends a single chunk; with fewer than five bytes Skip gets a negative count
                // and keeps the whole chunk.
                if (Encoding.Default.GetString(temp).Equals("#*#*#"))
                {
                    string str = "ok";
                    byte[] bytes = Encoding.Default.GetBytes(str);
                    // Acknowledges the marked chunk to the sender with "ok" through the usual
                    // asynchronous Send.
                    Send(state, bytes);
                    // Strips the marker so it never reaches the buffered payload; for "de#*#*#"
                    // recv drops from 7 to 2.
                    destinationArray = destinationArray.Skip(0).Take(destinationArray.Length - 5).ToArray();
                    recv = recv - 5;
                }

                int len = resultBuff.Length;
                // Builds a new array of old plus new bytes, e.g. 3 buffered plus 2 new gives 5,
                // which replaces the stored entry.
                byte[] dstBytes = new byte[recv + resultBuff.Length];
                Buffer.BlockCopy(resultBuff, 0, dstBytes, 0, resultBuff.Length);
                Buffer.BlockCopy(destinationArray, 0, dstBytes, len, recv);
                lock (resultBuffs)
                {
                    resultBuffs[state] = dstBytes;
                }
                // Re-armed only after the buffer entry is updated, so the next callback appends to
                // the latest bytes.
                stream.BeginRead(state.Buffer, 0, state.Buffer.Length, new AsyncCallback(HandleDataReceived), state);
            }
        }
        /// <summary>
        /// 数据发送回调
        /// </summary>
        /// <param name="ar"></param>
        void SendDataEnd(IAsyncResult ar)
        {
            TcpClient client = (TcpClient)ar.AsyncState;
            //停止异步发送数据
            try
            {
                // Completes the write; any error, including one from a closed client, is
                // swallowed.
                client.GetStream().EndWrite(ar);
            }
            catch (Exception)
            {
            }
        }
        #endregion

        void OnTcpDataReceived(byte[] data, IPEndPoint clientEp)
        {
            // Copied to a local so an unsubscribe between the null check and the call can't leave
            // a null delegate to invoke.
            Action<byte[], IPEndPoint> handler = TcpDataReceived;
            if (handler != null)
            {
                handler(data, clientEp);
            }
        }

        #region IDisposable

        /// <summary>
        /// 释放对象占用的所有资源
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Cleanup has already run, so finalization for this object is skipped.
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// 释放资源
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls do nothing.
            if (!disposed)
            {
                if (disposing)
                {
                    //释放托管代码
                    try
                    {
                        // Stop closes the tracked clients; only SocketException is caught here.
                        Stop();
                        if (this.listener != null)
                        {
                            this.listener = null;
                        }
                    }
                    catch (SocketException)
                    {
                    }
                }
                // Set even when disposing is false, in which case nothing is released.
                disposed = true;
            }
        }
        #endregion
    }
}
