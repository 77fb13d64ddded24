// Small replacement for the SocketProxy (ColaSocket) library: a TCP listener that accepts sessions on a
// background thread and raises Connected, OnReceived (tag, data) and Disconnected for each.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SocketProxy.ColaSocket.Client
{
    public class TcpReceiveServer
    {
        private readonly List<SocketSession> sessions = new List<SocketSession>();
        private TcpListener listener;

        public event Action<SocketSession> Connected;
        public event Action<SocketSession> Disconnected;
        public event Action<SocketSession, int, byte[]> OnReceived;

        public IPEndPoint LocalEndPoint { get; private set; }

        /// <summary>True while the server listens.</summary>
        public bool IsStart => listener != null;

        /// <summary>Listens on every address at the given port (0 = any free port).</summary>
        public void StartReceive(int port)
        {
            listener = new TcpListener(IPAddress.Any, port);
            listener.Start();
            LocalEndPoint = (IPEndPoint)listener.LocalEndpoint;
            var thread = new Thread(AcceptLoop) { IsBackground = true };
            thread.Start(listener);
        }

        private void AcceptLoop(object state)
        {
            var tcpListener = (TcpListener)state;
            while (true)
            {
                Socket client;
                try
                {
                    client = tcpListener.AcceptSocket();
                }
                catch (Exception)
                {
                    return;
                }
                var session = new SocketSession(client);
                session.Received += (s, tag, data) => OnReceived?.Invoke(s, tag, data);
                session.Closed += Session_Closed;
                lock (sessions)
                    sessions.Add(session);
                Connected?.Invoke(session);
                if (!session.IsClosed)
                    session.BeginReceive();
            }
        }

        private void Session_Closed(SocketSession session)
        {
            lock (sessions)
                sessions.Remove(session);
            Disconnected?.Invoke(session);
        }

        public void CloseAllSocketSession()
        {
            SocketSession[] all;
            lock (sessions)
                all = sessions.ToArray();
            foreach (var session in all)
                session.Close(SocketCloseReason.ServerStopped);
        }

        public void StopReceive()
        {
            if (listener != null)
            {
                listener.Stop();
                listener = null;
            }
            CloseAllSocketSession();
        }
    }
}
