using System.Collections.Generic;

using log4net.Appender;
using log4net.Core;

namespace MireRa.CommonUtils.Logger
{
    /// <summary>
    /// The name the program's parts log by (using MireRa.CommonUtils.Logger; Log.Info(...)): the LogConfig channel.
    /// </summary>
    public sealed class Log : MireRa.Logger.Log<LogConfig>
    {
    }

    /// <summary>
    /// Hands each line to the logger of its level that Log.config sets up (logdebug, loginfo, logwarning, logerror):
    /// their files and the log window (LoggingForm).
    /// </summary>
    public sealed class LogConfig : MireRa.Logger.Channel
    {
        protected override Level GetLevel()
        {
            return Level.All;
        }

        protected override IEnumerable<IAppender> GetAppenders()
        {
            return new IAppender[] { new LevelAppender() };
        }

        private sealed class LevelAppender : AppenderSkeleton
        {
            protected override void Append(LoggingEvent e)
            {
                var log = e.Level >= Level.Error ? Quanevel.Common.Utility.Logger.Log.LogError
                    : e.Level >= Level.Warn ? Quanevel.Common.Utility.Logger.Log.LogWarning
                    : e.Level >= Level.Info ? Quanevel.Common.Utility.Logger.Log.LogInfo
                    : Quanevel.Common.Utility.Logger.Log.LogDebug;
                log.Logger.Log(typeof(LevelAppender), e.Level, e.MessageObject, e.ExceptionObject);
            }
        }
    }
}
