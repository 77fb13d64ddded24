using System;

namespace BelraTro.MireRa.Communication.Toolkit.Win32Wrapper
{
    /// <summary>
    /// 网络连接状态
    /// </summary>
    [Flags]
    enum InternetConnectModem
    {
        /// <summary>
        /// 未知
        /// </summary>
        INTERNET_INVALID = -1,

        /// <summary>
        /// 通过modem连接
        /// </summary>
        INTERNET_CONNECTION_MODEM = 1,

        /// <summary>
        /// 通过局域网连接
        /// </summary>
        INTERNET_CONNECTION_LAN = 2,

        /// <summary>
        /// Each value is a single bit, so several can be set together. Test them with a bitwise
        /// AND, not with equality.
        /// </summary>
        INTERNET_CONNECTION_PROXY = 4,

        INTERNET_CONNECTION_MODEM_BUSY = 8,

        /// <summary>
        /// 已安装RAS
        /// </summary>
        INTERNET_RAS_INSTALLED = 16,

        /// <summary>
        /// 离线状态
        /// </summary>
        INTERNET_CONNECTION_OFFLINE = 32,

        INTERNET_CONNECTION_CONFIGURED = 64
    }

}
