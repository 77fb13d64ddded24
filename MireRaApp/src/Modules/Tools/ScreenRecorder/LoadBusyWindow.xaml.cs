/*
 * Has no code beyond loading its markup; the caller shows and closes it.
 */
using System.Windows;

namespace MireRa.Modules.Tools.ScreenRecorder
{
    /// <summary>
    /// 保存录课视频时盖在白板上的等待层
    /// </summary>
    public partial class LoadBusyWindow : Window
    {
        public LoadBusyWindow()
        {
            InitializeComponent();
        }
    }
}
