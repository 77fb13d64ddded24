/*
 * One-way converter that reads the bound value as minutes and returns the matching TimeSpan;
 * converting back throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MireRa.Modules.Tools.Clock.Converters
{
	/// <summary>将 <see cref="Double"/> 转换为 <see cref="TimeSpan"/>。</summary>
	internal sealed class DoubleToTimeSpan : IValueConverter
	{
		#region IValueConverter 成员

		object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Example: 2.5 becomes 00:02:30; the value must be a boxed double.
			return TimeSpan.FromMinutes((double)value);
		}

		object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		#endregion
	}
}
