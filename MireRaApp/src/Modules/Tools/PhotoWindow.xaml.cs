/*
 * Shows a live camera preview and lets the user capture one frame, capture several frames or cut a
 * region from the preview. The constructor passes the player, preview border and busy ring to
 * PhotoWindowViewModel and subscribes to its popup and close events. On load it records the
 * preview's screen centre, loads devices and then starts the stream. A window hook forwards device
 * plug and unplug messages to the view model. On closing, owned windows are closed. On close, the
 * stream is stopped and the board window is restored unless restoreBoardWindow was cleared.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using MireRa.CommonUtils;
using MireRa.CommonUtils.Logger;
using MireRa.CommonUtils.PopWindow;
using MireRa.Core;
using MireRa.Model;
using MireRa.Windows;

namespace MireRa.Modules.Tools
{
    /// <summary>
    /// PhotoWindow.xaml 的交互逻辑
    /// </summary>
    public sealed partial class PhotoWindow : Window, ITopmostWindow
    {

        /// <summary>
        /// 视频的中心点
        /// </summary>
        Point centerPoint;

        /// <summary>
        /// 摄像头的视图模型
        /// </summary>
        PhotoWindowViewModel _viewModel;

        /// <summary>
        /// 拍照上传的界面
        /// </summary>
        PhotoCapCellection pcc;

        /// <summary>
        /// 截图的界面
        /// </summary>
        ScreenShotWindow screenShot;

        /// <summary>
        /// 关闭时是否需要还原白板
        /// </summary>
        bool restoreBoardWindow = true;

        public PhotoWindow()
        {
            InitializeComponent();
            videoPlayer.ExceptionEvent += player_ExceptionEvent;
            // The view model drives these three controls directly, so it must be built after
            // InitializeComponent has created them.
            _viewModel = new PhotoWindowViewModel(this.videoPlayer, this.bor, this.busyLoadProgressRing);
            _viewModel.OnClosePopup += OnClosePopup;
            _viewModel.OnOpenPopup += OnOpenPopup;
            _viewModel.OnClose += OnClose;
            this.DataContext = _viewModel;
            this.Loaded += PhotoWindow_OnLoaded;
        }

        /// <summary>
        /// 关闭
        /// </summary>
        private void OnClose()
        {
            // Closes the screenshot child window if one was opened, then closes this window.
            if(pcc != null)
            {
                pcc.Close();
            }

            if(screenShot != null)
            {
                screenShot.Close();
            }

            this.Close();
        }

        /// <summary>
        /// 打开界面
        /// </summary>
        private void OnOpenPopup()
        {
            // Each capture and transform button is disabled while the busy ring is shown, so no
            // second action can start; OnClosePopup re-enables the same seven buttons.
            this.busyLoadProgressRing.IsOpen = true;
            this.btnCapOne.IsEnabled = false;
            this.btnCapCut.IsEnabled = false;
            this.btnCapMore.IsEnabled = false;
            this.btnLeftTranse.IsEnabled = false;
            this.btnRightTranse.IsEnabled = false;
            this.btnSmall.IsEnabled = false;
            this.btnZoom.IsEnabled = false;
        }

        /// <summary>
        /// 关闭界面
        /// </summary>
        private void OnClosePopup()
        {
            this.busyLoadProgressRing.IsOpen = false;
            this.btnCapOne.IsEnabled = true;
            this.btnCapMore.IsEnabled = true;
            this.btnCapCut.IsEnabled = true;
            this.btnLeftTranse.IsEnabled = true;
            this.btnRightTranse.IsEnabled = true;
            this.btnSmall.IsEnabled = true;
            this.btnZoom.IsEnabled = true;
        }

        private void player_ExceptionEvent(Exception e)
        {
            if(e is OutOfMemoryException)
            {
                // A failure while stopping is swallowed, so the error message and the close still
                // run.
                try
                {
                    this.videoPlayer.SignalToStop();
                }catch
                {
                }

                Msg.ShowError("内存不足，请重试。");
                // The board is restored on close only when this window is owned by the board
                // window.
                restoreBoardWindow = this.Owner == App.BoardWindow;
                Close();
            }
            else
            {
                Log.Error("高拍仪出现异常:" + e.Message);
                // For other errors the window stays open, and a modal auto-hiding message is shown
                // over it.
                MessageWindowAutoHide mw = new MessageWindowAutoHide("高拍仪出现异常，请退出重新连接后再试。", MireRa.CommonUtils.PopWindow.EMessageType.ok);

                mw.Owner = this;
                mw.ShowDialog();
            }
            
            // Runs in both branches, so a failed load never leaves the busy ring spinning.
            busyLoadProgressRing.IsOpen = false;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // OnSourceInitialized is the earliest point at which the window handle exists, which
            // both the hook and the USB registration need.
            HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            if(source != null)
            {
                IntPtr hWnd = source.Handle;
                source.AddHook(HwndHandler);
                UsbNotification.RegisterUsbDeviceNotification(hWnd);
            }

        }

        /// <summary>
        /// Hwnds the handler.
        /// </summary>
        /// <param name="hwnd">The HWND.</param>
        /// <param name="msg">The MSG.</param>
        /// <param name="wparam">The wparam.</param>
        /// <param name="lparam">The lparam.</param>
        /// <param name="handled">if set to <c>true</c> [handled].</param>
        /// <returns>System.IntPtr.</returns>
        IntPtr HwndHandler(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam,
            ref bool handled)
        {
            const int WM_DEVICECHANGE = 0x0219;//设备状态改变
            const int DBT_DEVICEARRIVAL = 0x8000; //设备插入
            const int DBT_DEVICEREMOVECOMPLETE = 0x8004; //设备拨出

            if(msg == WM_DEVICECHANGE)
            {
                // For WM_DEVICECHANGE, wparam carries the event code; any code other than arrival
                // or removal is ignored.
                int DevType = (int)wparam;
                switch(DevType)
                {
                    case DBT_DEVICEARRIVAL://设备插入
                        VM.NotifyDeviceChange();

                        break;
                    case DBT_DEVICEREMOVECOMPLETE: //设备拨出
                        VM.NotifyDeviceRemove();

                        break;
                }
            }

            // The message is never marked handled, so WPF's own processing still sees it.
            handled = false;
            return IntPtr.Zero;
        }

        private void PhotoWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Computed once at load. For example, if bor's top-left is at screen (100,50) and
            // CapInfo is 640x480, the centre is (420,290). Later moves of the window do not update
            // it, and btnCapCut_Click relies on this value.
            centerPoint = GetCenterPoint();
            BorderHelper.SetWindowNoBorder(new WindowInteropHelper(this).Handle);
            // ContinueWith without options runs whether loading succeeded or faulted. The
            // scheduler makes Start run on the UI thread.
            VM.LoadDevicesAsync().ContinueWith(parent =>
            {
                VM.Start();
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        protected override void OnClosed(EventArgs e)
        {
            // The stream is stopped before the base close logic runs and the busy ring is
            // disposed.
            VM.Stop();
            base.OnClosed(e);
            busyLoadProgressRing.Dispose();
            var board = App.BoardWindow;
            if(board != null && restoreBoardWindow)
            {
                board.Restore();
            }
        }

        private Point GetCenterPoint()
        {
            double x = this.bor.PointToScreen(new Point(0, 0)).X + VM.CapInfo.Width / 2;
            double y = this.bor.PointToScreen(new Point(0, 0)).Y + VM.CapInfo.Height / 2;

            return new Point(x, y);
        }

        private PhotoWindowViewModel VM
        {
            get
            {
                // Returns null if DataContext is ever replaced with another type, and every VM
                // call would then throw.
                return DataContext as PhotoWindowViewModel;
            }
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            restoreBoardWindow = this.Owner == App.BoardWindow;
            Close();
        }

        private void btnCapOne_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // When the check returns true, nothing is captured and the window stays open.
            if(GlobalMethod.CheckMaxBoardNum(1))
            {
                return;
            }

            VM.CaptureCommand.Execute();
            Close();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            // If a handler cancelled the close, owned windows are left open.
            if(e.Cancel)
            {
                return;
            }

            //关闭关联的窗体
            foreach(Window win in OwnedWindows)
            {
                if(win != null)
                {
                    // Windows that the extension reports as modal get DialogResult false, so their
                    // ShowDialog callers see a cancel.
                    if(win.ShowingAsDialog())
                    {
                        win.DialogResult = false;
                    }
                    win.Close();
                }
            }
        }

        private void btnCapMore_Click(object sender, RoutedEventArgs e)
        {
            // This window closes only when the multi-capture dialog returns true; false or null
            // keeps it open.
            bool? result = new PhotoCapCellection(this).ShowDialog();
            if(result == true)
            {
                Close();
            }
        }

        private void btnCapCut_Click(object sender, RoutedEventArgs e)
        {
            double width = bor.Width;
            double height = bor.Height;
            Rect rect = Rect.Empty;



            // When the image is turned left or right, width and height swap around the same
            // centre. For example, with bor 400x300 and centre (420,290), the rectangle is left
            // 270, top 90, size 300x400.
            if(VM.CapInfo.TransRightOrLeft)
            {
                rect = new Rect(this.centerPoint.X - height / 2, this.centerPoint.Y - width / 2, height, width);
            }
            else
            {
                rect = new Rect(this.centerPoint.X - width / 2, this.centerPoint.Y - height / 2, width, height);
            }
            screenShot = new ScreenShotWindow();
            screenShot.IsFromCamer = true;
            // This is the ratio of physical pixels to WPF units, for example 1920/1280 = 1.5 at
            // 150% scaling. Only Top and Left are divided by it.
            double zoomScale = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width / SystemParameters.PrimaryScreenWidth;
            screenShot.Top = rect.Top / zoomScale;
            screenShot.Left = rect.Left / zoomScale;
            screenShot.Width = rect.Width;
            screenShot.Height = rect.Height;
            screenShot.toolPanel.Visibility = System.Windows.Visibility.Visible;
            screenShot.Shoted += screenShot_Shoted;

            screenShot.Owner = this;

            // The toolbar is hidden while the cut overlay is shown, and it becomes visible again
            // after the dialog unless the window closed.
            this.grdTools.Visibility = Visibility.Hidden;
          
            bool? result = screenShot.ShowDialog();
            if(result == true)
            {
                Close();
            }

            this.grdTools.Visibility = Visibility.Visible;
           
        }

        /// <summary>
        /// 将截图发送到画板上
        /// </summary>
        /// <param name="model"></param>
        void screenShot_Shoted(ScreenShotModel model)
        {
            // The cut image is published as a CapCutEvent through the application's event facade
            // for any subscriber.
            MireRa.Framework.AppContext.EventFacade
               .GetEvent<MireRa.Common.CapCutEvent>().Publish(model);
        }

        /// <summary>
        /// 是否有摄像头
        /// </summary>
        /// <returns></returns>
        internal bool HasCamera()
        {
            // Delegates to the view model. It needs DataContext to still hold the view model.
            return VM.HasCamera();
        }
    }
}
