/*
 * Handles one upload connection from the mobile platform by frame tag. A command frame is
 * decrypted according to the connection's mode, parsed as a command, and used to build a handler.
 * The new handler replaces and disposes the previous one before it receives the command's
 * parameters, and data frames then go to it. Handler progress and completion events are forwarded
 * through this class's own events, per file or per list. CancelDownload, KickOutConnecter and
 * StopConnecter each close the session.
 */
using System;
using System.Text;
using BelraTro.MireRa.Communication.Toolkit.Encrypt;
using MireRa.CommonUtils;
using MireRa.CommonUtils.Logger;
using Newtonsoft.Json;
using SocketProxy;

namespace MireRa.RemoteControl.RemoteFile
{
    /// <summary>
    /// 一个文件上传连接的接收器：帧类型 1 是命令（按加密方式解密后的 MobilePlatformRemoteControlCommand JSON），
    /// 由它选出处理器；帧类型 2 是文件数据（4字节文件id、4字节位置、数据），交给当前处理器
    /// </summary>
    public class FileReceiver
    {
        /// <summary>
        /// 命令帧
        /// </summary>
        public const int CommandTag = 1;
        /// <summary>
        /// 数据帧
        /// </summary>
        public const int DataTag = 2;

        /// <summary>
        /// Fixed per connection; with None, command frames are read as plain UTF-8.
        /// </summary>
        private readonly EncryptMode encryptMode;
        /// <summary>
        /// Used only in DES mode, together with ivBytes.
        /// </summary>
        private readonly byte[] keyBytes;
        private readonly byte[] ivBytes;
        /// <summary>
        /// Handler of the latest supported command. It is null until the first such command and
        /// again after StopConnecter.
        /// </summary>
        private CommandHandlerBase handler;

        public event Action<StandFileMetadata> DownloadCompleted;
        public event Action<StandFileMetadata> DownloadProgressChanged;
        public event Action<StandFileProgressInfoList> DownloadListCompleted;
        public event Action<StandFileProgressInfoList> DownloadListProgressChanged;

        public FileReceiver(SocketSession session, EncryptMode encryptMode, byte[] keyBytes, byte[] ivBytes)
        {
            SocketSession = session;
            this.encryptMode = encryptMode;
            this.keyBytes = keyBytes;
            this.ivBytes = ivBytes;
        }

        public SocketSession SocketSession { get; private set; }

        /// <summary>
        /// 收到一帧
        /// </summary>
        public void Receive(int tag, byte[] data)
        {
            // Any failure in decryption, parsing or a handler is logged here and never reaches the
            // caller.
            try
            {
                // Data frames that arrive before any supported command have no handler and are
                // dropped; tags other than 1 and 2 are ignored.
                if (tag == CommandTag)
                {
                    ReceiveCommand(data);
                }
                else if (tag == DataTag && handler != null)
                {
                    handler.Receive(data);
                }
            }
            catch (Exception ex)
            {
                Log.Error("FileReceiver接收出错", ex);
            }
        }

        private void ReceiveCommand(byte[] data)
        {
            // Only command frames are decrypted; with None the switch falls through and the bytes
            // are left unchanged.
            switch (encryptMode)
            {
                case EncryptMode.XOREncrypt:
                    data = XOREncryptAndDecryptHelper.Decrypt(data);
                    break;
                case EncryptMode.DESEncrypt:
                    data = DESEncryptAndDecryptHelper.Decrypt(data, keyBytes, ivBytes);
                    break;
            }
            // A payload that parses to null is dropped without changing the handler.
            MobilePlatformRemoteControlCommand command = JsonHelper.DeSerialize<MobilePlatformRemoteControlCommand>(Encoding.UTF8.GetString(data));
            if (command == null)
            {
                return;
            }
            Log.Info("FileReceiver收到命令:" + command.Command);
            // The parameters are serialized back to JSON, so each handler parses them as its own
            // parameter type.
            string json = JsonConvert.SerializeObject(command.CommandParams);
            switch (command.Command)
            {
                case MobilePlatformRemoteOperType.SendStandFileList:
                    CommandSendStandFileListHandler listHandler = new CommandSendStandFileListHandler(SocketSession);
                    // The list handler exposes plain delegate members, so these assignments
                    // replace any earlier callback. The URL handler's events below are subscribed
                    // with += instead.
                    listHandler.DownloadCompleted = r => { if (DownloadListCompleted != null) DownloadListCompleted(r); };
                    listHandler.DownloadProgressChanged = r => { if (DownloadListProgressChanged != null) DownloadListProgressChanged(r); };
                    // The handler is installed before InitCommand, so the data frames that follow
                    // reach it, and it stays current even if InitCommand throws.
                    SetHandler(listHandler);
                    listHandler.InitCommand(json);
                    break;
                case MobilePlatformRemoteOperType.SendStandFileUrl:
                    CommandSendStandFileUrlHandler urlHandler = new CommandSendStandFileUrlHandler(SocketSession);
                    urlHandler.DownloadCompleted += r => { if (DownloadCompleted != null) DownloadCompleted(r); };
                    urlHandler.DownloadProgressChanged += r => { if (DownloadProgressChanged != null) DownloadProgressChanged(r); };
                    SetHandler(urlHandler);
                    urlHandler.InitCommand(json);
                    break;
                default:
                    // An unsupported command leaves the previous handler in place.
                    Log.Warning("FileReceiver不支持的命令:" + command.Command);
                    break;
            }
        }

        /// <summary>
        /// Disposes the outgoing handler first, so only one handler is held at a time.
        /// </summary>
        private void SetHandler(CommandHandlerBase newHandler)
        {
            if (handler != null)
            {
                handler.Dispose();
            }
            handler = newHandler;
        }

        /// <summary>
        /// 取消下载（按连接重置关闭，处理器当作取消）
        /// </summary>
        public void CancelDownload()
        {
            // Unlike StopConnecter, this neither disposes nor clears the handler.
            SocketSession.Close(SocketCloseReason.ConnectionReset, 0);
        }

        /// <summary>
        /// 踢掉上传者
        /// </summary>
        public void KickOutConnecter()
        {
            // Replies with a default result on code 3, then closes the connection through
            // StopConnecter.
            SocketSession.SendDataObj(3, new RemoteDefaultResult("000002", "当前不允许连接"));
            StopConnecter();
        }

        /// <summary>
        /// 关闭连接
        /// </summary>
        public void StopConnecter()
        {
            // The handler is disposed before the session is closed with reason None.
            if (handler != null)
            {
                handler.Dispose();
                handler = null;
            }
            SocketSession.Close(SocketCloseReason.None, 0);
        }
    }
}
