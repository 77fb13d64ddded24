/*
 * Opens the Windows touch keyboard when a text box or password box in a window is released under
 * touch or stylus. Setting the attached IsEnabled on a Window registers a window-wide
 * PreviewMouseUp handler, and clearing it removes the handler. On each release the handler checks
 * the focused element and, if it qualifies, starts TabTip.exe through ShellExecute on a worker
 * thread. Only Window targets are accepted.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
namespace MireRa.Windows.Input
{
    /// <summary>
    /// 表示为窗口或单独控件附加的屏幕键盘服务。
    /// </summary>
    public static class VirtualKeyboardService
    {
        /// <summary>
        /// 获取 Windows 10 平板电脑模式输入面板启动程序的完整路径。
        /// </summary>
        public static readonly string TabTip = Path.Combine(Path.GetDirectoryName(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Windows)), "Program Files\\Common Files\\Microsoft Shared\\Ink\\TabTip.exe");
        /// <summary>
        /// Defaults to false; its change callback adds or removes the window handler, so the
        /// handler is present exactly while the value is true.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(VirtualKeyboardService), new PropertyMetadata(BooleanBoxes.FalseBox, new PropertyChangedCallback(OnIsEnabledChanged)));
        /// <summary>
        /// 获取一个值，该值表示是否在点击文本输入框时自动打开屏幕键盘。
        /// </summary>
        /// <param name="obj">拥有当前附加属性的 <see cref="Window"/> 对象。</param>
        public static bool GetIsEnabled(this Window obj) => (bool)obj.GetValue(IsEnabledProperty);
        /// <summary>
        /// 设置一个值，该值表示是否在点击文本输入框时自动打开屏幕键盘。
        /// </summary>
        /// <param name="obj">拥有当前附加属性的 <see cref="Window"/> 对象。</param>
        /// <param name="value">要设置的值。</param>
        public static void SetIsEnabled(this Window obj, bool value) => obj.SetValue(IsEnabledProperty, value);
        /// <summary>
        /// 表示在 <see cref="Window_PreviewMouseUp"/> 中处理后执行判断的静态方法。
        /// </summary>
        /// <param name="element"><see cref="Window_PreviewMouseUp"/> 中经过转型后的 <see cref="UIElement"/> 对象。</param>
        /// <returns>如果可以打开屏幕键盘，返回 true，否则返回 false。</returns>
        public static bool CanOpen(UIElement element) => element != null && (element.AreAnyTouchesOver || element.IsStylusOver);
        /// <summary>
        /// 表示在 <see cref="Window_PreviewMouseUp"/> 中且属性“<see cref="CanOpen(UIElement)"/> == true”时执行的方法。
        /// </summary>
        public static void Open()
        {
            // ShellExecute runs on a thread-pool task so the UI thread does not wait for the
            // launch, and its return value is ignored. TabTip is built from the parent of the
            // Windows folder, so with Windows at C:\Windows it is C:\Program Files\Common
            // Files\Microsoft Shared\Ink\TabTip.exe.
            Task.Run(() => NativeMethods.ShellExecute(IntPtr.Zero, null, TabTip, null, null, NativeMethods.SW_SHOW));
        }
        private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Designer instances are left untouched; at run time a target that is not a Window
            // throws NotSupportedException.
            if (!d.IsInDesignMode())
            {
                if (d is Window window)
                {
                    if ((bool)e.NewValue)
                    {
                        // A preview handler on the window sees releases from any descendant before
                        // they are handled.
                        Mouse.AddPreviewMouseUpHandler(window, Window_PreviewMouseUp);
                    }
                    else
                    {
                        Mouse.RemovePreviewMouseUpHandler(window, Window_PreviewMouseUp);
                    }
                }
                else
                {
                    throw new System.NotSupportedException("仅允许附加到 " + typeof(Window).FullName + " 对象，而非“" + d.GetType().FullName + "”对象。");
                }
            }
        }
        private static void Window_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Checks the element that holds keyboard focus, not the event source. It must be a
            // TextBoxBase or PasswordBox with a touch or the stylus over it, so plain mouse clicks
            // open nothing.
            if (Keyboard.FocusedElement is UIElement element && (element is TextBoxBase || element is PasswordBox) && CanOpen(element))
            {
                Open();
            }
        }
        private static class NativeMethods
        {
            /// <summary>
            /// Show-command value passed as ShellExecute's last argument.
            /// </summary>
            internal const int SW_SHOW = 5;
            [DllImport("Shell32.dll", EntryPoint = "ShellExecute")]
            internal static extern IntPtr ShellExecute(IntPtr hWnd, string lpOperation, string lpFile, string lpParameters,
                string lpDirectory, int nShowCmd);
        }
    }
}
