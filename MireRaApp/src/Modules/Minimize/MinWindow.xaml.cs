using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using MireRa.CommonUtils;
using MireRa.Core;
using MireRa.Model;
using MireRa.Modules.Login;
using MireRa.RemoteControl;
using Application = System.Windows.Application;

namespace MireRa.Modules.Minimize
{
    /// <summary>
    /// The program's first window: a small floating bar that stays on screen while the board is
    /// minimized or not yet opened. When first shown it opens the login (LauncherWindow); after a
    /// login, or a click on it, it opens the board window (OnMaximize) and hides itself.
    /// </summary>
    public partial class MinWindow : Window
    {
        private static MinWindow _default;

        /// <summary>
        /// The single floating window, created on first use (on the UI thread).
        /// </summary>
        public static MinWindow Default
        {
            get { return _default ?? (_default = new MinWindow()); }
        }

        /// <summary>
        /// Opens the board (with the login first when nobody is signed in).
        /// </summary>
        public ICommand Maximize { get; private set; }

        private MinWindow()
        {
            InitializeComponent();
            Maximize = new DelegateCommand(OnMaximize);
            DataContext = this;
            // Docked at the right edge, a little below the middle of the work area.
            Loaded += (s, e) =>
            {
                Left = SystemParameters.WorkArea.Right - ActualWidth;
                Top = SystemParameters.WorkArea.Top + SystemParameters.WorkArea.Height * 0.6;
            };
            ContentRendered += MinWindow_ContentRendered;
        }

        private void MinWindow_ContentRendered(object sender, EventArgs e)
        {
            ContentRendered -= MinWindow_ContentRendered;
            TrayIt.Show();
            // The first showing opens the login; a completed login goes straight to the board.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (ShowLogin()) OnMaximize();
            }), DispatcherPriority.Background);
        }

        /// <summary>
        /// Shows the login dialog; true when a teacher signed in or chose the anonymous login.
        /// </summary>
        private bool ShowLogin()
        {
            return LauncherWindow.ShowDialog(this) == true;
        }

        private static bool IsSignedIn
        {
            get { return App.IsLogin || Equals(Application.Current.Properties["IsAnonymous"], "True"); }
        }

        /// <summary>
        /// Opens the board window full screen (creating it the first time) and hides this bar.
        /// Without a signed-in teacher the login is shown first, and a cancelled login leaves the bar.
        /// </summary>
        public void OnMaximize()
        {
            if (!IsSignedIn)
            {
                // A login dialog that is already open is only brought to the front.
                if (Application.Current.Windows.OfType<LauncherWindow>().Any())
                {
                    LauncherWindow.ShowDialog(this);
                    return;
                }
                if (!ShowLogin()) return;
            }

            var board = App.BoardWindow as MainWindow;
            if (board == null)
            {
                // The teacher's workspace folders (temp, pictures, board writings) come first.
                GlobalMethod.InitCreatDirFolder(App.User != null ? App.User.UserId : GlobalConstant.FolderName_UnknowUser);
                board = new MainWindow();
                board.Show();
                // Until GlobalMethod.Exit ends the session, a crash is reported and the lesson files cleared.
                AppDomain.CurrentDomain.UnhandledException += GlobalMethod.CurrentDomain_UnhandledException;
                // The lesson's classroom on the LAN (the student tablets) and the phone remote run
                // from the opening of the board (ClassManager takes the anonymous class when none is set).
                // NetStartHelper picks the LAN address the classroom runs on (loopback without a network).
                if (Net.NetStartHelper.Startup())
                {
                    Net.ClassManager.Instance.Start();
                    Net.ClassManager.Instance.LocalNetworkStateChangedNotify += ICPenServiceController.Current.ChangedNetworkState;
                    Net.ClassManager.Instance.StartNetMonitor();
                }
                MobilePlatformController.Instance.Start();
            }
            board.Restore();
            // The courseware chosen at login (LauncherWindowEx) opens on the board, once.
            var courseware = Application.Current.Properties["CoursewarePathInner"] as string;
            Application.Current.Properties.Remove("CoursewarePathInner");
            if (!string.IsNullOrEmpty(courseware)) Edu.Instance.OpenEdu(courseware);
            Hide();
        }

        /// <summary>
        /// Shown again when the board is minimized.
        /// </summary>
        public void OnMinimize()
        {
            Show();
            Activate();
        }

        /// <summary>
        /// While the board is minimized the phone remote gets the teacher's screen instead of the
        /// board: the screen is captured as one page and pushed when it differs from the last one
        /// sent (preMd5, updated here).
        /// </summary>
        public void OnScreenshot(int boardCount, ref string preMd5)
        {
            byte[] jpeg;
            try
            {
                jpeg = CaptureScreen();
            }
            catch (Exception ex)
            {
                Logger.Log.Error("截屏失败", ex);
                return;
            }
            string md5;
            using (var hash = MD5.Create())
            {
                md5 = string.Concat(hash.ComputeHash(jpeg).Select(b => b.ToString("x2")));
            }
            if (md5 == preMd5) return;
            preMd5 = md5;

            var update = new BoardUpdateDataModelForAndroid
            {
                AddList = new List<BoardUpdateItem> { new BoardUpdateItem(md5, jpeg, true) { Index = 0 } },
                CurrentBoardIndex = 0,
                BoardCount = boardCount
            };
            var notify = new TeacherNotifyCommandData { Command = TeacherNotifyOperType.UpdateBoard, CommandParams = update };
            MobilePlatformController.Instance.NotifyRemoteController(Encoding.UTF8.GetBytes(JsonHelper.Serialize(notify)), true);
        }

        private static byte[] CaptureScreen()
        {
            var bounds = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            using (var bitmap = new Bitmap(bounds.Width, bounds.Height))
            using (var stream = new MemoryStream())
            {
                using (var g = Graphics.FromImage(bitmap))
                {
                    g.CopyFromScreen(bounds.Location, System.Drawing.Point.Empty, bounds.Size);
                }
                bitmap.Save(stream, ImageFormat.Jpeg);
                return stream.ToArray();
            }
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }
    }
}
