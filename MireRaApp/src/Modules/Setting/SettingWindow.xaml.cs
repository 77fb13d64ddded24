using System.Windows;

namespace MireRa.Modules.Setting
{
    /// <summary>
    /// The settings: about (version and release notes), the update check and download, and the
    /// licence code entry; opened from the tray icon's menu.
    /// </summary>
    public partial class SettingWindow : Window
    {
        public SettingWindow()
        {
            InitializeComponent();
        }
    }
}
