/*
 * Maps a DisplayMode to a Visibility for one-way bindings: DisplayMode.预览模式 shows the element, and
 * any other mode hides it.
 */
using MireRa.DrawingBoard.Core.Model;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace MireRa.DrawingBoard.BasicElements.PlateControls.Converters
{
  public class TypeToVisibilityConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // The unboxing cast throws if value is null or is not a DisplayMode.
      if (((DisplayMode) value) == DisplayMode.预览模式)
        return Visibility.Visible;
      return Visibility.Hidden;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
