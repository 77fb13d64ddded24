// Small replacement for the NamedPipeWrapper library: one open pipe carrying serializable objects, each sent as a
// 4-byte big-endian length and the object's BinaryFormatter bytes. Messages are read on a background thread and
// raised there.
using System;
using System.IO;
using System.IO.Pipes;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;

namespace NamedPipeWrapper
{
    public delegate void ConnectionEventHandler<TRead, TWrite>(NamedPipeConnection<TRead, TWrite> connection);

    public delegate void ConnectionMessageEventHandler<TRead, TWrite>(NamedPipeConnection<TRead, TWrite> connection, TRead message);

    public delegate void PipeExceptionEventHandler(Exception exception);

    public class NamedPipeConnection<TRead, TWrite>
    {
        private static int _lastId;
        private readonly PipeStream _stream;
        private readonly BinaryFormatter _formatter = new BinaryFormatter();
        private readonly object _writeLock = new object();
        private int _closed;

        public readonly int Id;
        public bool IsConnected => _closed == 0 && _stream.IsConnected;

        public event ConnectionEventHandler<TRead, TWrite> Disconnected;
        public event ConnectionMessageEventHandler<TRead, TWrite> ReceiveMessage;
        public event PipeExceptionEventHandler Error;

        internal NamedPipeConnection(PipeStream stream)
        {
            Id = Interlocked.Increment(ref _lastId);
            _stream = stream;
        }

        internal void Open()
        {
            new Thread(ReadLoop) { IsBackground = true, Name = "NamedPipeConnection " + Id }.Start();
        }

        /// <summary>Sends the object to the other end; on a closed connection it is dropped.</summary>
        public void PushMessage(TWrite message)
        {
            if (!IsConnected)
                return;
            // PushMessage serializes the message and writes it on the calling thread under the
            // lock, so the caller waits while the pipe is full. The library's connection instead
            // queues the message and writes it from a background thread.
            try
            {
                MemoryStream body = new MemoryStream();
                _formatter.Serialize(body, message);
                byte[] length = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int)body.Length));
                lock (_writeLock)
                {
                    _stream.Write(length, 0, length.Length);
                    _stream.Write(body.GetBuffer(), 0, (int)body.Length);
                    _stream.Flush();
                }
            }
            catch (Exception e)
            {
                Error?.Invoke(e);
                Close();
            }
        }

        public void Close()
        {
            if (Interlocked.Exchange(ref _closed, 1) != 0)
                return;
            try { _stream.Dispose(); } catch { }
            Disconnected?.Invoke(this);
        }

        private void ReadLoop()
        {
            try
            {
                byte[] length = new byte[4];
                while (ReadFully(length))
                {
                    byte[] body = new byte[IPAddress.NetworkToHostOrder(BitConverter.ToInt32(length, 0))];
                    if (!ReadFully(body))
                        break;
                    TRead message = (TRead)_formatter.Deserialize(new MemoryStream(body));
                    ReceiveMessage?.Invoke(this, message);
                }
            }
            catch (Exception e)
            {
                // Closing the pipe from this side ends the read with an error; that is no fault.
                if (_closed == 0)
                    Error?.Invoke(e);
            }
            Close();
        }

        private bool ReadFully(byte[] buffer)
        {
            int offset = 0;
            while (offset < buffer.Length)
            {
                int read = _stream.Read(buffer, offset, buffer.Length - offset);
                if (read <= 0)
                    return false;
                offset += read;
            }
            return true;
        }
    }
}
