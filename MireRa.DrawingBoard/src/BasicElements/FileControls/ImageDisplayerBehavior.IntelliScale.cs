using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace MireRa.DrawingBoard.BasicElements.FileControls
{
    internal static partial class ImageDisplayerBehavior
    {
        /// <summary>
        /// 智能缩放: a picture filling a Rectangle through an ImageBrush is shown at its own size
        /// while the rectangle is more than CriticalScale times larger than it (a small picture is
        /// not blown up), and stretched uniformly otherwise. Re-run when the rectangle is resized;
        /// IsScaled is set while the brush is changed.
        /// </summary>
        private static void IntelliScale(DependencyObject d, ImageSource source)
        {
            var rectangle = d as Rectangle;
            if (rectangle == null) return;
            rectangle.SizeChanged -= Rectangle_SizeChanged;
            rectangle.SizeChanged += Rectangle_SizeChanged;
            var brush = rectangle.Fill as ImageBrush;
            ImageSource image = source ?? brush?.ImageSource;
            if (brush == null || brush.IsFrozen || image == null || image.Width <= 0 || image.Height <= 0) return;
            SetIsScaled(d, true);
            try
            {
                double scale = Math.Min(rectangle.ActualWidth / image.Width, rectangle.ActualHeight / image.Height);
                brush.Stretch = scale > GetCriticalScale(d) ? Stretch.None : Stretch.Uniform;
            }
            finally
            {
                SetIsScaled(d, false);
            }
        }
    }
}
