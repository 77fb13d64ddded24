/*
 * Pause is the inverse of EnableRaisingEvents, so a new watcher starts paused until Pause is set
 * to false.
 */
using System.IO;

namespace MireRa.CommonUtils
{
    /// <summary>
    /// 可暂停的文件监视器：暂停期间不报告变化
    /// </summary>
    public class DelayFileSystemWatcher : FileSystemWatcher
    {
        public bool Pause
        {
            get { return !EnableRaisingEvents; }
            set { EnableRaisingEvents = !value; }
        }
    }
}
