/*
 * Chooses a WPF template for barrage record rows. BarrageStarter items get the resource keyed
 * "DateTimeTemplate", and any other item, including null, gets "ContentTemplate". Both are found
 * through the container's resource lookup. Returns null when the container is not a
 * FrameworkElement, or when the resource is missing or is not a DataTemplate.
 */
using System.Windows;
using System.Windows.Controls;

namespace MireRa.Modules.Barrage
{
    public class BarrageRecordTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            if (element != null && item != null && item is BarrageStarter)
            {
                object template = element.TryFindResource("DateTimeTemplate");
                // A starter whose template is not found yields null rather than falling back to
                // ContentTemplate.
                if (template != null)
                {
                    return template as DataTemplate;
                }
            }
            else if (element != null)
            {
                object template = element.TryFindResource("ContentTemplate");
                if (template != null)
                {
                    return template as DataTemplate;
                }
            }

            return null;
        }
    }
}
