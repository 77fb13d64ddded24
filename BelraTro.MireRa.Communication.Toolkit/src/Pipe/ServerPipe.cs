using System;

using System.IO.Pipes;

using BelraTro.MireRa.Communication.Toolkit.Synchronization;

namespace BelraTro.MireRa.Communication.Toolkit.Pipe
{
    public class ServerPipe : IDisposable
    {
        #region 只读属性

        /// <summary>
        /// 设置并返回读缓冲字节数
        /// </summary>
        public uint ReadBufferSize { get; private set; }
	
        #endregion

        #region 构造函数

        /// <summary>
        /// maxClient sets both the pipe instance limit and the capacity of the per-stamp buffer
        /// table.
        /// </summary>
        public ServerPipe(String pipeName, uint maxClient = 1, uint readBufferSize = 8 * 1024)
        {
            ReadBufferSize = readBufferSize;

            this.clientPipeConnectUnitDic = new MultiSortedList<uint, ClientPipeConnectUnit>(maxClient);

            // Only one server instance is created, so only one client connection is served at a
            // time; after a client disconnects the server waits for the next one.
            server = new NamedPipeServerStream(pipeName, PipeDirection.InOut, (int)maxClient, PipeTransmissionMode.Byte, PipeOptions.WriteThrough | PipeOptions.Asynchronous, (int)readBufferSize, 8 * 1024);
        }

        #endregion

        #region 公开方法

        /// <summary>
        /// 开启管道通讯
        /// </summary>
        public void StartPipeDataRecv()
        {
            lock (innerSynlock)
            {
                if (!isStartRecvData)
                {
                    // The flag is set before the wait begins, so the callback always sees it as
                    // true.
                    isStartRecvData = true;
                    server.BeginWaitForConnection(WaitForConnectionCallback, null);
                }
            }
        }

        #endregion

        #region 管道事件

        public event Action<uint, byte[]> ClientPipeDataReceived;

        private void OnClientPipeDataReceived(uint clientStamp, byte[] pipeData)
        {
            Action<uint, byte[]> onClientPipeDataReceived = ClientPipeDataReceived;
            if (onClientPipeDataReceived != null)
                onClientPipeDataReceived(clientStamp, pipeData);
        }

        #endregion

        #region 释放资源

        public void Dispose()
        {
            lock (innerSynlock)
            {
                if (isStartRecvData)
                {
                    isStartRecvData = false;

                    if (server != null)
                    {
                        try { server.Disconnect(); }
                        catch { }

                        try { server.Close(); }
                        catch { }
                        server = null;
                    }

                    this.clientPipeConnectUnitDic.Clear();
                }
            }
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// After a client connects, this keeps reading on the callback's thread until the client
        /// disconnects, then waits again for another connection; it stops at Dispose.
        /// </summary>
        private void WaitForConnectionCallback(IAsyncResult ar)
        {
            try { server.EndWaitForConnection(ar); }
            catch { }

            while (isStartRecvData)
            {
                if (server == null)
                    return;

                try
                {
                    Byte[] rData = new Byte[pipeDataHeaderLength];
                    // A short header read is skipped, which can leave the stream out of alignment.
                    // Once the client disconnects, Read returns 0 and the server waits for the next one.
                    int headCnt = server.Read(rData, 0, rData.Length);
                    if (headCnt == 0)
                    {
                        lock (innerSynlock)
                        {
                            if (isStartRecvData && server != null)
                            {
                                server.Disconnect();
                                server.BeginWaitForConnection(WaitForConnectionCallback, null);
                            }
                        }
                        return;
                    }
                    if (headCnt != rData.Length)
                        continue;

                    UInt32 stamp = BitConverter.ToUInt32(rData, 0);
                    UInt32 count = BitConverter.ToUInt32(rData, 4);

                    ClientPipeConnectUnit clientPipeConnectUnit = clientPipeConnectUnitDic[stamp];
                    if (clientPipeConnectUnit == null)
                    {
                        // Each stamp gets its own buffer of ReadBufferSize bytes on first use.
                        var cuint = new ClientPipeConnectUnit() { ClientStamp = stamp, Buffer = new Byte[ReadBufferSize] };
                        clientPipeConnectUnitDic.Add(stamp, cuint);
                        clientPipeConnectUnit = cuint;
                    }

                    // A body larger than the buffer is read and thrown away, so the next header
                    // stays aligned.
                    if (count > clientPipeConnectUnit.Buffer.Length)
                    {
                        DiscardPipeData(count, clientPipeConnectUnit.Buffer);
                        continue;
                    }

                    // A single Read may return fewer bytes than asked for, so reads repeat until
                    // the body is complete. If the stream ends first, the message is dropped.
                    int readCnt = ReadPipeData(clientPipeConnectUnit.Buffer, (int)count);
                    if (readCnt != count)
                        continue;
                    if (readCnt > 0)
                    {
                        Byte[] data = new Byte[readCnt];
                        Buffer.BlockCopy(clientPipeConnectUnit.Buffer, 0, data, 0, data.Length);
                        OnClientPipeDataReceived(stamp, data);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Reads count bytes into the start of buffer, stopping early at end of stream.
        /// </summary>
        private int ReadPipeData(byte[] buffer, int count)
        {
            int total = 0;
            while (total < count)
            {
                int readCnt = server.Read(buffer, total, count - total);
                if (readCnt <= 0)
                    break;
                total += readCnt;
            }
            return total;
        }

        /// <summary>
        /// Reads and discards count bytes in chunks of the buffer's size, stopping early at end of
        /// stream.
        /// </summary>
        private void DiscardPipeData(uint count, byte[] buffer)
        {
            while (count > 0)
            {
                int readCnt = server.Read(buffer, 0, (int)Math.Min(count, (uint)buffer.Length));
                if (readCnt <= 0)
                    return;
                count -= (uint)readCnt;
            }
        }

        #endregion

        #region 私有字段

        /// <summary>
        /// 管道通讯服务器端
        /// </summary>
        private NamedPipeServerStream server;

        /// <summary>
        /// 客户端连接单元集合
        /// 索引: 客户端连接单元主标识
        /// </summary>
        private MultiSortedList<uint, ClientPipeConnectUnit> clientPipeConnectUnitDic;

        /// <summary>
        /// 管道数据头预留长度
        /// </summary>
        private const int pipeDataHeaderLength = 8;

        private bool isStartRecvData;

        private object innerSynlock = new object();

        #endregion
    }

    /// <summary>
    ///  客户端连接单元
    /// </summary>
    internal class ClientPipeConnectUnit
    {
        /// <summary>
        /// 客户端标记
        /// </summary>
        public uint ClientStamp { get; set; }

        /// <summary>
        /// 读缓冲
        /// </summary>
        public byte[] Buffer { get; set; }
    }
}
