using System.Drawing;
using System.Windows.Forms;

namespace MireRa.Core
{
    /// <summary>
    /// The program's icon in the notification area while its floating window is shown; double-clicking
    /// it opens the board, its menu the settings. Hide removes it (the program's exit).
    /// </summary>
    public static class TrayIt
    {
        private static NotifyIcon notifyIcon;

        public static void Show()
        {
            if (notifyIcon != null) return;
            notifyIcon = new NotifyIcon { Icon = SystemIcons.Application, Text = "互动课堂", Visible = true };
            notifyIcon.DoubleClick += (s, e) => Modules.Minimize.MinWindow.Default.OnMaximize();
            notifyIcon.ContextMenuStrip = new ContextMenuStrip();
            notifyIcon.ContextMenuStrip.Items.Add("设置", null, (s, e) => new Modules.Setting.SettingWindow().ShowDialog());
        }

        /// <summary>
        /// Does nothing when the icon is not shown.
        /// </summary>
        public static void Hide()
        {
            if (notifyIcon == null) return;
            notifyIcon.Visible = false;
            notifyIcon.Dispose();
            notifyIcon = null;
        }
    }
}
