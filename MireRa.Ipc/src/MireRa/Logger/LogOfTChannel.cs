using System;
using System.Diagnostics;

using log4net;
using log4net.Config;
using log4net.Core;

namespace MireRa.Logger
{
    using FAppender = log4net.Appender.FileAppender;
    using Hierarchy = log4net.Repository.Hierarchy.Hierarchy;
    using Logger = log4net.Repository.Hierarchy.Logger;

    public class Log<TChannel> where TChannel : Channel, new()
    {
        static readonly ILog logger;

        public static bool IsInfoEnabled => Log<TChannel>.logger.IsInfoEnabled;

        public static bool IsWarnEnabled => Log<TChannel>.logger.IsWarnEnabled;

        public static bool IsErrorEnabled => Log<TChannel>.logger.IsErrorEnabled;

        public static bool IsFatalEnabled => Log<TChannel>.logger.IsFatalEnabled;

        public static bool IsDebugEnabled => Log<TChannel>.logger.IsDebugEnabled;

        public static string FileName { get; }

        static Log()
        {
            TChannel channel = new TChannel();
            var repository = LoggerManager.CreateRepository(System.Guid.NewGuid().ToString());
            BasicConfigurator.Configure(repository);

            Log<TChannel>.logger = LogManager.GetLogger(repository.Name, channel);

            if (repository is Hierarchy hierarchy
                && hierarchy.GetLogger(channel) is Logger l)
            {
                foreach (var appender in channel.Appenders)
                {
                    l.Level = channel.Level;
                    l.AddAppender(appender);
                    if (appender is IOptionHandler o)
                    {
                        o.ActivateOptions();
                        if (appender is FAppender fa)
                        {
                            Log<TChannel>.FileName = fa.File;
                        }
                    }
                }
            }
        }

        // Log the message at the INFO level
        public static void Info(object message) => Log<TChannel>.logger.Info(message);

        // Log the message and exception at the INFO level
        public static void Info(object message, System.Exception exception)
            => Log<TChannel>.logger.Info(message, exception);

        // Log a formatted message string with the INFO level
        public static void InfoFormat(string format, params object[] args)
            => Log<TChannel>.logger.Info(string.Format(format, args));

        // Log a formatted message string with the INFO level
        public static void InfoFormat(IFormatProvider provider, string format, params object[] args)
            => Log<TChannel>.logger.Info(string.Format(provider, format, args));

        // Callers' short form: Info("text {0}", x) formats, Info("text：", x) appends
        public static void Info(object format, params object[] args) => Log<TChannel>.logger.Info(Format(format, args));

        // Log the message at the WARN level
        public static void Warn(object message) => Log<TChannel>.logger.Warn(message);

        // Log the message and exception at the WARN level
        public static void Warn(object message, System.Exception exception) => Log<TChannel>.logger.Warn(message, exception);

        // Log a formatted message string with the WARN level
        public static void WarnFormat(string format, params object[] args) => Log<TChannel>.logger.Warn(string.Format(format, args));

        // Log a formatted message string with the WARN level
        public static void WarnFormat(IFormatProvider provider, string format, params object[] args)
            => Log<TChannel>.logger.Warn(string.Format(provider, format, args));

        // Warning is the callers' name for Warn
        public static void Warning(object message) => Log<TChannel>.logger.Warn(message);

        public static void Warning(object message, System.Exception exception) => Log<TChannel>.logger.Warn(message, exception);

        public static void Warning(object format, params object[] args) => Log<TChannel>.logger.Warn(Format(format, args));

        // Log the message at the ERROR level
        public static void Error(object message) => Log<TChannel>.logger.Error(message);

        // Log the message and exception at the ERROR level
        public static void Error(object message, System.Exception exception) => Log<TChannel>.logger.Error(message, exception);

        // Log a formatted message string with the ERROR level
        public static void ErrorFormat(string format, params object[] args)
            => Log<TChannel>.logger.Error(string.Format(format, args));

        // Log a formatted message string with the ERROR level
        public static void ErrorFormat(IFormatProvider provider, string format, params object[] args)
            => Log<TChannel>.logger.Error(string.Format(provider, format, args));

        public static void Error(object format, params object[] args) => Log<TChannel>.logger.Error(Format(format, args));

        // Log the message at the FATAL level
        public static void Fatal(object message) => Log<TChannel>.logger.Fatal(message);

        // Log the message and exception at the FATAL level
        public static void Fatal(object message, System.Exception exception) => Log<TChannel>.logger.Fatal(message, exception);

        // Log a formatted message string with the FATAL level
        public static void FatalFormat(string format, params object[] args)
            => Log<TChannel>.logger.Fatal(string.Format(format, args));

        // Log a formatted message string with the FATAL level
        public static void FatalFormat(IFormatProvider provider, string format, params object[] args)
            => Log<TChannel>.logger.Fatal(string.Format(provider, format, args));

        // Log the message at the DEBUG level
        [Conditional("DEBUG")]
        public static void Debug(object message) => Log<TChannel>.logger.Debug(message);

        // Log the message and exception at the DEBUG level
        [Conditional("DEBUG")]
        public static void Debug(object message, System.Exception exception) => Log<TChannel>.logger.Debug(message, exception);

        // Log a formatted message string with the DEBUG level
        [Conditional("DEBUG")]
        public static void DebugFormat(string format, params object[] args)
            => Log<TChannel>.logger.Debug(string.Format(format, args));

        // Log a formatted message string with the DEBUG level
        [Conditional("DEBUG")]
        public static void DebugFormat(IFormatProvider provider, string format, params object[] args)
            => Log<TChannel>.logger.Debug(string.Format(provider, format, args));

        [Conditional("DEBUG")]
        public static void Debug(object format, params object[] args) => Log<TChannel>.logger.Debug(Format(format, args));

        // A text holding {0} is a format; any other text gets the arguments appended
        static string Format(object format, object[] args)
            => format is string s && s.Contains("{0") ? string.Format(s, args) : format + string.Concat(args);
    }
}
