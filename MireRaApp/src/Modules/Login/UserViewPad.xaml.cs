/*
 * Drives the login pad: it shows the screen-sharing state, polls the local IPv4 adapters while
 * loaded, and opens a dialog for choosing the working adapter. The sharing state comes from the
 * event facade, once as an initial query and then as SreenDisplayEvent notifications, and every
 * update is marshalled onto the UI thread. Loaded starts a three-second polling timer and Unloaded
 * stops and drops it, so polling only runs while the control is in the visual tree. One
 * NetInformation instance holds the adapter list; it is refreshed in place, bound to netGrid, and
 * decides whether the select-adapter command is enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MireRa.Common;
using MireRa.CommonUtils;
using MireRa.Controls;
using MireRa.Framework;
using MireRa.Interface;
using MireRa.Modules.Login.NetworkCardsSelect;
using MireRa.Net;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using AppContext = MireRa.Framework.AppContext;

namespace MireRa.Modules.Login
{
    /// <summary>
    /// UserViewPad.xaml 的交互逻辑
    /// </summary>
    public partial class UserViewPad : TUserControl
    {
        #region 调PPT放映
        /// <summary>
        /// Native entry point for screen projection, called straight from the same-screen button's
        /// click handler.
        /// </summary>
        [DllImport("openproject.dll", EntryPoint = "OpenProject")]
        public static extern void OpenProject();
        #endregion

        #region members

        public UserViewModel ViewModel { get; private set; }

        /// <summary>
        /// Kept so the polling refresh can push new adapter lists into the dialog while it is open;
        /// a new window replaces it each time the command runs.
        /// </summary>
        private NetworkCardsSelectWindow networkCardsSelectWindow;
        /// <summary>
        /// 计时器
        /// </summary>
        private SingleThreadTimer timer;

        /// <summary>
        /// 网卡信息
        /// </summary>
        private NetInformation netInformation = new NetInformation();

        /// <summary>
        /// 网关列表 Key:网关 Value:对应网络接口类型
        /// </summary>
        private Dictionary<string, NetworkInterfaceType> netInfoDictionary = new Dictionary<string, NetworkInterfaceType>();

        #endregion

        #region construct

        public UserViewPad()
        {
            InitializeComponent();
            // The initial state is read once here; later changes arrive through the subscription
            // on the next line.
            SetControlStatus(AppContext.EventFacade.Func<bool>("GetProjectionDisplayAvailable"));
            AppContext.EventFacade.GetEvent<SreenDisplayEvent>().Subscribe(SetControlStatus);
            ViewModel = new UserViewPadModel();
            this.DataContext = ViewModel;
        }

        /// <summary>
        /// Can be called from any thread and applies the change with BeginInvoke, so the caller is
        /// not blocked; true shows the green active icon and false the grey one, and the status
        /// text offers the opposite action.
        /// </summary>
        private void SetControlStatus(bool displayAvailable)
        {
            Logger.Log.Info("接收同屏");
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (displayAvailable)
                {
                    txtScreen.Text = "正在同屏...";
                    txtScreen.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00b904"));
                    imgScreen.Source = new BitmapImage(new Uri("pack://application:,,,/MireRaApp;component/Images/LoginPad/同步图标 开启 26x26.png", UriKind.Absolute));
                    txtStatus.Text = "关闭";
                }
                else
                {
                    txtScreen.Text = "同屏已关闭";
                    txtScreen.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#616161"));
                    imgScreen.Source = new BitmapImage(new Uri("pack://application:,,,/MireRaApp;component/Images/LoginPad/同步图标 关闭 26x26.png", UriKind.Absolute));
                    txtStatus.Text = "开启";
                }
                
            }));
        }

        /// <summary>
        /// Callback from the adapter dialog: it sets IsEnabled to true and records the chosen
        /// adapter in the shared NetInformation.
        /// </summary>
        private void ChangeWorkingNet(NetDescription netDescription)
        {
            this.IsEnabled = true;
            this.netInformation.SetWorkingNet(netDescription);
        }

        #endregion

        #region netinformation

        /// <summary>
        /// 获取网卡信息
        /// </summary>
        /// <returns>网卡信息</returns>
        private NetInformation GetNetInformation()
        {
            // Builds a fresh snapshot; RefreshNetwork passes it to RefreshBy on the bound instance
            // instead of swapping instances, so netGrid's DataContext stays the same object.
            NetInformation info = new NetInformation { NetDescriptionList = new NetDescriptionList() };

            var networkInfos = BelraTro.MireRa.Communication.Toolkit.NetUtilities.LocalNetworkExtendHelper.GetAllNetworkInfoByIpv4();

                // With no IPv4 adapters the status becomes Unaccessable and the list stays empty;
                // otherwise NetStatus keeps its default.
                if (networkInfos.Count == 0)
                {
                    info.NetStatus = NetStatus.Unaccessable;
                }

            foreach (var item in networkInfos)
            {
                // A non-empty SSID marks a wireless adapter: SSID "Office" gives Name "Office" and
                // WLAN, while an empty SSID falls back to the NIC name and Ethernet.
                string name = string.IsNullOrEmpty(item.SSID) ? item.NicName : item.SSID;
                NetType netType = string.IsNullOrEmpty(item.SSID) ? NetType.Ethernet : NetType.WLAN;
                string ipAddress = item.IPv4;
                string netId = item.NicID;
                info.NetDescriptionList.Add(new NetDescription { Name = name, Ssid = item.SSID, NetType = netType, IpAddress = ipAddress, NetId = netId });
            }

         

            return info;
        }


        /// <summary>
        /// 更新网关索引列表
        /// </summary>
        private void UpdateNetworkGateDictionary()
        {
            // Rebuilt from scratch on each call, using only interfaces that are up and are
            // Ethernet or Wi-Fi, keyed by each IPv4 unicast address.
            netInfoDictionary.Clear();
            foreach (NetworkInterface n in NetworkInterface.GetAllNetworkInterfaces().Where(n => n.OperationalStatus == OperationalStatus.Up && (n.NetworkInterfaceType == NetworkInterfaceType.Ethernet || n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)).ToList())
            {
                foreach (UnicastIPAddressInformation address in n.GetIPProperties().UnicastAddresses)
                {
                    if (address.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        // Dictionary.Add throws ArgumentException if the same IPv4 address shows
                        // up on two interfaces.
                        netInfoDictionary.Add(address.Address.ToString(), n.NetworkInterfaceType);
                    }
                }
            }
        }

        #endregion
        private void TImageButton_Click(object sender, RoutedEventArgs e)
        {
            RTControlQRWindow rtControlQRWindow = new RTControlQRWindow();
            rtControlQRWindow.Owner = Window.GetWindow(this);
            rtControlQRWindow.ShowDialog(null, true);
            rtControlQRWindow.Closed += Rt_Closed;
        }

        private void Rt_Closed(object sender, EventArgs e)
        {
            // Detaches itself so it runs once per window; only a DialogResult of true runs the
            // view model's start command and records a login statistic.
            var window = sender as TWindow;
            window.Closed -= Rt_Closed;
            if (window.DialogResult != null && window.DialogResult == true)
            {
                ViewModel.StartCommand.Execute(null);
                App.Statistics.Behavior(ICModuleEnum.Login);
            }
        }


        private void TUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            netGrid.DataContext = netInformation;

            // Restores the subscription dropped on unload, without doubling the one made in the
            // constructor.
            AppContext.EventFacade.GetEvent<SreenDisplayEvent>().Unsubscribe(SetControlStatus);
            SetControlStatus(AppContext.EventFacade.Func<bool>("GetProjectionDisplayAvailable"));
            AppContext.EventFacade.GetEvent<SreenDisplayEvent>().Subscribe(SetControlStatus);

            // The timer is created lazily and thrown away on unload, so each Loaded that follows
            // an Unloaded builds a new one and attaches RefreshNetwork exactly once; the interval
            // is 3000 ms.
            if (timer == null)
            {
                timer = new SingleThreadTimer();
                timer.Elapsed += RefreshNetwork;
                timer.Interval = 3000;
            }
            timer.Start();

            // Every load resets the tools area to its collapsed state, with only the show-more
            // button visible.
            this.tbtnShowOtherTools.Visibility = Visibility.Visible;
            this.spTools.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 刷新网络列表
        /// </summary>
        private void RefreshNetwork()
        {
            // Called from the timer's Elapsed event and again after the dialog closes; only the
            // dialog refresh and the command requery are sent to the dispatcher.
            this.netInformation.RefreshBy(GetNetInformation());

            this.Dispatcher.BeginInvoke(new Action(() =>
            {

                if (this.networkCardsSelectWindow != null && networkCardsSelectWindow.IsLoaded)
                {

                    this.networkCardsSelectWindow.RefreshBy(netInformation.NetDescriptionList);
                }


                // Makes WPF run CanExecute again, so the select-adapter command follows the new
                // adapter count.
                CommandManager.InvalidateRequerySuggested();
            }));


        }

        private void TUserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            AppContext.EventFacade.GetEvent<SreenDisplayEvent>().Unsubscribe(SetControlStatus);
            //停掉进行网卡状态监视的线程
            if (timer != null)
            {
                // Unhooking before stopping and clearing the field lets the next Loaded build a
                // fresh timer without a second subscription.
                timer.Elapsed -= RefreshNetwork;
                timer.Stop();
                timer = null;
            }
        }



        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // With no list there is nothing to choose from, so no dialog opens.
            if (netInformation == null || netInformation.NetDescriptionList == null)
            {
                return;
            }
            this.networkCardsSelectWindow =
                            new NetworkCardsSelectWindow();


            Window owner = null;
            // If several LauncherWindow instances are open, the last one found becomes the owner;
            // if there are none, the dialog has no owner.
            foreach (Window window in App.Current.Windows)
            {
                if (window is LauncherWindow)
                {
                    owner = window;
                }
            }

            if (owner != null)
            {
                this.networkCardsSelectWindow.Owner = owner;
            }
            this.networkCardsSelectWindow.NetSelectionChanged = ChangeWorkingNet;


            // Blocks until the dialog closes; the refresh afterwards picks up any adapter chosen
            // through ChangeWorkingNet.
            this.networkCardsSelectWindow.ShowDialog(null, true);

            RefreshNetwork();
            return;
        }

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Choosing needs at least two adapters, so a count of 0 or 1 disables the command; a
            // null list leaves it enabled.
            if (netInformation.NetDescriptionList != null && netInformation.NetDescriptionList.Count <= 1)
            {
                e.CanExecute = false;
                return;
            }

            e.CanExecute = true;
        }

        private void TImageButtonOtherTools_Click(object sender, RoutedEventArgs e)
        {
            // Shows the tools panel; the next Loaded hides it again.
            this.tbtnShowOtherTools.Visibility = Visibility.Hidden;
            this.spTools.Visibility = Visibility.Visible;
        }

        private void btnSameScreen_Click(object sender, RoutedEventArgs e)
        {
            OpenProject();
        }


       
    }
}
