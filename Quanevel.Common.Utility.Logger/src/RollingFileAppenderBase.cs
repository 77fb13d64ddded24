/*
 * Extends log4net's rolling file appender so each logging event is first passed to any subscribers
 * of an event, then written to the rolling file as usual.
 */
using System;
using System.Linq;

using log4net.Appender;
using log4net.Core;
using log4net.Util;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using log4net.Layout.Pattern;

namespace Quanevel.Common.Utility.Logger
{
    /// <summary>
    /// 继承自log4net的Appender,多重写一个消息
    /// </summary>
    public class RollingFileAppenderBase : RollingFileAppender
    {
        public event Action<LoggingEvent> LoggingMessageEvent;
        public RollingFileAppenderBase()
            : base()
        {
        }

        protected override void Append(LoggingEvent loggingEvent)
        {
            // With no subscribers the event field is null, so the file write still happens.
            if (LoggingMessageEvent != null)
            {
                // Handlers run synchronously before the file write.
                LoggingMessageEvent(loggingEvent);
            }

            base.Append(loggingEvent);
        }
    }
}
