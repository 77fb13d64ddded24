/*
 * A window that plays a Flash movie, with only one instance at a time. ShowWindow keeps the live
 * window in a static field, so later calls resize and activate that window instead of opening a
 * second one. The Flash ActiveX control is put in a WindowsFormsHost only once the window has
 * loaded. Closing the window disposes the host and clears the static field, and the mustNotify
 * flag decides whether a close also calls MobilePlatformController.
 */
using MireRa.Device;
using MireRa.RemoteControl;
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace MireRa.Modules.Tools.Live
{
    /// <summary>
    /// Interaction logic for LiveControl.xaml
    /// </summary>
    public partial class LiveControl : Window, MireRa.Core.IAlwaysOnTop
    {
        #region 变量

        //Windows宿主控件
        private System.Windows.Forms.Integration.WindowsFormsHost host;
        //FLASH控件
        private AxShockwaveFlashObjects.AxShockwaveFlash axShockwaveFlash1;

        /// <summary>
        /// The only live instance; it is null while no window is open.
        /// </summary>
        private static LiveControl lControl;
        /// <summary>
        /// Set when ShowWindow opens a window and cleared by CloseWindow, so only a close from
        /// outside CloseWindow triggers the controller call.
        /// </summary>
        private static bool mustNotify = false;

        #endregion

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public LiveControl()
        {
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            InitializeComponent();
            this.Icon = new BitmapImage(new Uri("pack://application:,,,/MireRaApp;component/Images/Icon.ico"));
            this.Loaded += LiveControl_Loaded;
        }

        #endregion

        #region 事件

        /// <summary>
        /// Inserted at index 0, the host sits behind the grid's other children; the movie path is
        /// built next to the executing assembly.
        /// </summary>
        private void LiveControl_Loaded(object sender, RoutedEventArgs e)
        {
            //实例化Host（注：System.Windows.Forms为winform程序所属的命名空间）
            host = new System.Windows.Forms.Integration.WindowsFormsHost();
            //实例化FlashPlayer对象
            axShockwaveFlash1 = new AxShockwaveFlashObjects.AxShockwaveFlash();
            //将Flash控件属性赋值给Host
            host.Child = axShockwaveFlash1;
            //将控件加到窗体上
            grid.Children.Insert(0, host);


            //播放Flash的路径
            string str = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), @"Resources\Live\");

            // The full path ends in Resources\Live\flex.swf, beside the executing assembly.
            str += "flex.swf";
            //flash路径
            axShockwaveFlash1.Movie = str;
        }

        #endregion

        #region 公共方法

        /// <summary>
        /// 显示授课窗口
        /// </summary>
        public static void ShowWindow(int width = 0, int heght = 0)
        {
            // An open window is only resized and activated, never opened a second time.
            if (lControl != null)
            {
                ChangedSize(width, heght);
                lControl.Activate();
            }
            else
            {
                lControl = new LiveControl();
                ChangedSize(width, heght);

                lControl.Closed += LauncherWindow_Closed;
                lControl.ShowActivated = true;
                lControl.ShowInTaskbar = true;
                lControl.Owner = App.BoardWindow as Window;
                lControl.Show();
                // The flag is set only after Show, and only for a newly created window.
                mustNotify = true;
            }
        }

        /// <summary>
        /// 改变窗体大小
        /// </summary>
        /// <param name="width">窗体宽度</param>
        /// <param name="heght">窗体高度</param>
        private static void ChangedSize(int width, int heght)
        {
            // A zero width or height leaves the window size as it is.
            if (width != 0 && heght != 0)
            {
                double originalSize = (double)width/heght;
                double currentWidth = 960.0d;
                // The width starts at 960 and keeps the aspect ratio, so 1920x1080 gives 960x540.
                double currentHeight = currentWidth/originalSize;

                double oldWidth = lControl.grid.Width;
                double oldHeight = lControl.grid.Height;
                //高度大于屏幕高度的情况下
                if (currentHeight > SystemParameters.PrimaryScreenHeight - 100)
                {
                    // Tall content is capped at screen height minus 100, and the width is then
                    // rebuilt from the ratio; for example 1080x1920 on a 1080-pixel screen gives
                    // 980 high and 551.25 wide.
                    currentHeight = SystemParameters.PrimaryScreenHeight - 100;
                    currentWidth = currentHeight * originalSize;
                }

                lControl.grid.Width = currentWidth;
                lControl.grid.Height = currentHeight;
                // Shifting by half the size change keeps the window centred, so shrinking from 960
                // to 551.25 wide moves it 204.375 right.
                lControl.Left += (oldWidth - currentWidth) / 2;
                lControl.Top += (oldHeight - currentHeight) / 2;

                //由于改变宽高会窗口出屏幕外的情况，所以进行相应处理
                if (lControl.Top < 0)
                {
                    lControl.Top = 0;
                }
                if (lControl.Left < 0)
                {
                    lControl.Left = 0;
                }
                // A left edge beyond the screen width is pulled back so the window ends at the
                // right edge.
                if (lControl.Left > SystemParameters.PrimaryScreenWidth)
                {
                    lControl.Left = SystemParameters.PrimaryScreenWidth - currentWidth;
                }
                if (lControl.Top > SystemParameters.PrimaryScreenHeight)
                {
                    lControl.Top = SystemParameters.PrimaryScreenHeight- currentHeight;
                }
            }
        }

        //窗口关闭
        private static void LauncherWindow_Closed(object sender, EventArgs e)
        {
            // Only the tracked instance is cleaned up; after the field is cleared ShowWindow
            // creates a new window.
            if (sender == lControl)
            {
                lControl.host.Dispose();

                lControl.Closed -= LauncherWindow_Closed;
                lControl = null;

                if (mustNotify)
                {
                    MobilePlatformController.Instance.OnMouseButtonStatusHooked();
                }
            }
        }

        /// <summary>
        /// 关闭授课窗口
        /// </summary>
        public static void CloseWindow()
        {
            if (lControl != null)
            {
                // Cleared before Close, so the Closed handler skips the controller call.
                mustNotify = false;
                lControl.Close();
            }
        }
        #endregion
    }
}
