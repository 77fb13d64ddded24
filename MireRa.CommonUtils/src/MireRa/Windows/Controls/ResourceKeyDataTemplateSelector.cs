/*
 * Picks a data template by using the item itself as a resource key looked up from the container;
 * null items and keys not found give no template.
 */
using System.Windows;
using System.Windows.Controls;

namespace MireRa.Windows.Controls
{
    public sealed class ResourceKeyDataTemplateSelector : DataTemplateSelector
    {
        public ResourceKeyDataTemplateSelector()
        {
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            return item == null ? null : (DataTemplate)((FrameworkElement)container).TryFindResource(item);
        }
    }
}
