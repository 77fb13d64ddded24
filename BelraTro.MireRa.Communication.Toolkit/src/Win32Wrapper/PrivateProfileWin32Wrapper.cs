/*
 * Binds the kernel32 functions that write and read string values under a section and key of an
 * INI-style profile file.
 */
using System.Text;
using System.Runtime.InteropServices;

namespace BelraTro.MireRa.Communication.Toolkit.Win32Wrapper
{
    internal static class PrivateProfileWin32Wrapper
    {
        [DllImport("kernel32")]
        public static extern long WritePrivateProfileString(string section, string key, string value, string filePath);


        [DllImport("kernel32")]
        public static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);
    }
}
