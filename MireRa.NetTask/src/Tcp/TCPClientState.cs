/*
 * Pairs an accepted TcpClient with the buffer its reads fill. The constructor stores both as
 * given, with no null checks.
 */
using System.Net.Sockets;

namespace MireRa.NetTask.Tcp
{
    /// <summary>
    /// 一个已接入的TCP客户端及其接收缓冲
    /// </summary>
    public class TCPClientState
    {
        public TCPClientState(TcpClient tcpClient, byte[] buffer)
        {
            this.TcpClient = tcpClient;
            this.Buffer = buffer;
        }

        /// <summary>
        /// 客户端连接
        /// </summary>
        public TcpClient TcpClient { get; private set; }

        /// <summary>
        /// 接收缓冲
        /// </summary>
        public byte[] Buffer { get; private set; }

        /// <summary>
        /// 客户端的网络流
        /// </summary>
        public NetworkStream NetworkStream
        {
            // Fetched from the client on each access rather than cached.
            get { return TcpClient.GetStream(); }
        }

        /// <summary>
        /// 关闭客户端连接
        /// </summary>
        public void Close()
        {
            TcpClient.Close();
            // Buffer is null from here on, so anything reading it after Close must check for that.
            Buffer = null;
        }
    }
}
