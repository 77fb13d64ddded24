using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MireRa.CommonUtils.PopWindow
{
    /// <summary>
    /// What a confirmation box asks. OK (Ok) only informs and has a single button; the others
    /// ask the user to confirm or cancel.
    /// </summary>
    public enum ConfirmMessageType
    {
        OK,
        Ok = OK,
        YESORNO,
        Warning,
        Error,
        StateA,
        ReciveWork,
        DeleteTeachingRecordTask,
        ChineseAndEnglish
    }

    /// <summary>
    /// Modal message box of the program. ShowDialog returns true when the user confirms, false
    /// when the user cancels or closes it.
    /// </summary>
    public class ConfirmPopWindow : Window
    {
        public ConfirmPopWindow(ConfirmMessageType messageType, string message, string closeText)
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            Topmost = true;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Background = Brushes.White;
            BorderBrush = new SolidColorBrush(Color.FromRgb(0x3C, 0x8D, 0xBC));
            BorderThickness = new Thickness(1);

            Button close = new Button { Content = "×", ToolTip = closeText, Width = 30, Height = 30, HorizontalAlignment = HorizontalAlignment.Right };
            close.Click += (s, e) => DialogResult = false;

            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 20, 0, 20) };
            Button ok = new Button { Content = "确  定", Width = 100, Height = 34, Margin = new Thickness(10, 0, 10, 0), IsDefault = true };
            ok.Click += (s, e) => DialogResult = true;
            buttons.Children.Add(ok);
            if (messageType != ConfirmMessageType.OK)
            {
                Button cancel = new Button { Content = "取  消", Width = 100, Height = 34, Margin = new Thickness(10, 0, 10, 0), IsCancel = true };
                cancel.Click += (s, e) => DialogResult = false;
                buttons.Children.Add(cancel);
            }

            StackPanel panel = new StackPanel { MinWidth = 360 };
            panel.Children.Add(close);
            panel.Children.Add(new TextBlock
            {
                Text = message,
                FontSize = 18,
                TextWrapping = TextWrapping.Wrap,
                MaxWidth = 520,
                Margin = new Thickness(30, 10, 30, 0),
                HorizontalAlignment = HorizontalAlignment.Center
            });
            panel.Children.Add(buttons);
            Content = panel;
        }

        /// <summary>
        /// Asks <paramref name="message"/> in a modal box of the given kind.
        /// </summary>
        public static bool? ShowDialog(string message, ConfirmMessageType messageType)
        {
            return new ConfirmPopWindow(messageType, message, "关  闭").ShowDialog();
        }
    }
}
