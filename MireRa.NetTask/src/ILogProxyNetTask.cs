/*
 * The network module logs through this interface, at Info, Warning and Error levels, and Error
 * takes a message, an exception or both.
 */
using System;

namespace MireRa.NetTask
{
    /// <summary>
    /// 网络模块的日志代理（由宿主程序通过NetTaskLogProxy.SetProxy设置）
    /// </summary>
    public interface ILogProxyNetTask
    {
        void Info(string msg);

        void Warning(string msg);

        void Error(string msg);

        void Error(Exception ex);

        void Error(string msg, Exception ex);

        /// <summary>
        /// 内部调试日志
        /// </summary>
        void NetInfo(string msg);
    }
}
