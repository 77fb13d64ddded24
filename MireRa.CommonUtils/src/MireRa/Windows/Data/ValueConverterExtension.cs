using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace MireRa.Windows.Data
{
    /// <summary>
    /// A converter usable straight from XAML as a markup extension: it returns itself as the value.
    /// </summary>
    public abstract class ValueConverterExtension : MarkupExtension, IValueConverter
    {
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }

    /// <summary>
    /// Multi-value form of ValueConverterExtension.
    /// </summary>
    public abstract class MultiValueConverterExtension : MarkupExtension, IMultiValueConverter
    {
        public abstract object Convert(object[] values, Type targetType, object parameter, CultureInfo culture);

        public virtual object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }

    /// <summary>
    /// How a group of commands answers CanExecute: all of them, any of them, or the first one.
    /// </summary>
    public enum CanExecuteMode
    {
        All,
        Any,
        First
    }
}
