/*
 * Converts a boolean binding value to the number 1 or 0 for one-way WPF bindings; converting back
 * throws.
 */
using System;
using System.Windows.Data;

namespace MireRa.DrawingBoard.BasicElements.Shapes.Converter
{
    public class Bool2DoubleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value is unboxed straight to bool, so any other input type throws; the result is
            // a boxed int, 1 for true and 0 for false.
            return (bool)value ? 1 : 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
