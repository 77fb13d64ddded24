/*
 * Connects to a named pipe on the local machine and sends framed messages. Each frame is prefixed
 * with the client's stamp and the payload length, so a reader can split the byte stream back into
 * messages. The constructor creates and connects the stream. Send writes under innerSynlock, and
 * Dispose closes the stream under the same lock, so a write and a close never overlap. After
 * Dispose, Send writes nothing.
 */
using System;
using System.Text;

using System.IO.Pipes;

namespace BelraTro.MireRa.Communication.Toolkit.Pipe
{
    public class ClientPipe : IDisposable
    {
        #region 构造函数

        public ClientPipe(string pipeName, uint clientStamp)
        {
            this.clientStamp = clientStamp;

            // Server name "." means the local machine. Connect without a timeout blocks until a
            // server instance of this pipe name accepts.
            client = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.WriteThrough | PipeOptions.Asynchronous);
            client.Connect();
        }

        #endregion

        #region 公开方法

        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="data"></param>
        public void Send(byte[] data)
        {
            // Null or empty payloads are not sent, so a frame with a zero length never reaches the
            // stream.
            if (data == null || data.Length == 0)
                return;

            // Frame layout: bytes 0-3 hold clientStamp and bytes 4-7 hold the payload length as an
            // int, both in the machine's byte order, followed by the payload. For example, stamp 2
            // with a 3-byte payload gives an 11-byte frame that starts 02 00 00 00 03 00 00 00 on
            // a little-endian machine.
            Byte[] sendData = new Byte[8 + data.Length];
            Buffer.BlockCopy(BitConverter.GetBytes(clientStamp), 0, sendData, 0, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(data.Length), 0, sendData, 4, 4);
            Buffer.BlockCopy(data, 0, sendData, 8, data.Length);

            // The whole frame goes out in one Write under the lock, so frames sent from several
            // threads through this instance do not interleave.
            lock (innerSynlock)
            {
                if (client != null)
                {
                    // Write and flush errors, such as a broken pipe after the server goes away,
                    // are swallowed, so the caller gets no sign that the frame was lost.
                    try
                    {
                        client.Write(sendData, 0, sendData.Length);
                        client.Flush();
                    }
                    catch { }
                }
            }
        }

        #endregion

        #region 释放资源

        public void Dispose()
        {
            lock (innerSynlock)
            {
                if (client != null)
                {
                    try { client.Close(); }
                    catch { }
                    // Setting the field to null is what turns later Send calls into no-ops.
                    client = null;
                }
            }
        }

        #endregion

        #region 私有字段

        private NamedPipeClientStream client;

        /// <summary>
        /// Copied into the first four bytes of every frame.
        /// </summary>
        private uint clientStamp;

        private object innerSynlock = new object();

        #endregion
    }

    /// <summary>
    /// 管道客户端标记
    /// </summary>
    public static class PipeClientStamps
    {
        /// <summary>
        /// Each getter returns a new 4-byte array holding its number in machine byte order. This is
        /// the same encoding Send writes for a clientStamp.
        /// </summary>
        public static Byte[] ClientStamp1 { get { return BitConverter.GetBytes(1u); } }

        public static Byte[] ClientStamp2 { get { return BitConverter.GetBytes(2u); } }

        public static Byte[] ClientStamp3 { get { return BitConverter.GetBytes(3u); } }

        public static Byte[] ClientStamp4 { get { return BitConverter.GetBytes(4u); } }

        public static Byte[] ClientStamp5 { get { return BitConverter.GetBytes(5u); } }

        public static Byte[] ClientStamp6 { get { return BitConverter.GetBytes(6u); } }

        public static Byte[] ClientStamp7 { get { return BitConverter.GetBytes(7u); } }

        public static Byte[] ClientStamp8 { get { return BitConverter.GetBytes(8u); } }
    }
}
