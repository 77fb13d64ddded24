/*
 * Provides a radial gradient brush whose center follows the mouse across the window, giving a
 * highlight that moves with the pointer. Each run-time use outside a template on a
 * FrameworkElement inside a window builds a new RadialGradientBrush. The brush fades from Color to
 * transparent and is positioned in absolute coordinates. It then hooks the window's
 * PreviewMouseMove and records the brush with its element in the entity list. Every mouse move
 * recenters every recorded brush at the pointer position relative to its element. Elsewhere the
 * extension returns a solid FallbackColor brush, or returns itself inside a template.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
namespace MireRa.Windows.Media
{
    /// <summary>
    /// 表示当外部容器出现鼠标事件时用于实现边框高亮效果的画刷。
    /// 参考资料：
    /// * https://msdn.microsoft.com/library/system.windows.media.radialgradientbrush%28VS.85%29.aspx
    /// * http://msdn.microsoft.com/en-us/magazine/cc163744.aspx#S1
    /// * http://stackoverflow.com/questions/1322310/what-would-generate-a-path-with-an-arc-segments-angle-of-360-or-more
    /// * http://dotnet.chinaitlab.com/basic/830463.html
    /// * http://www.codeproject.com/Articles/165368/Understanding-WPF-Brushes-and-Drawing-a-Shine-Eff
    /// </summary>
    [MarkupExtensionReturnType(typeof(Brush))]
    public sealed class RevealBorderBrush : MarkupExtension
    {
        /// <summary>
        /// Pairs a provided brush with the element whose coordinates position it.
        /// </summary>
        private sealed class Entity
        {
            private readonly IInputElement relativeTo;
            private readonly RadialGradientBrush brush;

            public Entity(IInputElement relativeTo, RadialGradientBrush brush)
            {
                this.relativeTo = relativeTo;
                this.brush = brush;
            }
            /// <summary>
            /// Center and GradientOrigin both move to the pointer in the element's coordinates,
            /// which suits the Absolute mapping mode.
            /// </summary>
            public void Refresh(MouseEventArgs e) => brush.Center = brush.GradientOrigin = e.GetPosition(relativeTo);
        }

        /// <summary>
        /// 获取或设置将要管理的 <see cref="RadialGradientBrush.RadiusX"/>。
        /// </summary>
        public double RadiusX { get; set; }
        /// <summary>
        /// 获取或设置将要管理的 <see cref="RadialGradientBrush.RadiusY"/>。
        /// </summary>
        public double RadiusY { get; set; }
        /// <summary>
        /// 获取或设置将要管理的 <see cref="RadialGradientBrush.Opacity"/>。
        /// </summary>
        public double Opacity { get; set; }
        /// <summary>
        /// 获取或设置主色。
        /// </summary>
        public Color Color { get; set; }
        /// <summary>
        /// 获取或设置备用颜色，仅在执行程序中可见时有效。
        /// </summary>
        public Color FallbackColor { get; set; }
        /// <summary>
        /// 获取或设置将要管理的 <see cref="GradientBrush.Transform"/>。
        /// </summary>
        public Transform Transform { get; set; }
        /// <summary>
        /// 获取或设置将要管理的 <see cref="GradientBrush.RelativeTransform"/>。
        /// </summary>
        public Transform RelativeTransform { get; set; }

        /// <summary>
        /// Every brush this extension instance provides is added here and updated together on each
        /// mouse move.
        /// </summary>
        private readonly List<Entity> entities = new List<Entity>();

        /// <summary>
        /// 初始化 <see cref="RevealBorderBrush"/> 类的新实例。
        /// </summary>
        public RevealBorderBrush()
        {
            // Radii of 128 device-independent units around the pointer, since the brush maps in
            // absolute units; the defaults are white at full opacity with identity transforms.
            RadiusX = 0x80;
            RadiusY = 0x80;
            Opacity = 1;
            Color = FallbackColor = Colors.White;
            Transform = RelativeTransform = Transform.Identity;
        }
        ///<inheritdoc/>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Inside a template the extension returns itself so that it is provided again when the
            // template is applied.
            if (serviceProvider.IsInTemplate())
            {
                return this;
            }
            var valueTarget = serviceProvider.GetService<IProvideValueTarget>();
            if (valueTarget != null)
            {
                var target = valueTarget.TargetObject as FrameworkElement;
                // Needs a FrameworkElement target that is already in a Window when the value is
                // provided; otherwise, and in the designer, the solid FallbackColor brush is
                // returned.
                if (target != null && !target.IsInDesignMode())
                {
                    var window = Window.GetWindow(target);
                    if (window != null)
                    {
                        // Starts the gradient at double.MaxValue so the glow sits far outside the
                        // element until the first mouse move.
                        var point = new Point(double.MaxValue, double.MaxValue);
                        var brush = new RadialGradientBrush(Color, Colors.Transparent)
                        {
                            Center = point,
                            RadiusX = RadiusX,
                            RadiusY = RadiusY,
                            Opacity = Opacity,
                            Transform = Transform,
                            GradientOrigin = point,
                            RelativeTransform = RelativeTransform,
                            MappingMode = BrushMappingMode.Absolute
                        };
                        // A preview handler on the window sees moves over any descendant, so the
                        // brush follows the pointer even when it is outside the brush's own
                        // element.
                        Mouse.AddPreviewMouseMoveHandler(window, Window_PreviewMouseMove);
                        entities.Add(new Entity(target, brush));
                        return brush;
                    }
                }
            }
            return new SolidColorBrush(FallbackColor);
        }
        /// <summary>
        /// Every recorded entity is refreshed from the same mouse event.
        /// </summary>
        private void Window_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            foreach (var entity in entities)
            {
                entity.Refresh(e);
            }
        }
    }
}
