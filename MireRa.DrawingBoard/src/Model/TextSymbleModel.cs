/*
 * Holds string constants used as display labels and bullet glyphs for text lists. TextSymbleModel
 * covers simple symbol choices, and RTBTextSymbleModel covers bullet and numbering choices. The
 * numbering entries are sample sequences shown as text, not format patterns, and None and Title
 * are labels rather than glyphs. Both classes expose only static fields, and their constructors
 * set nothing.
 */
using System;

namespace MireRa.DrawingBoard.Model
{
    public class TextSymbleModel
    {
        public TextSymbleModel()
        {
        }

        public static readonly string None = "无";
        public static readonly string SolidCircle = "●";
        public static readonly string Edge = "◆";
        public static readonly string SolidSquares = "▪";
        public static readonly string HollowTriangle = "▹";
        public static readonly string HollowSquares = "□";
    }

    public class RTBTextSymbleModel
    {
        public RTBTextSymbleModel()
        {

        }
        /// <summary>
        /// 项目符号
        /// </summary>
        public static readonly string Title = "项目符号";
        public static readonly string None = "无";

        public static readonly string Box = "■";
        public static readonly string Square = "□";
        public static readonly string Disc = "●";
        public static readonly string Circle = "○";

        /// <summary>
        /// 编号
        /// </summary>
        public static readonly string Decimal = "1,2,3...";
        /// <summary>
        /// 小写罗马
        /// </summary>
        public static readonly string LowerRoman = "i,ii,iii...";
        /// <summary>
        /// 大写罗马
        /// </summary>
        public static readonly string UpperRoman = "I,II,III...";
        /// <summary>
        /// 小写字母
        /// </summary>
        public static readonly string LowerLatin = "a,b,c...";
        /// <summary>
        /// 大写字母
        /// </summary>
        public static readonly string UpperLatin = "A,B,C...";
    }
}
