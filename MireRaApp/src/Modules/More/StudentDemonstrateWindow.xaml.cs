/*
 * Shows one student's screen live. Picking a student or pressing share never changes state here
 * directly; both go through MoreMenu.Request, and the window reacts when SelectedStudent or
 * Demonstrate.IsSharing is set. Demonstrate_PropertyChanged starts or stops the shared
 * StudentShower stream to follow IsSharing, and each frame's bytes are decoded into imgScreen.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using MireRa.Net;

namespace MireRa.Modules.More
{
    /// <summary>
    /// 学生演示：选一个学生，分享时收他的屏幕画面显示在这里并转发给全班（经“更多”菜单的
    /// StudentDemonstrate / ShareScreen 请求）。
    /// </summary>
    public partial class StudentDemonstrateWindow : Window
    {
        private StudentModel selectedStudent;

        public StudentDemonstrateWindow()
        {
            InitializeComponent();
            if (ClassModel.CurrentClass != null)
            {
                listStudents.ItemsSource = ClassModel.CurrentClass.StudentCollectionModel.StudentInfo;
            }
            Demonstrate.PropertyChanged += Demonstrate_PropertyChanged;
            StudentShower.Instance.BitmapShowEvent += StudentShower_BitmapShowEvent;
            // StudentShower.Instance is shared and outlives this window, so on close the frame
            // handler is removed and the stream stopped.
            Closed += (s, e) =>
            {
                StudentShower.Instance.BitmapShowEvent -= StudentShower_BitmapShowEvent;
                StudentShower.Instance.Stop();
            };
        }

        /// <summary>
        /// 演示的画面与分享状态
        /// </summary>
        public DemonstrateViewModel Demonstrate { get; } = new DemonstrateViewModel();

        /// <summary>
        /// 演示的学生；分享中换人时改为分享新选的学生
        /// </summary>
        public StudentModel SelectedStudent
        {
            get { return selectedStudent; }
            set
            {
                // This guard ends the echo: setting listStudents.SelectedItem raises
                // ListStudents_SelectionChanged, which then finds the same student and sends no
                // request.
                if (selectedStudent == value) return;
                selectedStudent = value;
                listStudents.SelectedItem = value;
                if (value == null)
                {
                    // With no student there is nothing to show, so sharing is turned off, and the
                    // IsSharing handler stops the stream and blanks the image.
                    Demonstrate.IsSharing = false;
                }
                else if (Demonstrate.IsSharing)
                {
                    // Switching students while sharing restarts the stream on the new Id.
                    StudentShower.Instance.Stop();
                    StudentShower.Instance.Start(value.Id);
                }
            }
        }

        private void Demonstrate_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "IsSharing") return;
            btnShare.IsChecked = Demonstrate.IsSharing;
            // Sharing with no student selected falls to the else branch, so nothing is streamed
            // and the picture is blanked.
            if (Demonstrate.IsSharing && SelectedStudent != null)
            {
                StudentShower.Instance.Start(SelectedStudent.Id);
            }
            else
            {
                StudentShower.Instance.Stop();
                imgScreen.Source = null;
            }
        }

        private void StudentShower_BitmapShowEvent(byte[] data)
        {
            // The frame is decoded on the dispatcher thread, which owns imgScreen.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var image = new BitmapImage();
                image.BeginInit();
                // OnLoad decodes the whole frame at EndInit, so the image no longer needs the
                // memory stream afterwards.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = new MemoryStream(data);
                image.EndInit();
                imgScreen.Source = image;
            }));
        }

        private void ListStudents_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var student = listStudents.SelectedItem as StudentModel;
            // A pick becomes a request instead of setting SelectedStudent here; reselecting the
            // current student is ignored.
            if (student != null && student != SelectedStudent)
            {
                MoreMenu.Request(Features.StudentDemonstrate, true, student);
            }
        }

        private void BtnShare_Click(object sender, RoutedEventArgs e)
        {
            // Asks for the opposite of the current sharing state, then resyncs the button, whose
            // own click toggle would disagree if the request left IsSharing unchanged.
            MoreMenu.Request(Features.ShareScreen, !Demonstrate.IsSharing);
            btnShare.IsChecked = Demonstrate.IsSharing;
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            MoreMenu.Request(Features.StudentMonitor, false);
        }
    }
}
