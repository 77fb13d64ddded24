/*
 * Provides inherited attached properties, so elements under a SizePicker can reach it (Host), a
 * Sidebar and an extra object. Whenever Host or Sidebar changes on an element, the Sidebar on that
 * element gets the Host as its DataContext, so the two can be set in either order. Because both
 * properties inherit, the callbacks can run on each element that picks up a new value, and each
 * run writes the same DataContext.
 */
using System.Windows;

using MireRa.Windows.Controls.Primitives;


namespace MireRa.Windows.Controls
{
    public static class SizePickerService
    {
        public static readonly DependencyProperty HostProperty = DependencyProperty.RegisterAttached("Host", typeof(SizePicker), typeof(SizePickerService),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits, OnHostChanged));

        public static SizePicker GetHost(this DependencyObject obj) => (SizePicker)obj.GetValue(HostProperty);

        public static void SetHost(this DependencyObject obj, SizePicker value) => obj.SetValue(HostProperty, value);


        public static readonly DependencyProperty SidebarProperty = DependencyProperty.RegisterAttached("Sidebar", typeof(Sidebar), typeof(SizePickerService),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits, OnSidebarChanged));

        public static Sidebar GetSidebar(this DependencyObject obj) => (Sidebar)obj.GetValue(SidebarProperty);

        public static void SetSidebar(this DependencyObject obj, Sidebar value) => obj.SetValue(SidebarProperty, value);


        /// <summary>
        /// Carries any object down the tree; it has no change callback.
        /// </summary>
        public static readonly DependencyProperty ExtraProperty = DependencyProperty.RegisterAttached("Extra", typeof(object), typeof(SizePickerService),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public static object GetExtra(this DependencyObject obj) => obj.GetValue(ExtraProperty);

        public static void SetExtra(this DependencyObject obj, object value) => obj.SetValue(ExtraProperty, value);


        /// <summary>
        /// Reads the Sidebar set on or inherited by the same element. If there is none, the Host is
        /// applied later, when a Sidebar is set.
        /// </summary>
        private static void OnHostChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Sidebar sidebar = d.GetSidebar();
            if (sidebar != null) sidebar.SetValue(FrameworkElement.DataContextProperty, e.NewValue);
        }

        /// <summary>
        /// Clearing the Sidebar to null leaves the previous Sidebar's DataContext as it was.
        /// </summary>
        private static void OnSidebarChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Sidebar sidebar = e.NewValue as Sidebar;
            if (sidebar != null) sidebar.SetValue(FrameworkElement.DataContextProperty, d.GetValue(HostProperty));
        }
    }
}
