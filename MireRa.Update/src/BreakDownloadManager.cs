/*
 * Downloads a single update package over HTTP with resume support, checks it against an expected
 * MD5, and unpacks it into an "update" subfolder. Init derives the local file and a sidecar XML
 * state file from the URL, and reloads the saved total size and the partial file's length so a
 * later StartDownload can continue with a ranged request. StartDownload runs two background tasks:
 * one reports Percent every 500 ms, the other loops between BeginDownload and ContinueDownload
 * until the file is complete and its hash matches. The instance itself is what SaveConfig
 * serializes, so the XML-attributed properties form the persisted state.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using MireRa.CommonUtils;

namespace Update
{
    /// <summary>
    /// The state file uses DownloadConfig as its root element and stores FromUrl, TotalSize, Md5
    /// and LocalPath as attributes; Percent is excluded.
    /// </summary>
    [XmlRootAttribute(ElementName = "DownloadConfig")]
    public class BreakDownloadManager
    {
        /// <summary>
        /// Stream of the package file for the transfer in progress; opened inside BeginDownload or
        /// ContinueDownload and closed and set back to null in their finally blocks.
        /// </summary>
        private FileStream _fs;
        /// <summary>
        /// Path of the saved-state file next to the package; stays null until Init runs, and
        /// SaveConfig does nothing while it is empty.
        /// </summary>
        private string _configPath;
        /// <summary>
        /// Bytes of the package now on disk; read from the partial file in Init and advanced by
        /// each chunk written, it is the numerator of Percent and the start offset of a resumed
        /// request.
        /// </summary>
        private long _downloadLength;
        /// <summary>
        /// Cleared by StopDownload; both background loops and both read loops test it, so a stop
        /// ends the transfer after the current chunk.
        /// </summary>
        private bool _isDownloading;
        /// <summary>
        /// Set once the package passes the MD5 check, which ends the progress-reporting loop.
        /// </summary>
        private bool _isCompleted;
        /// <summary>
        /// Time in ticks of the last logged transfer error, used to log download errors at most
        /// about once every ten seconds.
        /// </summary>
        private long _currentTicks;
        /// <summary>
        /// Folder passed to Init; the package, the state file and the "update" extraction folder
        /// all live under it.
        /// </summary>
        private string _localFolder { get; set; }
        /// <summary>
        /// Fraction of the package downloaded, from 0 to 1; while TotalSize is 0 it is 0, which is
        /// what makes the download loop choose BeginDownload. Example: 3 000 000 of 12 000 000
        /// bytes gives 0.25.
        /// </summary>
        [XmlIgnore]
        public double Percent
        {
            get
            {
                if (TotalSize > 0)
                {
                    return (double)_downloadLength / TotalSize;
                }
                return 0;
            }
        }
        /// <summary>
        /// Source address; the text after its last '=' becomes the local file name in Init.
        /// </summary>
        [XmlAttribute("FromUrl")]
        public string FromUrl { get; set; }
        /// <summary>
        /// Package length in bytes from the server's Content-Length, 0 while not yet known;
        /// persisted so a later Init can resume.
        /// </summary>
        [XmlAttribute("TotalSize")]
        public long TotalSize { get; set; }
        /// <summary>
        /// Expected hex MD5 of the package; the comparison in ValidateFile is case-sensitive
        /// against GetMD5's lowercase output, and Init also uses it to decide whether the saved
        /// TotalSize belongs to the same package.
        /// </summary>
        [XmlAttribute("Md5")]
        public string Md5 { get; set; }
        [XmlAttribute("LocalPath")]
        public string LocalPath { get; set; }
        /// <summary>
        /// Raised when the package is verified and unpacked without error, and also at once when
        /// StartDownload finds the file already valid.
        /// </summary>
        public event Action DownloadCompleted;

        /// <summary>
        /// Raised from the reporting task about every 500 ms with Percent, on a thread-pool thread.
        /// </summary>
        public event Action<decimal> ProgressChanged;
        /// <summary>
        /// Raised when unpacking the verified package throws; DownloadCompleted is then not raised.
        /// </summary>
        public event Action DownloadErroCompleted;
        /// <summary>
        /// 构造函数
        /// </summary>
        public BreakDownloadManager()
        {
        }

        public BreakDownloadManager(string fromUrl, string localFolder, string md5)
        {
            Init(fromUrl, localFolder,md5);         
        }


        /// <summary>
        /// 初始化下载器
        /// </summary>
        /// <param name="fromUrl">下载路径</param>
        /// <param name="localFolder">保存目录</param>
        /// <param name="md5">文件md5</param>
        public void Init(string fromUrl, string localFolder,string md5)
        {
            this._localFolder = localFolder;
            // A package starts from nothing: only its own saved state below resumes it, not the
            // progress of a package this manager downloaded before.
            this.TotalSize = 0;
            this._downloadLength = 0;
            // The local file name is the text after the last '=' in the URL, or the whole URL when
            // there is none, since LastIndexOf returns -1 and Substring then starts at 0. Example:
            // a URL ending in "?file=pkg.zip" gives "pkg.zip".
            var path = fromUrl.Substring(fromUrl.LastIndexOf('=') + 1);
            this.LocalPath = System.IO.Path.Combine(localFolder,path);
            if(!Directory.Exists(localFolder)){
                Directory.CreateDirectory(localFolder);
            }
            // The state file shares the package's base name with a .config extension, e.g. pkg.zip
            // gives pkg.config in the same folder.
            _configPath = System.IO.Path.Combine(localFolder,
                                                 System.IO.Path.GetFileNameWithoutExtension(path) + ".config");
            // Resuming needs both the state file and the partial package; with either missing the
            // download starts from zero.
            if (File.Exists(_configPath) && File.Exists(LocalPath))
            {
                var xmlSerializer = new XmlSerializer(typeof(BreakDownloadManager));
                try
                {
                    using (TextReader tr = new StreamReader(_configPath))
                    {
                        var savedConfig = xmlSerializer.Deserialize(tr) as BreakDownloadManager;
                        // The saved size is reused only when the saved hash equals the requested
                        // one; otherwise TotalSize stays 0, so the loop calls BeginDownload, which
                        // truncates the file and resets _downloadLength despite the length read
                        // below. A state file that fails to parse ends in the catch and is only
                        // logged.
                        if (md5.Equals(savedConfig.Md5))
                        {
                            this.TotalSize = savedConfig.TotalSize;
                        }
                    }
                    using (var partialFile = new FileStream(LocalPath, FileMode.Open, FileAccess.Read))
                    {
                        // The bytes already on disk become the resume offset.
                        this._downloadLength = partialFile.Length;
                        partialFile.Close();
                    }
                }
                catch(Exception ex)
                {
                    Log.Error(ex.ToString());
                }
            }
            // FromUrl and Md5 are assigned after loading, so the saved file cannot override them.
            this.FromUrl = fromUrl;
            this.Md5 = md5;
         
        }

        /// <summary>
        /// 开始下载
        /// </summary>
        public void StartDownload()
        {
            Log.Info("开始下载更新包");
            // Both flags are reset so a manager stopped earlier can be started again.
            _isDownloading = true;
            _isCompleted = false;
            // A package already on disk with the right hash is reported complete at once, without
            // being downloaded or unpacked again.
            if (ValidateFile())
            {
                if (DownloadCompleted != null)
                    DownloadCompleted();
                return;
            }
            // Progress reporter: runs until the package is verified or the download is stopped, so
            // listeners keep getting Percent even while the download loop sleeps between retries.
            Task.Factory.StartNew((() =>
            {
                while (!_isCompleted && _isDownloading)
                {
                    if (ProgressChanged != null)
                    {
                        ProgressChanged((decimal) Percent);
                    }
                    System.Threading.Thread.Sleep(500);
                }
            }));

            // Starts the error-log throttle window from now, so a transfer error within the first
            // ten seconds is not logged.
            _currentTicks = DateTime.Now.Ticks;
            // Download loop: each pass either starts fresh (TotalSize 0) or resumes from
            // _downloadLength; a transfer that drops leaves Percent below 1, so the loop waits 3 s
            // and tries again.
            Task.Factory.StartNew((() =>
                {
                    while (Percent < 1 && _isDownloading)
                    {
                        if (TotalSize == 0)
                        {
                           Log.Info("初次下载");
                            BeginDownload();
                        }
                        else
                        {
                            Log.Info("继续下载 : " + Percent.ToString());
                            ContinueDownload(_downloadLength);
                        }
                        // Percent at or above 1 means every expected byte is on disk; the hash
                        // then decides whether the file is kept.
                        if (Percent >= 1)
                        {
                            if (ValidateFile())
                            {
                                // Setting _isCompleted stops the reporter; Percent is already 1,
                                // so the download loop also ends after this pass.
                                _isCompleted = true;
                                Log.Info("下载完成通过md5验证，开始解压");
                                // The "update" folder is emptied and recreated before extraction
                                // so no files from an earlier package remain; a failure here is
                                // only logged and extraction is still attempted.
                                var folder = System.IO.Path.Combine(_localFolder, "update");

                                try
                                {
                                    if (System.IO.Directory.Exists(folder))
                                    {
                                        System.IO.Directory.Delete(folder, true);
                                    }
                                    System.IO.Directory.CreateDirectory(folder);
                                }
                                catch (Exception ex)
                                {
                                    Log.Error(ex.ToString());
                                }
                                var unzipOk = true;
                                try
                                {
                                    MireRa.CommonUtils.ZiplibHelper.UnZip(LocalPath, folder);
                                    Log.Info("解压完成");
                                }
                                catch(Exception ex)
                                {
                                    Log.Error("解压更新包出错：" + ex.ToString());
                                    unzipOk = false;
                                    if (DownloadErroCompleted != null)
                                        DownloadErroCompleted();
                                }
                                if (unzipOk && DownloadCompleted != null)
                                    DownloadCompleted();
                                // State is saved after a successful verification whatever the
                                // unzip outcome, so a later Init finds the full file and its size.
                                SaveConfig();
                            }
                            else
                            {
                                // With both counters at 0, Percent drops to 0 and the next pass
                                // calls BeginDownload, which recreates the file from the start.
                                _downloadLength = 0;
                                TotalSize = 0;
                            }
                        }
                        else
                        {
                            System.Threading.Thread.Sleep(3000);
                        }
                    }
                }));
        }


        /// <summary>
        /// Downloads the whole package from offset 0, truncating any local file, and takes
        /// TotalSize from the response's Content-Length. Chunks of up to 1024 bytes are written and
        /// counted as they arrive; the read loop ends at end of stream or when the download is
        /// stopped. Errors are caught here and logged at most once per ten seconds, and the
        /// caller's loop retries.
        /// </summary>
        private void BeginDownload()
        {
            HttpWebResponse response = null;
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(this.FromUrl);
                request.Timeout = 60000;
                using (response = (HttpWebResponse)request.GetResponse())
                {
                    _fs = new FileStream(LocalPath, FileMode.Create, FileAccess.ReadWrite);
                    _downloadLength = 0;
                    TotalSize = response.ContentLength;
                    var buffer = new Byte[1024];
                    using (var stream = response.GetResponseStream())
                    {
                        int readBytes = 0;
                        int writeBytes = 0;
                        stream.ReadTimeout = 30000;
                        while ((readBytes = stream.Read(buffer, 0, buffer.Length)) > 0 && _isDownloading)
                        {
                            _fs.Write(buffer, 0, readBytes);
                            _downloadLength += readBytes;
                            writeBytes += readBytes;
                            // writeBytes counts bytes since the last flush; with full 1024-byte
                            // reads the file is flushed every 1001 chunks, i.e. after 1 025 024
                            // bytes, just over the 1 024 000 threshold.
                            if (writeBytes > 1024 * 1000)
                            {
                                _fs.Flush();
                                writeBytes = 0;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Ticks are 100 ns, so dividing by 10000 gives milliseconds; an error is logged
                // only when more than 10 000 ms have passed since the last logged one, which keeps
                // the 3 s retry loop from flooding the log.
                if ((DateTime.Now.Ticks - _currentTicks) / 10000 > 10000)
                {
                    _currentTicks = DateTime.Now.Ticks;
                    Log.Info("下载出错，" + ex.ToString());

                }
            }
            finally
            {
                // Runs even after a failed request; _fs is set back to null so the next transfer
                // opens its own stream.
                try
                {
                    if (response != null)
                        response.Close();
                    if (_fs != null)
                    {
                        _fs.Flush();
                        _fs.Close();
                        _fs = null;
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Resumes the package by requesting a byte range that starts at start, the bytes already
        /// on disk, and appending what arrives to the local file. Reading, flushing and error
        /// throttling match BeginDownload; TotalSize is not changed here, so completion is judged
        /// against the size from the first full response.
        /// </summary>
        private void ContinueDownload(long start)
        {
            HttpWebResponse response = null;
            try
            {
                var request = (HttpWebRequest)HttpWebRequest.Create(this.FromUrl);
                request.Timeout = 60000;
                // Example: with 4000 bytes on disk and TotalSize 10000 the request carries "Range:
                // bytes=4000-10000".
                request.AddRange("bytes", start, TotalSize);
                using (response = (HttpWebResponse)request.GetResponse())
                {
                    var buffer = new Byte[1024];
                    // Append mode writes after the existing bytes, which is why the range starts
                    // at the file's current length.
                    _fs = new FileStream(LocalPath, FileMode.Append, FileAccess.Write);
                    using (var stream = response.GetResponseStream())
                    {
                        int readBytes = 0;
                        int writeBytes = 0;
                        stream.ReadTimeout = 30000;
                        while ((readBytes = stream.Read(buffer, 0, buffer.Length)) > 0 && _isDownloading)
                        {
                            _fs.Write(buffer, 0, readBytes);
                            _downloadLength += readBytes;
                            writeBytes += readBytes;
                            if (writeBytes > 1024 * 1000)
                            {
                                _fs.Flush();
                                writeBytes = 0;
                            }
                        }
                    }
                    response.Close();
                }
            }
            catch(Exception ex)
            {
                if ((DateTime.Now.Ticks - _currentTicks) / 10000 > 10000)
                {
                    _currentTicks = DateTime.Now.Ticks;
                   Log.Info("下载出错，" + ex.ToString());
                }
            }
            finally
            {
                try
                {
                    if (response != null)
                        response.Close();
                    if (_fs != null)
                    {
                        _fs.Flush();
                        _fs.Close();
                        _fs = null;
                    }
                }
                catch (Exception ex)
                {
                   Log.Error(ex);
                }
            }
        }


        /// <summary>
        /// Stops both background loops after their current step and saves the state so a later Init
        /// can resume; the open transfer ends after its next chunk is read.
        /// </summary>
        public void StopDownload()
        {
            this._isDownloading = false;
            SaveConfig();
        }

        #region 序列化
        /// <summary>
        /// Writes this instance's FromUrl, TotalSize, Md5 and LocalPath to the state file,
        /// replacing any earlier one; errors are only logged.
        /// </summary>
        public void SaveConfig()
        {
            if (string.IsNullOrEmpty(_configPath)) return;
            try
            {
                var xmlSerializer = new XmlSerializer(typeof(BreakDownloadManager));
                using (FileStream fs = new FileStream(_configPath, FileMode.Create, FileAccess.ReadWrite))
                {
                    xmlSerializer.Serialize(fs, this);
                    fs.Close();
                }
            }
            catch (Exception ex)
            {
                Log.Error("更新下载保存配置出错：" + ex.ToString());
            }
        }     
        #endregion

        /// <summary>
        /// md5验证
        /// </summary>
        /// <returns></returns>
        public bool ValidateFile()
        {
            // Hashes the local package and compares it to Md5 with a case-sensitive ordinal match;
            // the result is only logged and returned, and callers decide whether to download
            // again.
            var md5 = GetMD5(LocalPath);
            var result = Md5.Equals(md5);
            if (result)
            {
                Log.Info("完成下载，md5码验证通过。远程文件：" + FromUrl);
                return result;
            }
            else
            {
               Log.Info("完成下载，md5码验证不通过，重新下载文件：" + FromUrl);
                return result;
            }
        }


        /// <summary>
        /// 获取本地文件Md5
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string GetMD5(string fileName)
        {
            try
            {
                // Hashes the whole file and renders the 16 hash bytes as 32 lowercase hex digits
                // via "x2"; any error is logged and an empty string is returned instead of
                // throwing.
                FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                Byte[] retVal = md5.ComputeHash(file);
                file.Close();

                var stringBuilder = new StringBuilder();
                for (int i = 0; i < retVal.Length; i++)
                {
                    stringBuilder.Append(retVal[i].ToString("x2"));
                }
                return stringBuilder.ToString();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return "";
            }
        }
    }
}
