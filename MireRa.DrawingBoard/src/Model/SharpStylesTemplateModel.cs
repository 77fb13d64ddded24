/*
 * Builds preset FontModel style objects from a fixed palette of hex colour strings, converting
 * each string through ToColor into a new SolidColorBrush. There are four parallel families of
 * seven presets. The plain templates put a coloured border on a white background with black text.
 * The Down templates put the _2 shade as border over the _1 shade as background, with white text.
 * The two line families set only the border brush, from the _1 or the _2 shade. Every factory is
 * static and creates new brushes on each call, so returned objects don't share border or
 * background brushes with one another.
 */
using System;
using System.Windows.Media;
using MireRa.Framework;

namespace MireRa.DrawingBoard.Model
{
    public class SharpStylesTemplateModel
    {
        #region WH Colours
        /// <summary>
        /// Each colour string is eight hex digits, which ToColor reads as alpha, red, green and
        /// blue, two digits each. No leading # is needed, since ToColor strips one if present.
        /// </summary>
        static readonly string WHITE = "ffffffff";
        static readonly string GRAY = "ffcccccc";
        static readonly string BLACK = "ff000000";
        #endregion
        #region Fill Colours
        /// <summary>
        /// Each colour comes as a _1/_2 pair. The plain and Line families use the _1 value, Down
        /// borders with _2 over a _1 background, and LineDwon borders with _2 alone, so changing
        /// one shade moves several presets at once.
        /// </summary>
        static readonly string BLUE_1 = "ff4f81bd";
        static readonly string BLUE_2 = "ff385d8a";

        static readonly string RED_1 = "ffc0504d";
        static readonly string RED_2 = "ff8c3836";

        static readonly string GREEN_1 = "ff9bbb59";
        static readonly string GREEN_2 = "ff71893f";

        static readonly string PURPLE_1 = "ff8064a2";
        static readonly string PURPLE_2 = "ff5c4776";

        static readonly string LIGHTBLUE_1 = "ff4bacc6";
        static readonly string LIGHTBLUE_2 = "ff357d91";

        static readonly string ORANGE_1 = "fff79646";
        static readonly string ORANGE_2 = "ffb66d31";
        #endregion
        #region Brush
        /// <summary>
        /// The instance brush properties are plain storage with no change notification and play no
        /// part in the static factories. Setting them alters nothing any factory returns.
        /// </summary>
        private SolidColorBrush _TextBorderBrush;
        public SolidColorBrush TextBorderBrush
        {
            get { return _TextBorderBrush; }
            set { _TextBorderBrush = value; }
        }
        private SolidColorBrush _TextBackgroundBrush;
        public SolidColorBrush TextBackgroundBrush
        {
            get { return _TextBackgroundBrush; }
            set { _TextBackgroundBrush = value; }
        }
        private SolidColorBrush _FontForeground;
        public SolidColorBrush FontForeground
        {
            get { return _FontForeground; }
            set { _FontForeground = value; }
        }
        #endregion

        /// <summary>
        /// There is nothing to initialise, because all the preset builders are static and need no
        /// instance.
        /// </summary>
        public SharpStylesTemplateModel()
        {
        }

        #region Template 1～7
        public static FontModel InitTemplate1()
        {
            // Templates 1 to 7 differ only in border colour, each on a white background.
            // FontForeground is WPF's shared Brushes.Black, which is frozen, so a caller must
            // assign a new brush rather than change that brush's Color.
            return new FontModel
            {
                TextBorderBrush = new SolidColorBrush(ToColor(BLACK)),
                TextBackgroundBrush = new SolidColorBrush(ToColor(WHITE)),
                FontForeground = Brushes.Black
            };
        }

        public static FontModel InitTemplate2()
        {
            return new FontModel
            {
                TextBorderBrush = new SolidColorBrush(ToColor(BLUE_1)),
                TextBackgroundBrush = new SolidColorBrush(ToColor(WHITE)),
                FontForeground = Brushes.Black
            };
        }


        public static FontModel InitTemplate3()
        {
            return new FontModel
            {
                TextBorderBrush = new SolidColorBrush(ToColor(RED_1)),
                TextBackgroundBrush = new SolidColorBrush(ToColor(WHITE)),
                FontForeground = Brushes.Black
            };
        }

        public static FontModel InitTemplate4()
        {
            return new FontModel
            {
                TextBorderBrush = new SolidColorBrush(ToColor(GREEN_1)),
                TextBackgroundBrush = new SolidColorBrush(ToColor(WHITE)),
                FontForeground = Brushes.Black
            };
        }

        public static FontModel InitTemplate5()
        {
            return new FontModel
            {
                TextBorderBrush = new SolidColorBrush(ToColor(PURPLE_1)),
                TextBackgroundBrush = new SolidColorBrush(ToColor(WHITE)),
                FontForeground = Brushes.Black
            };
        }

        public static FontModel InitTemplate6()
        {
            return new FontModel
            {
                TextBorderBrush = new SolidColorBrush(ToColor(LIGHTBLUE_1)),
                TextBackgroundBrush = new SolidColorBrush(ToColor(WHITE)),
                FontForeground = Brushes.Black
            };
        }

        public static FontModel InitTemplate7()
        {
            return new FontModel
            {
                TextBorderBrush = new SolidColorBrush(ToColor(ORANGE_1)),
                TextBackgroundBrush = new SolidColorBrush(ToColor(WHITE)),
                FontForeground = Brushes.Black
            };
        }
        #endregion

        #region Down Template 1～7
        public static FontModel InitDwonTemplate1()
        {
            // Down template 1 inverts template 1, with a white border on a black background.
            // Templates 2 to 7 fill with the _1 shade and border with the matching _2 shade, and
            // all seven use white text.
            return new FontModel
            {
                TextBorderBrush = new SolidColorBrush(ToColor(WHITE)),
                TextBackgroundBrush = new SolidColorBrush(ToColor(BLACK)),
                FontForeground = Brushes.White
            };
        }

        public static FontModel InitDwonTemplate2()
        {
            return new FontModel
            {
                TextBorderBrush = new SolidColorBrush(ToColor(BLUE_2)),
                TextBackgroundBrush = new SolidColorBrush(ToColor(BLUE_1)),
                FontForeground = Brushes.White
            };
        }

        public static FontModel InitDwonTemplate3()
        {
            return new FontModel
            {
                TextBorderBrush = new SolidColorBrush(ToColor(RED_2)),
                TextBackgroundBrush = new SolidColorBrush(ToColor(RED_1)),
                FontForeground = Brushes.White
            };
        }

        public static FontModel InitDwonTemplate4()
        {
            return new FontModel
            {
                TextBorderBrush = new SolidColorBrush(ToColor(GREEN_2)),
                TextBackgroundBrush = new SolidColorBrush(ToColor(GREEN_1)),
                FontForeground = Brushes.White
            };
        }

        public static FontModel InitDwonTemplate5()
        {
            return new FontModel
            {
                TextBorderBrush = new SolidColorBrush(ToColor(PURPLE_2)),
                TextBackgroundBrush = new SolidColorBrush(ToColor(PURPLE_1)),
                FontForeground = Brushes.White
            };
        }

        public static FontModel InitDwonTemplate6()
        {
            return new FontModel
            {
                TextBorderBrush = new SolidColorBrush(ToColor(LIGHTBLUE_2)),
                TextBackgroundBrush = new SolidColorBrush(ToColor(LIGHTBLUE_1)),
                FontForeground = Brushes.White
            };
        }

        public static FontModel InitDwonTemplate7()
        {
            return new FontModel
            {
                TextBorderBrush = new SolidColorBrush(ToColor(ORANGE_2)),
                TextBackgroundBrush = new SolidColorBrush(ToColor(ORANGE_1)),
                FontForeground = Brushes.White
            };
        }
        #endregion

        #region LineTemplate 1～7
        public static FontModel InitLineTemplate1()
        {
            // Line presets set only TextBorderBrush, and every other FontModel property keeps
            // whatever value a new FontModel starts with. Line template 1 uses GRAY, not the BLACK
            // border of template 1.
            return new FontModel
            {
                TextBorderBrush = new SolidColorBrush(ToColor(GRAY)),
            };
        }

        public static FontModel InitLineTemplate2()
        {
            return new FontModel
            {
                TextBorderBrush = new SolidColorBrush(ToColor(BLUE_1)),
            };
        }

        public static FontModel InitLineTemplate3()
        {
            return new FontModel
            {
                TextBorderBrush = new SolidColorBrush(ToColor(RED_1)),
            };
        }

        public static FontModel InitLineTemplate4()
        {
            return new FontModel
            {
                TextBorderBrush = new SolidColorBrush(ToColor(GREEN_1)),
            };
        }

        public static FontModel InitLineTemplate5()
        {
            return new FontModel
            {
                TextBorderBrush = new SolidColorBrush(ToColor(PURPLE_1)),
            };
        }

        public static FontModel InitLineTemplate6()
        {
            return new FontModel
            {
                TextBorderBrush = new SolidColorBrush(ToColor(LIGHTBLUE_1)),
            };
        }
        public static FontModel InitLineTemplate7()
        {
            return new FontModel
            {
                TextBorderBrush = new SolidColorBrush(ToColor(ORANGE_1)),
            };
        }
        #endregion

        #region LineDwonTemplate 1～7
        public static FontModel InitLineDwonTemplate1()
        {
            // LineDwon presets repeat the Down border colours except for the first one. Number 1
            // uses BLACK where Down template 1 uses WHITE, and 2 to 7 use the _2 shade.
            return new FontModel
            {
                TextBorderBrush = new SolidColorBrush(ToColor(BLACK)),
            };
        }

        public static FontModel InitLineDwonTemplate2()
        {
            return new FontModel
            {
                TextBorderBrush = new SolidColorBrush(ToColor(BLUE_2)),
            };
        }

        public static FontModel InitLineDwonTemplate3()
        {
            return new FontModel
            {
                TextBorderBrush = new SolidColorBrush(ToColor(RED_2)),
            };
        }

        public static FontModel InitLineDwonTemplate4()
        {
            return new FontModel
            {
                TextBorderBrush = new SolidColorBrush(ToColor(GREEN_2)),
            };
        }

        public static FontModel InitLineDwonTemplate5()
        {
            return new FontModel
            {
                TextBorderBrush = new SolidColorBrush(ToColor(PURPLE_2)),
            };
        }

        public static FontModel InitLineDwonTemplate6()
        {
            return new FontModel
            {
                TextBorderBrush = new SolidColorBrush(ToColor(LIGHTBLUE_2)),
            };
        }

        public static FontModel InitLineDwonTemplate7()
        {
            return new FontModel
            {
                TextBorderBrush = new SolidColorBrush(ToColor(ORANGE_2)),
            };
        }
        #endregion

        /// <summary>
        /// Parses an aarrggbb hex string, optionally prefixed with #, into a Color. A null argument
        /// throws at StartsWith. Replace removes every # in the string, not just a leading one.
        /// </summary>
        public static Color ToColor(string colorName)
        {
            if (colorName.StartsWith("#"))
            {
                colorName = colorName.Replace("#", string.Empty);
            }
            // With HexNumber, int.Parse reads the digits as a 32-bit two's-complement pattern, so
            // "ffffffff" gives -1 rather than overflowing. More than eight significant digits
            // throws OverflowException, and a non-hex character throws FormatException. A
            // six-digit string leaves the top byte zero, which gives A = 0 and a fully transparent
            // colour.
            int v = int.Parse(colorName, System.Globalization.NumberStyles.HexNumber);
            // The shifts are arithmetic, so a negative v carries sign bits down, but the & 255
            // mask keeps exactly one byte each time. Example: "80112233" parses to a negative int,
            // v >> 24 is -128, and -128 & 255 is 128 (0x80). The remaining shifts give R = 0x11, G
            // = 0x22 and B = 0x33.
            return new Color()
            {
                A = Convert.ToByte((v >> 24) & 255),
                R = Convert.ToByte((v >> 16) & 255),
                G = Convert.ToByte((v >> 8) & 255),
                B = Convert.ToByte((v >> 0) & 255)
            };
        }
    }
}
