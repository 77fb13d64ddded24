/*
 * Drives the voice-print setup panel: eight grids, and each switch method leaves exactly one of
 * them visible, chosen by VprSetStatus notifications from the view model through GotoView. Init
 * initializes VPRTool on a thread pool thread and pauses two seconds. On the UI thread it then
 * either moves the view model to ToStep and shows the cap grid, or moves it to ToPre and shows the
 * net-error grid; either way it then loads the "VprUser" data file. Release queues a save of that
 * file that waits for the pending load, moves the view model back to ToPre and shows the pre grid.
 * GotoPreView itself calls Init, so every ToPre notification restarts initialization.
 */
using MireRa.ClassManager;
using MireRa.CommonUtils;
using MireRa.Controls;
using MireRa.Core;
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace MireRa.Modules.Login
{
    /// <summary>
    /// VprSetView.xaml 的交互逻辑
    /// </summary>
    public partial class VprSetView : TUserControl
    {
        private VprSetViewModel ViewModel { get; set; }

        /// <summary>
        /// Application base folder; the data file path is built from it as Users\Vpr.Dat.
        /// </summary>
        private string basePath = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Signaled at start, so a save with no prior Init proceeds at once. Init clears it and its
        /// worker sets it in a finally block, keeping the save in Release behind any load in
        /// progress even when the load throws.
        /// </summary>
        private readonly ManualResetEvent loadDone = new ManualResetEvent(true);

        public VprSetView()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(VprSetView_Loaded);
            this.Unloaded += new RoutedEventHandler(VprSetView_Unloaded);

            this.ViewModel = new VprSetViewModel();
            this.ViewModel.OnNotifyEvent += new Action<VprSetStatus>(GotoView);
            this.DataContext = this.ViewModel;
        }

        private void VprSetView_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void VprSetView_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unloading resets only the view model; grid visibility stays until Init's callback,
            // Reset or a status notification changes it.
            this.ViewModel.Reset();
        }

        public void Init()
        {
            // Init changes no grid itself; the visible grid stays as it is until the dispatched
            // callback runs, at least two seconds later.
            loadDone.Reset();
            System.Threading.ThreadPool.QueueUserWorkItem((o) =>
            {
                bool ieVpr = VPRTool.Init();
                // The pause follows VPRTool.Init, so the outcome is shown no sooner than two
                // seconds after initialization finishes.
                System.Threading.Thread.Sleep(2000);
                if (ieVpr)
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // GotoCapView sets every grid after SwitchNextStatus returns, so the cap
                        // grid is what remains visible when this callback ends, although the
                        // status passed is ToStep.
                        ViewModel.SwitchNextStatus(VprSetStatus.ToStep);
                        GotoCapView();
                    }));
                }
                else
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // On failure the view model goes to ToPre, but the grid shown is
                        // net-error, not pre.
                        ViewModel.SwitchNextStatus(VprSetStatus.ToPre);
                        GotoNetErrorView();
                    }));
                }

                string vprSettingFile = System.IO.Path.Combine(this.basePath, "Users\\Vpr.Dat");
                try
                {
                    // The data file is loaded whether or not VPRTool.Init succeeded.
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
                string vprSettingFile = System.IO.Path.Combine(this.basePath, "Users\\Vpr.Dat");
                // Blocks this pool thread, not the UI thread, until Init's load has finished; with
                // no pending Init it returns at once.
                loadDone.WaitOne();
                DatEx.SaveDataInfo("VprUser", vprSettingFile);
            });

            // Both steps run at once on the calling thread; neither waits for the queued save.
            ViewModel.SwitchNextStatus(VprSetStatus.ToPre);
            this.Reset();
        }

        private void GotoView(VprSetStatus v)
        {
            switch (v)
            {
                case VprSetStatus.ToPre:
                    // GotoPreView also calls Init, so ToPre both shows the pre grid and restarts
                    // VPRTool initialization and the data load.
                    this.GotoPreView();
                    break;
                case VprSetStatus.ToCap:
                    this.GotoCapView();
                    break;
                case VprSetStatus.ToStep:
                    this.GotoStepView();
                    break;
                case VprSetStatus.ToReg:
                    // ToReg shows the same grid as ToCap, through GotoRegView.
                    this.GotoRegView();
                    break;
                case VprSetStatus.ToCapSuccess:
                    this.GotoCapSuccessView();
                    break;
                case VprSetStatus.ToCapFailed:
                    this.GotoCapFailedView();
                    break;
                case VprSetStatus.ToRegSuccess:
                    this.GotoRegSuccessView();
                    break;
                case VprSetStatus.ToRegFailed:
                    this.GotoRegFailedView();
                    break;
                case VprSetStatus.ToNetError:
                    this.GotoNetErrorView();
                    break;
                // Any other status leaves the grids unchanged.
                default:
                    break;
            }
        }

        private void GotoPreView()
        {
            preGrid.Visibility = Visibility.Visible;
            stepGrid.Visibility = Visibility.Collapsed;
            capGrid.Visibility = Visibility.Collapsed;
            capSuccessGrid.Visibility = Visibility.Collapsed;
            capFailedGrid.Visibility = Visibility.Collapsed;
            regSuccessGrid.Visibility = Visibility.Collapsed;
            regFailedGrid.Visibility = Visibility.Collapsed;
            netErrorGrid.Visibility = Visibility.Collapsed;
            // Init is called after the grids are set; it clears loadDone again, so a Release that
            // follows waits for this new load.
            Init();
        }

        private void GotoCapView()
        {
            preGrid.Visibility = Visibility.Collapsed;
            stepGrid.Visibility = Visibility.Collapsed;
            capGrid.Visibility = Visibility.Visible;
            capSuccessGrid.Visibility = Visibility.Collapsed;
            capFailedGrid.Visibility = Visibility.Collapsed;
            regSuccessGrid.Visibility = Visibility.Collapsed;
            regFailedGrid.Visibility = Visibility.Collapsed;
            netErrorGrid.Visibility = Visibility.Collapsed;
        }

        private void GotoRegView()
        {
            // No grid of its own: the reg state reuses the cap grid.
            this.GotoCapView();
        }

        private void GotoStepView()
        {
            preGrid.Visibility = Visibility.Collapsed;
            stepGrid.Visibility = Visibility.Visible;
            capGrid.Visibility = Visibility.Collapsed;
            capSuccessGrid.Visibility = Visibility.Collapsed;
            capFailedGrid.Visibility = Visibility.Collapsed;
            regSuccessGrid.Visibility = Visibility.Collapsed;
            regFailedGrid.Visibility = Visibility.Collapsed;
            netErrorGrid.Visibility = Visibility.Collapsed;
        }

        private void GotoCapSuccessView()
        {
            preGrid.Visibility = Visibility.Collapsed;
            stepGrid.Visibility = Visibility.Collapsed;
            capGrid.Visibility = Visibility.Collapsed;
            capSuccessGrid.Visibility = Visibility.Visible;
            capFailedGrid.Visibility = Visibility.Collapsed;
            regSuccessGrid.Visibility = Visibility.Collapsed;
            regFailedGrid.Visibility = Visibility.Collapsed;
            netErrorGrid.Visibility = Visibility.Collapsed;
        }

        private void GotoCapFailedView()
        {
            preGrid.Visibility = Visibility.Collapsed;
            stepGrid.Visibility = Visibility.Collapsed;
            capGrid.Visibility = Visibility.Collapsed;
            capSuccessGrid.Visibility = Visibility.Collapsed;
            capFailedGrid.Visibility = Visibility.Visible;
            regSuccessGrid.Visibility = Visibility.Collapsed;
            regFailedGrid.Visibility = Visibility.Collapsed;
            netErrorGrid.Visibility = Visibility.Collapsed;
        }

        private void GotoRegSuccessView()
        {
            preGrid.Visibility = Visibility.Collapsed;
            stepGrid.Visibility = Visibility.Collapsed;
            capGrid.Visibility = Visibility.Collapsed;
            capSuccessGrid.Visibility = Visibility.Collapsed;
            capFailedGrid.Visibility = Visibility.Collapsed;
            regSuccessGrid.Visibility = Visibility.Visible;
            regFailedGrid.Visibility = Visibility.Collapsed;
            netErrorGrid.Visibility = Visibility.Collapsed;
        }

        private void GotoRegFailedView()
        {
            preGrid.Visibility = Visibility.Collapsed;
            stepGrid.Visibility = Visibility.Collapsed;
            capGrid.Visibility = Visibility.Collapsed;
            capSuccessGrid.Visibility = Visibility.Collapsed;
            capFailedGrid.Visibility = Visibility.Collapsed;
            regSuccessGrid.Visibility = Visibility.Collapsed;
            regFailedGrid.Visibility = Visibility.Visible;
            netErrorGrid.Visibility = Visibility.Collapsed;
        }

        private void GotoNetErrorView()
        {
            preGrid.Visibility = Visibility.Collapsed;
            stepGrid.Visibility = Visibility.Collapsed;
            capGrid.Visibility = Visibility.Collapsed;
            capSuccessGrid.Visibility = Visibility.Collapsed;
            capFailedGrid.Visibility = Visibility.Collapsed;
            regSuccessGrid.Visibility = Visibility.Collapsed;
            regFailedGrid.Visibility = Visibility.Collapsed;
            netErrorGrid.Visibility = Visibility.Visible;
        }

        private void Reset()
        {
            ViewModel.Reset();

            // Reset shows the pre grid like GotoPreView but does not call Init.
            preGrid.Visibility = Visibility.Visible;
            stepGrid.Visibility = Visibility.Collapsed;
            capGrid.Visibility = Visibility.Collapsed;
            capSuccessGrid.Visibility = Visibility.Collapsed;
            capFailedGrid.Visibility = Visibility.Collapsed;
            regSuccessGrid.Visibility = Visibility.Collapsed;
            regFailedGrid.Visibility = Visibility.Collapsed;
            netErrorGrid.Visibility = Visibility.Collapsed;
        }
    }
}
