/*
 * Builds, entirely in code, a page that lists one student's homework answers in order: each
 * answer's time in gray, its text wrapped, and the names of its attachments indented below. A
 * header with a back button and the student's name sits above a scrolling list. The back button
 * goes back through the page's NavigationService.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MireRa.Models.Homework;
using MireRa.Windows.Controls;

namespace MireRa.Modules.Homework
{
    /// <summary>
    /// One student's answers to a homework: the text of each answer and its attached files. Back
    /// returns to the homework detail.
    /// </summary>
    internal sealed class HomeworkAnswerPageView : PageBase
    {
        internal HomeworkAnswerPageView(IQuestionDetailStudent student)
        {
            Student = student;
            Title = student.Name;

            StackPanel answers = new StackPanel { Margin = new Thickness(16) };
            // A null Answers collection gives an empty list and null entries are skipped, so a
            // student who has not answered still gets a page.
            foreach (IAnswer answer in (student.Answers ?? Enumerable.Empty<IAnswer>()).Where(a => a != null))
            {
                answers.Children.Add(new TextBlock { Text = answer.Time.ToString("yyyy-MM-dd HH:mm"), Foreground = Brushes.Gray, Margin = new Thickness(0, 12, 0, 4) });
                answers.Children.Add(new TextBlock { Text = answer.Content, TextWrapping = TextWrapping.Wrap, FontSize = 16 });
                if (answer.Attachments != null)
                {
                    // Only the attachment names are shown, and null attachments are skipped.
                    foreach (Attachment attachment in answer.Attachments.Where(a => a != null))
                    {
                        answers.Children.Add(new TextBlock { Text = attachment.Name, Foreground = Brushes.SteelBlue, Margin = new Thickness(12, 2, 0, 2) });
                    }
                }
            }

            Button back = new Button { Content = "返回", Width = 80, HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(16, 8, 0, 0) };
            back.Click += (s, e) =>
            {
                // Does nothing when the page is not hosted in a navigation frame or there is no
                // earlier page to return to.
                if (NavigationService != null && NavigationService.CanGoBack)
                {
                    NavigationService.GoBack();
                }
            };
            DockPanel panel = new DockPanel();
            StackPanel header = new StackPanel { Orientation = Orientation.Horizontal };
            header.Children.Add(back);
            header.Children.Add(new TextBlock { Text = student.Name, FontSize = 20, Margin = new Thickness(16, 8, 0, 0) });
            DockPanel.SetDock(header, Dock.Top);
            panel.Children.Add(header);
            // Added last, the scroll viewer fills the space below the header because a DockPanel's
            // last child fills by default.
            panel.Children.Add(new ScrollViewer { Content = answers, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
            Content = panel;
        }

        public IQuestionDetailStudent Student { get; private set; }
    }
}
