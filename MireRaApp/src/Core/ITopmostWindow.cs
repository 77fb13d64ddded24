namespace MireRa.Core
{
    /// <summary>
    /// Marks a tool window that floats above the board; GlobalMethod closes these windows when
    /// the board is reset.
    /// </summary>
    public interface ITopmostWindow
    {
    }
}
