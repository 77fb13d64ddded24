using System.Windows.Interop;

namespace System.Windows
{
    /// <summary>对 System.Windows.Freezable 的扩展方法。</summary>
    public static class FreezableExtensions
    {
        /// <summary>设置该 <see cref="Freezable"/> 为冻结状态并返回。</summary>
        /// <typeparam name="T">冻结对象的类型。</typeparam>
        /// <param name="freezable">指定的需要冻结的 <see cref="Freezable"/>。</param>
        /// <returns>经过冻结的 <see cref="Freezable"/>。</returns>
        /// <exception cref="ArgumentNullException">若 <paramref name="freezable"/> 为 <c>null</c>。</exception>
        public static T Frozen<T>(this T freezable) where T : Freezable
        {
            if (freezable == null)
            {
                throw new ArgumentNullException("freezable");
            }
            // An object that cannot be frozen is returned unfrozen, so callers cannot assume
            // IsFrozen is true afterwards.
            if (freezable.CanFreeze)
            {
                freezable.Freeze();
            }
            return freezable;
        }

        /// <summary>生成并返回一个冻结的克隆对象。</summary>
        /// <typeparam name="T">要克隆的对象的类型，须从 <see cref="Freezable"/> 继承。</typeparam>
        /// <param name="freezable">要克隆的呈冻结状态对象。</param>
        /// <returns>具有与 <paramref name="freezable"/> 相同值的冻结克隆。</returns>
        /// <exception cref="ArgumentNullException">若 <paramref name="freezable"/> 为 <c>null</c>。</exception>
        /// <exception cref="ArgumentException">若当前线程并非创建此 Freezable 的线程。</exception>
        /// <exception cref="InvalidOperationException">若当前对象并 <see cref="Freezable.IsFrozen"/> 冻结。</exception>
        public static T AsFrozen<T>(this T freezable) where T : Freezable
        {
            if (freezable is null)
            {
                throw new ArgumentNullException(nameof(freezable));
            }
            // The result is a separate frozen copy. The original keeps its current state and stays
            // mutable if it was mutable.
            return (T)freezable.GetAsFrozen();
        }
    }
}
