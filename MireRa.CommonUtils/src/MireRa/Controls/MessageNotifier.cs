using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace MireRa.Controls
{
    /// <summary>
    /// Kind of a notice; it sets the toast's colour.
    /// </summary>
    public enum NotifyType
    {
        Information,
        Success,
        Warning,
        Error
    }

    /// <summary>
    /// Short toast notices: a borderless topmost window at the top middle of the screen that
    /// closes itself after a few seconds. Callable from any thread.
    /// </summary>
    public static class MessageNotifier
    {
        private static readonly TimeSpan ShowTime = TimeSpan.FromSeconds(3);

        public static void Show(string message, NotifyType type)
        {
            // Without an application, the calling thread's dispatcher is used; if that thread runs
            // no dispatcher loop, the queued toast never shows.
            Dispatcher dispatcher = Application.Current != null ? Application.Current.Dispatcher : Dispatcher.CurrentDispatcher;
            // BeginInvoke returns at once, and the window is always created on the dispatcher
            // thread.
            dispatcher.BeginInvoke(new Action(() => ShowToast(message, type)));
        }

        public static void Info(string message)
        {
            Show(message, NotifyType.Information);
        }

        public static void Success(string message)
        {
            Show(message, NotifyType.Success);
        }

        public static void Warning(string message)
        {
            Show(message, NotifyType.Warning);
        }

        public static void Error(string message)
        {
            Show(message, NotifyType.Error);
        }

        private static void ShowToast(string message, NotifyType type)
        {
            // WPF requires WindowStyle.None when AllowsTransparency is true. ShowActivated false
            // keeps focus where the user is.
            Window toast = new Window
            {
                WindowStyle = WindowStyle.None,
                AllowsTransparency = true,
                Background = Brushes.Transparent,
                ShowInTaskbar = false,
                ShowActivated = false,
                Topmost = true,
                SizeToContent = SizeToContent.WidthAndHeight,
                Content = new Border
                {
                    Background = new SolidColorBrush(GetColor(type)),
                    CornerRadius = new CornerRadius(6),
                    Padding = new Thickness(24, 12, 24, 12),
                    Child = new TextBlock { Text = message, Foreground = Brushes.White, FontSize = 18, TextWrapping = TextWrapping.Wrap, MaxWidth = 800 }
                }
            };
            // Placement waits for Loaded because ActualWidth is only known after layout. On a
            // 1920×1080 screen, a 400-wide toast gets Left 760 and Top 135.
            toast.Loaded += (s, e) =>
            {
                toast.Left = (SystemParameters.PrimaryScreenWidth - toast.ActualWidth) / 2;
                toast.Top = SystemParameters.PrimaryScreenHeight / 8;
            };
            // Each toast has its own timer, so several notices shown together overlap at the same
            // spot rather than queue.
            DispatcherTimer timer = new DispatcherTimer { Interval = ShowTime };
            timer.Tick += (s, e) =>
            {
                // Stopped first so the timer does not tick again on a closed window.
                timer.Stop();
                toast.Close();
            };
            toast.Show();
            // Started after Show, so the three seconds count from display.
            timer.Start();
        }

        private static Color GetColor(NotifyType type)
        {
            switch (type)
            {
                case NotifyType.Success:
                    return Color.FromArgb(0xE6, 0x2E, 0x9E, 0x4F);
                case NotifyType.Warning:
                    return Color.FromArgb(0xE6, 0xE0, 0x8E, 0x0B);
                case NotifyType.Error:
                    return Color.FromArgb(0xE6, 0xD0, 0x3B, 0x3B);
                default:
                    // Information uses this grey. Every kind has alpha 0xE6 (230 of 255), about
                    // 90% opaque.
                    return Color.FromArgb(0xE6, 0x33, 0x33, 0x33);
            }
        }
    }
}
