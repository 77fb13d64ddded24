/*
 * Adds an attached Filter property to an ItemsControl. Its coerce callback copies each incoming
 * predicate onto Items.Filter, so a filter can be set or bound in XAML.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace MireRa.Windows.Controls.Primitives
{
    public static class ItemsControlService
    {
        public static readonly DependencyProperty FilterProperty = DependencyProperty.RegisterAttached("Filter", typeof(Predicate<object>), typeof(ItemsControlService),
            new PropertyMetadata(null, null, OnFilterCoerceValue));

        public static Predicate<object> GetFilter(this ItemsControl obj) => (Predicate<object>)obj.GetValue(FilterProperty);

        public static void SetFilter(this ItemsControl obj, Predicate<object> value) => obj.SetValue(FilterProperty, value);

        /// <summary>
        /// The assignment expression returns the predicate itself, so the stored value equals the
        /// applied filter; a null value turns filtering off.
        /// </summary>
        private static object OnFilterCoerceValue(DependencyObject d, object baseValue) => ((ItemsControl)d).Items.Filter = (Predicate<object>)baseValue;
    }
}
