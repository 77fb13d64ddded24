/*
 * FileReceiver calls InitCommand right after choosing a handler, then routes data frames to
 * Receive until a later command replaces the handler.
 */
using System;
using SocketProxy;

namespace MireRa.RemoteControl.RemoteFile
{
    /// <summary>
    /// 文件会话上一条命令的处理器：InitCommand 收命令的 JSON 参数，Receive 收其后的数据帧
    /// </summary>
    public abstract class CommandHandlerBase : IDisposable
    {
        protected CommandHandlerBase(SocketSession session)
        {
            SocketSession = session;
        }

        public SocketSession SocketSession { get; private set; }

        public abstract void InitCommand(string json);

        public abstract void Receive(byte[] data);

        /// <summary>
        /// Does nothing unless overridden.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
