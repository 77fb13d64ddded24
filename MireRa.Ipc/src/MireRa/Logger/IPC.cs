/*
 * Log channel recording every level to one rolling file named with the .IPC infix, without console
 * output.
 */
using System.Collections.Generic;

using log4net.Appender;
using log4net.Core;

namespace MireRa.Logger
{
    public sealed class IPC : Channel
    {
        protected override Level GetLevel()
        {
            return Level.All;
        }

        protected override IEnumerable<IAppender> GetAppenders()
        {
            return new IAppender[]
            {
                this.GetDefaultAppender(".IPC")
            };
        }
    }
}
