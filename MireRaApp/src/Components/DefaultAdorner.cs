/*
 * A drag preview: a rectangle filled with a 70%-opacity VisualBrush of the dragged element, sized
 * to the element's render size at construction. It takes no hit tests, so mouse input reaches the
 * elements beneath it. SetMousePosition stores an offset and asks the adorner layer to update.
 * GetDesiredTransform appends a translation by that offset, so the preview moves without being
 * re-measured. Origin is only stored for callers.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace MireRa.Components
{
    /// <summary>
    /// 拖动时的预览：被拖元素的半透明图像，画在 SetMousePosition 给出的位置（相对被装饰元素）。
    /// </summary>
    public class DefaultAdorner : Adorner
    {
        private readonly Rectangle preview;
        private readonly Point origin;
        private Point position;

        /// <param name="adornedElement">画预览的元素（窗口内容）</param>
        /// <param name="dragged">被拖动的元素</param>
        /// <param name="origin">被装饰元素左上角的屏幕位置</param>
        public DefaultAdorner(UIElement adornedElement, UIElement dragged, Point origin)
            : base(adornedElement)
        {
            this.origin = origin;
            // A VisualBrush is live, so the preview follows later changes in the dragged element's
            // look.
            preview = new Rectangle
            {
                Width = dragged.RenderSize.Width,
                Height = dragged.RenderSize.Height,
                Fill = new VisualBrush(dragged) { Opacity = 0.7 },
                IsHitTestVisible = false
            };
            IsHitTestVisible = false;
            // Together with VisualChildrenCount and GetVisualChild, this makes the preview the
            // adorner's single visual child.
            AddVisualChild(preview);
        }

        public Point Origin
        {
            get { return origin; }
        }

        public void SetMousePosition(Point point)
        {
            position = point;
            // Before the adorner is added to a layer, Parent is null and only the position is
            // kept; the offset is applied at the next layout.
            var layer = Parent as AdornerLayer;
            if (layer != null)
                layer.Update(AdornedElement);
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return preview;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            preview.Measure(constraint);
            return preview.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // The preview is arranged at (0,0); its placement comes solely from
            // GetDesiredTransform.
            preview.Arrange(new Rect(preview.DesiredSize));
            return finalSize;
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            var group = new GeneralTransformGroup();
            group.Children.Add(base.GetDesiredTransform(transform));
            // Applied after the layer's own transform. Example: position (40,25) moves the preview
            // 40 right and 25 down from where the layer would otherwise place it.
            group.Children.Add(new TranslateTransform(position.X, position.Y));
            return group;
        }
    }
}
