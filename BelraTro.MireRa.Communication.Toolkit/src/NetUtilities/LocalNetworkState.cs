using System.Net.Sockets;
using System.Management;
using BelraTro.MireRa.Communication.Toolkit;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;
using BelraTro.MireRa.Communication.Toolkit.Win32Wrapper;

namespace BelraTro.MireRa.Communication.Toolkit.NetUtilities
{
    /// <summary>
    /// 监测LocalNetwork状态
    /// </summary>
    public enum LocalNetworkState
    {
        /// <summary>
        /// 没有网卡
        /// </summary>
        NotAccess=1,

        /// <summary>
        /// 有多个网卡
        /// </summary>
        Ambiguity,

        /// <summary>
        /// 正常状态
        /// </summary>
        Normal,

        /// <summary>
        /// DnsResolve 异常
        /// </summary>
        DnsResolveException
    }
}
