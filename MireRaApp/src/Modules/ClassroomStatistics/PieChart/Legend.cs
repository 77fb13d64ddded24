using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MireRa.Modules.ClassroomStatistics
{
    /// <summary>
    /// Picks the brush of a chart item by its position.
    /// </summary>
    public interface IColorSelector
    {
        Brush SelectBrush(object item, int index);
    }

    /// <summary>
    /// Legend of a chart: its template lists the items of its DataContext. ColourConverter colours
    /// each entry with ColorSelector; LegendConverter shows the item property PlottedProperty names.
    /// </summary>
    public class Legend : Control
    {
        public static readonly DependencyProperty ColorSelectorProperty =
            DependencyProperty.Register("ColorSelector", typeof(IColorSelector), typeof(Legend), new PropertyMetadata(null));

        public static readonly DependencyProperty PlottedPropertyProperty =
            DependencyProperty.Register("PlottedProperty", typeof(string), typeof(Legend), new PropertyMetadata(null));

        public IColorSelector ColorSelector
        {
            get { return (IColorSelector)GetValue(ColorSelectorProperty); }
            set { SetValue(ColorSelectorProperty, value); }
        }

        public string PlottedProperty
        {
            get { return (string)GetValue(PlottedPropertyProperty); }
            set { SetValue(PlottedPropertyProperty, value); }
        }
    }

    /// <summary>
    /// Visual tree lookups of the chart converters.
    /// </summary>
    public static class Helpers
    {
        /// <summary>
        /// The nearest visual ancestor of <paramref name="element"/> (or the element itself) of
        /// the given type, or null.
        /// </summary>
        public static DependencyObject FindElementOfTypeUp(DependencyObject element, Type type)
        {
            while (element != null)
            {
                if (type.IsInstanceOfType(element))
                {
                    return element;
                }
                element = VisualTreeHelper.GetParent(element);
            }
            return null;
        }
    }
}
