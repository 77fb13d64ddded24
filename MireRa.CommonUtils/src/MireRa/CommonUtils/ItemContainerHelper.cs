/*
 * Adds attached properties to the containers of an ItemsControl. When CheckPosition becomes true
 * on a container, the handler finds the owning ItemsControl and the container's index, then sets
 * the read-only IsFirstItem and IsLastItem flags. The flags are computed only on that change to
 * true. Later changes to the items don't update them, and setting CheckPosition to false leaves
 * them unchanged.
 */
using System.Windows;
using System.Windows.Controls;

namespace MireRa.CommonUtils
{
    /// <summary>
    /// 给<see cref="ItemContainer"/>提供的扩展属性。
    /// </summary>
    public class ItemContainerHelper
    {
        /// <summary>
        /// Defaults to false, so the handler first computes the flags when a style or setter sets
        /// this to true.
        /// </summary>
        public static readonly DependencyProperty CheckPositionProperty =
            DependencyProperty.RegisterAttached("CheckPosition", typeof(bool), typeof(ItemContainerHelper), new PropertyMetadata(false, OnCheckPositionChanged));

        public static bool GetCheckPosition(DependencyObject obj)
        {
            return (bool)obj.GetValue(CheckPositionProperty);
        }

        public static void SetCheckPosition(DependencyObject obj, bool value)
        {
            obj.SetValue(CheckPositionProperty, value);
        }

        private static void OnCheckPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                ItemsControl itemsControl = ItemsControl.ItemsControlFromItemContainer(d);
                // Example: with 3 items, index 0 gives IsFirstItem true; index 2 equals Count − 1,
                // which gives IsLastItem true.
                int index = itemsControl.ItemContainerGenerator.IndexFromContainer(d);

                d.SetValue(IsFirstItemPropertyKey, index == 0);
                d.SetValue(IsLastItemPropertyKey, index == itemsControl.Items.Count - 1);
            }
        }

        /// <summary>
        /// The key is private, so only this class's members can write IsFirstItem. Bindings read it
        /// through the public IsFirstItemProperty.
        /// </summary>
        private static readonly DependencyPropertyKey IsFirstItemPropertyKey =
            DependencyProperty.RegisterAttachedReadOnly("IsFirstItem", typeof(bool), typeof(ItemContainerHelper), new PropertyMetadata(false));

        public static readonly DependencyProperty IsFirstItemProperty = IsFirstItemPropertyKey.DependencyProperty;

        public static bool GetIsFirstItem(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsFirstItemProperty);
        }

        /// <summary>
        /// Writes through the private key, because a read-only attached property can't be set
        /// through its public DependencyProperty.
        /// </summary>
        public static void SetIsFirstItem(DependencyObject obj, bool value)
        {
            obj.SetValue(IsFirstItemPropertyKey, value);
        }

        private static readonly DependencyPropertyKey IsLastItemPropertyKey =
            DependencyProperty.RegisterAttachedReadOnly("IsLastItem", typeof(bool), typeof(ItemContainerHelper), new PropertyMetadata(false));

        public static readonly DependencyProperty IsLastItemProperty = IsLastItemPropertyKey.DependencyProperty;

        public static bool GetIsLastItem(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsLastItemProperty);
        }

        /// <summary>
        /// Like SetIsFirstItem, this writes through the private key. The value is overwritten the
        /// next time CheckPosition changes to true.
        /// </summary>
        public static void SetIsLastItem(DependencyObject obj, bool value)
        {
            obj.SetValue(IsLastItemPropertyKey, value);
        }
    }
}
