/*
 * Detaches an element from its logical parent by choosing the removal call that fits the parent's
 * kind. It also computes an element's center in its own coordinates from its rendered size.
 */
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace System.Windows
{
    /// <summary>对 System.Windows.FrameworkElement 的扩展方法。</summary>
    public static class FrameworkElementExtensions
    {
        /// <summary>从父控件中移除当前模板具体化的控件。</summary>
        /// <param name="element">指定的模板具体化的 <see cref="FrameworkElement"/>。</param>
        public static void Remove(this FrameworkElement element)
        {
            DependencyObject parent = element.Parent;
            if (parent == null)
            {
                return;
            }
            // 从的对应的控件中移除控件本身
            if (parent is Panel panel)
            {
                // Only the first parent type that matches, in the order written, does anything. A
                // parent of any other kind, with no Adorner as visual parent, leaves the element
                // where it is.
                panel.Children.Remove(element);
            }
            else if (parent is InkCanvas inkCanvas)
            {
                inkCanvas.Children.Remove(element);
            }
            else if (parent is Decorator decorator)
            {
                // A Decorator holds a single child, so clearing Child removes the element. Parent
                // already names this decorator.
                decorator.Child = null;
            }
            else if (parent is ItemsControl itemsControl)
            {
                itemsControl.Items.Remove(element);
            }
            else if (parent is ContentControl contentControl)
            {
                // Content is cleared only when it is this very element, so any other content stays
                // in place.
                if (contentControl.Content == element)
                    contentControl.Content = null;
            }
            else if (parent is ContentPresenter contentPresenter)
            {
                if (contentPresenter.Content == element)
                    contentPresenter.Content = null;
            }
            else if (parent is Page page)
            {
                if (page.Content == element)
                    page.Content = null;
            }
            else if (VisualTreeHelper.GetParent(element) is Adorner adorner)
            {
                // When the visual parent is an Adorner, the whole adorner is removed from its
                // layer. If no layer is found, nothing happens.
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(element);
                if (layer != null)
                    layer.Remove(adorner);
            }
        }

        public static Point GetCenterPoint(this FrameworkElement element)
        {
            // Half of ActualWidth and ActualHeight, measured from the element's own top-left: a
            // 200 by 100 element gives (100, 50). Before layout both sizes are 0, so the result is
            // (0, 0).
            return new Point(element.ActualWidth / 2, element.ActualHeight / 2);
        }
    }
}
