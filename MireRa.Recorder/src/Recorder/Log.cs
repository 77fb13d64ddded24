/*
 * Appends plain-text entries to recorder.log in LogDir. Each public overload composes its lines in
 * a callback and passes it to WriteLog, which opens the file for appending, runs the callback
 * under one lock and closes the file again, so each entry is written as a whole. An entry is a
 * heading, a timestamp, the message and, for exceptions, type, stack trace and source, followed by
 * a blank line. Failures inside WriteLog are swallowed, so writing a log entry does not throw.
 */
using System;
using System.IO;
using System.Text;

namespace MireRa.Recorder
{
    /// <summary>
    /// 日志类
    /// </summary>
    public class Log
    {
        /// <summary>
        /// 日志存储路径
        /// </summary>
        public static string LogDir = AppDomain.CurrentDomain.BaseDirectory;
        private static string LogName = "recorder";
        /// <summary>
        /// Serialises writes within this process only; it does not coordinate with other processes
        /// that write to the same file.
        /// </summary>
        private static object symObj = new object();

        #region 写消息日志
        /// <summary>
        /// 写消息日志
        /// </summary>
        /// <param name="message"></param>
        public static void Info(string message)
        {
            WriteLog((sw) =>
            {
                sw.WriteLine("消息日志");
                // DateTime.Now.ToString() uses the current culture, so the timestamp format
                // follows the machine's locale settings.
                sw.WriteLine("发生时间：{0}", DateTime.Now.ToString());
                sw.WriteLine("消息内容：{0}", message);
                sw.WriteLine();
            });
        }

        /// <summary>
        /// 写消息日志
        /// </summary>
        /// <param name="message"></param>
        /// <param name="args"></param>
        public static void Info(string message, params string[] args)
        {
            // string.Format runs before WriteLog's catch, so placeholders that don't match args,
            // such as "{0} {1}" with one argument, throw FormatException to the caller.
            Info(string.Format(message, args));
        }
        #endregion

        #region 写异常日志
        /// <summary>
        /// 写异常日志
        /// </summary>
        /// <param name="message"></param>
        public static void Error(string message)
        {
            WriteLog((sw) =>
            {
                sw.WriteLine("异常日志");
                sw.WriteLine("发生时间：{0}", DateTime.Now.ToString());
                sw.WriteLine("异常消息：{0}", message);
                sw.WriteLine();
            });
        }

        /// <summary>
        /// 写异常日志
        /// </summary>
        /// <param name="message"></param>
        /// <param name="args"></param>
        public static void Error(string message, params string[] args)
        {
            Error(string.Format(message, args));
        }

        /// <summary>
        /// 写异常日志
        /// </summary>
        /// <param name="exception"></param>
        public static void Error(Exception exception)
        {
            WriteLog((sw) =>
            {
                sw.WriteLine("异常日志");
                sw.WriteLine("异常名称：{0}", exception.GetType().Name);
                sw.WriteLine("发生时间：{0}", DateTime.Now.ToString());
                sw.WriteLine("异常消息：{0}", exception.Message);
                sw.WriteLine("堆栈信息：{0}", exception.StackTrace);
                sw.WriteLine("对象名称：{0}", exception.Source);
                sw.WriteLine();
            });
        }

        /// <summary>
        /// 写异常日志
        /// </summary>
        /// <param name="exception"></param>
        /// <param name="Message"></param>
        public static void Error(Exception exception, string Message)
        {
            WriteLog((sw) =>
            {
                sw.WriteLine("异常日志");
                sw.WriteLine("异常名称：{0}", exception.GetType().Name);
                sw.WriteLine("发生时间：{0}", DateTime.Now.ToString());
                sw.WriteLine("异常消息：{0}", exception.Message);
                sw.WriteLine("堆栈信息：{0}", exception.StackTrace);
                sw.WriteLine("对象名称：{0}", exception.Source);
                sw.WriteLine("自定义内容：{0}", Message);
                sw.WriteLine();
            });
        }

        /// <summary>
        /// 写异常日志
        /// </summary>
        /// <param name="exception"></param>
        /// <param name="Message"></param>
        public static void Error(string Message, Exception exception)
        {
            // Only swaps the argument order for the Exception-first overload, so both orders write
            // identical entries.
            Error(exception, Message);
        }

        /// <summary>
        /// 写异常日志
        /// </summary>
        /// <param name="exception"></param>
        /// <param name="message"></param>
        /// <param name="args"></param>
        public static void Error(Exception exception, string message, params string[] args)
        {
            Error(exception, string.Format(message, args));
        }
        #endregion

        /// <summary>
        /// 研究表明，不使用锁条件下，快速重复调用此方法20次，日志也无法无法正常记录20次（应该值小于20）。
        /// 故使用锁对象方案
        /// </summary>
        private static void WriteLog(Action<StreamWriter> action)
        {
            // The empty catch also covers a missing directory, a file held without write sharing
            // and exceptions thrown by the callback itself.
            try
            {
                lock (symObj)
                {
                    // FileMode.Append creates the file when missing and writes at its end;
                    // FileShare.Write allows other write handles at the same time. Disposing the
                    // writer flushes and closes the file after every entry.
                    using (StreamWriter sw = new StreamWriter(new FileStream(LogDir + "\\" + LogName + ".log", FileMode.Append, FileAccess.Write, FileShare.Write), Encoding.UTF8))
                    {
                        action(sw);
                    }
                }
            }
            catch
            {
            }
        }
    }
}
