/*
 * Log is Log<Default>, so Log.Info writes to file and console.
 */
using log4net;

namespace MireRa.Logger
{
    public sealed class Log : Log<Default>
    {
    }
}
