// Small replacement for Extended.Wpf.Toolkit's BusyIndicator: a ContentControl that lays a translucent
// "busy" layer with BusyContent over its content while IsBusy is true. The program derives TBusyIndicator
// (Common.Controls and MireRaApp) from it and binds IsBusy two-way.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit
{
    public class BusyIndicator : ContentControl
    {
        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register(
            "IsBusy", typeof(bool), typeof(BusyIndicator),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty BusyContentProperty = DependencyProperty.Register(
            "BusyContent", typeof(object), typeof(BusyIndicator), new PropertyMetadata("Please wait..."));

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        public object BusyContent
        {
            get { return GetValue(BusyContentProperty); }
            set { SetValue(BusyContentProperty, value); }
        }

        public BusyIndicator()
        {
            var root = new FrameworkElementFactory(typeof(Grid));
            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            root.AppendChild(content);

            // Extended.Wpf.Toolkit's BusyIndicator waits for its DisplayAfter delay and shows a
            // progress bar next to BusyContent. This stub's layer has neither: it appears as soon
            // as IsBusy is true and holds only BusyContent.
            var layer = new FrameworkElementFactory(typeof(Border));
            layer.SetValue(Border.BackgroundProperty, new SolidColorBrush(Color.FromArgb(0x80, 0xFF, 0xFF, 0xFF)));
            layer.SetBinding(VisibilityProperty, new Binding("IsBusy")
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Converter = new BooleanToVisibilityConverter()
            });
            var busy = new FrameworkElementFactory(typeof(ContentPresenter));
            busy.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            busy.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
            busy.SetBinding(ContentPresenter.ContentProperty, new Binding("BusyContent") { RelativeSource = RelativeSource.TemplatedParent });
            layer.AppendChild(busy);
            root.AppendChild(layer);

            Template = new ControlTemplate(typeof(BusyIndicator)) { VisualTree = root };
        }
    }
}
