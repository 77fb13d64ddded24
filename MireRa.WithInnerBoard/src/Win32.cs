using System.Runtime.InteropServices;

namespace MireRa.WithInnerBoard
{
    /// <summary>
    /// Windows calls of the side board.
    /// </summary>
    public static class Win32
    {
        /// <summary>
        /// Sets a window's value at nIndex (-8, GWL_HWNDPARENT: its owner window); returns the previous value.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int SetWindowLong(int hWnd, int nIndex, int dwNewLong);
    }
}
