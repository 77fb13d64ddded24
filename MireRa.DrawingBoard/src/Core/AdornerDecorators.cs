using System;
using System.Windows.Documents;

namespace MireRa.Windows.Controls
{
    /// <summary>
    /// A decorator that gives the elements below it their own adorner layer (the layer that
    /// DesignerElement and FuncMenu put their children on).
    /// </summary>
    public interface IInkCanvasAdornerDecorator
    {
        AdornerLayer AdornerLayer { get; }
    }
}

namespace MireRa.Windows.Controls.Primitives
{
    /// <summary>
    /// Element that announces when it removes itself, so that its host can go too.
    /// </summary>
    public interface IRemovable
    {
        event EventHandler Removed;
    }
}
