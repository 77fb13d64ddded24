namespace MireRa.DrawingBoard.Model.FileControls
{
    /// <summary>
    /// Data of a file control: the name the file is shown and saved under.
    /// </summary>
    public interface IFileModel
    {
        string SourceName { get; set; }
    }
}
