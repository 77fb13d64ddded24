namespace System.Windows
{
    /// <summary>包含 <see cref="Int32Rect"/> 的扩展方法。</summary>
    public static class Int32RectExtensions
    {
        /// <summary>获取包含矩形边界的大小。</summary>
        /// <param name="rect">生成包含矩形的大小。</param>
        /// <returns>一个包含大小的 <see cref="Size"/>。</returns>
        public static Size GetSize(this Int32Rect rect)
        {
            // The int-to-double conversion is exact.
            return new Size(rect.Width, rect.Height);
        }

        /// <summary>获取包含矩形边界的位置。</summary>
        /// <param name="rect">生成包含矩形的位置。</param>
        /// <returns>一个包含位置的 <see cref="Point"/>。</returns>
        public static Point GetLocation(this Int32Rect rect)
        {
            // The int-to-double conversion is exact.
            return new Point(rect.X, rect.Y);
        }
    }
}
