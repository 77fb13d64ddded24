namespace MireRa.WithInnerBoard
{
    /// <summary>
    /// Screen facts of the side board.
    /// </summary>
    public static class SystemUtils
    {
        /// <summary>
        /// Width of the primary screen in pixels (the screenshot window covers it and captures it pixel for pixel).
        /// </summary>
        public static int ScreenWidth => System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;

        public static int ScreenHeight => System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
    }
}
