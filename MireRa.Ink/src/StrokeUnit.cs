using System.Windows.Ink;

namespace MireRa.Ink
{
    /// <summary>
    /// One undo step: the strokes a gesture added to the page and the strokes it removed from it. Undo removes Added
    /// and puts Removed back; redo does the reverse.
    /// </summary>
    public class StrokeUnit
    {
        public StrokeCollection Added { get; } = new StrokeCollection();

        public StrokeCollection Removed { get; } = new StrokeCollection();
    }
}
