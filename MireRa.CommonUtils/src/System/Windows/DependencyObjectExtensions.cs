/*
 * Visual and logical tree helpers. FindParent walks upward through GetParentObject until it
 * reaches an ancestor of the requested type. FindChild and GetVisualDescendants walk downward
 * through VisualTreeHelper, depth-first in child-index order. IsInDesignMode reads the designer
 * attached property.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;

namespace System.Windows
{
    /// <summary>对 System.Windows.DependencyObject 的扩展方法。</summary>
    public static class DependencyObjectExtensions
    {
        /// <summary>获取指定元素是否处于设计模式。</summary>
        /// <param name="element">指定的 <see cref="DependencyObject"/>。</param>
        /// <returns>若当前 <see cref="DependencyObject"/> 的 <see cref="DesignerProperties.IsInDesignModeProperty"/> 属性值为 <c>true</c>，则返回 <c>true</c> 否则返回 <c>false</c>。</returns>
        public static bool IsInDesignMode(this DependencyObject element)
        {
            return DesignerProperties.GetIsInDesignMode(element);
        }

        /// <summary>搜索可视树中指定元素的父元素。</summary>
        /// <typeparam name="T">期望从可视树中搜索的父元素的类型。只能为 <see cref="DependencyObject"/> 类型。</typeparam>
        /// <param name="reference">指定的引用。</param>
        /// <returns>可视树中的父元素。</returns>
        /// <remarks>返回 <c>default</c> 以示未搜索到指定类型的父元素。</remarks>
        public static T FindParent<T>(this DependencyObject reference) where T : DependencyObject
        {
            // Recursion stops when GetParentObject returns null at the root. The starting element
            // itself is never tested, so calling FindParent<Button> on a Button returns an
            // enclosing Button, not that Button.
            DependencyObject parent = reference.GetParentObject();
            return parent != null
                ? parent is T p ? p : parent.FindParent<T>()
                : (T)default;
        }

        /// <summary>搜索可视树中指定元素的子元素。</summary>
        /// <typeparam name="T">期望从可视树中搜索的子元素的类型。只能为 <see cref="DependencyObject"/> 类型。</typeparam>
        /// <param name="reference">指定的引用。</param>
        /// <returns>可视树中指定类型的首个子元素。</returns>
        /// <remarks>返回 <c>default</c> 以示未找到指定类型的首个子元素。</remarks>
        public static T FindChild<T>(this DependencyObject reference) where T : DependencyObject
        {
            // Search is depth-first pre-order: each child is tested before its subtree, and a
            // child's whole subtree is searched before its next sibling. A match deep under child
            // 0 therefore wins over a direct match at child 1.
            int count = VisualTreeHelper.GetChildrenCount(reference);
            for (int i = 0; i < count; ++i)
            {
                DependencyObject child = VisualTreeHelper.GetChild(reference, i);
                if (child is T t)
                    return t;

                T result = child.FindChild<T>();
                if (result != null)
                    return result;
            }

            return default;
        }

        /// <summary>在逻辑树中搜寻父元素</summary>
        /// <param name="reference">要查询的元素。</param>
        /// <returns>可视树中的父元素。</returns>
        public static DependencyObject GetParentObject(this DependencyObject reference)
        {
            // The logical parent is preferred. When FrameworkElement.Parent is null, as for an
            // element inside a template, the code falls through to the lookups below.
            if (reference is FrameworkElement element)
            {
                DependencyObject parent = element.Parent;
                if (parent != null)
                {
                    return parent;
                }
            }
            // A ContentElement is not a visual, so its parent comes from
            // ContentOperations.GetParent, then from FrameworkContentElement.Parent. Every other
            // object uses VisualTreeHelper.GetParent.
            return reference is ContentElement contentElement ? ContentOperations.GetParent(contentElement) ?? (reference as FrameworkContentElement)?.Parent : VisualTreeHelper.GetParent(reference);
        }

        /// <summary>枚举指定元素的视觉后代元素。</summary>
        /// <typeparam name="T">只能为 <see cref="DependencyObject"/> 类型。</typeparam>
        /// <param name="reference">指定的元素。</param>
        /// <returns>可视树的后代元素</returns>
        public static IEnumerable<T> GetVisualDescendants<T>(this DependencyObject reference) where T : DependencyObject
        {
            // This is a lazy iterator, so children are read only as results are consumed. A
            // matching child is yielded before its descendants, so a match nested inside another
            // match comes after it.
            int childrenCount = VisualTreeHelper.GetChildrenCount(reference);
            for (int childIndex = 0; childIndex < childrenCount; ++childIndex)
            {
                DependencyObject child = VisualTreeHelper.GetChild(reference, childIndex);
                if (child is T t)
                {
                    yield return t;
                }
                foreach (T elem in child.GetVisualDescendants<T>())
                {
                    yield return elem;
                }
            }
        }
    }
}
