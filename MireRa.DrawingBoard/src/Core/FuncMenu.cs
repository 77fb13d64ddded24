/*
 * Hosts one child element in an adorner layer instead of in its own layout. A change to Child
 * reaches the instance OnChildChanged, which removes the old child's adorner and logical link,
 * then wraps the new child in a DesignerItemAdorner on the layer of the nearest
 * DesignerItemAdornerDecorator ancestor. Before the element is loaded that ancestor cannot be
 * found, so the work waits for the Loaded event.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.ComponentModel ;
using System.Windows.Markup;

namespace MireRa.DrawingBoard.Core
{
    /// <summary>
    /// Declares a <see cref="FrameworkElement"/> that has the ability to support one adorner.
    /// </summary>
    [ContentProperty("Child")]
    [DefaultProperty("Child")]
    public sealed class FuncMenu : FrameworkElement
    {
        /// <summary>
        /// Used by XAML markup, where the ContentProperty attribute routes a nested element into
        /// Child.
        /// </summary>
        public FuncMenu()
        {
        }

        public FuncMenu(UIElement child)
        {
            // Goes through the property callback, which defers attaching until Loaded because the
            // element is new.
            Child = child;
        }

        private void OnChildChanged(UIElement oldValue, UIElement newValue)
        {
            var adornerLayer = GetAdornerLayer(this);
            // Without a decorator ancestor nothing happens, not even the logical child changes.
            if (adornerLayer == null) return;

            if (oldValue != null)
            {
                RemoveAdorner(adornerLayer, oldValue);
                RemoveLogicalChild(oldValue);
            }

            if (newValue != null)
            {
                AddAdorner(adornerLayer, newValue);
                AddLogicalChild(newValue);
            }
        }

        private void AddAdorner(AdornerLayer adornerLayer, UIElement newValue)
        {
            adornerLayer.Add(new DesignerItemAdorner(this, newValue));
        }

        private void RemoveAdorner(AdornerLayer adornerLayer, UIElement oldValue)
        {
            // The adorner is located from the old child itself via FindParent; if none is found,
            // the layer is left unchanged.
            var designerItemAdorner = oldValue.FindParent<DesignerItemAdorner>();
            if (designerItemAdorner == null) return;
            adornerLayer.Remove(designerItemAdorner);
        }

        public static AdornerLayer GetAdornerLayer(DependencyObject reference)
        {
            // The search starts at the parent, so the reference itself is never checked; reaching
            // the root returns null.
            var parent = VisualTreeHelper.GetParent(reference);
            while (parent != null)
            {
                if (parent is DesignerItemAdornerDecorator)
                {
                    return ((DesignerItemAdornerDecorator)parent).AdornerLayer;
                }
                parent = VisualTreeHelper.GetParent(parent);
            }
            return null;
        }

        private static void FuncMenu_Loaded(object sender, RoutedEventArgs e)
        {
            var fm = sender as FuncMenu;

            if (fm == null) return;
            var child = fm.Child;

            // Reads the current Child rather than the value that caused the deferral, and skips a
            // child that already has a visual parent so it is not attached a second time.
            if (child == null || VisualTreeHelper.GetParent(child) != null) return;
            fm.OnChildChanged(null, child);
        }

        private static void OnChildChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var designer = (FuncMenu)d;
            //The Visual Tree might not be fully loaded yet.
            if (designer.IsLoaded)
            {
                ((FuncMenu)d).OnChildChanged((UIElement)e.OldValue, (UIElement)e.NewValue);
            }
            else
            {
                designer.Loaded += FuncMenu_Loaded;
            }
        }

        public static readonly DependencyProperty ChildProperty = DependencyProperty.Register("Child", typeof(UIElement),
                                                                                              typeof(FuncMenu),
                                                                                              new PropertyMetadata(null,
                                                                                               OnChildChanged));

        public UIElement Child
        {
            get { return (UIElement)GetValue(ChildProperty); }
            set { SetValue(ChildProperty, value); }
        }
    }
}
