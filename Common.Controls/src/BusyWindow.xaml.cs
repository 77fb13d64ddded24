/*
 * Stretches a window over the primary screen's work area and exposes the busy indicator's content
 * as a string property.
 */
using System.Windows;

namespace Common.Controls
{
    /// <summary>
    /// BusyWindow.xaml 的交互逻辑
    /// </summary>
    public partial class BusyWindow : Window
    {
        public BusyWindow()
        {
            InitializeComponent();
            // WorkArea leaves out the taskbar, so the window covers only the usable part of the
            // primary screen.
            this.Width = SystemParameters.WorkArea.Width;
            this.Height = SystemParameters.WorkArea.Height;
        }

        public string BusyContent
        {
            get { return BusyIndicator.BusyContent.ToString(); }
            set { BusyIndicator.BusyContent = value; }
        }
    }
}
