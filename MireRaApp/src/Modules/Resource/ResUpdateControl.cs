/*
 * Code-built prompt asking whether to download an updated courseware again or open the local copy.
 * It holds no logic of its own: its visibility and both buttons bind by name to ShowUpdateCtr,
 * YesCommand and NoCommand on whatever DataContext it inherits.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace MireRa.Modules.Resource
{
    /// <summary>
    /// Asks whether a courseware that changed on the server is downloaded again (YesCommand) or
    /// the local copy opened (NoCommand). Shown while the view-model's ShowUpdateCtr is true.
    /// </summary>
    public class ResUpdateControl : UserControl
    {
        public ResUpdateControl()
        {
            HorizontalAlignment = HorizontalAlignment.Center;
            VerticalAlignment = VerticalAlignment.Center;
            // BooleanToVisibilityConverter maps false to Collapsed, so the hidden prompt takes no
            // layout space.
            SetBinding(VisibilityProperty, new Binding("ShowUpdateCtr") { Converter = new BooleanToVisibilityConverter() });

            Button yes = new Button { Content = "重新下载", Width = 100, Margin = new Thickness(10) };
            // If the DataContext lacks these properties the binding fails and the button does
            // nothing; a bound command's CanExecute also drives whether the button is enabled.
            yes.SetBinding(Button.CommandProperty, new Binding("YesCommand"));
            Button no = new Button { Content = "打开本地", Width = 100, Margin = new Thickness(10) };
            no.SetBinding(Button.CommandProperty, new Binding("NoCommand"));

            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center };
            buttons.Children.Add(yes);
            buttons.Children.Add(no);
            StackPanel panel = new StackPanel { Margin = new Thickness(20) };
            panel.Children.Add(new TextBlock { Text = "课件已更新，是否重新下载？", FontSize = 16, HorizontalAlignment = HorizontalAlignment.Center });
            panel.Children.Add(buttons);
            Content = new Border { Background = Brushes.White, BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Child = panel };
        }
    }
}
