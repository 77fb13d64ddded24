/*
 * Appends timestamped lines to a rotating set of files named ipc_<exe>.N.log in one folder, where
 * index 0 is the file being written. A lazily created singleton holds the stream, folder, limits
 * and lock object. Open sets these up. Info, Warn and Error go through CommonWrite, which opens a
 * Logs folder under the application base directory if Open was never called. Writes and Close take
 * the same lock, and once Close has run, writes are dropped. When the current file reaches the
 * size limit, high-index files are deleted, the rest shift up by one and a fresh index-0 file is
 * opened.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace MireRa.Ipc.Common
{
    public class Log
    {
        private static Log _instance;

        /// <summary>
        /// The instance is created on first access.
        /// </summary>
        public static Log Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Log();
                }
                return _instance;
            }
        }

        private string _logFolder;
        private FileStream _fileStream;
        private int _maxFileCount;
        private int _maxLength;
        private bool _isClosed;

        private object _syncObj;
        private string _exeName;

        private Log()
        {

        }

        /// <summary>
        /// Opens index 0 for appending with ReadWrite sharing, then trims old files. The count it
        /// compares against covers every file in the folder.
        /// </summary>
        private void _Open(int maxFileCount, int maxLength)
        {
            _isClosed = false;
            _maxFileCount = maxFileCount;
            _maxLength = maxLength;
            string logFile = Path.Combine(_logFolder, "ipc_" + _exeName + ".0.log");
            _fileStream = new FileStream(logFile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
            var directoryInfo = new DirectoryInfo(_logFolder);
            var fileInfos = directoryInfo.GetFiles();
            // With maxFileCount 3 and five files in the folder, indices 3 and 4 are deleted if
            // they exist.
            if (fileInfos.Length > maxFileCount)
            {
                for (int i = maxFileCount; i < fileInfos.Length; i++)
                {
                    logFile = Path.Combine(_logFolder, string.Format("ipc_{0}.{1}.log", _exeName, i));
                    if (File.Exists(logFile))
                    {
                        File.Delete(logFile);
                    }
                }
            }
        }

        /// <summary>
        /// Returns early when logging was never set up, since only Open or the first write assigns
        /// _syncObj.
        /// </summary>
        private void _Close()
        {
            if (_syncObj == null)
            {
                return;
            }

            lock (_syncObj)
            {
                // Setting the flag under the lock makes any later _WriteLog return before it
                // touches the closed stream.
                _isClosed = true;

                if (_fileStream != null)
                {
                    _fileStream.Close();
                }
            }
        }

        private void _WriteLog(string msg)
        {
            // Encoding happens outside the lock, which keeps the critical section short.
            var content = System.Text.Encoding.UTF8.GetBytes(msg);

            lock (_syncObj)
            {
                if (_isClosed)
                {
                    return;
                }

                _fileStream.Write(content, 0, content.Length);

                var crlf = Encoding.UTF8.GetBytes("\r\n");
                _fileStream.Write(crlf, 0, crlf.Length);

                // The flush puts the line on disk before the length check that follows.
                _fileStream.Flush();

                if (_fileStream.Length >= _maxLength)
                {
                    string logFile;
                    var directoryInfo = new DirectoryInfo(_logFolder);
                    var fileInfos = directoryInfo.GetFiles();
                    if (fileInfos.Length >= _maxFileCount)
                    {
                        // With _maxFileCount 3, indices 2 and up are deleted. After the shift
                        // below, at most indices 0 to 2 remain.
                        for (int i = _maxFileCount - 1; i < fileInfos.Length; i++)
                        {
                            logFile = Path.Combine(_logFolder, string.Format("ipc_{0}.{1}.log", _exeName, i));
                            if (File.Exists(logFile))
                            {
                                File.Delete(logFile);
                            }
                        }
                    }

                    try
                    {
                        _fileStream.Close();

                        // The walk goes from the highest index down, so each move's target is
                        // already free: index 1 moves to 2 before index 0 moves to 1.
                        for (int i = fileInfos.Length - 1; i >= 0; i--)
                        {
                            if (i >= _maxFileCount - 1)
                            {
                                logFile = Path.Combine(_logFolder, string.Format("ipc_{0}.{1}.log", _exeName, i));
                                if (File.Exists(logFile))
                                {
                                    File.Delete(logFile);
                                }
                            }
                            else
                            {
                                logFile = Path.Combine(_logFolder, string.Format("ipc_{0}.{1}.log", _exeName, i + 1));
                                string sourceFile = Path.Combine(_logFolder, string.Format("ipc_{0}.{1}.log", _exeName, i));
                                if (File.Exists(sourceFile))
                                {
                                    File.Move(sourceFile, logFile);
                                }
                            }
                        }
                    }
                    finally
                    {
                        // The finally block reopens index 0 even if a delete or move throws, so
                        // later writes still have a stream.
                        logFile = Path.Combine(_logFolder, "ipc_" + _exeName + ".0.log");
                        _fileStream = new FileStream(logFile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                    }
                }
            }
        }

        /// <summary>
        /// 设置日志文件保存目录
        /// maxFileCount 日志保存文件数量
        /// maxLength 日志文件大小
        /// </summary>
        public static void Open(string logFolder, int maxFileCount = 3, int maxLength = 5242880)
        {
            // Creates the folder if needed. Only the first call sets the lock object and the
            // executable name, which comes from the main module's file name. Later calls keep both
            // and just reopen in the new folder.
            logFolder.CreateFolderIfNotExist();
            if (Log.Instance._syncObj == null)
            {
                Log.Instance._syncObj = new object();
                Log.Instance._exeName = System.IO.Path.GetFileNameWithoutExtension(Process.GetCurrentProcess().MainModule.FileName);
            }
            Log.Instance._logFolder = logFolder;
            Log.Instance._Open(maxFileCount, maxLength);
        }

        /// <summary>
        /// 关闭日志文件
        /// </summary>
        public static void Close()
        {
            Log.Instance._Close();
        }

        private static void CommonWrite(string type, string msg)
        {
            // On a first write without Open, this sets up the shared state and opens the default
            // Logs folder.
            if (Log.Instance._syncObj == null)
            {
                Log.Instance._syncObj = new object();
                Log.Instance._exeName = System.IO.Path.GetFileNameWithoutExtension(Process.GetCurrentProcess().MainModule.FileName);
                Open(AppDomain.CurrentDomain.BaseDirectory.PathCombine("Logs"));
            }

            // Each line looks like [timestamp][INFO] message. The timestamp runs to milliseconds,
            // with a colon before the fraction.
            var msgWrite = "[" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff") + "][" + type + "] " + msg;
            Log.Instance._WriteLog(msgWrite);
        }

        public static void Info(string msg)
        {
            CommonWrite("INFO", msg);
        }

        public static void Warn(string msg)
        {
            CommonWrite("WARN", msg);
        }

        public static void Error(string msg)
        {
            CommonWrite("ERROR", msg);
        }
    }
}
