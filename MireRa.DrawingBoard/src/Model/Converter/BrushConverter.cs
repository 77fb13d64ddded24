/*
 * Converts a Color into a new SolidColorBrush on each Convert call, and reads the Color back out
 * of a SolidColorBrush. Any other brush type, or a value that is not a Color, makes the cast
 * throw.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace MireRa.DrawingBoard.Model.Converter
{
    /// <summary>
    /// 笔刷转换
    /// </summary>
    public class BrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return new SolidColorBrush((Color)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((SolidColorBrush)value).Color;
        }
    }
}
