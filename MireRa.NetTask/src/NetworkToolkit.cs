/*
 * Streams multicast UDP data on timers and collects repair requests from several receive sockets.
 * MultiUdpServer sends queued play packets to one multicast endpoint, one packet per timer tick.
 * Fix packets are stored by key and sent either one per fix timer tick or, when
 * NetTaskConfig.NetworkOptimizationVersion is 1, by a long-running task woken through
 * receiveSignal. Start runs Init under rootSync to parse endpoints and create sockets, timers and
 * receive threads. Stop releases them, clears the caches and wakes the waiting task. Util formats
 * byte arrays as text and aborts threads, and GlobalNetworkParameter keeps the host IP and SSID
 * behind one lock.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace MireRa.NetTask
{
    public class MultiUdpServer
    {
        /// <summary>
        /// Pairs a receive thread with the socket it reads, so ReleaseWorks can abort the thread
        /// and close that socket together.
        /// </summary>
        private class Worker
        {
            private Thread workThread;
            private System.Net.Sockets.UdpClient client;

            public Thread WorkThread
            {
                get { return workThread; }
                set { workThread = value; }
            }

            public System.Net.Sockets.UdpClient Client
            {
                get { return client; }
                set { client = value; }
            }

            public Worker(Thread workThread, System.Net.Sockets.UdpClient client)
            {
                this.workThread = workThread;
                this.client = client;
            }
        }

        /// <summary>
        /// Null whenever no receive workers exist. Init builds the list only when it is null and
        /// ReleaseWorks resets it to null, so calling Init again does not start extra threads.
        /// </summary>
        private List<Worker> recvWorkerList = null;

        /// <summary>
        /// Copied into the play cache's Capacity only inside Init, so a new value takes effect on
        /// the next Start.
        /// </summary>
        private uint playDataCacheSize = uint.MaxValue;
        public uint PlayDataCacheSize
        {
            get { return playDataCacheSize; }
            set { playDataCacheSize = value; }
        }
        private readonly MultiQueue<byte[]> playDataCache = new MultiQueue<byte[]>();
        /// <summary>
        /// Copied into the fix cache's Capacity only inside Init, so a new value takes effect on
        /// the next Start.
        /// </summary>
        private uint fixDataCacheSize = uint.MaxValue;
        public uint FixDataCacheSize
        {
            get { return fixDataCacheSize; }
            set { fixDataCacheSize = value; }
        }
        private readonly MultiKeyQueue<ulong, byte[]> fixDataCache = new MultiKeyQueue<ulong, byte[]>();

        /// <summary>
        /// Period given to the play timer only when Init creates it. Changing it while started has
        /// no effect until Stop and Start rebuild the timer.
        /// </summary>
        private ushort intervalOfPlay = 10;
        public ushort IntervalOfPlay
        {
            get { return intervalOfPlay; }
            set { intervalOfPlay = value; }
        }

        /// <summary>
        /// Period given to the fix timer when Init creates it. It is unused when
        /// NetworkOptimizationVersion is 1, because fix data is then sent from the signalled task.
        /// </summary>
        private ushort intervalOfFix = 10;
        public ushort IntervalOfFix
        {
            get { return intervalOfFix; }
            set { intervalOfFix = value; }
        }

        /// <summary>
        /// Placeholder endpoints; Init overwrites the address and port of both on every Start.
        /// </summary>
        private IPEndPoint sendplayEp = new IPEndPoint(IPAddress.None, 0);
        private IPEndPoint sendfixEp = new IPEndPoint(IPAddress.None, 0);
        private bool isStarted = false;
        private string playIp = string.Empty;
        private string fixIp = string.Empty;
        private ushort playPort = 0;
        private ushort fixPort = 0;
        /// <summary>
        /// Local ports of the receive sockets, in worker order. Init fills it, FixRecvPorts exposes
        /// it and ReleaseWorks empties it.
        /// </summary>
        private List<ushort> fixRecvPortList = new List<ushort>();
        /// <summary>
        /// Auto-reset: each Set releases one wait in the sendFixData loop, which then drains every
        /// queued fix packet. Several posts made before the task wakes are sent in a single pass.
        /// </summary>
        private readonly AutoResetEvent receiveSignal = new AutoResetEvent(false);
        private object rootSync = new object();

        /// <summary>
        /// Number of play timer ticks skipped before play data starts flowing. Each skipped tick
        /// lowers it, and Stop does not restore it.
        /// </summary>
        private ushort playDelayCycle = 0;
        public ushort PlayDelayCycle
        {
            get { return playDelayCycle; }
            set { playDelayCycle = value; }
        }

        private UdpClient sendPlayUdp;
        private UdpClient sendFixUdp;

        /// <summary>
        /// Returns an array copy, so callers enumerate a snapshot that later Init or ReleaseWorks
        /// calls do not change.
        /// </summary>
        public IEnumerable<ushort> FixRecvPorts
        {
            get { return fixRecvPortList.ToArray(); }
        }

        private MMTimer sendPlayTimer;
        private MMTimer sendFixTimer;

        /// <summary>
        /// Counts play packets only, incremented after a Send that did not throw, and reset to zero
        /// by ClearCache.
        /// </summary>
        private uint numberOfSendPkg = 0;
        public uint NumberOfSendPkg
        {
            get { return numberOfSendPkg; }
        }

        /// <summary>
        /// Only the first call after construction or after Stop does any work; further calls return
        /// at once. The parameters are stored before Init because Init reads them from the fields.
        /// </summary>
        public void Start(string playIp, ushort playPort, string fixIP, ushort fixPort)
        {
            lock (rootSync)
            {
                if (isStarted)
                {
                    return;
                }
                isStarted = true;
                this.playIp = playIp;
                this.playPort = playPort;
                this.fixIp = fixIP;
                this.fixPort = fixPort;
                if (!Init())
                {
                    throw new Exception("启动MultiUdpServer失败!");
                }
            }
        }

        /// <summary>
        /// Release closes the timers and sockets, then ClearCache drops pending packets. Set runs
        /// last so the sendFixData task wakes, sees isStarted false and leaves its loop.
        /// </summary>
        public void Stop()
        {
            lock (rootSync)
            {
                if (!isStarted)
                {
                    return;
                }
                isStarted = false;
                Release();
                ClearCache();
                receiveSignal.Set();
            }
        }


        /// <summary>
        /// Raised on a receive worker thread for each non-empty datagram. With several workers,
        /// handlers can run at the same time.
        /// </summary>
        public event Action<byte[]> OnFixRequestRecieved;

        /// <summary>
        /// Null or empty data is ignored. Anything else leaves in enqueue order, at most one packet
        /// per play timer tick.
        /// </summary>
        public void PostPlayData(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return;
            }
            playDataCache.Enqueue(data);
        }

        /// <summary>
        /// A key already in the cache is ignored even if its data differs, and this check comes
        /// before the data check. The Set only matters in version 1 mode, where it wakes the sender
        /// task.
        /// </summary>
        public void PostFixData(ulong key, byte[] data)
        {
            if (fixDataCache.IsExsit(key))
            {
                return;
            }
            if (data == null || data.Length == 0)
            {
                return;
            }
            fixDataCache.Enqueue(key, data);
            receiveSignal.Set();
        }

        /// <summary>
        /// Returns false only when an IP fails to parse or a send socket cannot be created;
        /// exceptions during socket setup are caught. Sockets, timers and workers are created only
        /// when their field is null.
        /// </summary>
        private bool Init()
        {
            playDataCache.Capacity = playDataCacheSize;
            fixDataCache.Capacity = fixDataCacheSize;
            IPAddress playIPAddress = null;
            IPAddress fixIPAddress = null;
            // The || short-circuits, so fixIp is parsed only after playIp parsed.
            if (!IPAddress.TryParse(playIp, out playIPAddress) || !IPAddress.TryParse(fixIp, out fixIPAddress))
            {
                return false;
            }
            sendplayEp.Address = playIPAddress;
            sendplayEp.Port = playPort;
            sendfixEp.Address = fixIPAddress;
            sendfixEp.Port = fixPort;

            if (sendPlayUdp == null)
            {
                try
                {
                    sendPlayUdp = NetClientHelper.CreateUdpClient(GlobalNetworkParameter.HostIpInUse);
                    if (sendPlayUdp == null)
                    {
                        return false;
                    }
                    // With loopback off, this host does not receive the multicast packets it sends
                    // itself.
                    sendPlayUdp.MulticastLoopback = false;
                    sendPlayUdp.JoinMulticastGroup(playIPAddress);
                }
                catch
                {

                }
            }


            if (sendFixUdp == null)
            {
                try
                {
                    sendFixUdp = NetClientHelper.CreateUdpClient(GlobalNetworkParameter.HostIpInUse);
                    if (sendFixUdp == null)
                    {

                        return false;
                    }
                    sendFixUdp.MulticastLoopback = false;
                    sendFixUdp.JoinMulticastGroup(fixIPAddress);
                }
                catch
                {

                }
            }

            if (sendPlayTimer == null)
            {
                sendPlayTimer = new MMTimer(IntervalOfPlay, WinMMWin32ApiWrapper.TimedTaskTriggerType.Periodic);
                sendPlayTimer.Elapsed += sendPlayTimer_Timer;
                sendPlayTimer.Start();
            }

            // Version 1 sends fix data from a task woken by each PostFixData. Any other value
            // sends at most one fix packet per IntervalOfFix tick.
            if (NetTaskConfig.NetworkOptimizationVersion == 1)
            {
                sendFixData();
            }
            else
            {
                if (sendFixTimer == null)
                {
                    sendFixTimer = new MMTimer(IntervalOfFix, WinMMWin32ApiWrapper.TimedTaskTriggerType.Periodic);
                    sendFixTimer.Elapsed += sendFixTimer_Timer;
                    sendFixTimer.Start();
                }
            }

            if (recvWorkerList == null)
            {
                recvWorkerList = new List<Worker>();
                fixRecvPortList.Clear();
                // Up to five receive sockets are bound to any local address. A socket that comes
                // back null is skipped, so fewer than five workers and ports can exist.
                int receiveThreadCount = 5;
                for (int i = 0; i < receiveThreadCount; i++)
                {
                    UdpClient client = NetClientHelper.CreateUdpClient(IPAddress.Any.ToString());
                    if (client == null)
                    {
                        continue;
                    }
                    fixRecvPortList.Add((ushort)(client.Client.LocalEndPoint as IPEndPoint).Port);
                    // client is declared inside the loop, so each lambda captures its own socket
                    // rather than the last one created.
                    Thread thread = new Thread(() => { GetFixFrameThread(client); });
                    thread.IsBackground = true;
                    thread.Start();
                    recvWorkerList.Add(new Worker(thread, client));
                }
            }

            return true;
        }

        /// <summary>
        /// Timers are detached and disposed before the sockets are closed, so no tick sends through
        /// a closed client. Any exception escaping the steps is logged rather than thrown to Stop.
        /// </summary>
        private void Release()
        {
            try
            {

                if (sendPlayTimer != null)
                {
                    sendPlayTimer.Elapsed -= sendPlayTimer_Timer;
                    sendPlayTimer.Dispose();
                    sendPlayTimer = null;
                }
                if (sendFixTimer != null)
                {
                    sendFixTimer.Elapsed -= sendFixTimer_Timer;
                    sendFixTimer.Dispose();
                    sendFixTimer = null;
                }
                ReleaseWorks();
                ReleaseClient(sendPlayUdp, sendplayEp.Address);
                sendPlayUdp = null;
                ReleaseClient(sendFixUdp, sendfixEp.Address);
                sendFixUdp = null;

            }
            catch (Exception ex)
            {
                Log.Write(string.Format("Release MultiUdpServer Exception:{0}", ex.ToString()));
            }
        }


        /// <summary>
        /// Aborts receive threads, then closes their sockets; a thread blocked in Receive ends when
        /// its socket closes.
        /// </summary>
        private void ReleaseWorks()
        {
            foreach (Worker recvWorker in recvWorkerList)
            {
                try
                {
                    Util.AbortThread(recvWorker.WorkThread);
                    recvWorker.WorkThread = null;
                    recvWorker.Client.Close();
                    recvWorker.Client = null;
                }
                catch (Exception ex)
                {
                    Log.Write(string.Format("MultiUdpServer ReleaseWorks Exception:{0}", ex.ToString()));
                }
            }
            recvWorkerList.Clear();
            recvWorkerList = null;
            fixRecvPortList.Clear();
        }

        /// <summary>
        /// The group is dropped before the socket is closed. Each step has its own catch, so a
        /// failed drop still lets the close run.
        /// </summary>
        private void ReleaseClient(UdpClient udpClient, IPAddress groupAdress)
        {
            if (udpClient != null)
            {
                try
                {
                    udpClient.DropMulticastGroup(groupAdress);
                }
                catch (Exception ex)
                {
                    Log.Write(string.Format("Release MultiUdpServer UdpClient DropMulticastGroup Exception:{0}", ex.ToString()));
                }

                try
                {
                    udpClient.Close();
                }
                catch (Exception ex)
                {
                    Log.Write(string.Format("Release MultiUdpServer UdpClient Exception:{0}", ex.ToString()));
                }
                udpClient = null;
            }
        }

        /// <summary>
        /// Runs after Release in Stop, so no timer is still dequeuing while the queues are emptied.
        /// </summary>
        private void ClearCache()
        {
            fixDataCache.Clear();
            playDataCache.Clear();
            numberOfSendPkg = 0;
        }

        /// <summary>
        /// Sends at most one fix packet per tick. A packet whose Send throws is already dequeued
        /// and is not sent again.
        /// </summary>
        private void sendFixTimer_Timer()
        {
            byte[] data = null;
            if (!fixDataCache.TryDequeue(out data))
            {
                return;
            }
            if (data == null || data.Length == 0)
            {
                return;
            }

            try
            {
                sendFixUdp.Send(data, data.Length, sendfixEp);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs until a wake finds isStarted false. Each wake drains the fix cache until Count is
        /// 0, sending packets back to back instead of pacing them.
        /// </summary>
        private void sendFixData()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    while (isStarted)
                    {
                        receiveSignal.WaitOne();
                        while (fixDataCache != null && fixDataCache.Count > 0)
                        {
                            byte[] data = null;
                            if (fixDataCache.TryDequeue(out data))
                            {
                                if (data != null && data.Length != 0)
                                {
                                    try
                                    {
                                        sendFixUdp.Send(data, data.Length, sendfixEp);
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// With PlayDelayCycle 3, the first three ticks only count it down to 0 and the fourth tick
        /// sends the first queued packet.
        /// </summary>
        private void sendPlayTimer_Timer()
        {
            if (playDelayCycle > 0)
            {
                playDelayCycle--;
                return;
            }
            byte[] data = null;
            if (!playDataCache.TryDequeue(out data))
            {
                return;
            }

            if (data == null || data.Length == 0)
            {
                return;
            }
            try
            {
                sendPlayUdp.Send(data, data.Length, sendplayEp);
                numberOfSendPkg += 1;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Receive blocks until a datagram arrives. Exceptions are swallowed and the loop retries
        /// while isStarted is true, so the thread ends through Stop or an abort.
        /// </summary>
        private void GetFixFrameThread(UdpClient receiveClient)
        {
            if (receiveClient == null)
            {
                return;
            }

            while (isStarted)
            {
                try
                {
                    IPEndPoint recvClientEp = null;
                    if (receiveClient == null || receiveClient.Client == null)
                    {
                        return;
                    }
                    byte[] fixFrame = receiveClient.Receive(ref recvClientEp);
                    if (fixFrame != null && fixFrame.Length != 0)
                    {
                        if (this.OnFixRequestRecieved != null)
                        {
                            this.OnFixRequestRecieved(fixFrame);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }

    public class Util
    {
        /// <summary>
        /// Writes each byte as a space plus two uppercase hex digits, so {0x00, 0x1F} gives " 00
        /// 1F". Null or empty input returns an empty string.
        /// </summary>
        public static string Netstream2StringH(byte[] buf)
        {
            string hex = string.Empty;
            if (buf == null || buf.Length == 0)
            {
                return hex;
            }
            int size = buf.Length;
            for (int i = 0; i < size; i++)
            {
                string tempStr = null;
                if (buf[i] == 0x00)
                {
                    tempStr = " 00";
                }
                else
                {
                    tempStr = " " + buf[i].ToString("X2");
                }
                hex += tempStr;
            }
            return hex;
        }
        /// <summary>
        /// Writes each byte as a space plus its decimal value, so {0, 255} gives " 0 255". Null or
        /// empty input returns an empty string.
        /// </summary>
        public static string Netstream2StringD(byte[] buf)
        {
            string hex = string.Empty;
            if (buf == null || buf.Length == 0)
            {
                return hex;
            }
            int size = buf.Length;
            for (int i = 0; i < size; i++)
            {
                string tempStr = null;
                if (buf[i] == 0x00)
                {
                    tempStr = " 0";
                }
                else
                {
                    tempStr = " " + buf[i];
                }
                hex += tempStr;
            }
            return hex;
        }
        /// <summary>
        /// Aborts a thread that has not ended, whether it is running, waiting, sleeping or blocked.
        /// </summary>
        public static void AbortThread(Thread thread)
        {
            if (thread != null && thread.IsAlive)
            {
                thread.Abort();
            }
        }
    }

    /// <summary>
    /// Both properties share rootSynlock. MultiUdpServer.Init reads HostIpInUse when it creates the
    /// send sockets, so the value must be set before Start.
    /// </summary>
    public static class GlobalNetworkParameter
    {
        private static object rootSynlock = new object();
        private static string _hostIpInUse = string.Empty;
        public static string HostIpInUse
        {
            get
            {
                lock (rootSynlock)
                {
                    return _hostIpInUse;
                }
            }
            set
            {
                lock (rootSynlock)
                {
                    _hostIpInUse = value;
                }
            }
        }

        private static string _hostSsidInUse = string.Empty;
        public static string HostSsidInUse
        {
            get
            {
                lock (rootSynlock)
                {
                    return _hostSsidInUse;
                }
            }
            set
            {
                lock (rootSynlock)
                {
                    _hostSsidInUse = value;
                }
            }
        }
    }
}
