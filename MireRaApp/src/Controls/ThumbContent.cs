/*
 * Thumb subclass with a Content dependency property that is marked as the XAML content property,
 * so nested elements fill it. Its default style key is set to its own type so that style supplies
 * the template; DragWindow uses it as its mainBorder part.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace MireRa.Controls
{
    [System.Windows.Markup.ContentProperty("Content")]
    [System.ComponentModel.DefaultProperty("Content")]
    public sealed class ThumbContent : Thumb
    {
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(object), typeof(ThumbContent), null);

        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        static ThumbContent()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ThumbContent),
                new FrameworkPropertyMetadata(typeof(ThumbContent)));
        }
        public ThumbContent()
        {

        }
    }
}
