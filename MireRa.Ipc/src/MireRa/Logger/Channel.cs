/*
 * Base for log channels. Each subclass chooses a level and a set of log4net appenders, and
 * Log<TChannel> builds one logger per channel type from them. The helpers give subclasses a
 * size-rolled UTF-8 file under the Logs folder and a common line layout. The string conversion
 * supplies the logger name for a channel.
 */
using System.Collections.Generic;

using log4net.Appender;
using log4net.Core;
using log4net.Layout;

namespace MireRa.Logger
{
    public abstract class Channel
    {
        protected abstract Level GetLevel();

        protected abstract IEnumerable<IAppender> GetAppenders();

        internal Level Level { get; }
        internal IEnumerable<IAppender> Appenders { get; }

        /// <summary>
        /// The abstract methods are called from the base constructor, so overrides run before any
        /// subclass constructor body and must not rely on subclass fields.
        /// </summary>
        protected Channel()
        {
            this.Level = this.GetLevel();
            this.Appenders = this.GetAppenders();
        }

        protected string GetFileName(string infix = null)
        {
            var domain = System.AppDomain.CurrentDomain;
            // For a domain named App.exe with infix .IPC this gives Logs\App.exe.IPC.log, or
            // App.exe.IPC.svc.log when not running interactively.
            return System.IO.Path.Combine(domain.BaseDirectory,
                                          "Logs",
                                          domain.FriendlyName.Replace("|vstolocal", null) + infix + (System.Environment.UserInteractive ? null : ".svc") + ".log");
        }

        protected IAppender GetDefaultAppender(string infix = null)
        {
            // Rolls at 4MB and keeps one backup. The exclusive lock means two processes cannot
            // share a name.
            var appender = new RollingFileAppender()
            {
                AppendToFile = true,
                StaticLogFileName = true,
                MaximumFileSize = "4MB",
                PreserveLogFileNameExtension = true,
                MaxSizeRollBackups = 1,
                RollingStyle = RollingFileAppender.RollingMode.Size,
                Encoding = System.Text.Encoding.UTF8,
                LockingModel = new FileAppender.ExclusiveLock(),
                Layout = this.GetDefaultLayout(),
                File = this.GetFileName(infix),
            };
            return appender;
        }

        protected ILayout GetDefaultLayout()
        {
            return new PatternLayout("[%date][%2thread][%5level]%message%newline");
        }

        /// <summary>
        /// For the IPC channel this yields log4net.MireRa.Logger.IPC.logger.
        /// </summary>
        public static implicit operator string(Channel channel)
        {
            return "log4net." + channel.GetType().FullName + ".logger";
        }
    }
}
