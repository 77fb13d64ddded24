namespace System.Windows
{
    /// <summary>包含 <see cref="Rect"/> 与 <see cref="Int32Rect"/> 之间的转换方法。</summary>
    public static class RectExtensions
    {
        /// <summary>将指定的 <see cref="Rect"/> 转换为 <see cref="Int32Rect"/>。</summary>
        /// <param name="rect">指定的 <see cref="Rect"/>。</param>
        /// <returns>指定的 <see cref="Rect"/> 对应的 <see cref="Int32Rect"/>。</returns>
        public static Int32Rect ToInt32Rect(this Rect rect)
        {
            // Empty maps to Int32Rect.Empty. Other values are truncated toward zero, e.g. X 1.9
            // gives 1 and Width 10.7 gives 10.
            return rect.IsEmpty ? Int32Rect.Empty : new Int32Rect((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
        }

        /// <summary>检查当前 <see cref="Rect"/> 是否为默认值。</summary>
        /// <param name="rect">当前 <see cref="Rect"/>。</param>
        /// <returns>若当前 <see cref="Rect"/> 为默认值，则返回 <c>true</c>；否则返回 <c>false</c>。</returns>
        public static bool IsDefault(this Rect rect)
        {
            // default is (0, 0, 0, 0), which is not Rect.Empty, so an empty rect returns false.
            return rect == default;
        }
    }
}
