namespace MireRa.DrawingBoard.Model
{
    /// <summary>
    /// A video of the course as listed in its manifest: file, length, order and cover picture.
    /// </summary>
    public class CourseVideoModel
    {
        public string VideoPath { get; set; } = string.Empty;

        public double Duration { get; set; }

        public int Index { get; set; }

        public string ImgPath { get; set; } = string.Empty;
    }
}
