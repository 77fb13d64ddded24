/*
 * A hold-to-erase slider control. While the user drags, a coloured bar grows with the slider
 * value, and reaching 100 raises OnNotifyClearStrokes. Releasing the mouse at 100 also raises
 * OnNotifyResetStrokes. Every release then snaps the slider back to 0.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using System.Windows.Ink;
using System.Windows.Input;

namespace MireRa.Modules.Tools
{
    /// <summary>
    /// Interaction logic for ZoomEraserControl.xaml
    /// </summary>
    public partial class ZoomEraserControl : UserControl
    {
        public ZoomEraserControl()
        {
            this.InitializeComponent();
            // The handlers are attached only at runtime, so the designer never runs this logic.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                this.Loaded += EraserControl_Loaded;
                this.slider.ValueChanged += Slider_ValueChanged;
                this.slider.PreviewMouseLeftButtonUp += Slider_MouseLeftButtonUp;
            }
        }

        public event Action OnNotifyClearStrokes;

        public event Action OnNotifyResetStrokes;

        private void EraserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The fill width is the track width scaled by Value/100: with grdSlide 200 wide and
            // Value 50, grdColor becomes 100 wide.
            this.grdColor.Width = this.grdSlide.Width * this.slider.Value / 100;

            // The test is exact equality, so clearing fires only when the slider lands on 100
            // itself.
            if (this.slider.Value == 100)
            {
                if (this.OnNotifyClearStrokes != null)
                {
                    this.OnNotifyClearStrokes();
                }
            }
        }

        private void Slider_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.slider.Value == 100)
            {
                 if (this.OnNotifyResetStrokes != null)
                {
                    this.OnNotifyResetStrokes();
                }
            }

            // Resetting raises ValueChanged again, which shrinks the fill to zero width without a
            // clear, since 0 is not 100.
            this.slider.Value = 0;
        }
    }
}
