/*
 * Maps a bool to Visible or Collapsed, and a Visibility back to a bool. Any non-null converter
 * parameter inverts the result in both directions.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Markup;

using MireRa.Windows.Data;


namespace MireRa.Windows.Controls.Primitives
{
    [Localizability(LocalizationCategory.NeverLocalize)]
    public sealed class BooleanToVisibilityConverterExtension : ValueConverterExtension
    {
        public BooleanToVisibilityConverterExtension() { }


        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null and any value that is not a bool count as false, so they collapse unless the
            // result is inverted.
            bool visible = value is bool ? (bool)value : value is bool? ? ((bool?)value).GetValueOrDefault(false) : false;

            if (parameter != null) visible = !visible;

            return visible ? Visibility.Visible : Visibility.Collapsed;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Hidden and Collapsed both give false, as does any value that is not a Visibility.
            bool visible = value is Visibility && (Visibility)value == Visibility.Visible;

            if (parameter != null) visible = !visible;

            return visible;
        }
    }
}
