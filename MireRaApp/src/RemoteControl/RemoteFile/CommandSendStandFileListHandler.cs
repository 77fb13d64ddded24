/*
 * Receives a batch of files over a socket session. InitCommand parses the announced list, reuses
 * files already cached by MD5, gives each remaining file a fresh cache path, sends the resolved
 * list back, and finishes at once when every byte is already cached. Receive splits each binary
 * packet into a file id, a write offset and payload. InnerFileInfoUploaded writes the payload,
 * recomputes totals, raises progress and sends throttled acknowledgements. fileInfoList and pCount
 * carry state between these calls, so InitCommand must run before any Receive. DownloadCompleted
 * fires at most once per handler, whether the ending is success, cancellation, error or a session
 * close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using SocketProxy;
using MireRa.CommonUtils;
using MireRa.CommonUtils.Logger;

namespace MireRa.RemoteControl.RemoteFile
{
    /// <summary>
    /// 处理标准文件的接收队列
    /// </summary>
    public class CommandSendStandFileListHandler : CommandHandlerBase
    {
        /// <summary>
        /// Created by InitCommand. Receive and InnerFileInfoUploaded dereference it directly, so it
        /// must exist before the first data packet.
        /// </summary>
        private StandFileProgressInfoList fileInfoList;

        public Action<StandFileProgressInfoList> DownloadCompleted; //下载完成事件
        public Action<StandFileProgressInfoList> DownloadProgressChanged;  //下载进度改变事件
        /// <summary>
        /// Latches on the first completion. Later completion paths such as the session close,
        /// errors or the final chunk then raise nothing, and progress events stop.
        /// </summary>
        private bool isCompleted = false;
        /// <summary>
        /// Progress percentage at the last acknowledgement sent to the peer. It throttles
        /// acknowledgements to steps of at least five points.
        /// </summary>
        private double pCount;
        /// <summary>
        /// Guards isCompleted, so the check-and-set in OnDownloadCompleted and the check in
        /// OnDownloadProgressChanged cannot interleave.
        /// </summary>
        private object lockObj = new object();

        public CommandSendStandFileListHandler(SocketSession session)
            : base(session)
        {
            // Subscribed here and removed in Session_Closed, so a close in the middle of a
            // transfer is turned into a completion event.
            session.Closed += Session_Closed;
        }

        /// <summary>
        /// 返回下载完成事件
        /// </summary>
        /// <param name="metadata"></param>
        protected void OnDownloadCompleted(StandFileProgressInfoList metadata)
        {
            lock (lockObj)
            {
                if (!isCompleted)
                {
                    isCompleted = true;
                    // Streams still open are closed before subscribers are called, so the files
                    // are no longer held by this handler. Subscribers get the result of Clone()
                    // rather than the live list.
                    foreach (var info in metadata.Files)
                    {
                        if (info.FStream != null)
                        {
                            info.FStream.Close();
                            info.FStream = null;
                        }
                    }
                    var newMeta = metadata.Clone();
                    Log.Info("OnDownloadCompleted ->" + newMeta.ToString());
                    if (DownloadCompleted != null)
                        DownloadCompleted(newMeta);
                }
            }
        }

        /// <summary>
        /// 返回下载中进度改变事件
        /// </summary>
        /// <param name="metadata"></param>
        protected void OnDownloadProgressChanged(StandFileProgressInfoList metadata)
        {
            lock (lockObj)
            {
                // Once completion has been reported, progress callbacks are suppressed.
                if (!isCompleted && DownloadProgressChanged != null)
                    DownloadProgressChanged(metadata.Clone());
            }
        }

        /// <summary>
        /// 发送下载/接收进度
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool SendProgressData(RemoteReceiveProgressResult result)
        {
            return this.SocketSession.SendDataObj(SocketCommandCode.RecP, result);
        }

        /// <summary>
        /// 会话关闭
        /// </summary>
        /// <param name="session"></param>
        private void Session_Closed(SocketSession session)
        {
            session.Closed -= Session_Closed;
            // A None reason reports nothing; the success path closes with None and has already
            // reported. ConnectionReset is reported as cancelled, and any other reason as an
            // error.
            if (session.CloseReason != SocketCloseReason.None && fileInfoList != null)
            {
                fileInfoList.IsError = session.CloseReason != SocketCloseReason.ConnectionReset;
                fileInfoList.IsCancelled = (session.CloseReason == SocketCloseReason.ConnectionReset);
                OnDownloadCompleted(fileInfoList);
            }
        }

        /// <summary>
        /// Rejects null or empty names and any name containing a character Windows forbids in file
        /// names. For example, "a/b.txt" fails and "ab.txt" passes.
        /// </summary>
        private bool IsValidFileName(string fileName)
        {
            var bln = true;
            var errChrList = "\\/:*?\"<>|";
            if (string.IsNullOrEmpty(fileName))
            {
                bln = false;
            }
            else
            {
                for (var i = 0; i < errChrList.Length; i++)
                {
                    if (fileName.Contains(errChrList[i].ToString()))
                    {
                        bln = false;
                        break;
                    }
                }
            }
            return bln;
        }

        public override void InitCommand(string json)
        {
            // Resets the acknowledgement throttle so the first chunk of this list is always
            // acknowledged.
            pCount = 0;
            var testStr = json.ToString();
            var fList = new List<StandFileProgressInfo>();
            var metaInfoList = JsonHelper.DeSerializeAnonymousType<List<StandFileProgressInfo>>(testStr, fList);
            if (metaInfoList != null)
            {
                //在此开始创建文件
                fileInfoList = new StandFileProgressInfoList();
                foreach (var fileInfo in metaInfoList)
                {
                    // An invalid name is replaced by the current tick count followed by the
                    // announced FileExt.
                    if (!IsValidFileName(fileInfo.FileName))
                    {
                        //重命令名称
                        fileInfo.FileName = DateTime.Now.Ticks + fileInfo.FileExt;
                    }

                    // A cache hit whose file still exists marks the entry fully received (FilePos
                    // = FileSize), so no bytes are expected for it. Otherwise a path in the cache
                    // folder is prepared and reception starts at zero.
                    var cacheStandFile = RemoteFileCacheManager.GetFileFromMd5(fileInfo.MD5);
                    if (cacheStandFile != null && File.Exists(cacheStandFile.fullName))
                    {
                        fileInfo.FullName = cacheStandFile.fullName;
                        fileInfo.FilePos = fileInfo.FileSize;
                        fileInfoList.Files.Add(fileInfo);
                    }
                    else
                    {
                        fileInfo.FullName = RemoteFileCacheManager.CreateRandomFileFromMd5(fileInfo.MD5, fileInfo.FileName);
                        fileInfo.FilePos = 0;
                        fileInfoList.Files.Add(fileInfo);
                    }
                }
                fileInfoList.SessionId = this.SocketSession.SessionID;
                fileInfoList.TotalFileSize = fileInfoList.Files.Sum(r => r.FileSize);
                fileInfoList.TotalFilePos = fileInfoList.Files.Sum(r => r.FilePos);
                // Percentage rounded to two places. For example, 300 cached bytes out of 1200
                // gives 25.
                fileInfoList.Progress = Math.Round((fileInfoList.TotalFilePos * 100.0 / fileInfoList.TotalFileSize), 2);

                var fileinfoCommand = new MobilePlatformRemoteControlCommand();
                fileinfoCommand.Command = MobilePlatformRemoteOperType.SendStandFileList;
                fileinfoCommand.CommandParams = fileInfoList.Files;
                // The resolved list, carrying each file's FilePos, goes back to the peer under the
                // PCex command code.
                this.SocketSession.SendDataObj(SocketCommandCode.PCex, fileinfoCommand);

                Log.Info(string.Format("接收上传普通文件数:{0},待发总字节数：{1}/{2}", fileInfoList.Files.Count, fileInfoList.TotalFilePos.ToString(), fileInfoList.TotalFileSize.ToString()));

                //本地已存在该文件.不需要用户接收了
                if (fileInfoList.TotalFileSize == fileInfoList.TotalFilePos && fileInfoList.TotalFileSize != 0)
                {
                    Log.Info("读取缓存接收文件成功");
                    SendProgressData(new RemoteReceiveProgressResult(0, fileInfoList.TotalFileSize));
                    OnDownloadCompleted(fileInfoList);
                    if (!SendProgressData(new RemoteReceiveProgressResult(fileInfoList.TotalFilePos, fileInfoList.TotalFileSize)))
                    {
                        Log.Info("发送回执数据失败！可能已断开");
                    }
                    this.SocketSession.Close(500);
                }
            }
        }

        /// <summary>
        /// 内部接收文件信息
        /// </summary>
        /// <param name="fileInfo"></param>
        private void InnerFileInfoUploaded(StandFileProgressInfo fileInfo, int pos, byte[] content)
        {
            try
            {
                // Chunks arriving after the session has closed are dropped.
                if (this.SocketSession.IsClosed)
                {
                    return;
                }
                // The first chunk of a fresh, non-empty file recreates it from scratch. A later
                // chunk with no held stream reopens the file with OpenOrCreate, which does not
                // truncate, so earlier bytes survive.
                if (pos == 0 && fileInfo.FilePos == 0 && fileInfo.FileSize != 0)
                {
                    fileInfo.FStream = File.Create(fileInfo.FullName);
                }
                else if (fileInfo.FStream == null)
                {
                    fileInfo.FStream = new FileStream(fileInfo.FullName, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                }
                // Writes at the offset the peer sent. FilePos just adds the payload length, so it
                // counts received bytes whatever the offset.
                fileInfo.FStream.Seek(pos, SeekOrigin.Begin);
                fileInfo.FStream.Write(content, 0, content.Length);
                fileInfo.FilePos += content.Length;

                // Totals are recomputed from all files on every chunk. For example, sizes 1000 and
                // 500 with positions 1000 and 250 give 1250/1500, which is 83.33 percent.
                fileInfoList.TotalFileSize = fileInfoList.Files.Sum(r => r.FileSize);
                fileInfoList.TotalFilePos = fileInfoList.Files.Sum(r => r.FilePos);
                fileInfoList.Progress = Math.Round((fileInfoList.TotalFilePos * 100.0 / fileInfoList.TotalFileSize), 2);
                OnDownloadProgressChanged(fileInfoList);

                //进度
                if (fileInfo.FilePos == fileInfo.FileSize && fileInfo.FileSize != 0) //接收完成
                {
                    if (fileInfo.FStream != null)
                    {
                        fileInfo.FStream.Close();
                        fileInfo.FStream = null;
                    }
                    try
                    {
                        var md5 = SerializableHelper.GetMD5HashFromFile(fileInfo.FullName);
                        if (md5 == fileInfo.MD5)
                        {
                            RemoteFileCacheManager.SetFileMd5(md5, fileInfo.ConvertToStandFile());
                        }
                    }
                    catch (Exception oError)
                    {
                        Log.Warning("检查MD5出错" + oError.Message);
                    }
                }

                // An acknowledgement goes out for the first chunk, for any rise of five points or
                // more, and at 100 percent. For example, with pCount at 20, a chunk reaching 23.5
                // is skipped and one reaching 25.1 is sent.
                if (fileInfoList.Progress - pCount >= 5 || pCount == 0 || fileInfoList.Progress == 100)
                {
                    if (!SendProgressData(new RemoteReceiveProgressResult(fileInfoList.TotalFilePos, fileInfoList.TotalFileSize)))
                    {
                        Log.Info("发送回执数据失败！可能已断开");
                        //移动端被主动退出
                        if (fileInfoList.TotalFileSize != fileInfoList.TotalFilePos)
                        {
                            // A failed send while bytes are still outstanding is treated as the
                            // peer quitting. The catch below turns it into a cancelled completion.
                            throw new UpdateCancelException();
                        }
                    }
                    pCount = fileInfoList.Progress;
                }

                //完成所有文件接收
                if (fileInfoList.TotalFileSize == fileInfoList.TotalFilePos)
                {
                    fileInfoList.Progress = 100d;
                    OnDownloadCompleted(fileInfoList);
                    Log.Info("接收文件成功");
                    this.SocketSession.Close(SocketCloseReason.None);
                }
            }
            catch (Exception ex)
            {
                // On any failure, the current file's stream is closed and its partial file
                // deleted; other files in the list are left as they are.
                if (fileInfo.FStream != null)
                {
                    fileInfo.FStream.Close();
                    fileInfo.FStream = null;
                }
                if (File.Exists(fileInfo.FullName))
                {
                    File.Delete(fileInfo.FullName);
                }
                if (ex is UpdateCancelException)
                {
                    fileInfoList.IsCancelled = true;
                    OnDownloadCompleted(fileInfoList);
                }
                else
                {
                    Log.Error(ex);
                    fileInfoList.IsError = true;
                    OnDownloadCompleted(fileInfoList);
                }
            }
        }

        public override void Receive(byte[] data)
        {
            // A packet needs an 8-byte header plus at least one payload byte. Bytes 0 to 3 hold
            // the file id and bytes 4 to 7 the write offset, both read as Int32 in BitConverter's
            // platform byte order.
            if (data.Length <= 8)
            {
                return;
            }
            var secData = new byte[data.Length - 8];
            var fId = 0;

            var pos = 0;
            using (var dataStream = new MemoryStream(data))
            {
                fId = BitConverter.ToInt32(data, 0);
                pos = BitConverter.ToInt32(data, 4);
                dataStream.Seek(8, SeekOrigin.Begin);
                dataStream.Read(secData, 0, secData.Length);
            }
            // Chunks for a file id not in the list are ignored.
            var fileInfo = fileInfoList.Files.FirstOrDefault(r => r.Fid == fId);
            if (fileInfo != null)
            {
                InnerFileInfoUploaded(fileInfo, pos, secData);
            }
        }
    }
}
