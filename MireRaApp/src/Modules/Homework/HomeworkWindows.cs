/*
 * Holds the popup windows of the homework detail: an exercise as prepared, one option with the
 * students who chose it, and an interactive resource in a browser. All of them share
 * HomeworkPopupWindow's frame, a borderless 900 by 620 window centered on the window that contains
 * the given element, with a blue draggable caption and a close button. Callers open them through
 * the static ShowDialog methods. These go through ShowOnUiThread, so each window is created and
 * shown modally on the application's UI thread, and the call returns the dialog result once the
 * window closes.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MireRa.Models.Homework;

namespace MireRa.Modules.Homework
{
    /// <summary>
    /// Base of the homework detail popups: a borderless window over its owner with a title and a
    /// close button, dragged by its title.
    /// </summary>
    internal abstract class HomeworkPopupWindow : Window
    {
        protected HomeworkPopupWindow(DependencyObject owner, string title, UIElement body)
        {
            // Owner is the window that contains the given element, and CenterOwner relies on it;
            // an element that is in no window leaves Owner null.
            Owner = Window.GetWindow(owner);
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Width = 900;
            Height = 620;
            Background = Brushes.White;

            DockPanel caption = new DockPanel { Background = new SolidColorBrush(Color.FromRgb(0x3C, 0x8D, 0xBC)), Height = 44 };
            Button close = new Button { Content = "×", Width = 44, FontSize = 20 };
            close.Click += (s, e) => Close();
            // The close button docks right before the title is added, so the title takes the rest
            // of the caption.
            DockPanel.SetDock(close, Dock.Right);
            caption.Children.Add(close);
            caption.Children.Add(new TextBlock { Text = title, Foreground = Brushes.White, FontSize = 18, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(12, 0, 0, 0) });
            // Pressing on the caption drags the whole window, since it has no system title bar.
            caption.MouseLeftButtonDown += (s, e) => DragMove();

            DockPanel panel = new DockPanel();
            DockPanel.SetDock(caption, Dock.Top);
            panel.Children.Add(caption);
            panel.Children.Add(body);
            Content = panel;
        }

        /// <summary>
        /// Shows the window modally on the UI thread.
        /// </summary>
        protected static bool? ShowOnUiThread(Func<Window> create)
        {
            // From another thread, the window is both created and shown inside Dispatcher.Invoke,
            // because a WPF window belongs to the thread that creates it; the calling thread waits
            // until the dialog closes.
            if (!Application.Current.CheckAccess())
            {
                return (bool?)Application.Current.Dispatcher.Invoke(new Func<bool?>(() => create().ShowDialog()));
            }
            return create().ShowDialog();
        }

        protected static string Encode(string text)
        {
            // Null becomes an empty string; BuildHtml passes option names through this, while the
            // other fields go in as HTML markup.
            return WebUtility.HtmlEncode(text ?? string.Empty);
        }
    }

    /// <summary>
    /// An exercise of a test as written when the lesson was prepared: its text, options, answer
    /// and analysis.
    /// </summary>
    internal sealed class ExampleDetailWindow : HomeworkPopupWindow
    {
        private ExampleDetailWindow(DependencyObject owner, Example example)
            : base(owner, "例题详情", CreateBrowser(BuildHtml(example)))
        {
        }

        internal static bool? ShowDialog(DependencyObject owner, Example example)
        {
            return ShowOnUiThread(() => new ExampleDetailWindow(owner, example));
        }

        internal static string BuildHtml(Example example)
        {
            // The meta tag declares the page as utf-8 to the browser.
            StringBuilder html = new StringBuilder("<html><head><meta charset=\"utf-8\"/></head><body style=\"font-size:18px\">");
            // For example, Index 3 gives a first line that starts with "3. " and is followed by
            // the exercise text.
            html.AppendFormat("<div>{0}. {1}</div>", example.Index, example.Content);
            // The option list, the answer and the analysis each appear only when present, so an
            // exercise without them shows just its text.
            if (example.Options != null && example.Options.Count > 0)
            {
                html.Append("<ul style=\"list-style:none\">");
                foreach (ExampleOption option in example.Options)
                {
                    html.AppendFormat("<li>{0}. {1}</li>", Encode(option.Name), option.Content);
                }
                html.Append("</ul>");
            }
            if (!string.IsNullOrEmpty(example.Answer))
            {
                html.AppendFormat("<p>【答案】{0}</p>", example.Answer);
            }
            if (!string.IsNullOrEmpty(example.Analysis))
            {
                html.AppendFormat("<p>【分析】{0}</p>", example.Analysis);
            }
            return html.Append("</body></html>").ToString();
        }

        private static UIElement CreateBrowser(string html)
        {
            WebBrowser browser = new WebBrowser();
            browser.NavigateToString(html);
            return browser;
        }
    }

    /// <summary>
    /// One option of a test exercise: its text, how many of the class chose it, and who.
    /// </summary>
    internal sealed class ExampleOptionDetailWindow : HomeworkPopupWindow
    {
        /// <summary>
        /// The caption shows the option name and its choice rate as a percent with one decimal, so
        /// Percent 0.375 reads as 37.5 percent in the current culture's style.
        /// </summary>
        private ExampleOptionDetailWindow(DependencyObject owner, ExampleOption option)
            : base(owner, string.Format("选项{0}  选择率 {1:P1}", option.Name, option.Percent), CreateBody(option))
        {
        }

        internal static bool? ShowDialog(DependencyObject owner, ExampleOption option)
        {
            return ShowOnUiThread(() => new ExampleOptionDetailWindow(owner, option));
        }

        private static UIElement CreateBody(ExampleOption option)
        {
            StackPanel panel = new StackPanel { Margin = new Thickness(16) };
            // The option text is HTML, so it goes in a fixed-height browser rather than a
            // TextBlock.
            WebBrowser content = new WebBrowser { Height = 160 };
            content.NavigateToString("<html><head><meta charset=\"utf-8\"/></head><body style=\"font-size:18px\">" + option.Content + "</body></html>");
            panel.Children.Add(content);
            panel.Children.Add(new TextBlock { Text = "选择此项的学生：", FontSize = 16, Margin = new Thickness(0, 12, 0, 6) });
            WrapPanel students = new WrapPanel();
            if (option.Answers != null)
            {
                // Each answer that chose this option adds one bordered name; null answers are
                // skipped, and a null list leaves the panel empty.
                foreach (string name in option.Answers.Where(a => a != null).Select(a => a.StudentName))
                {
                    students.Children.Add(new Border
                    {
                        BorderBrush = Brushes.LightGray,
                        BorderThickness = new Thickness(1),
                        Margin = new Thickness(4),
                        Padding = new Thickness(8, 4, 8, 4),
                        Child = new TextBlock { Text = name, FontSize = 16 }
                    });
                }
            }
            panel.Children.Add(new ScrollViewer { Content = students, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Height = 300 });
            return panel;
        }
    }

    /// <summary>
    /// An interactive resource (TIR) attached to a homework, shown from its preview address.
    /// </summary>
    internal sealed class InteractiveResourceViewerWindow : HomeworkPopupWindow
    {
        private InteractiveResourceViewerWindow(DependencyObject owner, Attachment attachment)
            : base(owner, attachment.Name, CreateBrowser(attachment))
        {
            // Resources open maximized, unlike the other popups.
            WindowState = WindowState.Maximized;
        }

        internal static bool? ShowDialog(DependencyObject owner, Attachment attachment)
        {
            return ShowOnUiThread(() => new InteractiveResourceViewerWindow(owner, attachment));
        }

        private static UIElement CreateBrowser(Attachment attachment)
        {
            WebBrowser browser = new WebBrowser();
            // PreviewUrl is preferred, and FileUrl1 is used only when PreviewUrl is null or empty.
            string address = string.IsNullOrEmpty(attachment.PreviewUrl) ? attachment.FileUrl1 : attachment.PreviewUrl;
            Uri uri;
            // An address that is not an absolute URI leaves the browser blank instead of throwing.
            if (Uri.TryCreate(address, UriKind.Absolute, out uri))
            {
                browser.Navigate(uri);
            }
            return browser;
        }
    }
}
