/*
 * Appends plain-text entries to pen.log in the application's base directory. Every public method
 * sends a lambda to WriteLog, and each lambda writes one entry: a kind header, the local time,
 * then either the message or the exception's type, message, stack trace and source, and finally a
 * blank separator line. The file is opened, appended to and closed on each call, so nothing stays
 * open between entries. Any failure while opening or writing is swallowed, so logging never throws
 * into the pen or worker threads that call it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace ELBEBEX.Device.Pen.Common
{
    /// <summary>
    /// 日志相关操作
    /// </summary>
    public class Log
    {
        /// <summary>
        /// 日志路径
        /// </summary>
        public static string LogDir = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// 日志名称
        /// </summary>
        private static string LogName = "pen.log";

        /// <summary>
        /// 同步操作时锁的对象
        /// </summary>
        private static object symObj = new object();

        /// <summary>
        /// 写入消息日志
        /// </summary>
        /// <param name="message">异常信息内容</param>
        public static void Info(string message)
        {
            // Each entry is a header line, the timestamp from DateTime.Now.ToString() in the
            // current culture's format, the content line, and an empty line that separates it from
            // the next entry.
            WriteLog(sw =>
            {
                sw.WriteLine("消息日志");
                sw.WriteLine("发生时间：{0}", DateTime.Now.ToString());
                sw.WriteLine("消息内容：{0}", message);
                sw.WriteLine();
            });
        }

        /// <summary>
        /// 写入消息日志
        /// </summary>
        /// <param name="message">异常信息内容</param>
        /// <param name="args">args个参数</param>
        public static void Info(string message, params string[] args)
        {
            // Formatting runs before WriteLog and outside its try, so a format string that refers
            // to more placeholders than args supplies throws FormatException to the caller instead
            // of being swallowed.
            Info(string.Format(message, args));
        }

        /// <summary>
        /// 写入异常日志
        /// </summary>
        /// <param name="message">异常信息内容</param>
        public static void Error(string message)
        {
            WriteLog(sw =>
            {
                sw.WriteLine("异常日志");
                sw.WriteLine("发生时间：{0}", DateTime.Now.ToString());
                sw.WriteLine("异常消息：{0}", message);
                sw.WriteLine();
            });
        }

        /// <summary>
        /// 写入异常日志
        /// </summary>
        /// <param name="message">异常信息内容</param>
        /// <param name="args">args个参数</param>
        public static void Error(string message, params string[] args)
        {
            // As with the Info overload, a format error from string.Format reaches the caller
            // here.
            Error(string.Format(message, args));
        }

        /// <summary>
        /// 异常详细日志捕获
        /// </summary>
        /// <param name="exception">异常</param>
        public static void Error(Exception exception)
        {
            // Writes the exception's type name, message, stack trace and Source; inner exceptions
            // are not written.
            WriteLog(sw =>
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
        /// 异常详细日志捕获
        /// </summary>
        /// <param name="exception">异常</param>
        /// <param name="Message">内容</param>
        public static void Error(Exception exception, string Message)
        {
            // Same fields as Error(Exception), with the caller's text added as the last line of
            // the entry.
            WriteLog(sw =>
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
        /// 异常详细日志捕获
        /// </summary>
        /// <param name="Message"></param>
        /// <param name="exception">异常</param>
        public static void Error(string Message, Exception exception)
        {
            // Only swaps the argument order, so both orders produce the same entry.
            Error(exception, Message);
        }

        /// <summary>
        /// 异常详细日志捕获
        /// </summary>
        /// <param name="exception">异常</param>
        /// <param name="message">内容</param>
        /// <param name="args">参数</param>
        public static void Error(Exception exception, string message, params string[] args)
        {
            Error(exception, string.Format(message, args));
        }

        /// <summary>
        /// 把日志写入到log文件中
        /// </summary>
        private static void WriteLog(Action<StreamWriter> action)
        {
            try
            {
                // FileMode.Append creates pen.log if it is absent and starts writing at its end.
                // The using block disposes the writer after the action runs, which flushes and
                // closes the stream. If LogDir does not exist, the FileStream constructor throws
                // and the catch below drops the entry.
                using (StreamWriter sw = new StreamWriter(new FileStream(LogDir + "\\" + LogName, FileMode.Append, FileAccess.Write, FileShare.Write), Encoding.UTF8))
                {
                    action(sw);
                }
            }
            catch
            {
            }
        }
    }
}
