using System.Windows;
using System.Windows.Controls;
using MireRa.Core;
using MireRa.DrawingBoard.Core.PageManager;

namespace MireRa.Modules.Main
{
    /// <summary>
    /// Page turning of the course: previous/next, a new page after the current one, and the page
    /// thumbnails (PopupThumbnail). The picture of the page being left is saved as its thumbnail.
    /// </summary>
    public partial class TurnPageControl : UserControl
    {
        public TurnPageControl()
        {
            InitializeComponent();
            lbPages.ItemsSource = Course.Instance.BoardList;
            Course.Instance.CurrentBoardChanged += (last, current) => UpdatePageText();
        }

        /// <summary>
        /// Adds an empty page after the current one and shows it. At the page limit nothing is added
        /// and an ApplicationException tells the caller (the PPT import stops on it).
        /// </summary>
        public void AddPage()
        {
            var course = Course.Instance;
            if (course.BoardCount >= GlobalConstant.MaxBoardNum)
            {
                throw new System.ApplicationException(GlobalConstant.BoardNumMsg);
            }
            SaveThumbnailImages();
            course.BoardList.Insert(course.BoardIndex, new CourseBoard());
            course.BoardIndex = course.BoardIndex + 1;
            UpdatePageText();
        }

        /// <summary>
        /// Saves the picture and thumbnail of the current page.
        /// </summary>
        public void SaveThumbnailImages()
        {
            var board = App.BoardWindow;
            if (Course.Instance.CurrentBoard == null || board == null) return;
            ThumbnailImageManage.CreateThumbnailAndBigImages(board.BoardView.EditControl);
        }

        /// <summary>
        /// Turns to the page at pageIndex (1-based) for the phone remote; forward tells the direction.
        /// </summary>
        public void RemotoStepToPage(bool forward, int pageIndex)
        {
            StepToPage(pageIndex);
        }

        private void StepToPage(int pageIndex)
        {
            var course = Course.Instance;
            if (pageIndex < 1 || pageIndex > course.BoardCount || pageIndex == course.BoardIndex) return;
            SaveThumbnailImages();
            course.BoardIndex = pageIndex;
            UpdatePageText();
        }

        private void UpdatePageText()
        {
            txtPage.Text = Course.Instance.BoardIndex + "/" + Course.Instance.BoardCount;
            lbPages.SelectedItem = Course.Instance.CurrentBoard;
        }

        private void btnPrevious_Click(object sender, RoutedEventArgs e)
        {
            StepToPage(Course.Instance.BoardIndex - 1);
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            StepToPage(Course.Instance.BoardIndex + 1);
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AddPage();
            }
            catch (System.ApplicationException ex)
            {
                Controls.MessageNotifier.Show(ex.Message, Controls.NotifyType.Warning);
            }
        }

        private void lbPages_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var board = lbPages.SelectedItem as CourseBoard;
            if (board == null) return;
            StepToPage(Course.Instance.BoardList.IndexOf(board) + 1);
            PopupThumbnail.IsOpen = false;
        }
    }
}
