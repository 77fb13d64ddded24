/*
 * Adds an extension that totals a GlyphRun's advance widths, the horizontal space its glyphs take.
 */
using System;
using System.Linq;
using System.Windows.Media;
namespace MireRa.Windows.Media
{
    /// <summary>
    /// 表示 <see cref="GlyphRun"/> 的扩展方法。
    /// </summary>
    public static class GlyphRunExtensions
    {
        /// <summary>
        /// 获取字符串中每个字符的水平推進宽度之和。
        /// </summary>
        /// <param name="glyphRun">字体。</param>
        /// <returns>此对象的所有水平推進宽度之和。</returns>
        public static double GetAdvanceWidth(this GlyphRun glyphRun)
        {
            if (glyphRun == null)
            {
                throw new ArgumentNullException(nameof(glyphRun));
            }
            // A null AdvanceWidths list yields 0, as does an empty one.
            return glyphRun.AdvanceWidths?.Sum() ?? 0;
        }
    }
}
