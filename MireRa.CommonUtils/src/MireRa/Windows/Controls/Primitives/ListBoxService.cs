/*
 * Adds attached ListBox behaviours. Setting IsEnabledMouseDragSelection to false hooks a MouseMove
 * handler that drops the list box's mouse capture. Changing IsSelectedAll selects or clears every
 * item, and turning IsEnabledSelectAll on hooks SelectionChanged so that IsSelectedAll follows the
 * user's selection. The private CanUnselectAll flag is shared by the IsSelectedAll callback and
 * that handler. It records whether full selection is already in effect, so setting IsSelectedAll
 * to false clears the items only when everything was selected, not when the user deselects a
 * single item.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using MireRa.Windows.Controls;


namespace MireRa.Windows.Controls.Primitives
{
    public static class ListBoxService
    {
        public static readonly DependencyProperty IsEnabledMouseDragSelectionProperty = DependencyProperty.RegisterAttached("IsEnabledMouseDragSelection", typeof(bool), typeof(ListBoxService),
            new PropertyMetadata(true, OnIsEnabledMouseDragSelectionChanged));

        public static bool GetIsEnabledMouseDragSelection(this ListBox obj) => (bool)obj.GetValue(IsEnabledMouseDragSelectionProperty);

        public static void SetIsEnabledMouseDragSelection(this ListBox obj, bool value) => obj.SetValue(IsEnabledMouseDragSelectionProperty, value);

        public static readonly DependencyProperty IsEnabledSelectAllProperty = DependencyProperty.RegisterAttached("IsEnabledSelectAll", typeof(bool), typeof(ListBoxService),
            new PropertyMetadata(false, OnIsEnabledSelectAllChanged));

        public static bool GetIsEnabledSelectAll(this ListBox obj) => (bool)obj.GetValue(IsEnabledSelectAllProperty);

        public static void SetIsEnabledSelectAll(this ListBox obj, bool value) => obj.SetValue(IsEnabledSelectAllProperty, value);


        public static readonly DependencyProperty IsSelectedAllProperty = DependencyProperty.RegisterAttached("IsSelectedAll", typeof(bool), typeof(ListBoxService),
            new PropertyMetadata(false, OnIsSelectedAllChanged));

        public static bool GetIsSelectedAll(this ListBox obj) => (bool)obj.GetValue(IsSelectedAllProperty);

        public static void SetIsSelectedAll(this ListBox obj, bool value) => obj.SetValue(IsSelectedAllProperty, value);

        private static readonly DependencyProperty CanUnselectAllProperty = DependencyProperty.RegisterAttached("CanUnselectAll", typeof(bool), typeof(ListBoxService),
            new PropertyMetadata(false));

        private static bool GetCanUnselectAll(this ListBox obj) => (bool)obj.GetValue(CanUnselectAllProperty);

        private static void SetCanUnselectAll(this ListBox obj, bool value) => obj.SetValue(CanUnselectAllProperty, value);


        /// <summary>
        /// The default is true and the callback runs only on a change, so the handler is hooked
        /// only after the property is set to false, and it is removed when the property goes back
        /// to true.
        /// </summary>
        private static void OnIsEnabledMouseDragSelectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ListBox listBox)
                if ((bool)e.NewValue)
                    listBox.MouseMove -= ListBox_MouseMove;
                else listBox.MouseMove += ListBox_MouseMove;
        }

        private static void OnIsEnabledSelectAllChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ListBox listBox)
                if ((bool)e.NewValue)
                    listBox.SelectionChanged += ListBox_SelectionChanged;
                else
                {
                    listBox.SelectionChanged -= ListBox_SelectionChanged;
                    // The flag is cleared before IsSelectedAll so that its callback skips
                    // UnselectAll; turning tracking off therefore keeps the current selection.
                    SetCanUnselectAll(listBox, false);
                    SetIsSelectedAll(listBox, false);
                }
        }

        /// <summary>
        /// Example: a bound checkbox sets true while the flag is false, so every item is selected
        /// and the flag is set; setting false afterwards clears them. If the user has already
        /// selected every item by hand, the flag is already true and nothing is reselected.
        /// </summary>
        private static void OnIsSelectedAllChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ListBox listBox)
            {
                bool canUnselectAll = GetCanUnselectAll(listBox);

                if ((bool)e.NewValue)
                {
                    if (!canUnselectAll)
                    {
                        listBox.SelectAll();
                        SetCanUnselectAll(listBox, true);
                    }
                }
                else if (canUnselectAll)
                {
                    listBox.UnselectAll();
                    SetCanUnselectAll(listBox, false);
                }
            }
        }

        private static void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ListBox listBox)
            {
                // An empty list counts as fully selected, since 0 equals 0. Example: with 3 items
                // all selected, deselecting one removes 1 item. That clears the flag, and
                // IsSelectedAll then turns false without clearing the other two.
                bool isAllSelected = listBox.SelectedItems.Count == listBox.Items.Count;

                // A change that completes (one item added) or breaks (any items removed) full selection
                // updates the guard first, so the callback does not unselect everything when items are deselected.
                if (isAllSelected && e.AddedItems.Count == 1) SetCanUnselectAll(listBox, true);
                else if (!isAllSelected && e.RemovedItems.Count > 0) SetCanUnselectAll(listBox, false);

                // SetCurrentValue leaves any binding on IsSelectedAll in place.
                listBox.SetCurrentValue(IsSelectedAllProperty, isAllSelected);
            }
        }

        /// <summary>
        /// Capture is released only when this ListBox holds it, which ends its drag on the next
        /// move.
        /// </summary>
        private static void ListBox_MouseMove(object sender, MouseEventArgs e)
        {
            if (Mouse.Captured == sender)
                Mouse.Capture(null, CaptureMode.Element);
        }
    }
}
