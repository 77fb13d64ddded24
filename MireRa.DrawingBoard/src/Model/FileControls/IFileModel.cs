namespace MireRa.DrawingBoard.Model.FileControls
{
    /// <summary>
    /// Data of a file control: the name the file is shown and saved under, and the file itself.
    /// </summary>
    public interface IFileModel
    {
        string SourceName { get; set; }

        string SourcePath { get; set; }
    }
}
