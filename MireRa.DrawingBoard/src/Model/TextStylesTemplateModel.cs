/*
 * Static factories for three groups of text style presets: six font families, six border colours
 * and six background colours. Each factory returns a new FontModel that sets only the properties
 * belonging to its group. The border and background groups use the same six colour strings in the
 * same order. One group applies the colour as border with a transparent background, the other as
 * background with a transparent border.
 */
using System.Windows.Media;

namespace MireRa.DrawingBoard.Model
{
    public class TextStylesTemplateModel
    {
        #region Font
        public static FontModel TextFontTabFirst1()
        {
            // Each font preset sets only FontFamily, using the family name as it stands. WPF
            // resolves the name when text is laid out and falls back to another font if it isn't
            // installed, so a missing font raises no error here.
            return new FontModel
            {
                FontFamily = new System.Windows.Media.FontFamily("宋体")
            };
        }

        public static FontModel TextFontTabFirst2()
        {
            return new FontModel
            {
                FontFamily = new System.Windows.Media.FontFamily("黑体")
            };
        }

        public static FontModel TextFontTabFirst3()
        {
            return new FontModel
            {
                FontFamily = new System.Windows.Media.FontFamily("微软雅黑")
            };
        }

        public static FontModel TextFontTabFirst4()
        {
            return new FontModel
            {
                FontFamily = new System.Windows.Media.FontFamily("楷体")
            };
        }

        public static FontModel TextFontTabFirst5()
        {
            return new FontModel
            {
                FontFamily = new System.Windows.Media.FontFamily("仿宋")
            };
        }

        public static FontModel TextFontTabFirst6()
        {
            return new FontModel
            {
                FontFamily = new System.Windows.Media.FontFamily("幼圆")
            };
        }
        #endregion

        /// <summary>
        /// 边框
        /// </summary>
        public static FontModel TextFontTabSecond1()
        {
            // TextBackgroundBrush is set to a transparent brush instead of being left unset. The
            // returned model therefore carries a value for both brushes.
            return new FontModel
            {
                TextBorderBrush = new SolidColorBrush(ToColor("#ffcccccc")),
                TextBackgroundBrush = new SolidColorBrush(Colors.Transparent)
            };
        }

        public static FontModel TextFontTabSecond2()
        {
            return new FontModel
            {
                TextBorderBrush = new SolidColorBrush(ToColor("#ff008800")),
                TextBackgroundBrush = new SolidColorBrush(Colors.Transparent)
            };
        }
   
        public static FontModel TextFontTabSecond3()
        {
            return new FontModel
            {
                TextBorderBrush = new SolidColorBrush(ToColor("#ffcc0000")),
                TextBackgroundBrush = new SolidColorBrush(Colors.Transparent)
            };
        }
       
        public static FontModel TextFontTabSecond4()
        {
            return new FontModel
            {
                TextBorderBrush = new SolidColorBrush(ToColor("#ffff6600")),
                TextBackgroundBrush = new SolidColorBrush(Colors.Transparent)
            };
        }
       
        public static FontModel TextFontTabSecond5()
        {
            return new FontModel
            {
                TextBorderBrush = new SolidColorBrush(ToColor("#ff0066cc")),
                TextBackgroundBrush = new SolidColorBrush(Colors.Transparent)
            };
        }
       
        public static FontModel TextFontTabSecond6()
        {
            return new FontModel
            {
                TextBorderBrush = new SolidColorBrush(ToColor("#ff800080")),
                TextBackgroundBrush = new SolidColorBrush(Colors.Transparent)
            };
        }

        /// <summary>
        /// 背景
        /// </summary>
        public static FontModel TextFontTabThird1()
        {
            // Background presets swap the roles: the colour goes to TextBackgroundBrush and the
            // border becomes transparent. Index N here and TextFontTabSecondN share the same
            // colour string, so edits should keep the two lists aligned.
            return new FontModel
            {
                TextBackgroundBrush = new SolidColorBrush(ToColor("#ffcccccc")),
                TextBorderBrush = new SolidColorBrush(Colors.Transparent)
            };
        }
        public static FontModel TextFontTabThird2()
        {
            return new FontModel
            {
                TextBackgroundBrush = new SolidColorBrush(ToColor("#ff008800")),
                TextBorderBrush = new SolidColorBrush(Colors.Transparent)
            };
        }
        
        public static FontModel TextFontTabThird3()
        {
            return new FontModel
            {
                TextBackgroundBrush = new SolidColorBrush(ToColor("#ffcc0000")),
                TextBorderBrush = new SolidColorBrush(Colors.Transparent)
            };
        }
       
        public static FontModel TextFontTabThird4()
        {
            return new FontModel
            {
                TextBackgroundBrush = new SolidColorBrush(ToColor("#ffff6600")),
                TextBorderBrush = new SolidColorBrush(Colors.Transparent)
            };
        }
       
        public static FontModel TextFontTabThird5()
        {
            return new FontModel
            {
                TextBackgroundBrush = new SolidColorBrush(ToColor("#ff0066cc")),
                TextBorderBrush = new SolidColorBrush(Colors.Transparent)
            };
        }
        public static FontModel TextFontTabThird6()
        {
            return new FontModel
            {
                TextBackgroundBrush = new SolidColorBrush(ToColor("#ff800080")),
                TextBorderBrush = new SolidColorBrush(Colors.Transparent)
            };
        }

        /// <summary>
        /// Unlike SharpStylesTemplateModel.ToColor, which reads hex digits only, WPF's
        /// ColorConverter also accepts named colours and #rgb, #argb and #rrggbb forms. That is why
        /// the leading # is part of the syntax for every string here. A string it cannot parse
        /// throws instead of returning a default colour.
        /// </summary>
        public static Color ToColor(string colorName)
        {
            return (Color)ColorConverter.ConvertFromString(colorName);
        }

    }
}
