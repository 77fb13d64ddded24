/*
 * A radio button with a second on/off flag: clicking it while already checked toggles the flag,
 * unchecking clears it, and every flag change sets hit testing to the flag's previous value.
 */
using System.Windows;
using System.Windows.Controls;


namespace MireRa.Controls
{
    // Provides a radio button with an additional IsConfirmed state
    public sealed class ConfirmedRadioButton : RadioButton
    {
        public static readonly DependencyProperty IsConfirmedProperty = DependencyProperty.Register("IsConfirmed", typeof(bool), typeof(ConfirmedRadioButton), new PropertyMetadata(false, OnIsConfirmedChanged));

        public bool IsConfirmed
        {
            get { return (bool)GetValue(IsConfirmedProperty); }
            set { SetValue(IsConfirmedProperty, value); }
        }

        protected override void OnClick()
        {
            // Read before base.OnClick, so the click that first checks the button leaves the flag
            // alone.
            if (IsChecked == true)
            {
                SetCurrentValue(IsConfirmedProperty, !IsConfirmed);
            }

            base.OnClick();
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);

            SetCurrentValue(IsConfirmedProperty, false);
        }

        private static void OnIsConfirmedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Example: false to true makes the button ignore the mouse; true to false makes it
            // clickable again.
            d.SetCurrentValue(IsHitTestVisibleProperty, e.OldValue);
        }
    }
}
