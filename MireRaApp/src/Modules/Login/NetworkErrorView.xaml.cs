/*
 * Shows a network error panel whose reload button switches to a loading panel. Then, on a
 * thread-pool thread, it checks that the running executable is allowed through the firewall. If it
 * is, it sets the caller's AutoResetEvent so one waiting thread can resume login; if not, the
 * error panel comes back.
 */
using MireRa.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Windows.Threading;
using System.Reflection;
using System.IO;
using MireRa.Core;

namespace MireRa.Modules.Login
{
    /// <summary>
    /// NetworkErrorView.xaml 的交互逻辑
    /// </summary>
    public partial class NetworkErrorView : UserControl
    {

        /// <summary>
        /// Owned by the caller; this view only sets it, and each successful reload releases one
        /// waiting thread.
        /// </summary>
        AutoResetEvent loginReset;

        /// <summary>
        /// 构造
        /// </summary>
        public NetworkErrorView(AutoResetEvent loginReset)
        {
            InitializeComponent();
            this.loginReset = loginReset;
            btnReload.Click += btnReload_Click;
            this.errorGrid.Visibility = Visibility.Visible;
            this.loadGrid.Visibility = Visibility.Collapsed;
        }

        void btnReload_Click(object sender, RoutedEventArgs e)
        {
            this.errorGrid.Visibility = Visibility.Collapsed;
            this.loadGrid.Visibility = Visibility.Visible;
            ThreadPool.QueueUserWorkItem(o =>
            {

                // Starts as true, so if the entry assembly file is missing or the environment
                // check fails, the firewall step is skipped and login still goes ahead.
                bool appAllowed = true;
                var assemblyPath = Assembly.GetEntryAssembly().Location;
                //防火墙有关操作
                if (File.Exists(assemblyPath) && FireWallHelper.CheckEnvironment())
                {
                    appAllowed = FireWallHelper.EnsureAppAllow(assemblyPath);
                }
                if (appAllowed)
                {
                    loginReset.Set();
                }
                else
                {
                    // The worker is off the UI thread, so the grids must be reset through the
                    // dispatcher; on success they stay on the loading panel.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.errorGrid.Visibility = Visibility.Visible;
                        this.loadGrid.Visibility = Visibility.Collapsed;
                    }));
                }
            });



        }

    }
}
