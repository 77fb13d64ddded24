using System;
using System.Diagnostics;
using System.IO;

namespace Quanevel.Common.Utility
{
    public static class ProcessHelper
    {
        /// <summary>
        /// True when a process runs from the file at relativePath, taken from this program's folder
        /// (e.g. "..\\MireRaApp.exe": the main program one folder up).
        /// </summary>
        public static bool ExistProcessByRelativePath(string relativePath)
        {
            string path = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, relativePath.Replace('\\', Path.DirectorySeparatorChar)));
            foreach (var process in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(path)))
            {
                try
                {
                    if (string.Equals(process.MainModule.FileName, path, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
                catch
                {
                    // A process whose file cannot be read (another user's or other bitness) counts by its name.
                    return true;
                }
            }
            return false;
        }
    }
}
