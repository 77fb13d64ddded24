/*
 * ShowDialog imitates a modal dialog without blocking. It disables the owner, shows the dialog
 * modelessly and returns at once. The dialog's Closed handler then re-enables and activates the
 * owner.
 */
using System;
using System.Windows;
using System.Windows.Interop;

namespace MireRa.Controls
{
    /// <summary>
    /// 不阻塞调用者的模态对话框：显示期间禁用其所有者窗口，关闭后恢复并激活所有者
    /// </summary>
    public static class DialogHelper
    {
        public static void ShowDialog(Window owner, Window dialog)
        {
            // With a null owner the dialog is simply shown modelessly and nothing is disabled.
            if (owner != null)
            {
                owner.IsEnabled = false;
                dialog.Closed += delegate
                {
                    owner.IsEnabled = true;
                    owner.Activate();
                };
            }
            dialog.Show();
        }

        /// <summary>
        /// 窗口句柄已创建但窗口未显示
        /// </summary>
        public static bool HwndCreatedButNotShown(this Window window)
        {
            // The handle is non-zero once the native window exists, even before the window is
            // first shown.
            return new WindowInteropHelper(window).Handle != IntPtr.Zero && !window.IsVisible;
        }
    }
}
