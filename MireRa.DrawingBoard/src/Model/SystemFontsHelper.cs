using System.Collections.Generic;
using System.Linq;
using System.Windows.Markup;
using System.Windows.Media;

namespace MireRa.DrawingBoard.Model
{
    /// <summary>
    /// Fonts installed on this computer, for the font lists.
    /// </summary>
    public static class SystemFontsHelper
    {
        /// <summary>
        /// Names of the installed font families, in the user's language where the font has one,
        /// sorted.
        /// </summary>
        public static List<string> AddFontFamilies()
        {
            XmlLanguage language = XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentUICulture.IetfLanguageTag);
            return Fonts.SystemFontFamilies
                .Select(family => family.FamilyNames.ContainsKey(language) ? family.FamilyNames[language] : family.Source)
                .Distinct()
                .OrderBy(name => name)
                .ToList();
        }
    }
}
