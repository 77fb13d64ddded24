using MireRa.DrawingBoard.Core;
using MireRa.DrawingBoard.Interface;

namespace MireRa.DrawingBoard.BasicElements.FileControls.FileInterface
{
    /// <summary>
    /// A file shown on the board (image, audio, Flash, link, other file): saved by its resource
    /// name and knowing the DesignerItem that holds it (FileControlFactory.SetFileParent).
    /// </summary>
    public interface IFileControl : IElementControl, IResource, ILoadControl
    {
        DesignerItem ParentItem { get; set; }
    }
}
