/*
 * Builds a maximized, borderless window in code, with the name at the top, the buttons at the
 * bottom and the image filling the rest. The shown work is held in current. Each page step
 * rebuilds the list of submitted works for current's question and moves to the neighbouring entry.
 * InBoard sends current to the board and then hides the owning WorkWindow, or closes this window
 * when there is none.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MireRa.CommonUtils;
using MireRa.Core;
using MireRa.Model.WorkShow;
using MireRa.Modules.Minimize;

namespace MireRa.Modules.WorkShow
{
    /// <summary>
    /// Enlarged view of one student's work from the work show. PageUp and PageDown step through
    /// the other handed-in works of the same question; InBoard puts the work on the board and
    /// returns to it.
    /// </summary>
    public class MessageNotifiShowWindow : Window
    {
        private readonly Image image = new Image { Stretch = Stretch.Uniform };
        private readonly TextBlock name = new TextBlock { Foreground = Brushes.White, FontSize = 20, Margin = new Thickness(10) };
        private StudentWritingModel current;

        public ICommand InBoard { get; private set; }

        public ICommand PageUp { get; private set; }

        public ICommand PageDown { get; private set; }

        public MessageNotifiShowWindow(StudentWritingModel writing)
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            WindowState = WindowState.Maximized;
            Background = new SolidColorBrush(Color.FromArgb(0xE6, 0x20, 0x20, 0x20));

            InBoard = new DelegateCommand(OnInBoard);
            PageUp = new DelegateCommand(() => Step(-1));
            PageDown = new DelegateCommand(() => Step(1));

            DockPanel panel = new DockPanel();
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(10) };
            buttons.Children.Add(new Button { Content = "上一个", Command = PageUp, Width = 100, Margin = new Thickness(10, 0, 10, 0) });
            buttons.Children.Add(new Button { Content = "放入黑板", Command = InBoard, Width = 100, Margin = new Thickness(10, 0, 10, 0) });
            buttons.Children.Add(new Button { Content = "下一个", Command = PageDown, Width = 100, Margin = new Thickness(10, 0, 10, 0) });
            Button close = new Button { Content = "关闭", Width = 100, Margin = new Thickness(10, 0, 10, 0) };
            close.Click += (s, e) => Close();
            buttons.Children.Add(close);
            DockPanel.SetDock(name, Dock.Top);
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(name);
            panel.Children.Add(buttons);
            // Added last because the DockPanel's last child fills the space left between the name
            // and the buttons.
            panel.Children.Add(image);
            Content = panel;

            ShowStudentWriting(writing);
        }

        /// <summary>
        /// Shows another student's work in this window.
        /// </summary>
        public void ShowStudentWriting(StudentWritingModel writing)
        {
            // A null work, or a work with no Writing, is ignored and the window keeps its previous
            // content. When this happens from the constructor, current stays null.
            if (writing == null || writing.Writing == null)
            {
                return;
            }
            current = writing;
            image.Source = writing.Writing.AnswerImage;
            name.Text = writing.Student == null ? string.Empty : writing.Student.Name;
        }

        /// <summary>
        /// The handed-in works of the question the shown work belongs to, in class order.
        /// </summary>
        private List<StudentWritingModel> GetSubmittedWritings()
        {
            // If the question is not found, the list holds only the current work, so paging finds
            // no neighbour and does nothing.
            QuestionWritingModel question = WritingWatchDataModel.Instance.GetQuestionWritingModel(current.Writing.QuestionId);
            if (question == null)
            {
                return new List<StudentWritingModel> { current };
            }
            // Flattens the class groups in their given order and keeps only works that have an
            // answer image. A work shown without an image is missing from the list, so Step cannot
            // move away from it.
            return question.ClassStudentsWriting
                           .SelectMany(g => g.StudentWritings)
                           .Where(w => w.Writing != null && w.Writing.AnswerImage != null)
                           .ToList();
        }

        private void Step(int offset)
        {
            List<StudentWritingModel> writings = GetSubmittedWritings();
            int index = writings.IndexOf(current);
            int next = index + offset;
            // With three works and current at index 2, PageDown gives 3 and is ignored, while
            // PageUp shows index 1. An index of -1 means current is not in the list.
            if (index < 0 || next < 0 || next >= writings.Count)
            {
                return;
            }
            ShowStudentWriting(writings[next]);
        }

        private void OnInBoard()
        {
            if (GlobalMethod.CheckMaxBoardNum(1))
            {
                return;
            }
            // This runs only after the board check, so nothing is sent once that check reports the
            // limit.
            WorkControlViewModel.Instance.SendCompareWork(new ObservableCollection<StudentWritingModel> { current });
            // Without a WorkWindow owner the window just closes and nothing is maximized.
            WorkWindow workWindow = Owner as WorkWindow;
            if (workWindow != null)
            {
                // HideWindow also closes this window.
                workWindow.HideWindow();
                MinWindow.Default.OnMaximize();
            }
            else
            {
                Close();
            }
        }
    }
}
