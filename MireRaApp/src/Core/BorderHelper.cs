/*
 * Removes the caption and resizing frame from a native window by editing its GWL_STYLE bits,
 * keeping all other bits.
 */
using System;
using System.Runtime.InteropServices;

namespace MireRa.Core
{
    /// <summary>
    /// 去掉窗口的系统边框和标题栏
    /// </summary>
    public static class BorderHelper
    {
        private const int GWL_STYLE = -16;
        private const int WS_CAPTION = 0x00C00000;
        private const int WS_THICKFRAME = 0x00040000;

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        public static void SetWindowNoBorder(IntPtr hWnd)
        {
            // ANDing with the complements clears just those two bits: style 0x16CF0000 becomes
            // 0x160F0000, then 0x160B0000.
            SetWindowLong(hWnd, GWL_STYLE, GetWindowLong(hWnd, GWL_STYLE) & ~WS_CAPTION & ~WS_THICKFRAME);
        }
    }
}
