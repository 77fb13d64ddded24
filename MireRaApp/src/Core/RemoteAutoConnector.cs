using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using MireRa.RemoteControl;
using Newtonsoft.Json;

namespace MireRa.Core
{
    /// <summary>
    /// The board's endpoint that a phone reaches from the scanned QR code (MobileClassService.Scan):
    /// each connection is answered with the phone-remote listener ports as JSON, then closed.
    /// </summary>
    public sealed class RemoteAutoConnector
    {
        private static readonly RemoteAutoConnector instance = new RemoteAutoConnector();
        private readonly TcpListener listener = new TcpListener(IPAddress.Any, 0);

        private RemoteAutoConnector()
        {
            listener.Start();
            Task.Run(Accept);
        }

        public static RemoteAutoConnector GetInstance() => instance;

        public IPEndPoint LocalEndPoint => (IPEndPoint)listener.LocalEndpoint;

        private async Task Accept()
        {
            while (true)
            {
                using (TcpClient client = await listener.AcceptTcpClientAsync())
                {
                    var ports = new
                    {
                        Port = MobilePlatformController.Instance.ListenerPort,
                        StandFilePort = MobilePlatformController.Instance.StandFileListenerPort
                    };
                    byte[] data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(ports));
                    await client.GetStream().WriteAsync(data, 0, data.Length);
                }
            }
        }
    }
}
