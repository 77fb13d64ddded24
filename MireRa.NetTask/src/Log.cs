/*
 * Forwards log calls to an injected ILogProxyNetTask. It can also append timestamped lines to a
 * text file in the executing assembly's folder.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

using BelraTro.MireRa.Communication.Data;


namespace MireRa.NetTask
{
    /// <summary>
    /// Log代理
    /// </summary>
    internal static class Log
    {
        /// <summary>
        /// Null until SetProxy is called. While it is null, every forwarding method drops its
        /// message without error. It is set by a plain assignment with no lock.
        /// </summary>
        private static ILogProxyNetTask iLogProxy = null;
        public static void SetProxy(ILogProxyNetTask logProxy)
        {
            iLogProxy = logProxy;
        }

        public static void Info(string msg)
        {
            if (iLogProxy != null)
            {
                iLogProxy.Info(msg);
            }
        }


        public static void Warning(string msg)
        {
            if (iLogProxy != null)
            {
                iLogProxy.Warning(msg);
            }
        }


        public static void Error(string msg)
        {
            if (iLogProxy != null)
            {
                iLogProxy.Error(msg);
            }
        }

        public static void Error(Exception ex)
        {
            if (iLogProxy != null)
            {
                iLogProxy.Error(ex);
            }
        }


        public static void Error(string msg, Exception ex)
        {
            if (iLogProxy != null)
            {
                iLogProxy.Error(msg, ex);
            }
        }

        /// <summary>
        /// 内部调试日志，屏蔽在外
        /// </summary>
        /// <param name="msg"></param>
        public static void NetInfo(string msg)
        {
            if(iLogProxy != null)
            {
                iLogProxy.NetInfo(msg);
            }
        }

        /// <summary>
        /// Resolved once, when the class is first used, from the executing assembly's folder.
        /// </summary>
        static string logFileName = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "networkServerLog.txt");
        static object syncObj = new object();
        public static void Write(string info)
        {
            // Write returns at once while the append runs as a task, and the lock keeps concurrent
            // appends from interleaving. The timestamp is taken when the task runs, so lines can
            // land out of call order.
            Task.Factory.StartNew(() =>
            {
                lock (syncObj)
                {
                    File.AppendAllText(logFileName,
                        string.Format("{0}:{1}\r\n", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff"), info));
                }
            });
        }
    }
}
