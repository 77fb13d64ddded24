/*
 * Holds the per-connection state shared by TcpServer and TcpClient: the socket, a reusable receive
 * buffer with its fill count for rebuilding length-prefixed frames, and a Send method that writes
 * one frame.
 */
using MireRa.Logger;
using System;
using System.Collections.Generic;
using System.Net.Sockets;

namespace MireRa.Ipc
{
    /// <summary>
    /// 客户端信息
    /// </summary>
    public class ClientInfo
    {
        public string Ip { get; set; }
        public Socket Socket { get; set; }
        // 当前已接收字节数
        public int RecvCount { get; set; }
        /// <summary>
        /// 发送数据（[int型长度][数据]）
        /// </summary>
        /// <param name="msg"></param>
        public void Send(byte[] msg)
        {
            try
            {
                // Locking the instance stops the prefix and body of two concurrent Send calls on
                // this connection from interleaving on the socket.
                lock (this)
                {
                    Socket.Send(BigBitConverter.GetBytes(msg.Length), 0, 4, SocketFlags.None);
                    Socket.Send(msg, 0, msg.Length, SocketFlags.None);
                }
            }
            catch (Exception ex)
            {
                // Send failures are only logged, so the caller gets no signal that the frame was
                // not delivered.
                Log<IPC>.Info(ex.ToString());
            }
        }
        // 接收缓冲区
        public byte[] Buffer { get; set; } = new byte[2097152];
        public Dictionary<IpcCommand, int> CommandCountDic { get; set; } = new Dictionary<IpcCommand, int>();
        public Dictionary<int, IpcCommand> CommandHashCodeDic { get; set; } = new Dictionary<int, IpcCommand>();
    }
}
