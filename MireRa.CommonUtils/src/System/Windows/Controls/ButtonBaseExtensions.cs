using System.Windows.Controls.Primitives;

namespace System.Windows.Controls
{
    /// <summary>关于 <see cref="ButtonBase"/> 的扩展方法。</summary>
    public static class ButtonBaseExtensions
    {
        /// <summary>为 <see cref="ButtonBase"/> 引发 <see cref="ButtonBase.ClickEvent"/>。</summary>
        /// <param name="buttonBase">指定的 <see cref="ButtonBase"/>。</param>
        /// <exception cref="ArgumentNullException"><paramref name="buttonBase"/> 为 <c>null</c>。</exception>
        public static void PerformClick(this ButtonBase buttonBase)
        {
            if (buttonBase == null)
            {
                throw new ArgumentNullException(nameof(buttonBase));
            }
            // Only the routed Click event is raised. The button's own click handling does not run,
            // so its Command is not executed.
            buttonBase.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
        }
    }
}
