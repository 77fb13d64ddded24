using System;
using System.Drawing;

namespace MireRa
{
    /// <summary>
    /// Screen facts used when converting millimetres to pixels.
    /// </summary>
    public static class Screenshot
    {
        /// <summary>
        /// Horizontal DPI of the desktop (96 at 100% scaling).
        /// </summary>
        public static float GetDpiX()
        {
            using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                return graphics.DpiX;
            }
        }
    }
}
