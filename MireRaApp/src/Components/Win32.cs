/*
 * Reads the mouse position in screen coordinates through user32's GetCursorPos.
 */
using System.Runtime.InteropServices;
using System.Windows;

namespace MireRa.Components
{
    internal static class Win32
    {
        /// <summary>
        /// Sequential layout matches the native POINT of two 32-bit ints.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll")]
        private static extern bool GetCursorPos(out POINT point);

        /// <summary>
        /// 鼠标的屏幕位置
        /// </summary>
        public static Point GetCursorPos()
        {
            POINT point;
            GetCursorPos(out point);
            // The integer coordinates become the doubles of a WPF Point without scaling.
            return new Point(point.X, point.Y);
        }
    }
}
