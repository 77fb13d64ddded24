/*
 * Window hosting the file transfer view; each instance gets a fresh SendFileWindowViewModel as its
 * data context, and the close button just closes it.
 */
using System.Windows;

namespace MireRa.Modules.More
{
    /// <summary>
    /// 文件传输：选文件发给在线学生，显示各文件的进度（由“更多”菜单打开）
    /// </summary>
    public partial class FileTransferWindow : Window
    {
        public FileTransferWindow()
        {
            InitializeComponent();
            DataContext = new SendFileWindowViewModel();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
