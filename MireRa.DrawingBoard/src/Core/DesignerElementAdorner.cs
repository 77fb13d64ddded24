/*
 * Adorner that hosts one arbitrary child element as its only visual child, drawn over the adorned
 * element. The child is measured with unlimited space and arranged at its own desired size from
 * the top-left. Its MaxWidth is bound one way to the ActualWidth of the nearest enclosing
 * AdornerLayer, so it can size itself freely but not wider than that layer. On Unloaded the child
 * is removed from the visual children.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;

namespace MireRa.DrawingBoard.Core
{
    /// <summary>
    /// 装饰器，装饰对象附加在元素的AdornedLayer上
    /// </summary>
    public sealed class DesignerElementAdorner : Adorner
    {
        #region 字段

        /// <summary>
        /// Shared by all instances; FindAncestor with level 1 resolves to the nearest AdornerLayer
        /// above the child.
        /// </summary>
        private static readonly RelativeSource relativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(AdornerLayer), 1);
        private UIElement child;
        #endregion

        #region Override

        protected override int VisualChildrenCount => 1;

        #endregion
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="adornedElement">装饰元素</param>
        /// <param name="child">附加的子元素</param>
        public DesignerElementAdorner( UIElement adornedElement,UIElement child)
            :base(adornedElement)
        {
            AddVisualChild(this.child = child);
            BindingOperations.SetBinding(child, MaxWidthProperty, new Binding
            {
                Path = new PropertyPath(ActualWidthProperty),
                Mode = BindingMode.OneWay,
                RelativeSource = relativeSource,
            });

            Unloaded += (sender, e) => RemoveVisualChild();
        }
        #region Override
        protected override Visual GetVisualChild(int index)
        {
            return index == 0 ? child : base.GetVisualChild(index);
        }
        protected override Size MeasureOverride(Size availableSize)
        {
            child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            // Reports zero desired size, so the adorner itself asks for no space; the child's size
            // comes from its own DesiredSize in ArrangeOverride.
            return default(Size);
        }
        protected override Size ArrangeOverride(Size finalSize)
        {
            child.Arrange(new Rect(child.DesiredSize));
            return finalSize;
        }
        #endregion
       

        #region 方法

        /// <summary>
        /// 从可视树当中删除其子元素
        /// </summary>
        private void RemoveVisualChild()
        {
            // Any exception thrown by the removal is caught and ignored, so unloading goes on.
            try
            {
                RemoveVisualChild(child);
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
