/*
 * Configures log4net once, through a lazily created single instance, and forwards logging events
 * from rolling file appenders to its own LoggingMessageEvent. The first read of Instance runs the
 * constructor, which loads the config named by LogPath or, failing that, Log.config in the
 * application base directory. Subscribers get nothing until AttachLoggingMessage hooks the
 * appenders of the debug, info and error loggers.
 */
using System;
using System.IO;
using System.Windows.Threading;

using log4net;
using log4net.Config;
using log4net.Appender;
using log4net.Core;

namespace Quanevel.Common.Utility.Logger
{
    public sealed class LogManager
    {
        private static LogManager _Instance;
        /// <summary>
        /// Set this before the first read of Instance to choose another config file; after
        /// configuration it holds the path that was used.
        /// </summary>
        public static string LogPath { get; set; }

        public static LogManager Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new LogManager();
                }
                return _Instance;
            }
        }

        private LogManager()
        {
            LoadConfig();
        }

        private void LoadConfig()
        {
            try
            {
                // An empty string counts as unset, like null.
                if (string.IsNullOrEmpty(LogPath))
                {
                    LogPath = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "Log.config");
                }
                log4net.Config.XmlConfigurator.Configure(new FileInfo(LogPath));
            }
            catch
            {
                // Any exception from building the path or configuring is replaced by this one, so
                // a malformed file also reports as missing.
                throw new ApplicationException("未找到Log.config,请重新安装修复此问题.");
            }
        }

        public ILog GetLogger(string name)
        {
            return log4net.LogManager.GetLogger(name);
        }

        public event Action<LoggingEvent> LoggingMessageEvent;
        /// <summary>
        /// 添加日志事件
        /// </summary>
        public void AttachLoggingMessage()
        {
            AttachLoggingMessage(Log.LogDebug.Logger.Repository.GetAppenders());
            AttachLoggingMessage(Log.LogInfo.Logger.Repository.GetAppenders());
            AttachLoggingMessage(Log.LogError.Logger.Repository.GetAppenders());
        }

        private void AttachLoggingMessage(IAppender[] appenders)
        {

            foreach (var item in appenders)
            {
                // Removing the handler before adding it keeps one per appender, so repeated calls
                // or an appender found through several loggers still deliver each event once.
                if (item is RollingFileAppenderBase)
                {
                    (item as RollingFileAppenderBase).LoggingMessageEvent -= LogManager_LoggingMessageEvent;
                    (item as RollingFileAppenderBase).LoggingMessageEvent += LogManager_LoggingMessageEvent;
                }
            }
        }

        private void LogManager_LoggingMessageEvent(LoggingEvent loggingEvent)
        {
            // With no subscribers the event is discarded.
            if (this.LoggingMessageEvent != null)
            {
                this.LoggingMessageEvent(loggingEvent);
            }
        }
    }
}
