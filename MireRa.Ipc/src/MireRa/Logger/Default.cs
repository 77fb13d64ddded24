/*
 * Log channel that records every level to two places. One is the default rolling file, which has
 * no infix in its name. The other is the console, where lines are coloured by level. The plain Log
 * class writes through this channel.
 */
using System.Collections.Generic;

using log4net.Appender;
using log4net.Core;
using log4net.Util;

namespace MireRa.Logger
{
    public sealed class Default : Channel
    {
        protected override Level GetLevel()
        {
            return Level.All;
        }

        protected override IEnumerable<IAppender> GetAppenders()
        {
            // Green marks Info, yellow Warn, dark red Error, magenta Fatal and cyan Debug.
            var console = new ManagedColoredConsoleAppender()
            {
                Layout = this.GetDefaultLayout(),
            };

            console.AddMapping(new ManagedColoredConsoleAppender.LevelColors()
            {
                Level = Level.Info,
                ForeColor = System.ConsoleColor.Green,
            });
            console.AddMapping(new ManagedColoredConsoleAppender.LevelColors()
            {
                Level = Level.Warn,
                ForeColor = System.ConsoleColor.Yellow,
            });
            console.AddMapping(new ManagedColoredConsoleAppender.LevelColors()
            {
                Level = Level.Error,
                ForeColor = System.ConsoleColor.DarkRed,
            });
            console.AddMapping(new ManagedColoredConsoleAppender.LevelColors()
            {
                Level = Level.Fatal,
                ForeColor = System.ConsoleColor.Magenta,
            });
            console.AddMapping(new ManagedColoredConsoleAppender.LevelColors()
            {
                Level = Level.Debug,
                ForeColor = System.ConsoleColor.Cyan,
            });

            // Log<TChannel> activates these in order and records the file appender's path as
            // FileName, since only that one is a FileAppender.
            return new IAppender[]
            {
                this.GetDefaultAppender(),
                console
            };
        }
    }
}
