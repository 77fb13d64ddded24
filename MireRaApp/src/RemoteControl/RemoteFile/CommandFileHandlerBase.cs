/*
 * Adds per-file download events and progress replies to CommandHandlerBase. Subclasses raise the
 * events through the protected On methods, and FileReceiver forwards them.
 */
using System;
using SocketProxy;

namespace MireRa.RemoteControl.RemoteFile
{
    /// <summary>
    /// 接收单个标准文件的处理器：报告下载进度与完成，并把接收进度回执给移动端
    /// </summary>
    public abstract class CommandFileHandlerBase : CommandHandlerBase
    {
        public event Action<StandFileMetadata> DownloadCompleted;
        public event Action<StandFileMetadata> DownloadProgressChanged;

        protected CommandFileHandlerBase(SocketSession session)
            : base(session)
        {
        }

        /// <summary>
        /// Raised only when a listener is attached; otherwise the metadata goes nowhere.
        /// </summary>
        protected void OnDownloadCompleted(StandFileMetadata metadata)
        {
            if (DownloadCompleted != null)
                DownloadCompleted(metadata);
        }

        protected void OnDownloadProgressChanged(StandFileMetadata metadata)
        {
            if (DownloadProgressChanged != null)
                DownloadProgressChanged(metadata);
        }

        /// <summary>
        /// 发送下载/接收进度
        /// </summary>
        public bool SendProgressData(RemoteReceiveProgressResult result)
        {
            // Replies on the handler's own session with code RecP and returns whatever SendDataObj
            // reports.
            return this.SocketSession.SendDataObj(SocketCommandCode.RecP, result);
        }
    }
}
