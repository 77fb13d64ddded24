/*
 * Hosts the voice-print login panel: four grids (pre, reg, reg-failed, net-error), and each switch
 * method leaves exactly one of them visible. Init shows the pre grid. It then initializes VPRTool
 * on a thread pool thread, pauses two seconds, marshals the outcome to the UI thread to show the
 * reg or net-error grid, and loads the "VprUser" data file. Release queues a save of that file
 * that first waits for any pending load, then resets the panels. Status notifications from the
 * view model reach the same switch methods through GotoView.
 */
using System;
using System.Timers;
using MireRa.ClassManager;
using MireRa.Controls;
using MireRa.Core;
using System.Windows;
using System.IO;
using MireRa.Modules;
using MireRa.CommonUtils;
using System.Threading;

namespace MireRa.Modules.Login
{
    /// <summary>
    /// VprLoginView.xaml 的交互逻辑
    /// </summary>
    public partial class VprLoginView : TUserControl
    {
        private VprLoginViewModel ViewModel { get; set; }

        private string basePath = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Starts signaled, so a Release with no prior Init saves without waiting. Init clears it
        /// and its worker sets it in a finally block, so the queued save never runs while a load is
        /// still in progress, even if the load throws.
        /// </summary>
        private readonly ManualResetEvent loadDone = new ManualResetEvent(true);

        public VprLoginView()
        {
            this.InitializeComponent();

            this.ViewModel = new VprLoginViewModel();
            // GotoView changes grid visibility, so the view model must raise this event on the UI
            // thread.
            this.ViewModel.OnNotifyEvent += new Action<VprStatus>(GotoView);
            this.DataContext = this.ViewModel;

            this.Loaded += new RoutedEventHandler(VprLoginView_Loaded);
            this.Unloaded += new RoutedEventHandler(VprLoginView_Unloaded);
        }

        private void VprLoginView_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void VprLoginView_Unloaded(object sender, RoutedEventArgs e)
        {
            // Only the view model is reset here; the grids keep whatever visibility they had until
            // Init or Reset runs.
            ViewModel.Reset();
        }

        public void Init()
        {
            GotoPreView();
            loadDone.Reset();
            System.Threading.ThreadPool.QueueUserWorkItem((o) =>
            {
                bool ieVpr = VPRTool.Init();
                // The pause comes after VPRTool.Init returns, so the pre grid stays visible for
                // the init time plus about two seconds.
                System.Threading.Thread.Sleep(2000);
                if (ieVpr)
                {
                    // BeginInvoke queues the switch without waiting, so the data load below may
                    // begin before the grid changes.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        GotoRegView();
                    }));
                }
                else
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        GotoNetErrorView();
                    }));
                }

                string vprSettingFile = Path.Combine(this.basePath, "Users\\Vpr.Dat");
                try
                {
                    // The data load runs whether or not VPRTool.Init succeeded.
                    DatEx.LoadDataInfo("VprUser", vprSettingFile);
                }
                finally
                {
                    loadDone.Set();
                }
            });
        }

        public void Release()
        {
            System.Threading.ThreadPool.QueueUserWorkItem((o) =>
            {
                string vprSettingFile = Path.Combine(this.basePath, "Users\\Vpr.Dat");
                // This blocks a pool thread, not the UI thread.
                loadDone.WaitOne();
                DatEx.SaveDataInfo("VprUser", vprSettingFile);
            });

            // Reset runs at once on the calling thread, without waiting for the queued save.
            this.Reset();
        }

        private void GotoView(VprStatus v)
        {
            switch (v)
            {
                case VprStatus.ToPre:
                    this.Init(); // shows the pre panel and starts voice-print again
                    break;
                case VprStatus.ToReg:
                    this.GotoRegView();
                    break;
                case VprStatus.ToRegFailed:
                    this.GotoRegFailedView();
                    break;
                case VprStatus.ToNetError:
                    this.GotoNetErrorView();
                    break;
                case VprStatus.ToRegSuccess:
                // These statuses leave the visible grid unchanged.
                case VprStatus.ToCap:
                    break;
                case VprStatus.End:
                    // End returns to the pre grid without restarting VPRTool, unlike ToPre.
                    this.Reset();
                    break;
                default:
                    break;
            }
        }

        private void GotoPreView()
        {
            // Each switch method sets LoginState to "0" before changing the grids.
            ViewModel.LoginState = "0";
            preGrid.Visibility = Visibility.Visible;
            regGrid.Visibility = Visibility.Collapsed;
            regFailedGrid.Visibility = Visibility.Collapsed;
            netErrorGrid.Visibility = Visibility.Collapsed;
        }

        private void GotoRegView()
        {
            ViewModel.LoginState = "0";
            preGrid.Visibility = Visibility.Collapsed;
            regGrid.Visibility = Visibility.Visible;
            regFailedGrid.Visibility = Visibility.Collapsed;
            netErrorGrid.Visibility = Visibility.Collapsed;
        }

        private void GotoNetErrorView()
        {
            ViewModel.LoginState = "0";
            preGrid.Visibility = Visibility.Collapsed;
            regGrid.Visibility = Visibility.Collapsed;
            regFailedGrid.Visibility = Visibility.Collapsed;
            netErrorGrid.Visibility = Visibility.Visible;
        }

        private void GotoRegFailedView()
        {
            ViewModel.LoginState = "0";
            preGrid.Visibility = Visibility.Collapsed;
            regGrid.Visibility = Visibility.Collapsed;
            regFailedGrid.Visibility = Visibility.Visible;
            netErrorGrid.Visibility = Visibility.Collapsed;
        }

        private void Reset()
        {
            ViewModel.Reset();

            preGrid.Visibility = Visibility.Visible;
            regGrid.Visibility = Visibility.Collapsed;
            regFailedGrid.Visibility = Visibility.Collapsed;
            netErrorGrid.Visibility = Visibility.Collapsed;
        }
    }
}
