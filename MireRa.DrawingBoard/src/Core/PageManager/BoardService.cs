using System.Windows.Media;

namespace MireRa.DrawingBoard.Core.PageManager
{
    /// <summary>
    /// What is sent of a page besides its picture.
    /// </summary>
    public static class BoardService
    {
        /// <summary>
        /// The page's background colour as "#AARRGGBB" (white when the page has no plain colour).
        /// </summary>
        public static string GetCurrentBoardBackgroundColor(CourseBoard board)
        {
            var brush = board == null ? null : board.DesingerCanvas.Background as SolidColorBrush;
            return (brush == null ? Colors.White : brush.Color).ToString();
        }
    }
}
