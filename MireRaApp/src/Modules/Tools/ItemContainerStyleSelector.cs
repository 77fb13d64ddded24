/*
 * Style selectors for item containers. One always returns its default style; the other gives the
 * item at index 2 the middle style and every other item the default.
 */
using System.Windows;
using System.Windows.Controls;

namespace MireRa.Modules.Tools
{
    public class ItemContainerStyleSelector : StyleSelector
    {
        public Style FirstStyle { get; set; }
        public Style MiddleStyle { get; set; }
        public Style LastStyle { get; set; }
        public Style DefaultStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            // Every item gets DefaultStyle whatever its position; First, Middle and Last are never
            // returned.
            return DefaultStyle;
        }
    }

    public class TimeItemContainerStyleSelector : StyleSelector
    {
        public Style DefaultStyle { get; set; }

        public Style MiddleStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            // IndexOf returns the first match, so a later duplicate of the item at index 2 also
            // gets MiddleStyle. An item that is not found gives -1 and falls back to DefaultStyle.
            int i = ItemsControl.ItemsControlFromItemContainer(container).Items.IndexOf(item);

            if (i == 2)
                return MiddleStyle;

            return DefaultStyle;
        }
    }
}
