/*
 * Repeats one or two byte payloads to a multicast group on a timer and listens on the same socket
 * for replies. Start binds a UDP client to the host address in use, starts a background receive
 * thread, and starts a timer that fires at once and then every SendInterval milliseconds.
 * SetPulseInfo swaps the payloads and sends them immediately. syncRoot guards the socket, timer
 * and payloads, which the timer callback, the caller and Stop all share. Stop disposes the timer
 * and closes the socket, after which the receive loop exits through its exception handlers.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using BelraTro.MireRa.Communication.Toolkit.Net;

namespace MireRa.NetTask
{
    /// <summary>
    /// 脉冲客户端：每隔 SendInterval 毫秒把当前脉冲数据（教师心跳或指令）组播到组地址，设置新数据时立即发送一次；
    /// 终端发回本端口（ListenPort）的数据由 PulseReceived 抛出。
    /// </summary>
    public class PulseClient : IDisposable
    {
        private readonly IPEndPoint groupEndPoint;
        private readonly object syncRoot = new object();
        private UdpClient udpClient;
        private Timer sendTimer;
        private Thread receiveThread;
        /// <summary>
        /// Sent first on each tick, before pulseData2; either payload may be null and is then
        /// skipped.
        /// </summary>
        private byte[] pulseData1;
        private byte[] pulseData2;
        /// <summary>
        /// Defaults to one second; the setter pushes later changes to a running timer.
        /// </summary>
        private uint sendInterval = 1000;

        public PulseClient(string groupIp, ushort groupPort)
        {
            groupEndPoint = new IPEndPoint(IPAddress.Parse(groupIp), groupPort);
        }

        /// <summary>
        /// 每次发送后：数据1、数据2、本地端口
        /// </summary>
        public event Action<byte[], byte[], ushort> PulseDataSended;

        /// <summary>
        /// 收到终端发来的数据
        /// </summary>
        public event Action<byte[], IPEndPoint> PulseReceived;

        /// <summary>
        /// 发送周期（毫秒）
        /// </summary>
        public uint SendInterval
        {
            get { return sendInterval; }
            set
            {
                // With System.Threading.Timer, a value of 0 makes the running timer fire once and
                // then stop repeating.
                sendInterval = value;
                lock (syncRoot)
                {
                    if (sendTimer != null)
                        sendTimer.Change(sendInterval, sendInterval);
                }
            }
        }

        /// <summary>
        /// 当前脉冲数据
        /// </summary>
        public byte[] PulseInfo
        {
            // Exposes only the first payload.
            get { return pulseData1; }
        }

        /// <summary>
        /// 接收终端数据的本地端口
        /// </summary>
        public ushort ListenPort { get; private set; }

        /// <summary>
        /// Before Start the payloads are only stored, because SendPulse returns while there is no
        /// socket; the first timer tick after Start then sends them.
        /// </summary>
        public void SetPulseInfo(byte[] data1, byte[] data2)
        {
            lock (syncRoot)
            {
                pulseData1 = data1;
                pulseData2 = data2;
            }
            SendPulse(null);
        }

        public void Start()
        {
            lock (syncRoot)
            {
                // If already started, a second Start is ignored.
                if (udpClient != null)
                    return;
                IPAddress hostAddress;
                // An address that does not parse falls back to IPAddress.Any.
                if (!IPAddress.TryParse(GlobalNetworkParameter.HostIpInUse, out hostAddress))
                    hostAddress = IPAddress.Any;
                // If the helper returns no client, a socket bound to the same address on a
                // system-chosen port (0) is used instead.
                udpClient = NetClientHelper.CreateUdpClient(hostAddress.ToString()) ?? new UdpClient(new IPEndPoint(hostAddress, 0));
                // With a concrete address, multicast goes out through that interface; with Any the
                // system picks the interface.
                if (!hostAddress.Equals(IPAddress.Any))
                    udpClient.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, hostAddress.GetAddressBytes());
                udpClient.Ttl = 32;
                // The port actually bound, published as ListenPort and passed to PulseDataSended
                // listeners.
                ListenPort = (ushort)((IPEndPoint)udpClient.Client.LocalEndPoint).Port;
                receiveThread = new Thread(ReceiveLoop) { IsBackground = true, Name = "PulseClient" };
                // The socket is passed as state, so the loop keeps its own reference after Stop
                // clears the field.
                receiveThread.Start(udpClient);
                // A due time of 0 sends the first pulse right away on a pool thread.
                sendTimer = new Timer(SendPulse, null, 0, sendInterval);
            }
        }

        /// <summary>
        /// Each part is released only if present, so a Stop before Start, or a second Stop, does
        /// nothing. The receive thread is not waited for.
        /// </summary>
        public void Stop()
        {
            lock (syncRoot)
            {
                if (sendTimer != null)
                {
                    sendTimer.Dispose();
                    sendTimer = null;
                }
                if (udpClient != null)
                {
                    udpClient.Close();
                    udpClient = null;
                }
                receiveThread = null;
            }
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>
        /// Runs on timer threads and from SetPulseInfo. The payloads and port are read under the
        /// lock, so a concurrent SetPulseInfo cannot pair an old data1 with a new data2.
        /// </summary>
        private void SendPulse(object state)
        {
            byte[] data1, data2;
            ushort port;
            lock (syncRoot)
            {
                // When stopped or not yet started, nothing is sent and no event is raised.
                if (udpClient == null)
                    return;
                data1 = pulseData1;
                data2 = pulseData2;
                port = ListenPort;
                try
                {
                    if (data1 != null)
                        udpClient.Send(data1, data1.Length, groupEndPoint);
                    if (data2 != null)
                        udpClient.Send(data2, data2.Length, groupEndPoint);
                }
                catch (SocketException ex)
                {
                    // On a send failure the tick is logged and PulseDataSended is skipped; the
                    // timer keeps running.
                    Logger.Log.Error("PulseClient 发送失败:" + ex.Message);
                    return;
                }
            }
            try
            {
                // Raised outside the lock, so slow listeners do not hold up Start, Stop or
                // SetPulseInfo. Listener exceptions are logged rather than thrown on the timer
                // thread.
                PulseDataSended?.Invoke(data1, data2, port);
            }
            catch (Exception ex)
            {
                Logger.Log.Error("PulseClient PulseDataSended:", ex);
            }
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
                    // A socket error on a client that is still open is skipped and receiving
                    // resumes; a null Client ends the thread.
                    if (client.Client == null)
                        return;
                    continue;
                }
                catch (ObjectDisposedException)
                {
                    // Disposal of the client ends the thread.
                    return;
                }
                try
                {
                    // Zero-length datagrams are dropped. Listener exceptions are logged, so one
                    // failing handler does not stop reception.
                    if (data.Length > 0)
                        PulseReceived?.Invoke(data, remote);
                }
                catch (Exception ex)
                {
                    Logger.Log.Error("PulseClient PulseReceived:", ex);
                }
            }
        }
    }
}
