// Small replacement for the SocketProxy (ColaSocket) library: one accepted TCP connection carrying tagged
// frames (4-byte tag, 4-byte length, both little-endian, then the data). Frames are read on a background
// thread and handed to the server that accepted the session.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace SocketProxy
{
    public enum SocketCloseReason
    {
        None,
        ConnectionReset,
        RemoteClosed,
        SocketError,
        ServerStopped
    }

    public enum SocketCommandCode
    {
        PCex = 10,
        RecP = 11
    }

    public class SocketSession
    {
        private readonly object sendLock = new object();
        private int closed;

        public SocketSession(Socket client)
        {
            Client = client;
            SessionID = Guid.NewGuid().ToString("N");
            RemoteEndPoint = client.RemoteEndPoint;
        }

        public Socket Client { get; private set; }

        public string SessionID { get; private set; }

        public EndPoint RemoteEndPoint { get; private set; }

        public bool IsClosed { get { return closed != 0; } }

        public SocketCloseReason CloseReason { get; private set; }

        public event Action<SocketSession> Closed;

        internal event Action<SocketSession, int, byte[]> Received;

        internal void BeginReceive()
        {
            var thread = new Thread(ReceiveLoop) { IsBackground = true };
            thread.Start();
        }

        private void ReceiveLoop()
        {
            var reason = SocketCloseReason.RemoteClosed;
            try
            {
                var header = new byte[8];
                while (!IsClosed)
                {
                    if (!ReadExactly(header, 8))
                        break;
                    int tag = BitConverter.ToInt32(header, 0);
                    int length = BitConverter.ToInt32(header, 4);
                    var data = new byte[length];
                    if (!ReadExactly(data, length))
                        break;
                    var handler = Received;
                    if (handler != null)
                        handler(this, tag, data);
                }
            }
            catch (SocketException)
            {
                reason = SocketCloseReason.SocketError;
            }
            catch (ObjectDisposedException)
            {
            }
            Close(reason);
        }

        private bool ReadExactly(byte[] buffer, int count)
        {
            int read = 0;
            while (read < count)
            {
                int n = Client.Receive(buffer, read, count - read, SocketFlags.None);
                if (n <= 0)
                    return false;
                read += n;
            }
            return true;
        }

        public bool Send(int tag, byte[] data)
        {
            if (IsClosed)
                return false;
            var frame = new byte[data.Length + 8];
            Buffer.BlockCopy(BitConverter.GetBytes(tag), 0, frame, 0, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(data.Length), 0, frame, 4, 4);
            Buffer.BlockCopy(data, 0, frame, 8, data.Length);
            try
            {
                lock (sendLock)
                {
                    int sent = 0;
                    while (sent < frame.Length)
                        sent += Client.Send(frame, sent, frame.Length - sent, SocketFlags.None);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Sends the object as UTF-8 JSON under the given tag.</summary>
        public bool SendDataObj<T>(int tag, T obj)
        {
            return Send(tag, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(obj)));
        }

        public bool SendDataObj<T>(SocketCommandCode code, T obj)
        {
            return SendDataObj((int)code, obj);
        }

        public void Close(int delayMilliseconds)
        {
            Close(SocketCloseReason.None, delayMilliseconds);
        }

        public void Close(SocketCloseReason reason)
        {
            Close(reason, 0);
        }

        /// <summary>Closes the session after the given delay (lets the last frames leave) and raises Closed once.</summary>
        public void Close(SocketCloseReason reason, int delayMilliseconds)
        {
            if (Interlocked.Exchange(ref closed, 1) != 0)
                return;
            CloseReason = reason;
            if (delayMilliseconds > 0)
                Thread.Sleep(delayMilliseconds);
            try
            {
                Client.Shutdown(SocketShutdown.Both);
            }
            catch (Exception)
            {
            }
            Client.Close();
            var handler = Closed;
            if (handler != null)
                handler(this);
        }
    }
}
