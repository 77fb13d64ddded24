// Small replacement for the NamedPipeWrapper library: a client that connects to a named pipe server on a
// background thread, raises the server's messages and, with AutoReconnect, connects again after the server
// goes away.
using System;
using System.IO.Pipes;
using System.Threading;

namespace NamedPipeWrapper
{
    public class NamedPipeClient<TReadWrite> : NamedPipeClient<TReadWrite, TReadWrite>
    {
        public NamedPipeClient(string pipeName, string serverName = ".") : base(pipeName, serverName)
        {
        }
    }

    public class NamedPipeClient<TRead, TWrite>
    {
        private readonly string _pipeName;
        private readonly string _serverName;
        private readonly ManualResetEvent _connected = new ManualResetEvent(false);
        private volatile NamedPipeConnection<TRead, TWrite> _connection;
        private volatile bool _closedExplicitly;

        /// <summary>Connect again when the connection is lost (not after Stop). On by default.</summary>
        public bool AutoReconnect { get; set; } = true;

        /// <summary>
        /// This stub's client has no Disconnected or Error event, unlike the library's client, so a
        /// lost connection is never reported to the caller. A read error is also dropped, because
        /// nothing subscribes to the connection's Error. With AutoReconnect on, the client only
        /// starts connecting again.
        /// </summary>
        public event ConnectionMessageEventHandler<TRead, TWrite> ServerMessage;

        public NamedPipeClient(string pipeName, string serverName = ".")
        {
            _pipeName = pipeName;
            _serverName = serverName;
        }

        public void Start()
        {
            _closedExplicitly = false;
            new Thread(Connect) { IsBackground = true, Name = "NamedPipeClient " + _pipeName }.Start();
        }

        /// <summary>Sends the object to the server; before the connection is made it is dropped.</summary>
        public void PushMessage(TWrite message)
        {
            _connection?.PushMessage(message);
        }

        public void Stop()
        {
            _closedExplicitly = true;
            _connection?.Close();
        }

        public bool WaitForConnection(int millisecondsTimeout)
        {
            return _connected.WaitOne(millisecondsTimeout);
        }

        private void Connect()
        {
            NamedPipeClientStream stream = null;
            while (!_closedExplicitly)
            {
                stream = new NamedPipeClientStream(_serverName, _pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
                try
                {
                    stream.Connect(500);
                    break;
                }
                catch (TimeoutException)
                {
                    stream.Dispose();
                    stream = null;
                }
                catch (Exception)
                {
                    stream.Dispose();
                    stream = null;
                    Thread.Sleep(500);
                }
            }
            if (stream == null)
                return;
            var connection = new NamedPipeConnection<TRead, TWrite>(stream);
            connection.ReceiveMessage += (c, message) => ServerMessage?.Invoke(c, message);
            connection.Disconnected += OnDisconnected;
            _connection = connection;
            _connected.Set();
            connection.Open();
            if (_closedExplicitly)
                connection.Close();
        }

        private void OnDisconnected(NamedPipeConnection<TRead, TWrite> connection)
        {
            _connected.Reset();
            if (AutoReconnect && !_closedExplicitly)
                Start();
        }
    }
}
