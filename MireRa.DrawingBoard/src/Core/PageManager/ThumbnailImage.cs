namespace MireRa.DrawingBoard.Core.PageManager
{
    /// <summary>
    /// Size of a page's thumbnail (CourseBoard.ThumbnailImage, the page files' page_N.jpg), as the
    /// page list shows it.
    /// </summary>
    public static class ThumbnailImage
    {
        public const double ThumbnailImageWidth = 160;

        public const double ThumbnailImageHeight = 90;
    }
}
