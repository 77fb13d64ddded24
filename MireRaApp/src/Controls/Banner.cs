/*
 * Declares a sealed headered content control whose only behavior is to look up its default style
 * by its own type.
 */
using System.Windows;
using System.Windows.Controls;

using System.Windows.Media.Animation;

namespace MireRa.Controls
{
    internal sealed class Banner : HeaderedContentControl
    {

        static Banner()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(Banner), new FrameworkPropertyMetadata(typeof(Banner)));
        }
    }
}
