/*
 * Fills the About view's two version labels from UpdateService and suppresses touch boundary
 * feedback for its scroll viewer.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MireRa.Modules.Setting
{
    /// <summary>
    /// AboutView.xaml 的交互逻辑
    /// </summary>
    public partial class AboutView : UserControl
    {
        public AboutView()
        {
            this.InitializeComponent();

            this.tbVer.Text = "V" + Update.UpdateService.VersionText;
            this.tbVerMin.Text = "(" + Update.UpdateService.VersionMiniText + ")";
        }
        private void scrollViewer_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Marking the event handled stops WPF from moving the whole window when touch
            // scrolling reaches the viewer's edge.
            e.Handled = true;
        }

    }
}
