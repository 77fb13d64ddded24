/*
 * Appends plain-text entries to updaterlog.log in LogDir, the application base directory by
 * default. Each public method writes a header line, the time and the message, plus the type name,
 * stack trace and source for exceptions, then a blank line. Every entry opens and closes the file,
 * and failures while writing it are ignored.
 */
using System;
using System.IO;
using System.Text;

namespace Update
{
    /// <summary>
    /// 日志记录器，快捷记录平台发生的日志
    /// </summary>
    class Log
    {
        /// <summary>
        /// 日志存储位置
        /// </summary>
        public static string LogDir = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// 日志文件名称
        /// </summary>
        private static string LogName = "updaterlog";

        private static object symObj = new object();

        #region 消息日志

        /// <summary>
        /// 消息日志
        /// </summary>
        /// <param name="message"></param>
        public static void Info(string message)
        {
            WriteLog(((sw) =>
            {
                sw.WriteLine("消息日志");
                sw.WriteLine("发生时间：{0}", DateTime.Now.ToString());
                sw.WriteLine("消息内容：{0}", message);
                sw.WriteLine();
            }));
        }

        /// <summary>
        /// string.Format runs first, so placeholders such as {0} in message are filled from args
        /// before the entry is written.
        /// </summary>
        public static void Info(string message, params string[] args)
        {
            Info(string.Format(message, args));
        }

        #endregion


        #region 异常日志

        public static void Error(string message)
        {
            WriteLog(((sw) =>
            {
                sw.WriteLine("异常日志");
                sw.WriteLine("发生时间：{0}", DateTime.Now.ToString());
                sw.WriteLine("异常消息：{0}", message);
                sw.WriteLine();
            }));
        }

        public static void Error(string message, params string[] args)
        {
            Error(string.Format(message, args));
        }

        /// <summary>
        /// 记录异常日志
        /// </summary>
        /// <param name="exception">异常对象</param>
        public static void Error(Exception exception)
        {
            WriteLog(((sw) =>
            {
                sw.WriteLine("异常日志");
                sw.WriteLine("异常名称：{0}", exception.GetType().Name);
                sw.WriteLine("发生时间：{0}", DateTime.Now.ToString());
                sw.WriteLine("异常消息：{0}", exception.Message);
                sw.WriteLine("堆栈信息：{0}", exception.StackTrace);
                sw.WriteLine("对象名称：{0}", exception.Source);
                sw.WriteLine();
            }));
        }

        /// <summary>
        /// 记录异常日志
        /// </summary>
        /// <param name="exception">异常对象</param>
        public static void Error(Exception exception, string Message)
        {
            WriteLog(((sw) =>
            {
                sw.WriteLine("异常日志");
                sw.WriteLine("异常名称：{0}", exception.GetType().Name);
                sw.WriteLine("发生时间：{0}", DateTime.Now.ToString());
                sw.WriteLine("异常消息：{0}", exception.Message);
                sw.WriteLine("堆栈信息：{0}", exception.StackTrace);
                sw.WriteLine("对象名称：{0}", exception.Source);
                sw.WriteLine("自定义内容：{0}", Message);
                sw.WriteLine();
            }));
        }

        /// <summary>
        /// 记录异常日志
        /// </summary>
        /// <param name="exception">异常对象</param>
        public static void Error(string Message, Exception exception)
        {
            Error(exception, Message);
        }

        /// <summary>
        /// 记录异常日志
        /// </summary>
        /// <param name="exception">异常对象</param>
        public static void Error(Exception exception, string message, params string[] args)
        {
            Error(exception, string.Format(message, args));
        }

        #endregion

        /// <summary>
        /// Opens the log file in append mode for each entry and lets the action write it as UTF-8;
        /// any exception from opening or writing, including one thrown inside the action, is caught
        /// and dropped.
        /// </summary>
        private static void WriteLog(Action<StreamWriter> action)
        {
            try
            {
                using (StreamWriter streamWriter = new StreamWriter(new FileStream(LogDir + "\\" + LogName + ".log", FileMode.Append, FileAccess.Write, FileShare.Write), Encoding.UTF8))
                {
                    action(streamWriter);
                }
            }
            catch
            {
            }
        }
    }
}
