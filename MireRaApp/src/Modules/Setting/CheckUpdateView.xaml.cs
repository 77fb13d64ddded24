/*
 * Shows the state of the shared UpdateService in a settings panel: checking, a new version being
 * downloaded, a version downloaded and ready to install, or nothing to offer. The constructor, the
 * Loaded handler and the visibility handler read the service's current state, and the
 * download-progress and state-change events report later changes. Those handlers are attached at
 * construction and on Loaded, and removed on Unloaded and in the finalizer. Every UI change from
 * these sources is posted through the Dispatcher. The install button asks for confirmation, closes
 * the launcher and board windows, then runs the install command of an UpdateWindowViewModel that
 * gets this control as its IUpdateWin.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Update;

namespace MireRa.Modules.Setting
{
    /// <summary>
    /// CheckUpdateView.xaml 的交互逻辑
    /// </summary>
    public partial class CheckUpdateView : UserControl, INotifyPropertyChanged, IUpdateWin
    {
        public CheckUpdateView()
        {
            InitializeComponent();

            // With no logged-in user only the no-update panel is shown, and neither the service
            // events nor Loaded/Unloaded are hooked, so this view never reacts to update progress.
            if (App.User == null)
            {
                this.gridCheckUpdate.Visibility = Visibility.Collapsed;
                this.gridUpdate.Visibility = Visibility.Collapsed;
                this.stackNoUpdate.Visibility = Visibility.Visible;
                return;
            }
            else
            {
                // The current state is applied at once, because the events only report changes
                // that happen later.
                CheckState(Update.UpdateService.CheckState);
                Update.UpdateService.DownloadManager.ProgressChanged += DownloadManager_ProgressChanged;
                Update.UpdateService.CheckStateChangedEvent += UpdateService_CheckStateChangedEvent;
                this.Loaded += CheckUpdateView_Loaded;
                this.Unloaded += CheckUpdateView_Unloaded;
            }
        }

        private void CheckUpdateView_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding keeps one subscription per event; without it the first
            // Loaded, coming after the constructor's subscription, would attach each handler twice
            // and every callback would run twice.
            Update.UpdateService.DownloadManager.ProgressChanged -= DownloadManager_ProgressChanged;
            Update.UpdateService.CheckStateChangedEvent -= UpdateService_CheckStateChangedEvent;
            CheckState(Update.UpdateService.CheckState);
            Update.UpdateService.DownloadManager.ProgressChanged += DownloadManager_ProgressChanged;
            Update.UpdateService.CheckStateChangedEvent += UpdateService_CheckStateChangedEvent;
        }

        private void CheckUpdateView_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaching while unloaded stops the shared service from calling into a view that is
            // off screen; Loaded attaches the handlers again.
            Update.UpdateService.DownloadManager.ProgressChanged -= DownloadManager_ProgressChanged;
            Update.UpdateService.CheckStateChangedEvent -= UpdateService_CheckStateChangedEvent;
        }
        ~CheckUpdateView()
        {
            // Removing a handler that is not attached does nothing, so this is harmless after
            // Unloaded has already run.
            Update.UpdateService.DownloadManager.ProgressChanged -= DownloadManager_ProgressChanged;
            Update.UpdateService.CheckStateChangedEvent -= UpdateService_CheckStateChangedEvent;
        }

        private void DownloadManager_ProgressChanged(decimal progress)
        {
            // The Progress setter writes to progressText, so the update is posted to the UI
            // thread; rounding to two places turns 0.4567 into 0.46.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                Progress = Math.Round(progress,2);
            }));
        }
        private void UpdateService_CheckStateChangedEvent(UpdateService.CheckStateType obj)
        {
            CheckState(obj);
        }

        private decimal _progress = 0;
        public decimal Progress
        {
            get { return _progress; }

            set
            {
                if (_progress != value)
                {
                    _progress = value;
                    OnPropertyChanged("Progress");
                    // A rounded value can reach 1 before the download ends, e.g. 0.996 rounds to
                    // 1.00 and already shows the extracting message.
                    if (_progress >= 1)
                    {
                        this.progressText.Text = "下载完成，正在解压...";
                    }
                    else
                    {
                        // The percentage is truncated, not rounded: 0.46 becomes (int)46.00,
                        // giving "正在下载46%".
                        this.progressText.Text = "正在下载" + (int)(_progress * 100) + "%";
                    }
                    Notify("Progress");
                }
            }
        }

        #region 通知属性变更
        public event PropertyChangedEventHandler PropertyChanged;
        protected void Notify(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion


        /// <summary>
        /// Resets the icon, panel and button visibilities first so that each branch starts from the
        /// downloading layout; the branches then choose the top-level panel.
        /// </summary>
        private void CheckState(UpdateService.CheckStateType state)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.imgDownload.Visibility = Visibility.Visible;
                this.imgFinish.Visibility = Visibility.Collapsed;
                this.panelDownload.Visibility = Visibility.Visible;
                this.panelFinish.Visibility = Visibility.Collapsed;
                this.btnUpdate.Visibility = Visibility.Collapsed;
                if (state == UpdateService.CheckStateType.Checking)
                {
                    this.gridCheckUpdate.Visibility = Visibility.Visible;
                    this.gridUpdate.Visibility = Visibility.Collapsed;
                    this.stackNoUpdate.Visibility = Visibility.Collapsed;
                }
                else if (state == UpdateService.CheckStateType.PreDownload)
                {
                    this.gridCheckUpdate.Visibility = Visibility.Collapsed;
                    this.gridUpdate.Visibility = Visibility.Visible;
                    this.imgDownload.Visibility = Visibility.Visible;
                    this.imgFinish.Visibility = Visibility.Collapsed;
                    this.panelDownload.Visibility = Visibility.Visible;
                    this.panelFinish.Visibility = Visibility.Collapsed;
                    this.btnUpdate.Visibility = Visibility.Collapsed;
                    // Reads UpdateService.Config, so the service must have a config before it
                    // reports PreDownload or Downloaded.
                    this.updateVer.Text = UpdateService.GetVersionText(UpdateService.Config.versionCode);
                    this.updateContent.Text = UpdateService.Config.updateContent;
                }
                else if (state == UpdateService.CheckStateType.Downloaded)
                {
                    MireRa.CommonUtils.Logger.Log.Info("显示更新按钮");
                    this.gridCheckUpdate.Visibility = Visibility.Collapsed;
                    this.gridUpdate.Visibility = Visibility.Visible;
                    this.imgDownload.Visibility = Visibility.Collapsed;
                    this.imgFinish.Visibility = Visibility.Visible;
                    this.panelDownload.Visibility = Visibility.Collapsed;
                    this.panelFinish.Visibility = Visibility.Visible;
                    this.btnUpdate.Visibility = Visibility.Visible;
                    this.updateVer.Text = UpdateService.GetVersionText(UpdateService.Config.versionCode);
                    this.updateContent.Text = UpdateService.Config.updateContent;
                }
                else
                {
                    this.gridCheckUpdate.Visibility = Visibility.Collapsed;
                    this.gridUpdate.Visibility = Visibility.Collapsed;
                    this.stackNoUpdate.Visibility = Visibility.Visible;
                }
            }));
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // When no version info is loaded yet, GetNewVersion is called on the spot; if Config
            // is still null, the click does nothing.
            if (Update.UpdateService.Config == null)
            {
                UpdateService.GetNewVersion();
                if (UpdateService.Config == null)
                    return;
            }
            var closeClassBoard = MireRa.CommonUtils.PopWindow.ConfirmPopWindow.ShowDialog("安装程序检测到 互动课堂 正在运行。是否关闭互动课堂？", MireRa.CommonUtils.PopWindow.ConfirmMessageType.ChineseAndEnglish);
            // A false or null dialog result cancels the install, leaving every window open.
            if (closeClassBoard == true)
            {
                // The Exit flag is set before the forced closes so that code reading it can tell
                // this is a shutdown for the update.
                System.Windows.Application.Current.Properties["Exit"] = true;
                MireRa.Modules.Login.LauncherWindow.ForceClose(false);
                // Invoke runs this block synchronously, so the board window is closed before the
                // install command starts.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (MireRa.App.BoardWindow != null)
                    {
                        (App.BoardWindow as MainWindow).ForceClose();
                    }
                    // This control acts as the IUpdateWin; its Close and Hide are empty, so calls
                    // to them leave the view as it is.
                    var context = new UpdateWindowViewModel(this, UpdateService.Config);
                    context.InstallCommand.Execute();
                }));
            }
        }

        private void scrollViewer_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Marking the event handled stops the window from bouncing when a touch scroll reaches
            // the end of the content.
            e.Handled = true;
        }

        private void root_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (App.User == null)
            {
                this.gridCheckUpdate.Visibility = Visibility.Collapsed;
                this.gridUpdate.Visibility = Visibility.Collapsed;
                this.stackNoUpdate.Visibility = Visibility.Visible;
                return;
            }
            var visible = (bool)e.NewValue;
            if (visible == true)
            {
                // Only an Error state triggers a retry when the panel becomes visible; the old
                // version data is cleared first, and the new result arrives through
                // CheckStateChangedEvent. Hiding the panel does nothing.
                if (UpdateService.CheckState == UpdateService.CheckStateType.Error)
                {
                    Update.UpdateService.CleanVersion();
                    Update.UpdateService.CheckAndDownload();
                }
            }
        }

        public void Close()
        {

        }

        public void Hide()
        {

        }
    }
}
