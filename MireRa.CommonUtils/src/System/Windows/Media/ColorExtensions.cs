namespace System.Windows.Media
{
    /// <summary>包含 <see cref="Color"/> 的扩展方法。</summary>
    public static class ColorExtensions
    {
        /// <summary>将当前 <see cref="Color"/> 转换为一个 RGB 值。</summary>
        /// <param name="color"><see cref="Color"/>。</param>
        /// <returns>转换得到的 RGB 值。</returns>
        public static int ToRGB(this Color color)
        {
            // R fills the low byte, then G, then B, and alpha is dropped. Example: R 0x12, G 0x34,
            // B 0x56 give 0x563412.
            return color.R | color.G << 8 | color.B << 16;
        }

        /// <summary>将一个 RGB 值转换为 <see cref="Color"/>。</summary>
        /// <param name="value">RGB 值。</param>
        /// <returns>转换得 <see cref="Color"/>。</returns>
        public static Color FromRGB(this int value)
        {
            // Bits above the low 24 are ignored and alpha is always 255. Example: 0x563412 gives R
            // 0x12, G 0x34, B 0x56.
            return Color.FromArgb(255, (byte)(value & 255), (byte)((value >> 8) & 255), (byte)((value >> 16) & 255));
        }
    }
}
