// Stand-in for the Office core interop types the program names (assembly "office"): only the enums callers use.
namespace Microsoft.Office.Core
{
    /// <summary>
    /// Office tri-state flag, passed to PowerPoint's Presentations.Open and SlideShowView.GotoSlide.
    /// True is -1 as a COM VARIANT_BOOL true is.
    /// </summary>
    public enum MsoTriState
    {
        msoTrue = -1,
        msoFalse = 0
    }

    /// <summary>Kind of a presentation sync event (argument of the PresentationSync event); no member is named by callers.</summary>
    public enum MsoSyncEventType
    {
    }
}
