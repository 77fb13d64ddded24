namespace MireRa.DrawingBoard.Core;
using MireRa.Windows.Controls;

/// <summary>
/// Marker type with no members; it only fills the IInkCanvasAdornerDecorator slot.
/// </summary>
public sealed class DesignerItemAdornerDecorator : IInkCanvasAdornerDecorator
{
}
