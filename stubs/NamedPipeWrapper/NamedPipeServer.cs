// Small replacement for the NamedPipeWrapper library: a server that accepts any number of clients on one pipe
// name and raises their messages.
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Threading;

namespace NamedPipeWrapper
{
    public class NamedPipeServer<TReadWrite> : NamedPipeServer<TReadWrite, TReadWrite>
    {
        public NamedPipeServer(string pipeName) : base(pipeName)
        {
        }
    }

    public class NamedPipeServer<TRead, TWrite>
    {
        private readonly string _pipeName;
        private readonly List<NamedPipeConnection<TRead, TWrite>> _connections = new List<NamedPipeConnection<TRead, TWrite>>();
        private NamedPipeServerStream _listening;
        private volatile bool _running;

        /// <summary>
        /// Unlike the library's server, this one has no ClientConnected or ClientDisconnected
        /// event. A caller reaches a client only through the connection passed with that client's
        /// message.
        /// </summary>
        public event ConnectionMessageEventHandler<TRead, TWrite> ClientMessage;
        public event PipeExceptionEventHandler Error;

        public NamedPipeServer(string pipeName)
        {
            _pipeName = pipeName;
        }

        public void Start()
        {
            _running = true;
            new Thread(Listen) { IsBackground = true, Name = "NamedPipeServer " + _pipeName }.Start();
        }

        public void Stop()
        {
            _running = false;
            // A waiting pipe server is let go by a client connecting to it (closing it alone does not do it everywhere).
            try
            {
                using (var client = new NamedPipeClientStream(".", _pipeName))
                    client.Connect(100);
            }
            catch { }
            try { _listening?.Dispose(); } catch { }
            NamedPipeConnection<TRead, TWrite>[] connections;
            lock (_connections) connections = _connections.ToArray();
            foreach (var connection in connections)
                connection.Close();
        }

        private void Listen()
        {
            while (_running)
            {
                NamedPipeServerStream stream = null;
                try
                {
                    stream = new NamedPipeServerStream(_pipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances,
                        PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                    _listening = stream;
                    stream.WaitForConnection();
                }
                catch (Exception e)
                {
                    stream?.Dispose();
                    if (!_running)
                        break;
                    Error?.Invoke(e);
                    Thread.Sleep(100);
                    continue;
                }
                if (!_running)
                {
                    stream.Dispose();
                    break;
                }
                var connection = new NamedPipeConnection<TRead, TWrite>(stream);
                connection.ReceiveMessage += (c, message) => ClientMessage?.Invoke(c, message);
                connection.Error += e => Error?.Invoke(e);
                connection.Disconnected += c =>
                {
                    lock (_connections) _connections.Remove(c);
                };
                lock (_connections) _connections.Add(connection);
                connection.Open();
            }
        }
    }
}
