/*
 * Keeps process-wide static defaults for theme placeholders: an 8 by 8 grid of placeholder lists,
 * a theme type string and an initialisation flag, all shared by every instance. The key class
 * alongside pairs a plate style with a theme index.
 */
namespace MireRa.DrawingBoard.Model.Themes {
    using System.Collections.Generic;

    /// <summary>
    /// ThemePlateDefaultValue 针对现有样式的占位符进行缓存
    /// </summary>
    public partial class ThemePlateDefaultValue {
        private static bool IsInite = false;
        public static string ThemeType = "";
        /// <summary>
        /// The array is allocated, but each of its 64 cells starts null and must be filled before
        /// its list is used. Reassigning ThemesDefaultValue replaces the grid for every reader.
        /// </summary>
        private static List<ThemePlateModel>[,] themesDefaultValue = new List<ThemePlateModel>[8, 8];

        public ThemePlateDefaultValue() {
        }

        public static List<ThemePlateModel>[,] ThemesDefaultValue {
            get { return themesDefaultValue; }
            set { themesDefaultValue = value; }
        }
    }

    public class key {
        public int key_themeIndex;
        public PlateControls.PlateStyleType key_palteStyle;

        public key() { }

        /// <summary>
        /// The arguments come style first and index second, the reverse of the field order.
        /// </summary>
        public key(PlateControls.PlateStyleType palteStyle, int themeIndex) {
            this.key_palteStyle = palteStyle;
            this.key_themeIndex = themeIndex;
        }
    }
}
