/*
 * Hosts the launcher window, which swaps between a login view, a voiceprint login view, a
 * voiceprint setup view and a user view inside one window by toggling Visibility. The constructor
 * builds the user view, wires the window buttons and registers four named actions on
 * AppContext.EventFacade. Other code raises Login, ChangeUser, ChangeLogin and VprSet to drive the
 * view swaps, and OnClosing removes those same names. The static ShowDialog overloads and
 * ForceClose look up the first open launcher in Application.Current.Windows. Two of the overloads
 * reuse that launcher instead of opening another. Closing through the close button, Escape or the
 * QR exit callback logs the user out and ends the window as a dialog or as a plain window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using MireRa.ClassManager.Model;
using MireRa.CommonUtils;
using MireRa.Controls;
using MireRa.Core;
using MireRa.Framework;
using MireRa.Framework.Events;
using MireRa.Interface;
using MireRa.Model;
using MireRa.Services;
using MireRa.Threading.Tasks;
using MireRa.Windows;

using Update;
using TeachingChapter = MireRa.TaskService.ClassroomTask.TeachingChapter;
using AppContext = MireRa.Framework.AppContext;

namespace MireRa.Modules.Login
{
    public partial class LauncherWindow : TWindow
    {
        /// <summary>
        /// Built by CreateUserView. Its DataContext is cast to UserViewModel throughout this class,
        /// so any control returned there must carry a UserViewModel or the member accesses throw.
        /// </summary>
        public UserControl userView;

        public LauncherWindow()
        {
            InitializeComponent();

            // Created before the subscription below reads its DataContext. It starts hidden until
            // OnLogin or OnVprSet(false) shows it.
            userView = CreateUserView();
            userView.Visibility = Visibility.Hidden;
            gridUserView.Children.Add(userView);

            Icon = new BitmapImage(new Uri("pack://application:,,,/MireRaApp;component/Images/Icon.ico"));

            txtInfo.Text = "互动课堂 v" + UpdateService.VersionText;
            // A missing setting is treated as empty, so the mini version text is appended only
            // when ConfigType is present and equals the value checked here.
            if ((ConfigurationManager.AppSettings["ConfigType"] ?? string.Empty) == "测试")
                txtInfo.Text += " (" + UpdateService.VersionMiniText + ")";

            btnMinimize.Click += Minimize_Click;
            btnClose.Click += Close_Click;
            (this.userView.DataContext as UserViewModel).exitQRLoginaction += QRLoginClose;

            // These names must match the Remove calls in OnClosing. ChangeLogin and VprSet unbox
            // their payload as bool, so raising them with any other payload throws
            // InvalidCastException.
            AppContext.EventFacade.AddAction("Login", OnLogin);
            AppContext.EventFacade.AddAction("ChangeUser", OnChangeUser);
            AppContext.EventFacade.AddAction("ChangeLogin", p => OnChangeLogin((bool)p));
            AppContext.EventFacade.AddAction("VprSet", p => OnVprSet((bool)p));

            // PreviewKeyDown tunnels, so this handler sees keys before the focused child control
            // does.
            PreviewKeyDown += LauncherWindow_PreviewKeyDown;
        }

        public LauncherWindow(bool isActivating)
            : this()
        {
            // The chained constructor has already run, so loginView exists here.
            loginView.IsActivating = isActivating;
        }

        /// <summary>
        /// 创建用户视图对象，子类可重写该方法来自定义界面
        /// </summary>
        protected virtual UserControl CreateUserView()
        {
            return new UserView();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // A pending login is cancelled only while the login view is still visible; once
            // OnLogin hides it, nothing is cancelled.
            if (loginView.Visibility == Visibility.Visible)
            {
                var loginVM = loginView.DataContext as LoginViewModel;
                loginVM.CancelLoginAction();
            }
            AppContext.EventFacade.Remove("Login");
            AppContext.EventFacade.Remove("ChangeUser");
            AppContext.EventFacade.Remove("ChangeLogin");
            AppContext.EventFacade.Remove("VprSet");
        }

        private void OnLogin()
        {
            // The score post runs on the default thread-pool scheduler and nothing here waits on
            // it, so login handling continues at once.
            Task.Factory.StartNew(() =>
            {
                UserManager.Instance.PostUserScore(UserManager.Instance.UserCacheData.UserInfo.UserId, UserManager.Instance.UserCacheData.UserInfo.PlatformCode, "JF000063");
            }, TaskScheduler.Default);
            var uvm = userView.DataContext as UserViewModel;
            // Runs before the ClassName check below.
            uvm.InitializeData();
            if (userView is UserViewPad)
            {
                (userView.DataContext as UserViewModel).MyCoursewareViewModel.ReLoad();
            }

            // 判断是不是被TS唤醒后第一次运行，如果是则弹出班级选择界面
            if (string.IsNullOrEmpty(uvm.ClassName) && Application.Current.Properties["StartedByTS"] != null)
            {
                // In this branch the user view stays hidden while class selection happens through
                // the login view.
                userView.Visibility = Visibility.Hidden;
                loginView.Visibility = Visibility.Visible;
                if (vprLoginView.Visibility == Visibility.Visible)
                {
                    vprLoginView.Visibility = Visibility.Hidden;
                    vprLoginView.Release();
                }

                var loginViewModel = this.loginView.DataContext as LoginViewModel;
                var userCache = UserManager.Instance.UserCacheData;
                // The query URL is the platform base URL with the class-student request path
                // appended.
                var realStuQuery = userCache.UserInfo.PlatformData.PlantFormUrl + AppConfig.queryClassStudentReq;

                // The first delegate shows the class error view with the "Empty" case and a null
                // collection passed by ref. The second delegate restores the user view and repeats
                // the refresh from the other branch. Because ClassName was empty here, it then
                // always opens class management.
                AsyncHelper.DoAsync(() =>
                {
                    ClassCollection collection = null;
                    loginViewModel.ShowClassErrorView(this.loginView, "Empty", userCache, realStuQuery, ref collection);
                }, (e) =>
                {
                    userView.Visibility = Visibility.Visible;
                    loginView.Visibility = Visibility.Hidden;
                    vprLoginView.Visibility = Visibility.Hidden;

                    UserManager.Instance.UpdateStudentInfo();
                    AssociateBookManager.Instance.UpdateLocalTextBooksInfo();
                    AssociateBookManager.Instance.UpdateLocalChapterInfo(new System.Collections.ObjectModel.ObservableCollection<TeachingChapter>(UserManager.Instance.GetAllRootTeachingChapter()));
                    uvm.ClassManageCommand.Execute(null);
                });
            }
            else
            {
                userView.Visibility = Visibility.Visible;
                loginView.Visibility = Visibility.Hidden;
                if (vprLoginView.Visibility == Visibility.Visible)
                {
                    vprLoginView.Visibility = Visibility.Hidden;
                    vprLoginView.Release();
                }

                // Refresh order is student info, then textbook info, then chapter info built from
                // all root teaching chapters.
                UserManager.Instance.UpdateStudentInfo();
                AssociateBookManager.Instance.UpdateLocalTextBooksInfo();
                AssociateBookManager.Instance.UpdateLocalChapterInfo(new System.Collections.ObjectModel.ObservableCollection<TeachingChapter>(UserManager.Instance.GetAllRootTeachingChapter()));
                // For example, a user with no class name gets class management opened right after
                // login.
                if (string.IsNullOrEmpty(uvm.ClassName))
                {
                    uvm.ClassManageCommand.Execute(null);
                }
            }


            // The online check starts only for QR logins.
            if (GlobalConstantCU.IsQRLogin)
            {
                (userView.DataContext as UserViewModel).StartIsOnlineCheck();
            }
        }

        private void OnChangeUser()
        {
            var vm = loginView.DataContext as LoginViewModel;
            // Reloads the locally stored users so the login list is current before the login view
            // is shown again.
            vm.UserLoginInfoCollection = UserManager.Instance.GetLocalUser();

            userView.Visibility = Visibility.Hidden;
            loginView.Visibility = Visibility.Visible;
        }

        private void OnChangeLogin(bool isVprLogin)
        {
            // Init and Release are paired with showing and hiding the voiceprint view. OnLogin
            // also releases it when it hides a visible one.
            if (isVprLogin)
            {
                loginView.Visibility = Visibility.Hidden;
                vprLoginView.Visibility = Visibility.Visible;
                vprLoginView.Init();
                //上报声纹登录
                App.Statistics.Behavior(ICModuleEnum.VPR_LOGIN);
            }
            else
            {
                loginView.Visibility = Visibility.Visible;
                vprLoginView.Visibility = Visibility.Hidden;
                vprLoginView.Release();
            }
        }

        private void OnVprSet(bool isVprSet)
        {
            if (isVprSet)
            {
                // Voiceprint setup replaces the whole normal grid, not only the user view.
                normalGrid.Visibility = Visibility.Hidden;
                vprSetGrid.Visibility = Visibility.Visible;
                userView.Visibility = Visibility.Hidden;
                vprSetView.Visibility = Visibility.Visible;
                vprSetView.Init();
            }
            else
            {
                normalGrid.Visibility = Visibility.Visible;
                vprSetGrid.Visibility = Visibility.Hidden;
                userView.Visibility = Visibility.Visible;
                vprSetView.Visibility = Visibility.Hidden;
                vprSetView.Release();
            }
        }
        /// <summary>
        /// 强制关闭登录窗口
        /// </summary>
        public static void ForceClose(bool? dialogResult = false)
        {
            // dialogResult defaults to false, so a forced close reports a cancelled dialog unless
            // the caller passes otherwise.
            var launcherWindow = Application.Current.Windows.OfType<LauncherWindow>().FirstOrDefault();
            if (launcherWindow != null)
            {
                // In WPF, setting DialogResult on a window shown with ShowDialog closes it and
                // returns that value. A modeless window is closed directly.
                if (launcherWindow.ShowingAsDialog())
                {
                    ((Window)launcherWindow).DialogResult = dialogResult;
                }
                else
                {
                    launcherWindow.Close();
                }
            }
        }

        /// <summary>
        /// 将登录窗口显示为对话框形式
        /// </summary>
        public static bool? ShowDialog()
        {
            var launcherWindow = Application.Current.Windows.OfType<LauncherWindow>().FirstOrDefault();
            if (launcherWindow != null)
            {
                // Unlike the other overloads, an existing launcher is closed rather than reused.
                // The new one is created with isActivating set to true.
                launcherWindow.Close();
            }
            launcherWindow = new LauncherWindow(true);
            launcherWindow.Owner = App.BoardWindow as Window;
            return ((Window)launcherWindow).ShowDialog();
        }
        public static bool? ShowDialog(System.Windows.Window owner)
        {
            var launcherWindow = Application.Current.Windows.OfType<LauncherWindow>().FirstOrDefault();
            if (launcherWindow == null)
            {
                // Created through AppContext.Resolve instead of new, so construction is left to
                // AppContext.
                launcherWindow = AppContext.Resolve<LauncherWindow>();
                launcherWindow.Owner = owner;
                return ((Window)launcherWindow).ShowDialog();
            }
            else
            {
                launcherWindow.Activate();
                launcherWindow.FlashWindow();

                // Returning null tells the caller that no new dialog ran because an existing
                // launcher was brought forward.
                return null;
            }
        }

        /// <summary>
        /// 当登录窗口已存在时，激活并闪动该窗口
        /// </summary>
        public static bool? ShowDialog<T>(Window owner, Action<T> showBeforeAction, T state)
        {
            var launcherWindow = Application.Current.Windows.OfType<LauncherWindow>().FirstOrDefault();
            if (launcherWindow == null)
            {
                launcherWindow = AppContext.Resolve<LauncherWindow>();
                try
                {
                    // Topmost is set only when there is no owner, so an ownerless launcher stays
                    // in front. Exceptions from the owner assignment are ignored, so the dialog
                    // still opens.
                    launcherWindow.Topmost = owner == null;
                    launcherWindow.Owner = owner;
                }
                catch (Exception)
                {

                }
                // Invoked with the caller's state after the owner is set and before ShowDialog
                // starts its blocking modal loop.
                if (showBeforeAction != null)
                {
                    showBeforeAction.Invoke(state);
                }
                return ((Window)launcherWindow).ShowDialog();
            }
            else
            {
                launcherWindow.Activate();
                launcherWindow.FlashWindow();
                return null;
            }
        }

        private void LauncherWindow_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            Key key = e.Key;
            switch (key)
            {
                case Key.Escape:
                    {
                        // Escape closes the window only while ContentPresenter is visible. When it
                        // is collapsed, an inner content page is showing instead.
                        if (ContentPresenter.Visibility == System.Windows.Visibility.Visible)
                        {
                            this.Close_Click(null, null);
                        }
                        break;
                    }
                // Return is routed in priority order: the login command, then the user view's
                // start command, then the chapter selection confirm.
                case Key.Return:
                    {
                        if (loginView.IsVisible)
                        {
                            var loginVM = loginView.DataContext as LoginViewModel;
                            loginVM.LoginCommand.Execute();
                        }
                        else if (userView.IsVisible)
                        {
                            (userView.DataContext as UserViewModel).StartCommand.Execute(null);
                        }
                        else if (ContentPresenter.Visibility == Visibility.Collapsed && InnerContent.Content is ChapterSelectView)
                        {
                            (InnerContent.Content as ChapterSelectView).SureCommand.Execute(null);
                        }
                        break;
                    }
                case Key.Back:
                    {
                        // Back closes the inner content only while ContentPresenter is collapsed,
                        // and it relies on that content implementing IWindow.
                        if (ContentPresenter.Visibility == Visibility.Collapsed)
                        {
                            (InnerContent.Content as IWindow).Close();
                        }
                        break;
                    }
            }
        }

        private void QRLoginClose(int i)
        {
            // The flag is cleared first, so the Close_Click call below skips ExitQRLogin.
            GlobalConstantCU.LatestLoginFlag = "";
            this.Close_Click(null, null);
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // For example, closing with the button while a flag is set calls ExitQRLogin with that
            // flag. After QRLoginClose the flag is empty and this step is skipped.
            if (!string.IsNullOrEmpty(GlobalConstantCU.LatestLoginFlag))
            {
                (userView.DataContext as UserViewModel).ExitQRLogin(GlobalConstantCU.LatestLoginFlag);
            }
            // Logout runs on every close path through this method, whether or not a QR login was
            // active.
            UserManager.Instance.LoginOut();
            if (this.ShowingAsDialog())
            {
                ((Window)this).DialogResult = false;
            }
            else
            {
                this.Close();
            }
        }

        private void Minimize_Click(object sender, RoutedEventArgs e)
        {
            // Minimizing only changes WindowState. The current view and login state stay as they
            // are.
            this.WindowState = WindowState.Minimized;
        }
    }
}
