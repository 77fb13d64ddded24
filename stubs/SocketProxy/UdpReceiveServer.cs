// Small replacement for the SocketProxy (ColaSocket) library: a UDP port that raises each datagram with its
// sender and answers the last sender with UTF-8 text.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SocketProxy.ColaSocket.Client
{
    public class UdpReceiveServer
    {
        private UdpClient udpClient;

        public event Action<IPEndPoint, byte[]> OnReceived;

        public IPEndPoint LocalEndPoint { get; private set; }

        public IPEndPoint LastRemoteEndPoint { get; private set; }

        public void StartReceive(int port)
        {
            udpClient = new UdpClient(port);
            LocalEndPoint = (IPEndPoint)udpClient.Client.LocalEndPoint;
            var thread = new Thread(ReceiveLoop) { IsBackground = true };
            thread.Start(udpClient);
        }

        private void ReceiveLoop(object state)
        {
            var client = (UdpClient)state;
            while (true)
            {
                IPEndPoint remote = null;
                byte[] data;
                try
                {
                    data = client.Receive(ref remote);
                }
                catch (SocketException)
                {
                    if (client.Client == null)
                        return;
                    continue;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                LastRemoteEndPoint = remote;
                OnReceived?.Invoke(remote, data);
            }
        }

        public void SendMessage(string message, IPEndPoint remoteEndPoint)
        {
            if (udpClient == null || remoteEndPoint == null)
                return;
            var data = Encoding.UTF8.GetBytes(message);
            udpClient.Send(data, data.Length, remoteEndPoint);
        }

        public void StopReceive()
        {
            if (udpClient != null)
            {
                udpClient.Close();
                udpClient = null;
            }
        }
    }
}
