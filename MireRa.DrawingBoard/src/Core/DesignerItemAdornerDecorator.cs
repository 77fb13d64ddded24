namespace MireRa.DrawingBoard.Core;
using MireRa.Windows.Controls;

/// <summary>
/// Decorator with its own adorner layer, for the function menus (FuncMenu) of the items below it.
/// </summary>
public sealed class DesignerItemAdornerDecorator : System.Windows.Documents.AdornerDecorator, IInkCanvasAdornerDecorator
{
}
