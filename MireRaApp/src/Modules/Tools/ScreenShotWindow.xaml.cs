/*
 * Captures the screen area beneath this window. On OK it converts the window bounds to device
 * pixels, hides the window, copies that area into a bitmap, passes it through Shoted and closes
 * with true.
 */
using System;
using System.Drawing;
using System.Windows;
using MireRa.CommonUtils.Logger;
using MireRa.Model;

namespace MireRa.Modules.Tools
{
    /// <summary>
    /// 高拍仪截图：窗口盖在要截的区域上，按“截取”后截下窗口下面的屏幕画面，经 Shoted 交出并以 true 关闭。
    /// </summary>
    public partial class ScreenShotWindow : Window
    {
        public ScreenShotWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 截图是否来自高拍仪
        /// </summary>
        public bool IsFromCamer { get; set; }

        /// <summary>
        /// 截图完成时发生
        /// </summary>
        public event Action<ScreenShotModel> Shoted;

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            var model = new ScreenShotModel { ShotLeft = Left, ShotTop = Top, ShotWidth = Width, ShotHeight = Height };
            // WPF 单位换成屏幕像素
            var source = PresentationSource.FromVisual(this);
            // Uses the device scale factor, or 1 when there is no presentation source. For
            // example, at a factor of 1.5, Left 100 and Width 400 become pixel 150 and width 600.
            double sx = source != null ? source.CompositionTarget.TransformToDevice.M11 : 1;
            double sy = source != null ? source.CompositionTarget.TransformToDevice.M22 : 1;
            var rect = new Rectangle((int)(Left * sx), (int)(Top * sy), (int)(Width * sx), (int)(Height * sy));
            // 先藏起自己，只截下面的画面
            Opacity = 0;
            // An empty call at Render priority lets pending rendering run, so the transparent
            // window is drawn before the screen is copied.
            Dispatcher.Invoke(new Action(() => { }), System.Windows.Threading.DispatcherPriority.Render);
            try
            {
                var bitmap = new Bitmap(rect.Width, rect.Height);
                using (var g = Graphics.FromImage(bitmap))
                {
                    g.CopyFromScreen(rect.Left, rect.Top, 0, 0, rect.Size);
                }
                model.CurrentBitmap = bitmap;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                // On failure the window becomes visible again and stays open, and Shoted is not
                // raised.
                Opacity = 1;
                return;
            }
            Shoted?.Invoke(model);
            DialogResult = true;
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
