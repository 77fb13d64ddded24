/*
 * Adds a confirm-on-second-click step to a radio button: clicking it while already checked toggles
 * IsConfirmed, and the change callback turns mouse hit testing off while confirmed, so it stays
 * off until the button is unchecked.
 */
using System.Windows;
using System.Windows.Controls;

namespace MireRa.WithInnerBoard.Controls
{
    public sealed class ConfirmedRadioButton : RadioButton
    {
        public bool IsConfirmed
        {
            get { return (bool)GetValue(IsConfirmedProperty); }
            set { SetValue(IsConfirmedProperty, value); }
        }

        public static readonly DependencyProperty IsConfirmedProperty =
            DependencyProperty.Register("IsConfirmed", typeof(bool),
            typeof(ConfirmedRadioButton),
            new PropertyMetadata(false, OnIsConfirmedChanged));

        public ConfirmedRadioButton()
        {

        }

        protected override void OnClick()
        {
            if (IsChecked == true)
            {
                // Only a click on an already checked button toggles; the first click in a group
                // just checks it.
                this.SetCurrentValue(IsConfirmedProperty, !IsConfirmed);
            }
            base.OnClick();
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            // Losing the selection clears confirmation, which restores hit testing through the
            // callback.
            this.SetCurrentValue(IsConfirmedProperty, false);
        }

        private static void OnIsConfirmedChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // IsHitTestVisible takes the old value, the inverse of the new: false to true makes
            // the button ignore mouse input, true to false restores it.
            d.SetCurrentValue(IsHitTestVisibleProperty, e.OldValue);
        }
    }
}
