using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace MireRa.CommonUtils.PopWindow
{
    /// <summary>
    /// Kind of a notice; several names stand for the same kind.
    /// </summary>
    public enum EMessageType
    {
        Info,
        Information = Info,
        Informational = Info,
        Message = Info,
        Notice = Info,
        Success,
        ok = Success,
        Warn,
        Warning = Warn,
        Error,
        ERROR = Error
    }

    /// <summary>
    /// A small borderless notice window in the middle of the screen that closes itself after a
    /// few seconds (or on a click).
    /// </summary>
    public class MessageWindowAutoHide : Window
    {
        private static readonly TimeSpan ShowTime = TimeSpan.FromSeconds(3);
        private readonly DispatcherTimer closeTimer;

        public MessageWindowAutoHide(string message, EMessageType type = EMessageType.Info)
        {
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            Background = Brushes.Transparent;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            Topmost = true;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Content = new Border
            {
                Background = new SolidColorBrush(ColorOf(type)),
                CornerRadius = new CornerRadius(4),
                Padding = new Thickness(24, 12, 24, 12),
                Child = new TextBlock
                {
                    Text = message,
                    Foreground = Brushes.White,
                    FontSize = 18,
                    TextWrapping = TextWrapping.Wrap,
                    MaxWidth = 600
                }
            };
            closeTimer = new DispatcherTimer { Interval = ShowTime };
            closeTimer.Tick += (s, e) => Close();
            Loaded += (s, e) => closeTimer.Start();
            Closed += (s, e) => closeTimer.Stop();
            MouseLeftButtonUp += (s, e) => Close();
        }

        /// <summary>
        /// Shows a notice.
        /// </summary>
        public static void Show(string message, EMessageType type)
        {
            new MessageWindowAutoHide(message, type).Show();
        }

        private static Color ColorOf(EMessageType type)
        {
            switch (type)
            {
                case EMessageType.Success:
                    return Color.FromArgb(0xE6, 0x2E, 0x9E, 0x4F);
                case EMessageType.Warn:
                    return Color.FromArgb(0xE6, 0xE0, 0x8E, 0x0B);
                case EMessageType.Error:
                    return Color.FromArgb(0xE6, 0xD9, 0x3A, 0x2B);
                default:
                    return Color.FromArgb(0xE6, 0x33, 0x33, 0x33);
            }
        }
    }
}
