/*
 * Two WPF value converters meant for one-way bindings; ConvertBack throws NotSupportedException in
 * both.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace MireRa.Modules.InterVote
{
    public class NumToVisiblityConvert2 : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                if (System.Convert.ToDouble(value) == 300)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class StuNumToHeightConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns the input as a double with its magnitude unchanged, e.g. 12 becomes 12.0;
            // null converts to 0.
            return System.Convert.ToDouble(value) * 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
