/*
 * Picks a student item template by the item's position in its owning ItemsControl: large for the
 * second item, middle for the first and third, and NullTemplate for the rest.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace MireRa.Modules.Tools
{
    public class StudentItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate SmallTemplate { get; set; }

        public DataTemplate MiddleTemplate { get; set; }

        public DataTemplate LargeTemplate { get; set; }

        public DataTemplate NullTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // With five items the templates come out middle, large, middle, null, null. A
            // duplicate item takes the template of its first occurrence, because IndexOf returns
            // the first match.
            int i = ItemsControl.ItemsControlFromItemContainer(container).Items.IndexOf(item);

            switch (i)
            {
                case 0:
                case 2:
                    return MiddleTemplate;

                case 1:
                    return LargeTemplate;

                default:
                    return NullTemplate;
            }
        }
    }
}
