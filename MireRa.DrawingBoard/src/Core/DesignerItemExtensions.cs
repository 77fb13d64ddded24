/*
 * Extension methods that route selection changes for a DesignerItem through the SelectionService
 * of its nearest DesignerCanvas ancestor, found with FindParent. An item with no DesignerCanvas
 * above it is left unchanged by both methods.
 */
namespace MireRa.DrawingBoard.Core;

using System.Windows;
using System.Windows.Controls;

public static class DesignerItemExtensions
{
    /// <summary>在DesignerCanvas中选中该项。</summary>
    /// <param name="designerItem"></param>
    public static void Select(this DesignerItem designerItem)
    {
        var designerCanvas = designerItem.FindParent<DesignerCanvas>();
        if (designerCanvas != null) designerCanvas.SelectionService.SelectItem(designerItem);
    }

    /// <summary>将DesignerItem的IsSelected属性设为false</summary>
    /// <param name="designerItem"></param>
    public static void Unselect(this DesignerItem designerItem)
    {
        var designerCanvas = designerItem.FindParent<DesignerCanvas>();
        if (designerCanvas != null) designerCanvas.SelectionService.RemoveFromSelection(designerItem);
    }
}
