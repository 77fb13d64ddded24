using log4net;

namespace Quanevel.Common.Utility.Logger
{
    /// <summary>
    /// One logger per level, configured by Log.config; LoggingForm colours entries by these logger names.
    /// </summary>
    public static class Log
    {
        public static readonly ILog LogDebug = LogManager.Instance.GetLogger("logdebug");
        public static readonly ILog LogInfo = LogManager.Instance.GetLogger("loginfo");
        public static readonly ILog LogWarning = LogManager.Instance.GetLogger("logwarning");
        public static readonly ILog LogError = LogManager.Instance.GetLogger("logerror");

        public static void Debug(object message) => LogDebug.Debug(message);

        public static void Info(object message) => LogInfo.Info(message);

        public static void Warn(object message) => LogWarning.Warn(message);

        public static void Error(object message) => LogError.Error(message);
    }
}
