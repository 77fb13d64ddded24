using System.Windows.Media.Animation;
using MireRa.Windows.Media.Animation;

namespace System.Windows
{
    /// <summary>对 System.Windows.UIElement 的扩展方法。</summary>
    public static class UIElementExtensions
    {
        /// <summary>返回一个提供有关当前元素与指定元素相比较的位置信息的值。</summary>
        /// <param name="element">当前元素。</param>
        /// <param name="point">要从当前元素转换的元素。</param>
        /// <param name="relativeTo">用于比较当前元素的坐标空间。</param>
        /// <param name="swap">指示是否进行 X 与 Y 轴对调转换。</param>
        /// <returns>一个表示转换点的 <see cref="Point"/>。</returns>
        /// <exception cref="InvalidOperationException">当前元素和 <paramref name="point"/> 的祖先元素没有通过父/子或兄弟的关系相关联。两个元素必须至少共享一个对应的祖先。</exception>
        /// <exception cref="ArgumentException">未返回具有可见内容的几何图形。 <see cref="UIElement.TranslatePoint"/> 仅可以确定具有可见内容的元素的坐标空间关系。</exception>
        /// <exception cref="InvalidOperationException">元素没有附加“演示源”，导致无法检索视觉根。 <see cref="UIElement.TranslatePoint"/> 仅可以确定演示根都设置好的元素的坐标空间关系。</exception>
        public static Point TranslatePoint(this UIElement element, Point point, UIElement relativeTo, bool swap)
        {
            // Only the input point is swapped. The translated result is returned unswapped.
            return swap ? element.TranslatePoint(point.Swap(), relativeTo) : element.TranslatePoint(point, relativeTo);
        }

        /// <summary>将任何值设置为属性的 HoldEnd 值。</summary>
        /// <param name="element">用于进行动画处理的元素。</param>
        /// <param name="dp">要设置 HoldEnd 值的属性。</param>
        /// <param name="value">属性的 HoldEnd 值。</param>
        /// <exception cref="InvalidOperationException">指定元素的 <see cref="Timeline.Duration"/> 为 <c>Duration.Forever</c>。若要将 <see cref="HandoffBehavior"/> 设置为 <c>HandoffBehavior.SnapshotAndReplace</c>，<see cref="Timeline.Duration"/> 不能为 <c>Duration.Forever</c>.</exception>
        public static void SetHoldValue(this UIElement element, DependencyProperty dp, object value)
        {
            // SnapshotAndReplace stops any animation already running on dp and takes over from its
            // current value. While this animation stays applied, it overrides the property's local
            // value.
            element.BeginAnimation(dp, new ObjectAnimation(value), HandoffBehavior.SnapshotAndReplace);
        }
    }
}
