/*
 * Attached behaviour that collapses an element while its TextBlock.Text is null or empty and shows
 * it otherwise. Turning the flag on binds a private attached TextCore property one-way to the
 * element's own Text, so each Text change reaches OnTextCoreChanged. That callback sets Visibility
 * with SetCurrentValue, which leaves any existing Visibility binding in place. Turning the flag
 * off clears the binding and keeps the last Visibility.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace MireRa.Windows.Controls
{
    public static class TextBlockService
    {
        public static readonly DependencyProperty CollapsedWhenIsNullOrEmptyProperty =
            DependencyProperty.RegisterAttached(
                "CollapsedWhenIsNullOrEmpty",
                typeof(bool),
                typeof(TextBlockService),
                new PropertyMetadata(BooleanBoxes.FalseBox, OnCollapsedWhenIsNullOrEmptyChanged));

        public static bool GetCollapsedWhenIsNullOrEmpty(this DependencyObject obj)
        {
            return (bool)obj.GetValue(CollapsedWhenIsNullOrEmptyProperty);
        }

        public static void SetCollapsedWhenIsNullOrEmpty(this DependencyObject obj, bool value)
        {
            obj.SetValue(CollapsedWhenIsNullOrEmptyProperty, value);
        }

        private static void OnCollapsedWhenIsNullOrEmptyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                BindingOperations.SetBinding(
                    d,
                    TextCoreProperty,
                    new Binding
                    {
                        Path = new PropertyPath(TextBlock.TextProperty),
                        Mode = BindingMode.OneWay,
                        Source = d
                    });
            }
            else
            {
                BindingOperations.ClearBinding(d, TextCoreProperty);
            }
        }

        /// <summary>
        /// Mirrors Text only while the flag is on. Its null default differs from an empty Text, so
        /// binding to an empty text still raises a change and collapses the element.
        /// </summary>
        private static readonly DependencyProperty TextCoreProperty =
            DependencyProperty.RegisterAttached(
                "TextCore",
                typeof(string),
                typeof(TextBlockService),
                new PropertyMetadata(null, OnTextCoreChanged));

        private static void OnTextCoreChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.SetCurrentValue(
                UIElement.VisibilityProperty,
                string.IsNullOrEmpty((string)e.NewValue) ? Visibility.Collapsed : Visibility.Visible);
        }
    }
}
