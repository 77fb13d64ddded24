/*
 * Ruler pins its Height to 149 and its RenderTransformOrigin to the top-left corner by overriding
 * framework metadata once, in the static constructor, so every instance ignores values set on it.
 */
using MireRa.Windows.Controls.Primitives;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace MireRa.Windows.Controls
{
    public sealed class Ruler : Matlab
    {
        /// <summary>
        /// Boxed once and reused as both the default value and the coerced value.
        /// </summary>
        private static readonly object fixedHeightBox = 149.0;
        private static readonly object fixedPointBox = new System.Windows.Point();
        static Ruler()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(Ruler), new FrameworkPropertyMetadata(typeof(Ruler)));
            // The coerce callback discards baseValue, so an origin set in XAML or a style still
            // resolves to (0,0).
            UIElement.RenderTransformOriginProperty.OverrideMetadata(typeof(Ruler), new PropertyMetadata(Ruler.fixedPointBox, null, (DependencyObject d, object baseValue) => fixedPointBox));
            // Coercion returns the same value for any input; for example, Height=200 becomes 149.
            FrameworkElement.HeightProperty.OverrideMetadata(typeof(Ruler), new FrameworkPropertyMetadata(fixedHeightBox, FrameworkPropertyMetadataOptions.AffectsMeasure, null, (DependencyObject d, object baseValue) => fixedHeightBox));
        }

        public Ruler()
        {

        }
    }
}
