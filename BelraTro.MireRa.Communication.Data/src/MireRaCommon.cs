/*
 * Defines network settings data (per local network a host address as a uint, SSID, key and hotspot
 * flag, plus a server port) serialized with Json.NET and protobuf-net, and a registry of terminal
 * records. TerminalInteractiveInfos stores each record in a dictionary keyed by its interactive
 * ID. Add, Remove, Clear, Get and Foreach all take the same lock, so these calls do not interleave
 * across threads.
 */
namespace BelraTro.MireRa.Communication.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Newtonsoft.Json;
    using ProtoBuf;

    /// <summary>
    /// 本地网络配置信息
    /// </summary>
    [ProtoContract]
    public class LocalNetSetting
    {
        /// <summary>
        /// 主机的IP地址
        /// </summary>
        [JsonProperty("hostAddress")]
        [ProtoMember(1)]
        public uint HostAddress { get; set; }

        /// <summary>
        /// 无线WIFI的SSID
        /// </summary>
        [JsonProperty("ssid")]
        [ProtoMember(2)]
        public String Ssid { get; set; }

        /// <summary>
        /// 加密KEY
        /// </summary>
        [JsonProperty("encryptKey")]
        [ProtoMember(3)]
        public String EncryptKey { get; set; }

        /// <summary>
        /// 是否为openwrt广播无线的开发板
        /// </summary>
        [JsonProperty("isHotspot")]
        [ProtoMember(4)]        
        public bool IsHotspot { get; set; }
    }

    /// <summary>
    /// 远程遥控的网络参数
    /// </summary>
    [ProtoContract]
    public class RemoteControlNetParams
    {
        /// <summary>
        /// 远程遥控软件启动的Server End端口
        /// </summary>
        [JsonProperty("serverPort")]
        [ProtoMember(1)]
        public ushort ServerPort { get; set; }

        /// <summary>
        /// 本地网络配置的集合
        /// </summary>
        [JsonProperty("localNetSettings")]
        [ProtoMember(2)]
        public List<LocalNetSetting> LocalNetSettings { get; set; }
    }

    /// <summary>
    /// 遥控器与设备发生交互的信息结构
    /// </summary>
    public class TerminalInteractiveInfo
    {
        /// <summary>
        /// iClass2软件交互终端ID
        /// </summary>
        public string InteractiveID { get; set; }

        /// <summary>
        /// 在线的登入的学生端类型
        /// </summary>
        public Heartbeat.StudentTerminalType TerminalTyppeOnline { get; set; }

        /// <summary>
        /// 学生端是否安装了SERVICE，通过心跳过来判断，如果是STAB，那么表示没有安装；如果是EXE，那么表示安装了
        /// </summary>
        public bool InstalledService { get; set; }
    }

    /// <summary>
    /// 遥控器与设备发生交互的信息组
    /// </summary>
    public class TerminalInteractiveInfos
    {
        /// <summary>
        /// 设备集合
        /// </summary>
        private Dictionary<string, TerminalInteractiveInfo> terminalsDic = new Dictionary<string, TerminalInteractiveInfo>();

        /// <summary>
        /// 锁
        /// </summary>
        private object rootInnerSynLock = new object();

        /// <summary>
        /// 添加设备
        /// </summary>
        /// <param name="terminal">设备信息</param>
        public void Add(TerminalInteractiveInfo terminal)
        {
            // Records with no object or a blank ID are dropped silently, since the ID is the
            // dictionary key.
            if (terminal == null || string.IsNullOrWhiteSpace(terminal.InteractiveID))
            {
                return;
            }

            lock (this.rootInnerSynLock)
            {
                // Indexer assignment rather than Dictionary.Add: a second record with the same ID
                // replaces the first instead of throwing.
                this.terminalsDic[terminal.InteractiveID] = terminal;
            }
        }

        /// <summary>
        /// 移除设备
        /// </summary>
        /// <param name="interactiveID">交互ID</param>
        public void Remove(string interactiveID)
        {
            // Blank IDs are ignored, matching Add, which never stores them.
            if (string.IsNullOrWhiteSpace(interactiveID))
            {
                return;
            }

            lock (this.rootInnerSynLock)
            {
                // An ID that is not present makes this a no-op.
                if (this.terminalsDic.ContainsKey(interactiveID))
                {
                    this.terminalsDic.Remove(interactiveID);
                }
            }
        }

        /// <summary>
        /// 清除
        /// </summary>
        public void Clear()
        {
            lock (this.rootInnerSynLock)
            {
                this.terminalsDic.Clear();
            }
        }

        /// <summary>
        /// 获取设备信息
        /// </summary>
        /// <param name="interactiveID">交互ID</param>
        /// <returns>设备信息</returns>
        public TerminalInteractiveInfo Get(string interactiveID)
        {
            lock (this.rootInnerSynLock)
            {
                // Unlike Add and Remove, the ID is not checked first: a null ID makes ContainsKey
                // throw ArgumentNullException, while an unknown or blank ID gives null.
                if (this.terminalsDic.ContainsKey(interactiveID))
                {
                    return this.terminalsDic[interactiveID];
                }
                else
                {
                    return null;
                }              
            }
        }

        /// <summary>
        /// 遍历设备信息，并执行回调方法
        /// </summary>
        /// <param name="function">回调方法，如果返回Bool为假，那么立刻结束遍历</param>
        public void Foreach(Func<TerminalInteractiveInfo, bool> function)
        {
            // A null callback does nothing.
            if (function == null)
            {
                return;
            }

            lock (this.rootInnerSynLock)
            {
                // Keys are copied before the loop, so a callback on this thread may change the
                // dictionary (the lock is reentrant) without breaking enumeration; removing a key
                // before its turn makes the indexer below throw KeyNotFoundException.
                foreach (var terminalId in this.terminalsDic.Keys.ToList())
                {
                    // A false return ends the walk at once; other threads wait on the lock for the
                    // whole walk, including time spent inside callbacks.
                    if (!function(this.terminalsDic[terminalId]))
                    {
                        return;
                    }
                }
            }
        }
    }
}
