using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using MireRa.Ink.Core;

namespace MireRa.Ink
{
    /// <summary>
    /// The writing layer of MultiInkCanvas: an InkCanvas inside takes pen, mouse and touch ink with
    /// DefaultDrawingAttributes. Each finished stroke leaves this layer and is handed out through StrokeCollected as
    /// a CustomStroke of the current pen type, so that the owner keeps the only copy.
    /// </summary>
    public class InkControl : ContentControl
    {
        private readonly InkCanvas canvas = new InkCanvas();

        public event InkCanvasStrokeCollectedEventHandler StrokeCollected;

        public InkControl()
        {
            canvas.Background = Brushes.Transparent;
            canvas.DefaultDrawingAttributes = DefaultDrawingAttributes;
            canvas.StrokeCollected += Canvas_StrokeCollected;
            Content = canvas;
        }

        /// <summary>
        /// The pen for new strokes (colour, size, pen type, texture and seal); changes apply to the next stroke.
        /// </summary>
        public DrawingAttributesEx DefaultDrawingAttributes { get; } = new DrawingAttributesEx();

        private void Canvas_StrokeCollected(object sender, InkCanvasStrokeCollectedEventArgs e)
        {
            canvas.Strokes.Remove(e.Stroke);
            var stroke = new CustomStroke(e.Stroke.StylusPoints, e.Stroke.DrawingAttributes, DefaultDrawingAttributes.PenType);
            StrokeCollected?.Invoke(this, new InkCanvasStrokeCollectedEventArgs(stroke));
        }

        /// <summary>
        /// Drops any ink still on the writing layer.
        /// </summary>
        public void Reset()
        {
            canvas.Strokes.Clear();
        }
    }
}
