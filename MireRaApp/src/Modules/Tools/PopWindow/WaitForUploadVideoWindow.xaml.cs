/*
 * Shows either an upload progress percentage or an error message by switching which of two grids
 * is visible. Both methods run their changes through the window's dispatcher, so they can be
 * called from any thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace MireRa.Modules.Tools.PopWindow {
    /// <summary>
    /// WaitForUploadVideoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class WaitForUploadVideoWindow : Window {
        public WaitForUploadVideoWindow() {
            InitializeComponent();
        }

        public void UpdateProgress(double value) {
            this.Dispatcher.Invoke(new Action(() => {
                grdProgress.Visibility = Visibility.Visible;
                grdError.Visibility = Visibility.Collapsed;
                // The value is not rounded or clamped and uses the current culture's default
                // formatting, so 42.5 shows as "42.5%".
                txtProgress.Text = value.ToString() + "%";
            }));
        }

        public void UpdateError(string info) {
            this.Dispatcher.Invoke(new Action(() => {
                grdProgress.Visibility = Visibility.Collapsed;
                grdError.Visibility = Visibility.Visible;
                txtError.Text = info;
            }));
        }
    }
}
