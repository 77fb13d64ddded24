/*
 * Dialog owned by a PhotoWindow that runs that window's capture command once for each Shoot press
 * and counts the shots. It closes with true on Finish and false on Cancel.
 */
using System.Windows;
using MireRa.Core;

namespace MireRa.Modules.Tools
{
    /// <summary>
    /// 高拍仪连拍：每按一次“拍照”就把当前画面放进白板，按“完成”后关闭高拍仪窗口。
    /// </summary>
    public partial class PhotoCapCellection : Window
    {
        private readonly PhotoWindow photoWindow;
        private int count;

        public PhotoCapCellection(PhotoWindow photoWindow)
        {
            InitializeComponent();
            this.photoWindow = photoWindow;
            Owner = photoWindow;
        }

        private void BtnShoot_Click(object sender, RoutedEventArgs e)
        {
            // 白板页数已满时不再拍
            if (GlobalMethod.CheckMaxBoardNum(1))
            {
                return;
            }
            (photoWindow.DataContext as PhotoWindowViewModel).CaptureCommand.Execute();
            count++;
            txtCount.Text = string.Format("已拍 {0} 张", count);
            btnFinish.IsEnabled = true;
        }

        private void BtnFinish_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
