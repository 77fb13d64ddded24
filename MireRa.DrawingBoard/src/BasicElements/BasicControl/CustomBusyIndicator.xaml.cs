/*
 * Busy indicator that exposes a background brush and a text as dependency properties, so XAML can
 * set, style or bind them, with gray and empty text as defaults.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MireRa.DrawingBoard.BasicElements.BasicControl
{
    public partial class CustomBusyIndicator : UserControl
    {
        public CustomBusyIndicator()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// The default gray brush is created once in the metadata, so every instance that leaves
        /// the value unset shares that brush object.
        /// </summary>
        public static readonly DependencyProperty LocalbackgroundProperty = DependencyProperty.Register("Localbackground", typeof(SolidColorBrush), typeof(CustomBusyIndicator), new PropertyMetadata(new SolidColorBrush(Colors.Gray)));
        public SolidColorBrush Localbackground
        {
            // Values resolve through the dependency property system; XAML and bindings set the
            // property without calling this wrapper, so logic added here would be skipped.
            get { return (SolidColorBrush)GetValue(LocalbackgroundProperty); }
            set { SetValue(LocalbackgroundProperty, value); }
        }

        /// <summary>
        /// An empty-string default means unset text reads as "" rather than null.
        /// </summary>
        public static readonly DependencyProperty TextContentProperty = DependencyProperty.Register("TextContent", typeof(string), typeof(CustomBusyIndicator), new PropertyMetadata(""));
        public string TextContent
        {
            get { return (string)GetValue(TextContentProperty); }
            set { SetValue(TextContentProperty, value); }
        }
    }
}
