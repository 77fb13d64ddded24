/*
 * Maps a bool binding source to an opacity value: true gives 0.01, barely visible yet not zero,
 * and false gives 0.0. The value must be a boxed bool, since null or any other type makes the cast
 * throw.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MireRa.DrawingBoard.Model.Converter
{
    /// <summary>
    /// 设置指针背景色透明
    /// </summary>
    public class BoolToOpacityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((bool)value)
            {
                return 0.01;
            }

            return 0.0;
        }

        /// <summary>
        /// Converting back always throws, so this converter only works in one-way bindings.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
