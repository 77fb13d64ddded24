namespace MireRa.DrawingBoard.Core.PageManager
{
    /// <summary>
    /// Values of Course.EditingModeType (an int, 1 by default): 0 select, 1 ink, 2 erase. The
    /// board windows name the same values Cursor/Pen/Eraser.
    /// </summary>
    public enum EditingModeType
    {
        Select = 0,
        Cursor = Select,
        Ink = 1,
        Pen = Ink,
        Erase = 2,
        Eraser = Erase
    }
}
