/*
 * Carries string-named commands between processes through a shared-memory manager constructed with
 * "IntelligentDesktop" and a 1 MiB size cap. The single Instance owns that manager and a table
 * that maps each command to weakly held subscriber methods. Frames are AES-encrypted with a key
 * derived from a fixed GUID, so every process using this class derives the same key. FireEvent
 * writes the id, command and payload in order, encrypts them and hands the bytes to the manager;
 * received bytes are decrypted, read back in the same order and passed to each subscriber of the
 * command on its own task.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using MireRa.Ipc.MemoryFileImpl;
using MireRa.Logger;

namespace MireRa.Ipc
{
    /// <summary>
    /// 内存共享通道
    /// </summary>
    public class IpcMemory
    {
        /// <summary>
        /// 最大消息大小
        /// </summary>
        private const int MaxMessageSize = 1024 * 1024; //1M

        /// <summary>
        /// 订阅者字典
        /// </summary>
        private ConcurrentDictionary<string, List<(WeakReference subScriber, MethodInfo action)>> _observerDic = new ConcurrentDictionary<string, List<(WeakReference subScriber, MethodInfo action)>>();
        /// <summary>
        /// 内存共享管理器
        /// </summary>
        private MemoryFileManager _memoryFileManager = new MemoryFileManager("IntelligentDesktop", maxFileSize: MaxMessageSize);
        /// <summary>
        /// AES Key
        /// </summary>
        private static byte[] _AesKey { get; set; }

        /// <summary>
        /// 构造
        /// </summary>
        private IpcMemory()
        {
            // The key is set before the receive handler is attached, so any message that arrives
            // finds the key already in place.
            _AesKey = _GenerateAesKey();

            _memoryFileManager.MessageReceived += _memoryFileManager_MessageReceived;
        }

        /// <summary>
        /// 消息接收事件
        /// </summary>
        /// <param name="encryptBytes"></param>
        private void _memoryFileManager_MessageReceived(byte[] encryptBytes)
        {
            //解密，判断长度
            var bytes = encryptBytes.ToAESDecryptBytes(_AesKey);
            if (bytes.Length < 4)
            {
                Log<Default>.Error($"接收数据长度 {bytes.Length} 小于4，返回");
                return;
            }
            if (bytes.Length > MaxMessageSize)
            {
                Log<Default>.Error($"接收数据长度 {bytes.Length} 大于 {MaxMessageSize}，返回");
            }

            //读取发送协议和数据
            var stream = new MemoryStream(bytes);
            // The read order mirrors FireEvent's write order. Each reader's suffix digit must
            // match its writer's, or every later field is misaligned.
            var id = stream.ReadString1();
            var ipcCommand = stream.ReadString2();
            var msgBytes = stream.ReadBytes4();
            //回调协议方法
            if (_observerDic.ContainsKey(ipcCommand))
            {
                Log<Default>.Info("接收数据 <- ID:" + id + "，协议：【" + ipcCommand + "】，数据：" + (msgBytes == null ? "空" : msgBytes.ToUTF8String()));
                var tmpObservers = _observerDic[ipcCommand];
                // The list is locked only while handler tasks are queued; the handlers themselves
                // run afterwards, on pool tasks.
                lock (tmpObservers)
                {
                    tmpObservers.ForEach(item =>
                    {
                        Task.Run(() =>
                        {
                            var (subScriber, action) = item;
                            // Static handlers are invoked with no target; instance handlers are
                            // skipped once their target has been collected.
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
                Log<Default>.Info("接收数据，未注册命令 " + ipcCommand);
            }
        }

        /// <summary>
        /// 通过GUID生成全局AesKey;
        /// </summary>
        /// <returns>AES[256] Key 32位长度</returns>
        private byte[] _GenerateAesKey()
        {
            // The GUID is fixed in code, so every process using this class derives the same key
            // without exchanging it; changing it stops communication with processes that use the
            // old value.
            var globalGuid = Guid.Parse("0024a6ed-52b9-47fc-a3f6-fbf8bac42367");
            var guidBytes = globalGuid.ToByteArray();
            // Same byte mixing as the TCP channel: each byte becomes prev | ((cur >> 1) ^ cur),
            // and even indexes are then replaced by (b >> 1) ^ (b << 1), cut to 8 bits.
            for (int i = 1; i < guidBytes.Length; i++)
            {
                guidBytes[i] = (byte)(guidBytes[i - 1] | guidBytes[i] >> 1 ^ guidBytes[i]);
                if (i % 2 == 0)
                {
                    guidBytes[i] = (byte)(guidBytes[i] >> 1 ^ guidBytes[i] << 1);
                }
            }
            //SHA256 32位长度，对应 AES256 Key 长度
            return guidBytes.ToSHA256Bytes();
        }

        /// <summary>
        /// 发送通知
        /// </summary>
        /// <param name="command"></param>
        /// <param name="msgBytes"></param>
        public static bool FireEvent(string command, byte[] msgBytes = null)
        {
            // The 1 MiB limit is 1,048,576 bytes and applies to the payload alone; an oversized
            // payload throws before anything is written.
            if (msgBytes != null && msgBytes.Length > MaxMessageSize)
            {
                throw new Exception("发送数据长度不能超过1M");
            }

            var id = Guid.NewGuid().ToString("N");

            // The frame is built as id, then command, then payload, using the writer methods that
            // pair with the receiver's readers.
            var stream = new MemoryStream();
            stream.WriteString1(id);
            stream.WriteString2(command);
            stream.WriteBytes4(msgBytes);

            var bytes = stream.ToArray();
            Log<Default>.Info("发送数据 -> ID:" + id + "，协议：【" + command + "】" + command + "，数据：" + (msgBytes == null ? "空" : msgBytes.ToUTF8String()));
            try
            {
                // Send failures are logged and reported as false, not thrown; only the size check
                // throws.
                Instance._memoryFileManager.SendMessage(bytes.ToAESEncryptBytes(_AesKey));
                return true;
            }
            catch (Exception ex)
            {
                Log<Default>.Error(ex.ToString());
                return false;
            }
        }
        /// <summary>
        /// 异步发送通知
        /// </summary>
        /// <param name="command"></param>
        /// <param name="msgBytes">dynamic数据</param>
        public static void FireEventAsync(string command, byte[] msgBytes = null)
        {
            // Runs FireEvent on a pool task and discards its result, so the caller learns neither
            // of send failures nor of the oversized-payload exception, which faults the task
            // instead.
            Task.Run(() => FireEvent(command, msgBytes));
        }
        /// <summary>
        /// 订阅通知
        /// </summary>
        /// <param name="command"></param>
        /// <param name="action"></param>
        public static void On(string command, Action<byte[]> action)
        {
            var observerDic = Instance._observerDic;
            // As in IpcChannel.On, each target and method pair is stored once per command, and
            // only the target is held weakly.
            if (observerDic.ContainsKey(command))
            {
                var tmpObservers = observerDic[command];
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
                observerDic.TryAdd(command, new List<(WeakReference subScriber, MethodInfo action)> { (new WeakReference(action.Target), action.Method) });
            }
        }
        /// <summary>
        /// 取消订阅通知
        /// </summary>s
        /// <param name="command"></param>
        /// <param name="subscriber"></param>
        public static void Un(string command, object subscriber)
        {
            var observerDic = Instance._observerDic;
            if (!observerDic.ContainsKey(command)) return;
            //方法比较
            var tmpObservers = observerDic[command];
            lock (tmpObservers)
            {
                // Removes every registration of the given object under this command, prunes
                // entries whose target is no longer alive, and drops the command once it has no
                // subscribers left.
                tmpObservers.RemoveAll(sub => !sub.subScriber.IsAlive || sub.subScriber.Target == subscriber);
                if (!tmpObservers.Any())
                {
                    observerDic.TryRemove(command, out _);
                }
            }
        }

        /// <summary>
        /// 实例
        /// </summary>
        public static IpcMemory Instance = new IpcMemory();
    }
}
