// Stand-in for Microsoft.Ink (Tablet PC SDK): Ink and Strokes as plain types; TELVIRO.Library only passes them
// around (NotebookSyncManager.GetStrokes / ExportInk) and calls no member of them.
namespace Microsoft.Ink
{
    public class Ink
    {
    }

    public class Strokes
    {
    }
}
