/*
 * Handles a file announced by URL instead of streamed in chunks. InitCommand parses the StandFile;
 * for a .url extension it reports instant completion, with the URL itself as FilePath. Otherwise
 * DownFile serves an earlier cached download of the same URL, or streams the HTTP response into a
 * new cache file. While streaming it raises progress events and sends throttled acknowledgements
 * to the peer. DownFile closes the session when it finishes, except when it returns early because
 * the session was already closed. The stream field is released in DownFile's finally block and
 * again in Dispose.
 */
using System;
using System.IO;
using System.Threading;
using SocketProxy;
using MireRa.CommonUtils.Logger;
using System.Net;
using MireRa.CommonUtils;

namespace MireRa.RemoteControl.RemoteFile
{
    /// <summary>
    /// 处理普通Url文件的接收
    /// </summary>
    public class CommandSendStandFileUrlHandler : CommandFileHandlerBase
    {
        /// <summary>
        /// Kept as a field so Dispose can close it if the handler is torn down mid-download.
        /// </summary>
        private FileStream FStream;
        private string filePath;

        public CommandSendStandFileUrlHandler(SocketSession session)
            : base(session)
        { }
        /// <summary>
        /// 暂时不接收这个
        /// </summary>
        /// <param name="data"></param>
        public override void Receive(byte[] data)
        {
        }

        public override void InitCommand(string json)
        {
            var testStr = json;
            var file = new StandFile();
            var fileInfo = JsonHelper.DeSerializeAnonymousType<StandFile>(testStr, file);
            if (fileInfo != null)
            {
                // The extension is compared in lower case with any leading dot removed, so ".URL"
                // and "url" both match. Such entries need no download: a 0/100 and a 100/100
                // acknowledgement are sent, completion is raised, and the session closes after a
                // half-second pause.
                if (fileInfo.fileExt.ToLower().TrimStart('.') == "url")
                {
                    SendProgressData(new RemoteReceiveProgressResult(0, 100));
                    SendProgressData(new RemoteReceiveProgressResult(100, 100));

                    OnDownloadCompleted(new StandFileMetadata { FileName = fileInfo.fileName, FileExt = fileInfo.fileExt, FilePath = fileInfo.url, Progress = 100d });
                    Thread.Sleep(500);
                    this.SocketSession.Close(SocketCloseReason.None);
                    return;
                }

                Log.Info(string.Format("接收上传Url文件:{0}", fileInfo.url));
                DownFile(fileInfo);
            }
        }

        /// <summary>
        /// 根据URL文件下载文件
        /// </summary>
        /// <param name="fileInfo"></param>
        private void DownFile(StandFile fileInfo)
        {
            HttpWebRequest httpWebRequest = null;
            try
            {
                // The cache is looked up by the exact URL string, and a hit counts only if its
                // file still exists. A hit sends one total/total acknowledgement and raises
                // progress and completion without any network access.
                var cacheStandFile = RemoteFileCacheManager.GetFileFromUrl(fileInfo.url);
                //本地已存在该文件 
                if (cacheStandFile != null && File.Exists(cacheStandFile.fullName))
                {
                    SendProgressData(new RemoteReceiveProgressResult(cacheStandFile.fileSize, cacheStandFile.fileSize));
                    Log.Info("本地文件已存在读取缓存");
                    this.OnDownloadProgressChanged(new StandFileMetadata { FileName = fileInfo.fileName, FileExt = fileInfo.fileExt, FilePath = cacheStandFile.fullName, Progress = 100 });
                    this.OnDownloadCompleted(new StandFileMetadata { FileName = fileInfo.fileName, FileExt = fileInfo.fileExt, FilePath = cacheStandFile.fullName, Progress = 100 });
                }
                else
                {
                    // Each download goes into a new GUID-named folder, so two downloads with the
                    // same file name do not collide.
                    filePath = RemoteFileCacheManager.CreateRandomFileFromUrl(fileInfo.fileName);
                    FStream = File.Create(filePath);
                    Log.Info("创建下载文件");

                    httpWebRequest = (HttpWebRequest)WebRequest.Create(new System.Uri(fileInfo.url, UriKind.RelativeOrAbsolute));
                    httpWebRequest.UserAgent = "Mozilla/5.0 (Windows NT 10.0; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/45.0.2454.101 Safari/537.36";
                    using (var webResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                    {
                        long totalBytes = webResponse.ContentLength;
                        bool isOk = false;  //是否完成
                        // An unknown length (ContentLength of -1) or an empty body is thrown as an
                        // error, because progress is computed against totalBytes.
                        if (totalBytes <= 0)
                        {
                            throw new ApplicationException("文件下载出错！" + fileInfo.url);
                        }
                        // If the initial 0/total acknowledgement fails, nothing is read and no
                        // completion event is raised. The method falls through to the finally
                        // block and closes the session.
                        if (SendProgressData(new RemoteReceiveProgressResult(0, totalBytes)))
                        {
                            using (var stream = webResponse.GetResponseStream())
                            {
                                byte[] buffer = new byte[255 * 1024];                               //255K(每次的缓冲区)

                                int readcount = 0;                                                  //每次读取的字节数
                                int sumCount = 0;                                                   //总读取字节数
                                double pCount = 0;                                                    //上一个百分比数
                                //开始读取
                                while ((readcount = stream.Read(buffer, 0, buffer.Length)) > 0)      //开始保存获取到的字节流
                                {
                                    // A closed session ends the download as cancelled. This return
                                    // skips the session close at the end of the method, while the
                                    // finally block still aborts the request and closes the file.
                                    if (this.SocketSession.IsClosed)
                                    {
                                        this.OnDownloadCompleted(new StandFileMetadata { FileName = fileInfo.fileName, FileExt = fileInfo.fileExt, FilePath = filePath, IsCancelled = true });
                                        Log.Info("下载中途取消");

                                        return;
                                    }
                                    FStream.Write(buffer, 0, readcount);
                                    sumCount += readcount;
                                    // Percentage of bytes read so far. For example, 512,000 of
                                    // 2,048,000 gives 25.
                                    var p = Math.Round((sumCount * 100.0) / totalBytes, 2);

                                    this.OnDownloadProgressChanged(new StandFileMetadata { FileName = fileInfo.fileName, FileExt = fileInfo.fileExt, FilePath = filePath, Progress = p });

                                    // isOk reflects only the latest acknowledgement attempt:
                                    // blocks read between sends leave it unchanged, and a failed
                                    // send ends the loop with it false.
                                    if (p - pCount >= 5 || pCount == 0) //大于5%才上传
                                    {
                                        if (!SendProgressData(new RemoteReceiveProgressResult(sumCount, totalBytes)))
                                        {
                                            isOk = false;
                                            break;
                                        }
                                        isOk = true;
                                        pCount = p;
                                        System.Threading.Thread.Sleep(0);
                                    }
                                }
                                // A short body, where fewer bytes arrived than ContentLength
                                // promised, overrides isOk, so the download is reported as
                                // cancelled.
                                if (sumCount != totalBytes)
                                {
                                    isOk = false;
                                }
                                stream.Close();
                            }
                            webResponse.Close();
                            if (isOk)
                            {
                                Log.Info("下载文件完成");
                                //此处合法
                                //更新属性
                                fileInfo.fullName = filePath;
                                fileInfo.fileSize = (int)totalBytes;
                                fileInfo.filePos = (int)totalBytes;
                                // The URL cache entry is written only when the written length
                                // matches ContentLength. On a mismatch a warning is logged, but
                                // completion is still reported with Progress 100.
                                if (File.Exists(filePath) && FStream != null && FStream.Length != totalBytes)
                                {
                                    Log.Warning("下载后的文件数据出现问题");
                                }
                                else
                                {
                                    //保存列表 
                                    RemoteFileCacheManager.SetFileUrl(fileInfo.url, fileInfo);
                                }
                                //下载完成
                                SendProgressData(new RemoteReceiveProgressResult(totalBytes, totalBytes));
                                this.OnDownloadCompleted(new StandFileMetadata { FileName = fileInfo.fileName, FileExt = fileInfo.fileExt, FilePath = filePath, Progress = 100 });
                            }
                            else
                            {
                                this.OnDownloadCompleted(new StandFileMetadata { FileName = fileInfo.fileName, FileExt = fileInfo.fileExt, FilePath = filePath, IsCancelled = true });
                                Log.Info("下载中途取消，移动端可能已关闭。");
                            }
                        }
                    }
                } 
            }
            catch (Exception ex)
            {
                // Any exception, including the missing-length case, sends a failure reply and
                // raises an error completion. The session is still closed after the finally block.
                Log.Error("下载文件出现异常", ex);
                SendProgressData(new RemoteReceiveProgressResult(false, "推送文件出错"));
                this.OnDownloadCompleted(new StandFileMetadata { FileName = fileInfo.fileName, FileExt = fileInfo.fileExt, FilePath = filePath, IsError = true });
            }
            finally
            {
                // Runs on every exit from the try block, including the early cancel return, so the
                // request is aborted and the file handle released in all of them.
                if (httpWebRequest != null)
                {
                    httpWebRequest.Abort();   //停止
                }
                if (FStream != null)
                {
                    FStream.Close();
                    FStream.Dispose();
                    FStream = null;
                }
            }
            this.SocketSession.Close(SocketCloseReason.None); //完成会话并退出
     }

        /// <summary>
        /// Closes a stream that is still held if the handler is disposed before DownFile's finally
        /// block has run.
        /// </summary>
        public override void Dispose()
        {
            if (FStream != null)
            {
                FStream.Close();
                FStream = null;
            }
            base.Dispose();
        }
    }
}
