/*
 * Runs an external pen host process, Externals\ICPenHost.exe, and talks to it over named pipes. A
 * single shared instance, created on first use of the type, holds two clients. A PipeClientService
 * tells whether the host is reachable and sends network-state notices, and a BulePenClient carries
 * shutdown, teacher data and request/reply queries. AppStart launches the host when needed and
 * waits for the connection. Each query sends a message with a known Id, waits up to 5 seconds for
 * a reply with the same Id, and falls back to a default; a shared lock runs the queries one at a
 * time.
 */
using MireRa.CommonUtils.Logger;
using MireRa.Core.Pipe;
using MireRa.Net;
using MireRa.Threading.Tasks;
using NamedPipeWrapper;
using NamedPipe = System.IO.Pipes;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Ink;

namespace MireRa.Core
{
    /// <summary>
    /// 点阵笔控制器。
    /// </summary>
    public class ICPenServiceController : IDisposable
    {
        /// <summary>
        /// Used for the CanConnect checks before starting or stopping the host, and for the one-way
        /// network-state message.
        /// </summary>
        public PipeClientService Client { get; private set; }
        /// <summary>
        /// The connection for request/reply traffic. Every sender calls Start first and sends only
        /// when it returns true.
        /// </summary>
        private BulePenClient LongConnectClient;
        private string AssPath;
        /// <summary>
        /// Set by the first Dispose, so later calls do nothing.
        /// </summary>
        private bool IsDispose;
        /// <summary>
        /// Created during type initialization, so the host path and both clients exist before any
        /// member is used. The constructor is private, so no code outside the class can create
        /// another instance.
        /// </summary>
        public static ICPenServiceController Current { get; private set; } = new ICPenServiceController(PipeNames.BuletoothPenPipeName);
        /// <summary>
        /// Serializes the query methods, so only one reply handler waits at a time and a reply
        /// cannot be claimed by the wrong caller.
        /// </summary>
        private object lockObj = new object();

        /// <summary>
        /// 初始化点阵笔控制器的新实例。
        /// </summary>
        /// <param name="name">管道名称。</param>
        private ICPenServiceController(string name)
        {
            // Resolved against the assembly's directory, so the host is found whatever the current
            // working directory is.
            AssPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Externals\\ICPenHost.exe");
            Client = new PipeClientService(name);
            LongConnectClient = new BulePenClient();
        }

        /// <summary>
        /// 无声启动。
        /// </summary>
        public void SilentStart()
        {
            // Runs AppStart on a thread-pool thread so the caller is not held by the one-second
            // start delay or the connect loop. Its true/false result is discarded.
            Task.Factory.StartNew(()=> {
                AppStart();
            }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
        }


        /// <summary>
        /// 暂停客户端。
        /// </summary>
        public void Stop()
        {
            try
            {
                // The shutdown message is sent only when the host's pipe answers. Otherwise
                // nothing is sent and nothing is logged.
                if (Client.CanConnect)
                {
                    LongConnectClient.PushMessage(new PipeMessage() { Id = "BuletoothPenShutdown" });
                    Log.Info("蓝牙笔服务进程已停止");
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// 启动。
        /// </summary>
        /// <returns></returns>
        public bool AppStart()
        {
            try
            {
                // The host is launched only when its pipe cannot be reached, so calling AppStart
                // while the host is running does not start a second process.
                if (!Client.CanConnect)
                {
                    Process.Start(AssPath);

                    //等待管道服务器启动完成
                    Thread.Sleep(1000);

                    Log.Info("蓝牙笔服务进程正在启动");
                }
                // Retries every 10 milliseconds until Start returns true, whether or not the host
                // was just launched. Any exception from launching or connecting makes the method
                // return false.
                while (!LongConnectClient.Start())
                {
                    Thread.Sleep(10);
                }
                Log.Info("蓝牙笔服务进程已启动");

                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 释放对象占用的资源。
        /// </summary>
        public void Dispose()
        {
            if (!IsDispose)
            {
                // The flag is set before Stop runs, so a repeated Dispose returns at once.
                IsDispose = true;
                Stop();
            }
        }

        /// <summary>
        /// 通知点阵笔进程，本地网络发生变化。
        /// </summary>
        public void ChangedNetworkState(LocalNetworkStateChangedType state)
        {
            // Skipped without any log when the host is unreachable. The state is sent as the
            // enum's numeric value in decimal text.
            if (Client.CanConnect)
            {
                Client.PushMessage(new PipeMessage() { Id = "ChangedNetworkState", Message = ((int)state).ToString() }, null);
            }
        }

        public void SendTeacherHeartbeatData(string msg)
        {
            try
            {
                // When Start returns false the message is dropped without a log entry. Exceptions
                // are only logged, never rethrown.
                if (LongConnectClient.Start())
                {
                    LongConnectClient.PushMessage(new PipeMessage() { Id = "TeacherHeartbeatData", Message = msg });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        public void SendTeacherCommandData(string msg)
        {
            try
            {
                // Same pattern as the heartbeat: the message is sent only after Start returns
                // true, and errors are only logged.
                if (LongConnectClient.Start())
                {
                    LongConnectClient.PushMessage(new PipeMessage() { Id = "TeacherCommandData", Message = msg });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        public StrokeCollection GetPageDataByStuId(string stuId)
        {
            string padCode = string.Empty;
            // TryGetKey turns the student id into the pad code sent to the host. When it fails,
            // null is returned without contacting the host.
            if (!Net.ClassManager.Instance.StudentInteractiveIdDic.TryGetKey(stuId, out padCode))
            {
                return null;
            }

            // The lock is held for the whole exchange, so a second caller waits up to the 5-second
            // timeout before sending its own request.
            lock (lockObj)
            {
                System.Diagnostics.Stopwatch sw1 = new System.Diagnostics.Stopwatch();
                sw1.Start();
                StrokeCollection strokeCollection = null;
                if (LongConnectClient.Start())
                {
                    var autoEvent = new AutoResetEvent(false);
                    string msgId = "GetPageByStuId";
                    Action<PipeMessage> even = null;
                    // The handler keeps a reference to itself so it can unsubscribe on the first
                    // reply with the matching Id. Replies with other Ids pass by. It sets the
                    // captured result before signalling the waiting thread.
                    even = new Action<PipeMessage>(e =>
                    {
                        if (e.Id == msgId)
                        {
                            LongConnectClient.ServerMessageEvent -= even;
                            var itemIndex = e.Message;
                            try
                            {
                                if (!string.IsNullOrWhiteSpace(itemIndex))
                                {
                                    // The reply text is Base64 for serialized ink, which
                                    // StrokeCollection reads from the stream. A blank reply or a
                                    // decode error leaves the result null.
                                    using (MemoryStream msMemory = new MemoryStream(Convert.FromBase64String(itemIndex)))
                                    {
                                        strokeCollection = new StrokeCollection(msMemory);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.Error(ex);
                            }
                            autoEvent.Set();
                        }
                    });
                    // Subscribing before sending ensures a quick reply does not arrive before a
                    // handler exists to receive it.
                    LongConnectClient.ServerMessageEvent += even;
                    LongConnectClient.PushMessage(new PipeMessage() { Id = "GetPageByStuId", Message = padCode });
                    // After 5 seconds without a reply the handler is removed, and the method
                    // returns whatever it has, which is null unless a reply came in meanwhile.
                    if (!autoEvent.WaitOne(5000))
                    {
                        LongConnectClient.ServerMessageEvent -= even;
                        Log.Warning("未获取到蓝牙笔数据");
                    }
                }
                sw1.Stop();
                Log.Debug("GetPageDataByStuId.耗时：" + sw1.ElapsedMilliseconds);
                return strokeCollection;
            }
        }

        public double GetDefaultWidth()
        {
            lock (lockObj)
            {
                // 1440 is returned when the connection cannot start, when the host does not answer
                // within 5 seconds, or when the reply is blank.
                double width = 1440;
                if (LongConnectClient.Start())
                {
                    var autoEvent = new AutoResetEvent(false);
                    string msgId = "GetDefaultWidth";

                    ConnectionMessageEventHandler<PipeMessage, PipeMessage> even = null;
                    // Subscribes to the ServerMessage event of the underlying NamedPipeClient,
                    // reached by casting Client, rather than to BulePenClient's own event as the
                    // page query does.
                    even = new ConnectionMessageEventHandler<PipeMessage, PipeMessage>((s, e) =>
                    {
                        if (e.Id == msgId)
                        {
                            (LongConnectClient.Client as NamedPipeClient<PipeMessage, PipeMessage>).ServerMessage -= even;
                            string msgTxt = e.Message;
                            if (!string.IsNullOrWhiteSpace(msgTxt))
                            {
                                double.TryParse(msgTxt, out width);
                            }
                            autoEvent.Set();
                        }
                    });
                    (LongConnectClient.Client as NamedPipeClient<PipeMessage, PipeMessage>).ServerMessage += even;
                    LongConnectClient.PushMessage(new PipeMessage() { Id = "GetDefaultWidth" });
                    // On timeout the handler is detached so it stops listening for this Id once
                    // the call has returned.
                    if (!autoEvent.WaitOne(5000))
                    {
                        (LongConnectClient.Client as NamedPipeClient<PipeMessage, PipeMessage>).ServerMessage -= even;
                        Log.Warning("未获取到OnGetDefaultWidth数据");
                    }
                }
                return width;
            }
        }

        public double GetDefaultHeight()
        {
            lock (lockObj)
            {
                // Works like GetDefaultWidth, with 960 as the fallback and GetDefaultHeight as the
                // Id.
                double height = 960;
                if (LongConnectClient.Start())
                {
                    var autoEvent = new AutoResetEvent(false);
                    string msgId = "GetDefaultHeight";

                    ConnectionMessageEventHandler<PipeMessage, PipeMessage> even = null;
                    even = new ConnectionMessageEventHandler<PipeMessage, PipeMessage>((s, e) =>
                    {
                        if (e.Id == msgId)
                        {
                            (LongConnectClient.Client as NamedPipeClient<PipeMessage, PipeMessage>).ServerMessage -= even;
                            string msgTxt = e.Message;
                            if (!string.IsNullOrWhiteSpace(msgTxt))
                            {
                                double.TryParse(msgTxt, out height);
                            }
                            autoEvent.Set();
                        }
                    });
                    (LongConnectClient.Client as NamedPipeClient<PipeMessage, PipeMessage>).ServerMessage += even;
                    LongConnectClient.PushMessage(new PipeMessage() { Id = "GetDefaultHeight" });
                    if (!autoEvent.WaitOne(5000))
                    {
                        (LongConnectClient.Client as NamedPipeClient<PipeMessage, PipeMessage>).ServerMessage -= even;
                        Log.Warning("未获取到GetDefaultHeight数据");
                    }
                }
                return height;
            }
        }
    }
}
