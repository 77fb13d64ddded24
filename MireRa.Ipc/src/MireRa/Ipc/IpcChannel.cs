/*
 * Carries numbered commands between processes over a local TCP connection, encrypting each sent
 * frame with an AES key derived from this assembly's GUID attribute. The single instance, created
 * by the static Instance field, owns the TCP client, a one-second reconnect timer and a table that
 * maps each command to weakly held subscriber methods. Sends and subscription changes first try to
 * connect, but only when something on this machine listens on the server port; a successful
 * connect runs the optional after-connect action. Incoming frames are decrypted and split into id,
 * command and payload, and each subscriber of that command is invoked on its own task.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Timers;
using MireRa.Logger;

namespace MireRa.Ipc
{
    /// <summary>
    /// 进程间通道
    /// </summary>
    public class IpcChannel
    {
        /// <summary>
        /// 连接后续操作
        /// </summary>
        private Action _afterConnectedAction;

        /// <summary>
        /// 是否已连接
        /// </summary>
        public static bool? IsConnected => Instance._tcpClient?.ClientInfo?.Socket?.Connected;
        /// <summary>
        /// 是否在端口31875准备连接
        /// </summary>
        public static bool IsReadied => _PortInUse(TcpServer.Port);
        /// <summary>
        /// AES Key
        /// </summary>
        private static byte[] _AesKey { get; set; }
        /// <summary>
        /// 订阅者字典
        /// </summary>
        private ConcurrentDictionary<IpcCommand, List<(WeakReference subScriber, MethodInfo action)>> _observerDic = new ConcurrentDictionary<IpcCommand, List<(WeakReference subScriber, MethodInfo action)>>();
        /// <summary>
        /// 连接客户端
        /// </summary>
        private TcpClient _tcpClient = TcpClient.Instance;
        /// <summary>
        /// 自动连接计时器
        /// </summary>
        private Timer _connectTimer = new Timer();
        /// <summary>
        /// 构造
        /// </summary>
        private IpcChannel()
        {
            // Attached before the timer starts, so a connection made on the first tick already has
            // a dispatcher for incoming frames.
            _tcpClient.MessageReceived += _tcpClient_MessageReceived;
            _connectTimer.Elapsed += _connectTimer_Elapsed;
            // System.Timers.Timer raises Elapsed on a thread-pool thread every 1000 ms, so
            // reconnect attempts can overlap with sends from other threads; the lock in
            // _ConnectIfNeed serializes them.
            _connectTimer.Interval = 1000;
            _connectTimer.Start();

            // The key is held in a static property so the static send path can encrypt without the
            // instance; it is assigned here, while Instance is being constructed.
            _AesKey = _GenerateAesKey();
        }
        /// <summary>
        /// 通过GUID生成全局AesKey;
        /// </summary>
        /// <returns>AES[256] Key 32位长度</returns>
        private byte[] _GenerateAesKey()
        {
            // The key comes from the GuidAttribute on this assembly, so both ends of the channel
            // need an assembly with the same GUID to read each other's frames.
            var globalGuid = Guid.Parse(Assembly.GetAssembly(typeof(IpcChannel)).GetCustomAttribute<GuidAttribute>().Value);
            var guidBytes = globalGuid.ToByteArray();
            for (int i = 1; i < guidBytes.Length; i++)
            {
                // Each byte from index 1 on is mixed with the already rewritten byte before it. By
                // C# precedence this is prev | ((cur >> 1) ^ cur); for example, prev 0x01 and cur
                // 0x02 give 0x01 | (0x01 ^ 0x02) = 0x03.
                guidBytes[i] = (byte)(guidBytes[i - 1] | guidBytes[i] >> 1 ^ guidBytes[i]);
                if (i % 2 == 0)
                {
                    // Even indexes are scrambled again as (b >> 1) ^ (b << 1), cut to 8 bits; for
                    // b = 0x03 this gives 0x01 ^ 0x06 = 0x07.
                    guidBytes[i] = (byte)(guidBytes[i] >> 1 ^ guidBytes[i] << 1);
                }
            }
            //SHA256 32位长度，对应 AES256 Key 长度
            return guidBytes.ToSHA256Bytes();
        }

        /// <summary>
        /// 连接计时器时间
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _connectTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed is queued to the thread pool, so a tick can still arrive after the timer has
            // been stopped; checking Enabled drops such late ticks.
            if (!_connectTimer.Enabled) return;
            if (IsConnected != true)
            {
                _ConnectIfNeed();
            }
        }
        /// <summary>
        /// 需要时连接
        /// </summary>
        private static void _ConnectIfNeed()
        {
            //端口没有监听不需要连接
            if (!_PortInUse(TcpServer.Port))
            {
                return;
            }
            // Locking on the shared instance keeps timer ticks, sends and subscriptions from
            // connecting at the same time. The state is read again inside the lock because another
            // thread may have connected while this one waited.
            lock (Instance)
            {
                if (IsConnected != true)
                {
                    // The result is checked straight after this call. A failed attempt is only
                    // logged and is retried on the next tick or the next call.
                    Instance._tcpClient.Connect();
                    if (IsConnected != true)
                    {
                        Log<IPC>.Info("未连接到服务端，无法收发消息");
                        return;
                    }
                    // Runs on every successful new connection, reconnects included, and still
                    // inside the lock, so other threads that want to connect wait until it
                    // returns.
                    Instance._afterConnectedAction?.Invoke();
                }
            }
        }
        /// <summary>
        /// 端口是否被监听
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        private static bool _PortInUse(int port)
        {
            try
            {
                // Only the port number is compared, so a listener on any local address counts.
                var endPoint = IPGlobalProperties.GetIPGlobalProperties()?.GetActiveTcpListeners()
                        ?.FirstOrDefault(ip => ip.Port == port);
                return endPoint != null;
            }
            catch (Exception ex)
            {
                Log<IPC>.Error(ex.ToString());
                // If the listener table cannot be read, the port is reported as in use, so a
                // connect attempt is still made rather than skipped.
                return true;
            }
        }

        /// <summary>
        /// 接收信息事件
        /// </summary>
        /// <param name="clientInfo"></param>
        /// <param name="encryptBytes"></param>
        private void _tcpClient_MessageReceived(ClientInfo clientInfo, byte[] encryptBytes)
        {
            //解密，判断长度
            var bytes = encryptBytes.ToAESDecryptBytes(_AesKey);
            if (bytes.Length < 4)
            {
                Log<IPC>.Error($"接收数据长度 {bytes.Length} 小于4，返回");
                return;
            }

            //读取发送协议和数据
            var reader = new ProtoReadStream(bytes, 0);
            // Fields are read in the order the sender packs them: the id string, the command as a
            // 32-bit integer, then the payload. The id is used only for logging.
            var id = reader.ReadString();
            var ipcCommand = (IpcCommand)reader.ReadInt32();
            var msgBytes = reader.ReadBytes(4);
            //回调协议方法
            if (_observerDic.ContainsKey(ipcCommand))
            {
                Log<IPC>.Info($"接收数据 <- ID:{id}，协议：【{(int)ipcCommand}】{ipcCommand.ToString()}，数据：{(msgBytes == null ? "空" : msgBytes.ToUTF8String())}");
                var tmpObservers = _observerDic[ipcCommand];
                // The list stays locked only while handler tasks are queued, not while they run,
                // so On and Un on the same command wait only for the scheduling.
                lock (tmpObservers)
                {
                    tmpObservers.ForEach(item =>
                    {
                        // Each subscriber runs on its own pool task, so the handlers for one frame
                        // may run concurrently and in any order, and an exception in one handler
                        // ends only that task.
                        Task.Run(() =>
                        {
                            var (subScriber, action) = item;
                            // Static methods were registered with a null target and are invoked
                            // without one. Instance methods are skipped once their target has been
                            // collected, which lets subscribers be freed without calling Un.
                            if (action.IsStatic)
                            {
                                action.Invoke(null, new object[] { msgBytes });
                            }
                            else
                            {
                                if (subScriber.Target != null)
                                {
                                    action.Invoke(subScriber.Target, new object[] { msgBytes });
                                }
                            }
                        });
                    });
                }
            }
            else
            {
                Log<IPC>.Info("接收数据，未注册命令 " + ipcCommand.ToString());
            }
        }

        /// <summary>
        /// 发送通知
        /// </summary>
        /// <param name="commandType"></param>
        /// <param name="msgBytes">dynamic数据</param>
        public static void FireEventAsync(IpcCommand commandType, byte[] msgBytes = null)
        {
            // The limit is 2 * 1024 * 1024 = 2,097,152 payload bytes, checked before any connect
            // attempt; a null payload is allowed.
            if (msgBytes != null && msgBytes.Length > 2 * 1024 * 1024)
            {
                throw new Exception("发送数据长度不能超过2M");
            }

            // If no server is listening or the connect fails, the message is dropped silently, not
            // queued.
            _ConnectIfNeed();
            //未连接到消息服务
            if (IsConnected != true)
            {
                return;
            }
            var id = Guid.NewGuid().ToString("N");
            var bytes = (id, (int)commandType, msgBytes).GetBytes();

            Log<IPC>.Info($"发送数据 -> ID:{id}，协议：【{(int)commandType}】{commandType.ToString()}，数据：{(msgBytes == null ? "空" : msgBytes.ToUTF8String())}");
            // The packed frame is encrypted with the shared key and handed to the client on the
            // caller's thread; nothing here runs on a separate task.
            Instance._tcpClient.ClientInfo.Send(bytes.ToAESEncryptBytes(_AesKey));
        }

        /// <summary>
        /// 订阅通知
        /// </summary>
        /// <param name="ipcCommand"></param>
        /// <param name="action"></param>
        public static void On(IpcCommand ipcCommand, Action<byte[]> action)
        {
            // Subscribing also triggers a connect attempt, so the after-connect action may run
            // during this call.
            _ConnectIfNeed();
            var observerDic = Instance._observerDic;
            if (observerDic.ContainsKey(ipcCommand))
            {
                var tmpObservers = observerDic[ipcCommand];
                lock (tmpObservers)
                {
                    //方法重复
                    if (tmpObservers.FirstOrDefault(item => item.subScriber.Target == action.Target && item.action == action.Method).subScriber != null)
                    {
                        return;
                    }
                    //添加订阅方法
                    tmpObservers.Add((new WeakReference(action.Target), action.Method));
                }
            }
            else
            {
                // The first subscriber of a command creates its list. Only the target is held
                // weakly; the MethodInfo is kept strongly.
                observerDic.TryAdd(ipcCommand, new List<(WeakReference subScriber, MethodInfo action)> { (new WeakReference(action.Target), action.Method) });
            }
        }
        /// <summary>
        /// 取消订阅通知
        /// </summary>s
        /// <param name="ipcCommand"></param>
        /// <param name="subscriber"></param>
        public static void Un(IpcCommand ipcCommand, object subscriber)
        {
            _ConnectIfNeed();
            var observerDic = Instance._observerDic;
            if (!observerDic.ContainsKey(ipcCommand)) return;
            //方法比较
            var tmpObservers = observerDic[ipcCommand];
            lock (tmpObservers)
            {
                // Removes every entry under this command whose target is the given object,
                // whatever method it registered, and prunes entries whose target is no longer
                // alive.
                tmpObservers.RemoveAll(sub => !sub.subScriber.IsAlive || sub.subScriber.Target == subscriber);
                if (!tmpObservers.Any())
                {
                    // Once its list is empty the command key is removed, so the dispatcher logs
                    // that command as unregistered again.
                    observerDic.TryRemove(ipcCommand, out _);
                }
            }
        }

        /// <summary>
        /// 订阅连接，连接后的后续操作
        /// </summary>
        /// <param name="action"></param>
        public static void On(Action action)
        {
            // Only one after-connect action is kept: a later call replaces the earlier one, and
            // null clears it.
            Instance._afterConnectedAction = action;
        }

        /// <summary>
        /// 实例
        /// </summary>
        public static IpcChannel Instance = new IpcChannel();
    }
}
