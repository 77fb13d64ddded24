/*
 * Covers the primary screen with a dark path whose geometry is the full-screen rectangle minus a
 * hole, so only the hole shows what lies beneath. The only state is the shape, the center and the
 * scale, and every change rebuilds the geometry through UpdateMask. Dragging moves the center by
 * the mouse delta, while double-click or Escape closes the window. ChangeShape, ChangeLocation and
 * Zoom let other code drive the same state.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using MireRa.Controls;

namespace MireRa.Modules.Tools
{
    /// <summary>
    /// 聚光灯：遮住整个屏幕，只留一个可移动、可缩放的矩形或圆形亮区。
    /// 由 ToolWinowManage.OpenSpotLight 打开，标注窗口按移动讲台的消息移动、缩放、换形状；Esc 或双击关闭。
    /// </summary>
    public class SpotLightWin : TWindow
    {
        public enum SpotLightType
        {
            Rectangle,
            Circle
        }

        private const double BaseWidth = 480;
        private const double BaseHeight = 320;
        /// <summary>
        /// Lower bound on the scale. At this bound the hole is 144 by 96 units as a rectangle, or
        /// 144 across as a circle.
        /// </summary>
        private const double MinScale = 0.3;

        private readonly Path mask = new Path { Fill = new SolidColorBrush(Color.FromArgb(0xE0, 0, 0, 0)) };
        private SpotLightType shape = SpotLightType.Circle;
        private Point center;
        private double scale = 1;
        private Point? dragFrom;

        public SpotLightWin()
        {
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            Background = Brushes.Transparent;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.Manual;
            Left = 0;
            Top = 0;
            Width = SystemParameters.PrimaryScreenWidth;
            Height = SystemParameters.PrimaryScreenHeight;
            center = new Point(Width / 2, Height / 2);
            Content = mask;

            // 拖动亮区移动，双击或 Esc 关闭
            MouseLeftButtonDown += (s, e) =>
            {
                if (e.ClickCount == 2)
                {
                    Close();
                    return;
                }
                dragFrom = e.GetPosition(this);
                // Mouse capture keeps move and button-up events arriving here even if the pointer
                // leaves the window during a drag.
                CaptureMouse();
            };
            MouseMove += (s, e) =>
            {
                if (dragFrom == null) return;
                var p = e.GetPosition(this);
                ChangeLocation(p.X - dragFrom.Value.X, p.Y - dragFrom.Value.Y);
                // Moving dragFrom to the current point makes each move apply only the change since
                // the previous event.
                dragFrom = p;
            };
            MouseLeftButtonUp += (s, e) =>
            {
                dragFrom = null;
                ReleaseMouseCapture();
            };
            KeyDown += (s, e) =>
            {
                if (e.Key == Key.Escape) Close();
            };
            UpdateMask();
        }

        /// <summary>
        /// 切换亮区形状
        /// </summary>
        public void ChangeShape(SpotLightType type)
        {
            shape = type;
            UpdateMask();
        }

        /// <summary>
        /// 亮区按偏移量移动，中心不出屏幕
        /// </summary>
        public void ChangeLocation(double offsetX, double offsetY)
        {
            // Clamps only the center. For example, a center at 100 moved by -300 stays at 0, and
            // the hole can still reach half its size past the edge.
            center = new Point(Math.Min(Math.Max(center.X + offsetX, 0), Width), Math.Min(Math.Max(center.Y + offsetY, 0), Height));
            UpdateMask();
        }

        /// <summary>
        /// 亮区缩放到原始大小的 value 倍
        /// </summary>
        public void Zoom(double value)
        {
            scale = Math.Max(value, MinScale);
            UpdateMask();
        }

        private void UpdateMask()
        {
            double w = BaseWidth * scale;
            // A circle uses the base width on both axes, so at scale 1 it is 480 units across
            // rather than an ellipse.
            double h = (shape == SpotLightType.Circle ? BaseWidth : BaseHeight) * scale;
            Geometry hole = shape == SpotLightType.Circle
                ? (Geometry)new EllipseGeometry(center, w / 2, h / 2)
                : new RectangleGeometry(new Rect(center.X - w / 2, center.Y - h / 2, w, h));
            mask.Data = new CombinedGeometry(GeometryCombineMode.Exclude, new RectangleGeometry(new Rect(0, 0, Width, Height)), hole);
        }
    }
}
