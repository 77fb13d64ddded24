/*
 * Holds the WPF value converters and the brush selector used by a chart legend. ColourConverter
 * and LegendConverter both receive an element whose Tag holds a data item. Each walks up to the
 * enclosing ListBoxItem, its ItemsControl and the Legend. ColourConverter then asks the legend's
 * ColorSelector for a brush by item index, and LegendConverter reads the item property named by
 * the legend. IndexedColourSelector picks brushes by index, and every ConvertBack throws, so these
 * bindings only work one way.
 */
using System;
using System.Windows.Media;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows;
using System.ComponentModel;

namespace MireRa.Modules.ClassroomStatistics
{
    [ValueConversion(typeof(object), typeof(Brush))]
    public class ColourConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a FrameworkElement, since the cast throws otherwise, and its Tag
            // is treated as the plotted data item.
            FrameworkElement element = (FrameworkElement)value;
            object item = element.Tag;
            ItemsControl items = ItemsControl.ItemsControlFromItemContainer(Helpers.FindElementOfTypeUp(element, typeof(ListBoxItem)));
            Legend legend = Helpers.FindElementOfTypeUp(items, typeof(Legend)) as Legend;
            // The index is the item's position in the default collection view of the
            // ItemsControl's DataContext, so it follows that view's current sort order.
            int index = ((CollectionView)System.Windows.Data.CollectionViewSource.GetDefaultView(items.DataContext)).IndexOf(item);

            if (legend.ColorSelector != null)
            {
                return legend.ColorSelector.SelectBrush(item, index);
            }

            // If the legend has no selector, every entry falls back to black.
            return Brushes.Black;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    //扩展：创建格式化转换器类
    [ValueConversion(typeof(object), typeof(String))]
    public class FormattingConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // 获取字符串格式化的模式，可以来源ConverterParameter自定义
            string formatString = parameter as string;
            // For example, a parameter of "{0:F1}" with the value 3.14159 gives "3.1", formatted
            // with the binding's culture.
            if (formatString != null)
            {
                // 如果指定了参数，则按照参数作为模式来格式化 
                // 如果未指定，则直接返回 value 原始字符串
                return string.Format(culture, formatString, value);
            }
            return value.ToString();

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    public class IndexedColourSelector : DependencyObject, IColorSelector
    {
        /// <summary>
        /// The Brushes property below reads and writes this dependency property, whose default is
        /// null.
        /// </summary>
        public static readonly DependencyProperty BrushesProperty =
            DependencyProperty.Register("BrushesProperty", typeof(Brush[]), typeof(IndexedColourSelector), new UIPropertyMetadata(null));
        //实现接口
        public Brush[] Brushes
        {
            get { return (Brush[])GetValue(BrushesProperty); }
            set { SetValue(BrushesProperty, value); }
        }

        public Brush SelectBrush(object item, int index)
        {
            // A null or empty brush array gives black instead of indexing into nothing.
            if (Brushes == null || Brushes.Length == 0)
            {
                return System.Windows.Media.Brushes.Black;
            }

            // The index wraps around the array: with 3 brushes, index 4 selects Brushes[1].
            return Brushes[index % Brushes.Length];

        }
    }
    //扩展结束
    class VCExtension : MireRa.Windows.Data.ValueConverterExtension
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The base Convert is abstract, so the value passes through unchanged.
            return value;
        }
    }
    [ValueConversion(typeof(object), typeof(string))]
    public class LegendConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            TextBlock textBlock = (TextBlock)value;
            object item = textBlock.Tag;

            ItemsControl items = ItemsControl.ItemsControlFromItemContainer(Helpers.FindElementOfTypeUp(textBlock, typeof(ListBoxItem)));
            Legend legend = Helpers.FindElementOfTypeUp(items, typeof(Legend)) as Legend;

            // The property is looked up by name through TypeDescriptor. For example, if
            // PlottedProperty is "Name", the legend text is the item's Name value.
            return TypeDescriptor.GetProperties(item)[legend.PlottedProperty].GetValue(item);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
