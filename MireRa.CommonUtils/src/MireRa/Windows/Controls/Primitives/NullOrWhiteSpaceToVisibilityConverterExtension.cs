/*
 * Returns Collapsed for null, or for a value whose ToString() text is empty or only white space,
 * and Visible otherwise. For example, "  " collapses, while 0 shows because its text is "0".
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Markup;

using MireRa.Windows.Data;


namespace MireRa.Windows.Controls.Primitives
{
    [Localizability(LocalizationCategory.NeverLocalize)]
    public sealed class NullOrWhiteSpaceToVisibilityConverterExtension : ValueConverterExtension
    {
        public NullOrWhiteSpaceToVisibilityConverterExtension() { }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value == null || string.IsNullOrWhiteSpace(value.ToString()) ? Visibility.Collapsed : Visibility.Visible;
    }
}
