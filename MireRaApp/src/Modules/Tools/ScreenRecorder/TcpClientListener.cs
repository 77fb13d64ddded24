/*
 * Accepts TCP connections on a port on every local address and passes each connection's full
 * payload to subscribers. Start opens the listener and a background accept loop. Each accepted
 * client is read on a thread-pool worker that buffers bytes until the peer closes or the shared
 * isStarted flag turns false. The worker then raises OnTcpDataReceived with the sender's endpoint
 * and the collected bytes. Stop clears the flag that both loops poll and stops the listener, which
 * makes the blocked accept call fail.
 */
using MireRa.CommonUtils.Logger;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace MireRa.Modules.Tools.ScreenRecorder
{
    public class TcpClientListener
    {
        /// <summary>
        /// Passed to TcpListener.Start as the backlog of pending connections; it does not limit how
        /// many accepted clients are read at once, and it only takes effect if set before Start.
        /// </summary>
        private int _maxClients = 50;
        public int MaxClients
        {
            get { return _maxClients; }
            set { _maxClients = value; }
        }
        /// <summary>
        /// Used both as each socket's receive buffer size and as the chunk size for each read.
        /// </summary>
        private int _recvBufferSize = 8192;
        public int RecvBufferSize
        {
            get { return _recvBufferSize; }
            set { _recvBufferSize = value; }
        }
        /// <summary>
        /// Raised once per connection on a thread-pool thread, after the client has been closed.
        /// </summary>
        public event Action<IPEndPoint, byte[]> OnTcpDataReceived;
        private bool isStarted = false;
        private ushort listenPort;
        private Thread tcpThread;
        private TcpListener tcpListener;

        public TcpClientListener(ushort port)
        {
            this.listenPort = port;
        }

        public void Start()
        {
            Log.Info("进入Start方法");
            // A repeated Start is ignored while running; after Stop, the listener is null and is
            // created again.
            if (isStarted)
            {
                return;
            }
            isStarted = true;
            IPAddress listenIp = IPAddress.Any;
            if (tcpListener == null)
            {
                try
                {
                    tcpListener = new TcpListener(listenIp, listenPort);
                    tcpListener.Start(_maxClients);
                }
                catch (Exception ex)
                {
                    // A failure such as the port already being in use resets the state, so Start
                    // can be called again.
                    Log.Info("tcp创建失败：" + ex.Message);
                    tcpListener = null;
                    isStarted = false;
                    return;
                }
            }
            Log.Info("tcpListener.Start()成功");
            tcpThread = new Thread(() =>
            {
                try
                {
                    while (isStarted)
                    {
                        // This call blocks until a client connects; stopping the listener makes it
                        // throw the SocketException caught below, which ends the loop.
                        TcpClient cl = tcpListener.AcceptTcpClient();
                        cl.ReceiveBufferSize = _recvBufferSize;
                        IPEndPoint remoteEp = (IPEndPoint)cl.Client.RemoteEndPoint;
                        // Each client is read on its own worker so that a slow sender does not
                        // hold up accepting new connections.
                        ThreadPool.QueueUserWorkItem(new WaitCallback(state =>
                        {
                            using (MemoryStream ms = new MemoryStream())
                            {
                                NetworkStream ns = cl.GetStream();
                                try
                                {
                                    while (isStarted)
                                    {
                                        int bufferSize = 0;
                                        byte[] buffer = new byte[_recvBufferSize];
                                        if (ns.CanRead)
                                        {
                                            bufferSize = ns.Read(buffer, 0, buffer.Length);
                                            // Read returns 0 when the peer closes its side, which
                                            // marks the end of one message. For example, 20000
                                            // bytes followed by a close might arrive as 8192 +
                                            // 8192 + 3616 bytes, and subscribers then get all
                                            // 20000 bytes.
                                            if (bufferSize <= 0)
                                                break;
                                            ms.Write(buffer, 0, bufferSize);
                                        }
                                    }
                                    ns.Close();
                                    CloseTcpClient(cl);
                                }
                                catch (Exception)
                                {
                                     // On a read error the bytes received so far are discarded and
                                     // no event is raised for this client.
                                     return;
                                }
                                // The event also fires when the loop ended because Stop cleared
                                // the flag, and it then carries whatever had arrived.
                                if (OnTcpDataReceived != null)
                                {
                                    OnTcpDataReceived(remoteEp, ms.ToArray());//参数1:源IP,参数2:接受的数据
                                }
                                                                          
                            }
                        }));
                    }
                }
                catch (SocketException ex) { Log.Info(ex.Message); }
            });
            tcpThread.IsBackground = true;
            tcpThread.Start();
        }

        private void StopListener()
        {
            if (tcpListener != null)
            {
                try
                {
                    tcpListener.Stop();
                }
                catch (Exception) { }
                tcpListener = null;
            }
        }
        private void CloseTcpClient(TcpClient cl)
        {
            if (cl.Client.Connected)
            {
                cl.Client.Close();
            }
            cl.Close();   
        }

        public void Stop()
        {
            if (!isStarted)
            {
                return;
            }
            isStarted = false;
            StopListener();
            tcpThread = null;
            // The thread is not joined; Stop simply blocks the caller for 300 ms after stopping
            // the listener.
            Thread.Sleep(300);
        }
    }
}
