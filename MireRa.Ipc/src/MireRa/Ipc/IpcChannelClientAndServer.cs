/*
 * Frames IPC messages over TCP as a 4-byte big-endian command code followed by an optional
 * payload. A client singleton and a server singleton each keep observers per module type as weak
 * references. On receipt, the module is the command code divided by 100 (201 / 100 = 2), and each
 * live observer registered for that module gets IpcNotify on its own task. The client sends over
 * its one connection and tries to reconnect on demand, while the server sends every message to all
 * connected clients. Each side connects or starts listening in its private constructor, run by the
 * static Instance initializer.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace MireRa.Ipc
{
    using MireRa.Ipc.Common; // inside the namespace, so its GetUtf8String/GetHexString win over System.StringExtensions' copies
    /// <summary>
    /// Each value equals the hundreds digit of its module's command codes, which the receive
    /// handlers rely on when deriving the module.
    /// </summary>
    public enum IpcModuleType
    {
        高拍仪 = 1,
        录课 = 2,
        随写板 = 3,
        激活主程序 = 4
    }

    /// <summary>
    /// Codes are grouped by hundreds, one block per module: 1xx, 2xx, 3xx and 4xx.
    /// </summary>
    public enum IpcCommandType
    {
        高拍仪_插入图片到白板 = 101,

        高拍仪_激活 = 102,

        高拍仪_隐藏 = 103,

        高拍仪_关闭 = 104,

        高拍仪_行为统计 = 105,

        录课_开始录制通知 = 201,

        录课_暂停录制 = 202,

        录课_继续录制 = 203,

        录课_停止录制 = 204,

        录课_取消录制 = 205,

        录课_保存成功 = 206,

        录课_录制出错 = 207,

        打开随写板 = 301,

        收起随写板 = 302,

        激活主程序 = 401
    }

    public class IpcChannelClient
    {
        /// <summary>
        /// Weak references let observers be collected without unregistering. Dead entries are
        /// skipped at dispatch and dropped by Unregister.
        /// </summary>
        private ConcurrentDictionary<IpcModuleType, List<WeakReference>> _observerDic = new ConcurrentDictionary<IpcModuleType, List<WeakReference>>();
        private TcpClient _tcpClient;

        /// <summary>
        /// This is null when there is no client, connection info or socket. Callers test != true,
        /// so null counts as disconnected.
        /// </summary>
        public static bool? IsConnected
        {
            get { return Instance._tcpClient?.ClientInfo?.Socket?.Connected; }
        }

        private IpcChannelClient()
        {
            _tcpClient = TcpClient.Instance;
            // The handler is subscribed before Connect, so it is attached by the time the
            // connection is up.
            _tcpClient.MessageReceived += _tcpClient_MessageReceived;
            _tcpClient.Connect();
        }

        private void _tcpClient_MessageReceived(ClientInfo clientInfo, byte[] rawBytes)
        {
            // A frame shorter than 4 bytes has no command code and is dropped.
            if (rawBytes.Length < 4)
            {
                Log.Error($"接收数据长度 {rawBytes.Length} 小于4，返回");
                return;
            }

            var proto = BigBitConverter.ToInt32(rawBytes, 0);
            var commandType = (IpcCommandType)proto;
            // Integer division picks the module: 206 / 100 = 2, the recording module. Casting an
            // unknown code does not throw, so it falls through to the unregistered branch.
            var moduleType = (IpcModuleType)(proto / 100);

            byte[] msgBytes = null;

            // A frame of exactly 4 bytes carries no payload, so observers receive null.
            if (rawBytes.Length > 4)
            {
                msgBytes = new byte[rawBytes.Length - 4];
                Buffer.BlockCopy(rawBytes, 4, msgBytes, 0, rawBytes.Length - 4);
            }

            if (_observerDic.ContainsKey(moduleType))
            {
                Log.Info($"接收数据 <- 协议：【{proto}】{commandType.ToString()}，数据：" + (msgBytes == null ? "空" : $"{msgBytes.GetUtf8String()} - {msgBytes.GetHexString()}"));
                // Each live observer runs on its own task, so a slow one does not hold up this
                // handler. All of them receive the same payload array.
                _observerDic[moduleType].ForEach(item =>
                {
                    if (item.Target != null)
                    {
                        Task.Factory.StartNew(() =>
                        {
                            (item.Target as IIpcObserver).IpcNotify(commandType, msgBytes);
                        });
                    }
                });
            }
            else
            {
                Log.Error("接收数据，未注册模块 " + moduleType);
            }
        }

        /// <summary>
        /// The static initializer creates the instance, and its constructor connects, on first use
        /// of the class.
        /// </summary>
        public static IpcChannelClient Instance = new IpcChannelClient();

        /// <summary>
        /// Sends without checking the connection; the string overload does that. Command 401 with
        /// no payload goes out as 00 00 01 91.
        /// </summary>
        public static void SendMessage(IpcCommandType commandType, byte[] msgBytes)
        {
            var protoBytes = BigBitConverter.GetBytes((int)commandType);
            var sendBytes = protoBytes;
            if (msgBytes != null)
            {
                // With a payload, the frame is the 4 code bytes followed by the payload bytes.
                sendBytes = new byte[msgBytes.Length + 4];
                Buffer.BlockCopy(protoBytes, 0, sendBytes, 0, 4);
                Buffer.BlockCopy(msgBytes, 0, sendBytes, 4, msgBytes.Length);
            }

            Log.Info($"发送数据 -> 协议：【{(int)commandType}】{commandType.ToString()}，数据：" + (msgBytes == null ? "空" : $"{msgBytes.GetUtf8String()} - {msgBytes.GetHexString()}"));

            Instance._tcpClient.ClientInfo.Send(sendBytes);
        }

        /// <summary>
        /// Makes one reconnect attempt and drops the message with a log entry if that fails. A null
        /// or empty msg sends a code-only frame.
        /// </summary>
        public static void SendMessage(IpcCommandType commandType, string msg = null)
        {
            if (IsConnected != true)
            {
                Instance._tcpClient.Connect();
                if (IsConnected != true)
                {
                    Log.Info("未连接到服务端，无法发送消息");
                    return;
                }
            }

            SendMessage(commandType, string.IsNullOrEmpty(msg) ? null : System.Text.Encoding.UTF8.GetBytes(msg));
        }

        public static void Register(IIpcObserver observer)
        {
            // A failed connection is only logged; the observer is registered anyway.
            if (IsConnected != true)
            {
                Instance._tcpClient.Connect();
                if (IsConnected != true)
                {
                    Log.Info("未连接到服务端，无法收发消息");
                }
            }

            var channel = observer.IpcModuleType;
            var dic = Instance._observerDic;
            if (dic.ContainsKey(channel))
            {
                var observerList = dic[channel];
                // Registering the same observer instance twice is ignored, because existing
                // targets are compared first.
                if (observerList.Find(item => item.Target == observer) == null)
                {
                    observerList.Add(new WeakReference(observer));
                }
            }
            else
            {
                dic.TryAdd(channel, new List<WeakReference>() { new WeakReference(observer) });
            }
        }

        /// <summary>
        /// Removes this observer and any collected entries from its module's list. When the list
        /// empties, the module entry is removed, and later messages for that module are logged as
        /// unregistered.
        /// </summary>
        public static void Unregister(IIpcObserver observer)
        {
            var dic = Instance._observerDic;
            if (!dic.ContainsKey(observer.IpcModuleType))
            {
                return;
            }

            var observerList = dic[observer.IpcModuleType];
            observerList.RemoveAll(sub => !sub.IsAlive || sub.Target == observer);

            if (observerList.Any() == false)
            {
                List<WeakReference> removedObservers = null;
                dic.TryRemove(observer.IpcModuleType, out removedObservers);
            }
        }
    }

    /// <summary>
    /// Uses the same framing, dispatch and observer bookkeeping as the client, but with no
    /// connection checks.
    /// </summary>
    public class IpcChannelServer
    {
        private ConcurrentDictionary<IpcModuleType, List<WeakReference>> _observerDic;
        private TcpServer _tcpServer;

        private IpcChannelServer()
        {
            _observerDic = new ConcurrentDictionary<IpcModuleType, List<WeakReference>>();
            _tcpServer = TcpServer.Instance;
            _tcpServer.MessageReceived += _tcpServer_MessageReceived;
            // The listener starts as soon as the singleton is built.
            _tcpServer.Start();
        }

        private void _tcpServer_MessageReceived(ClientInfo clientInfo, byte[] rawBytes)
        {
            if (rawBytes.Length < 4)
            {
                Log.Error($"接收数据长度 {rawBytes.Length} 小于4，返回");
                return;
            }

            var proto = BigBitConverter.ToInt32(rawBytes, 0);
            var commandType = (IpcCommandType)proto;
            var moduleType = (IpcModuleType)(proto / 100);

            byte[] msgBytes = null;

            if (rawBytes.Length > 4)
            {
                msgBytes = new byte[rawBytes.Length - 4];
                Buffer.BlockCopy(rawBytes, 4, msgBytes, 0, rawBytes.Length - 4);
            }

            if (_observerDic.ContainsKey(moduleType))
            {
                Log.Info($"接收数据 <- 协议：【{proto}】{commandType.ToString()}，数据：" + (msgBytes == null ? "空" : $"{msgBytes.GetUtf8String()} - {msgBytes.GetHexString()}"));
                _observerDic[moduleType].ForEach(item =>
                {
                    if (item.Target != null)
                    {
                        Task.Factory.StartNew(() =>
                        {
                            (item.Target as IIpcObserver).IpcNotify(commandType, msgBytes);
                        });
                    }
                });
            }
            else
            {
                Log.Error("接收数据，未注册模块 " + moduleType);
            }
        }

        public static IpcChannelServer Instance = new IpcChannelServer();

        public static void SendMessage(IpcCommandType commandType, byte[] msgBytes)
        {
            var protoBytes = BigBitConverter.GetBytes((int)commandType);
            var sendBytes = protoBytes;
            if (msgBytes != null)
            {
                sendBytes = new byte[msgBytes.Length + 4];
                Buffer.BlockCopy(protoBytes, 0, sendBytes, 0, 4);
                Buffer.BlockCopy(msgBytes, 0, sendBytes, 4, msgBytes.Length);
            }

            Log.Info($"发送数据 -> 协议：【{(int)commandType}】{commandType.ToString()}，数据：" + (msgBytes == null ? "空" : $"{msgBytes.GetUtf8String()} - {msgBytes.GetHexString()}"));

            // Sends to every client in ClientList. With none connected, the message is logged but
            // goes nowhere.
            var users = Instance._tcpServer.ClientList;
            foreach (var session in users)
            {
                session.Send(sendBytes);
            }
        }

        /// <summary>
        /// A null or empty msg sends a code-only frame to all clients.
        /// </summary>
        public static void SendMessage(IpcCommandType commandType, string msg = null)
        {
            SendMessage(commandType, string.IsNullOrEmpty(msg) ? null : System.Text.Encoding.UTF8.GetBytes(msg));
        }

        /// <summary>
        /// Works like the client's Register but never tries to connect.
        /// </summary>
        public static void Register(IIpcObserver observer)
        {
            var channel = observer.IpcModuleType;
            var dic = Instance._observerDic;
            if (dic.ContainsKey(channel))
            {
                var observerList = dic[channel];
                if (observerList.Find(item => item.Target == observer) == null)
                {
                    observerList.Add(new WeakReference(observer));
                }
            }
            else
            {
                dic.TryAdd(channel, new List<WeakReference>() { new WeakReference(observer) });
            }
        }

        /// <summary>
        /// Removes this observer and collected entries, and drops the module entry once its list is
        /// empty.
        /// </summary>
        public static void Unregister(IIpcObserver observer)
        {
            var dic = Instance._observerDic;
            if (!dic.ContainsKey(observer.IpcModuleType))
            {
                return;
            }

            var observerList = dic[observer.IpcModuleType];
            observerList.RemoveAll(sub => !sub.IsAlive || sub.Target == observer);

            if (observerList.Any() == false)
            {
                List<WeakReference> removedObservers = null;
                dic.TryRemove(observer.IpcModuleType, out removedObservers);
            }
        }
    }
}
