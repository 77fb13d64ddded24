/*
 * Copies a file in chunks on a background thread by chaining asynchronous reads, appending each
 * chunk to the destination and reporting progress. ExcuteCopyThread opens the source, records its
 * length, removes any old destination and starts the first read. AsyncCopyFile ends that read,
 * appends the bytes, raises CopyFile on the WPF dispatcher, then either finishes or starts the
 * next read. totalSize, position, buffer and stream are shared across these steps.
 */
using System;
using System.Linq;
using System.IO;
using System.Windows;
using System.Threading;

namespace MireRa.Transports.CopyFile
{
    public class CopyFileInfo
    {
        private long totalSize = 0;
        private long position = 0;
        /// <summary>
        /// Each read fetches at most 4096 bytes.
        /// </summary>
        private const int BUFFER_SIZE = 1024 * 4;
        private byte[] buffer;
        private Stream stream;
        private Thread CopyThead;
        public string CopySourcePath;
        public string CopyDstPath;
        public double CopyProgress
        {
            get
            {
                // Fraction in 0..1; an empty source gives totalSize 0 and counts as complete.
                if (totalSize == 0)
                    return 1.0;
                // Decimal division, e.g. position 4096 of totalSize 10000 gives 0.4096.
                return Convert.ToDouble(Convert.ToDecimal(position) / Convert.ToDecimal(totalSize));
            }
        }
        public Action CopyFile;
        public Action CopyFileComplete;

        /// <summary>
        /// 复制文件
        /// </summary>
        /// <param name="sourcePath">源文件路径</param>
        /// <param name="dstPath">目标文件路径</param>
        public void ExcuteCopyThread(string sourcePath, string dstPath)
        {
            CopySourcePath = sourcePath;
            CopyDstPath = dstPath;
            CopyThead = new Thread(() =>
            {
                FileStream fs = new FileStream(sourcePath, FileMode.Open, FileAccess.Read);  //总长度
                totalSize = fs.Length;
                stream = fs;
                if (File.Exists(dstPath))
                {
                    // Chunks are later written in Append mode, so old content would otherwise stay
                    // ahead of the copied bytes.
                    File.Delete(dstPath);
                }
                if (totalSize > BUFFER_SIZE)
                {
                    buffer = new byte[BUFFER_SIZE]; //每次读入BUFFER_SIZE
                    stream.BeginRead(buffer, 0, BUFFER_SIZE, AsyncCopyFile, null); //读取
                }
                else
                {
                    // A source of 4096 bytes or less is read in a single call with an exactly
                    // sized buffer.
                    buffer = new byte[totalSize];
                    stream.BeginRead(buffer, 0, buffer.Length, AsyncCopyFile, null);
                }
            });
            CopyThead.IsBackground = true;
            CopyThead.Start();
        }
        private void AsyncCopyFile(IAsyncResult ar)
        {
            int len;
            lock (stream)
            {
                len = stream.EndRead(ar);  //结束这次读取,返回读取的字节数
            }
            // The destination is reopened for each chunk, and Append creates it on the first
            // write.
            FileStream posFs = new FileStream(CopyDstPath, FileMode.Append, FileAccess.Write); //写入
            posFs.Write(buffer, 0, len);
            posFs.Close();
            position = position + len;
            // Invoke blocks this callback until the handler has run on the UI thread.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (CopyFile != null)
                    CopyFile();
            }));
            if (position >= totalSize) //如果当前读取的位置大于文件长度,结束.
            {
                stream.Close();
                // Resetting position lets a later copy start counting from zero.
                position = 0;
                if (CopyFileComplete != null)
                    CopyFileComplete();
            }
            else
            {
                lock (stream)
                {
                    long diffVal = totalSize - position;  //剩余的字节数
                    if (diffVal < BUFFER_SIZE) //当剩余字节少于BUFFER_SIZE时需要重新设置缓存长度
                    {
                        // For a 10000-byte file, after two 4096-byte reads diffVal is 1808, so the
                        // last read uses a 1808-byte buffer.
                        buffer = new byte[diffVal];
                    }
                    //继续下一个读取.
                    stream.BeginRead(buffer, 0, buffer.Length, AsyncCopyFile, null);
                }
            }
        }
    }
}
