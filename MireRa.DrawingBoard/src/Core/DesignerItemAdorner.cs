/*
 * Adorner that hosts one child element over the adorned element and stretches it to the adorner's
 * arranged area. Measuring is left to the base class. The child is arranged at the origin with the
 * size that base arrangement returns, and that same size is reported back. On Unloaded the child
 * is removed from the visual children, and any exception from that removal is ignored.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;

namespace MireRa.DrawingBoard.Core
{
    /// <summary>
    /// 装饰器,可以与选中的元素附加在一块，移到画布上
    /// </summary>
    internal sealed class DesignerItemAdorner : Adorner
    {
        #region 字段

        private UIElement child;
       
        #endregion
        #region Override
           
        protected override int VisualChildrenCount => 1;

        #endregion

        #region 构造函数
        /// <summary>
        /// 初始化对象
        /// </summary>
        /// <param name="adornedElement">adorner所附加的元素</param>
        /// <param name="child">子元素</param>
        public DesignerItemAdorner(UIElement adornedElement, UIElement child)
            : base(adornedElement)
        {
            AddVisualChild(this.child = child);
            Unloaded += (sender, e) => RemoveVisualChild();
        }
        #endregion

        #region Override
        protected override Visual GetVisualChild(int index)
        {
            return index == 0 ? child : base.GetVisualChild(index);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // finalSize is replaced by the base result before use, so the child's rectangle and
            // the returned size are always the same.
            child.Arrange(new Rect(new Point(), finalSize = base.ArrangeOverride(finalSize)));
            return finalSize;
        }

        #endregion

        #region 方法
        /// <summary>
        /// 从视觉树当中删除调用对象
        /// </summary>
        private void RemoveVisualChild()
        {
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
