/*
 * Converts a bool into Visible or Collapsed for WPF bindings, and converts back into a bool.
 */
using MireRa.Windows.Data;
using System;
using System.Windows;
using System.Windows.Data;

namespace MireRa.DrawingBoard.BasicElements.FileControls
{
    public class BoolToVisibilityConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null input collapses the element. Any other value must be a bool for the casts to
            // succeed.
            if (((bool?)value) == null)
                return Visibility.Collapsed;
            if ((bool)value)
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only Visible maps back to true; Hidden and Collapsed both give false.
            return (Visibility)value == Visibility.Visible ? true : false;
        }
    }



}
