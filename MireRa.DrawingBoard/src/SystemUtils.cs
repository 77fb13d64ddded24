using System;

namespace MireRa.DrawingBoard
{
    /// <summary>
    /// Facts about the system the board runs on.
    /// </summary>
    internal static class SystemUtils
    {
        /// <summary>
        /// Windows 7 (NT 6.1).
        /// </summary>
        public static bool IsWin7()
        {
            Version version = Environment.OSVersion.Version;
            return Environment.OSVersion.Platform == PlatformID.Win32NT && version.Major == 6 && version.Minor == 1;
        }
    }
}
