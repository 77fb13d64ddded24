/*
 * Hosts a Flash movie inside a Win32HostRenderer on a drawing-board page, with play, stop, replay,
 * step, volume, mute and full-screen controls. Starting playback goes through SwitchStatus(true):
 * it stops every other Flash displayer on the current board, pauses its videos, builds a new
 * mainflashplayer, loads MediaSource into it and shows the host, while SwitchStatus(false) hides
 * and closes the host. IsNotPlaying is the shared play flag, and it changes only after
 * mainflashplayer reports InitSuccess; IsPlayStop.CanDelete is derived from it. Full screen is
 * driven by the VM's IsFullScreen flag. Every FullScreenBtnClick raise ends in
 * FlashPlayerFullScreen, which moves the control from its DesignerItem into the window's first
 * Grid and back again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Xml.Linq;
using MireRa.DrawingBoard.BasicElements.FileControls;
using MireRa.DrawingBoard.BasicElements.FileControls.ViewModel;
using MireRa.DrawingBoard.Core;
using MireRa.DrawingBoard.Core.Model;
using MireRa.DrawingBoard.BasicElements.FileControls.View.FFmpegVideo;
using MireRa.DrawingBoard.BasicElements.FileControls.View;
using MireRa.DrawingBoard.BasicElements.FileControls.FileInterface;
using MireRa.DrawingBoard.Interface;
using MireRa.CommonUtils;
using MireRa.DrawingBoard.Core.PageManager;
using MireRa.Globalization;
using WPFInterop.Interop;

namespace MireRa.DrawingBoard.BasicElements.FileControls
{
    /// <summary>
    /// FlashDisplayer.xaml 的交互逻辑
    /// </summary>
    public partial class FlashDisplayer : UserControl, IElementControl, IFileControl, IDeleteRelease, IPlayStop, ILoadControl,IResource, INotifyPropertyChanged
    {
        /// <summary>last volumn</summary>
        private double tempVolume;
        private string resourceName;
        private string _mediasource;
        private string mediaName;
        private bool isMute;
        public bool IsMax;
        /// <summary>
        /// Holds the displayer that is currently moved into the main grid for full screen.
        /// AddFullScreenWindow sets it and RemoveFullScreenWindow sets it back to null.
        /// </summary>
        public static FlashDisplayer CurrentFlashPlayer { get; set; }
        public string ResourceName
        {
            get
            {
                return resourceName;
            }
            set
            {
                // Ordinal comparison means that assigning an equal string raises no ResourceName
                // change notification.
                if (string.Equals(resourceName, value, StringComparison.Ordinal))
                {
                    return;
                }
                resourceName = value;
                this.OnPropertyChanged("ResourceName");
            }
        }
        #region viewModel&Host
        /// <summary>
        /// 当前文件播放器绑定的viewmodel数据
        /// </summary>
        public FlashDisplayerViewModel VM
        {
            get
            {
                // Creates a view model on demand when DataContext is null. If DataContext holds
                // another type, the as-cast makes the getter return null.
                if (this.DataContext == null)
                {
                    this.DataContext = new FlashDisplayerViewModel();
                }
                return this.DataContext as FlashDisplayerViewModel;
            }
            set
            {
                // Compares through the getter, so reading this.VM here can itself create a view
                // model when DataContext was null.
                if (object.Equals(this.VM, value))
                {
                    return;
                }

                this.DataContext = value;
                this.OnPropertyChanged("VM");
            }
        }

        /// <summary>
        /// Flash播放器的宿主控件
        /// </summary>
        public Win32HostRenderer Host
        {
            get { return Host1; }
            set
            {
                if (object.Equals(Host1, value))
                {
                    return;
                }
                Host1 = value;
                this.OnPropertyChanged("Host");
            }
        }

        /// <summary>
        /// 全屏响应事件
        /// </summary>
        public event EventHandler<EventArgs> FullScreenBtnClick;

        /// <summary>
        /// 播放器加载完成事件（OnLoaded）
        /// </summary>
        public event EventHandler<EventArgs> FlashPlayerLoaded;

        /// <summary>
        /// Flash播放器被点击事件
        /// </summary>
        public event EventHandler<EventArgs> FlashPlayerPlayed;
        #endregion

        #region 播放器初始化加载
        /// <summary>
        /// 播放器初始化
        /// </summary>
        public FlashDisplayer()
        {
            try
            {
                InitializeComponent();
                this.DataContext = new FlashDisplayerViewModel();
                VolumeSlider.Value = 50;
                // Loaded can fire again each time the control re-enters a loaded tree, for example
                // after being moved into or out of the full-screen grid. FlashDisplayer_Loaded
                // therefore unsubscribes before subscribing.
                this.Loaded += FlashDisplayer_Loaded;
                // Removing the handler before adding it keeps exactly one subscription. The
                // constructor also subscribes FlashDisplayer_FullScreenBtnClick, so every raise of
                // FullScreenBtnClick ends in FlashPlayerFullScreen.
                if (Host1 != null)
                {
                    Host1.MouseMovingInEvent -= Host1_MouseMovingInEvent;
                    Host1.MouseMovingInEvent += Host1_MouseMovingInEvent;
                }
                //全屏和退出全屏操作
                FullScreenBtnClick += FlashDisplayer_FullScreenBtnClick;
            }
            catch
            {
                
            }
        }
         /// <summary>
        /// 全屏命令处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void FlashDisplayer_FullScreenBtnClick(object sender, EventArgs e)
        {
            // FlashPlayerFullScreen reads VM.IsFullScreen to choose entering or leaving, so
            // callers must set that flag before raising FullScreenBtnClick.
            this.FlashPlayerFullScreen(this);
        }

     

        /// <summary>
        /// 还原失去焦点的Flash
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Host1_MouseMovingInEvent(object sender, WPFInterop.Interop.Win32HostRenderer.MouseMovingEventArgs e)
        {
            try
            {
                Win32HostRenderer hostRenderer = sender as Win32HostRenderer;
                HitTestResult result = null;
                if (hostRenderer.ParentChildren != null)
                {
                    // Walks the sibling items from the last entry back to the first, considering
                    // only items whose content is a FlashDisplayer. It stops at the first one
                    // whose host the mouse hits.
                    for (int i = hostRenderer.ParentChildren.Count - 1; i > -1; i--)
                    {
                        if ((hostRenderer.ParentChildren[i] as DesignerItem).Content is FlashDisplayer)
                        {
                            var win32hostrender = ((hostRenderer.ParentChildren[i] as DesignerItem).Content as FlashDisplayer).FindName("Host1") as Win32HostRenderer;
                            if (win32hostrender.IsArrangeValid)
                            {
                                // Converts the screen mouse position into that host's local
                                // coordinates and hit-tests it. A host whose arrange pass is not
                                // valid is not tested in that pass.
                                result = VisualTreeHelper.HitTest(win32hostrender, win32hostrender.PointFromScreen(new Point(e.MousePosition.X, e.MousePosition.Y)));
                            }
                            if (result != null)
                            {
                                // If the first Flash host hit is this control's own host, nothing
                                // changes. Otherwise the mouse is over another Flash host, and the
                                // sender's interop form is disabled.
                                if (result.VisualHit == Host1)
                                {
                                    break;
                                }
                                else
                                {
                                    hostRenderer.SetInteropFormEnabled(false);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // Any exception from the casts or the hit test is logged and not rethrown.
                MireRa.CommonUtils.Logger.Log.Error(ex.ToString());
            }
        }
        /// <summary>
        /// 退出全屏
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void VM_ExitFullScreenEvent(object sender, EventArgs e)
        {
            // Exiting and entering raise the same event; the direction is taken from
            // VM.IsFullScreen inside FlashPlayerFullScreen.
            if (FullScreenBtnClick != null)
            {
                FullScreenBtnClick(this, e);
            }
        }
        /// <summary>
        /// 全屏
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void VM_FullScreenEvent(object sender, EventArgs e)
        {
            if (FullScreenBtnClick != null)
            {
                FullScreenBtnClick(this, e);
            }
        }
        /// <summary>
        /// 播放器加载完成事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void FlashDisplayer_Loaded(object sender, RoutedEventArgs e)
        {
            //viewModel中处理的全屏消息响应
            VM.FullScreenEvent -= VM_FullScreenEvent;
            // Detaching before attaching keeps one handler per event even when Loaded fires
            // several times.
            VM.ExitFullScreenEvent -= VM_ExitFullScreenEvent;

            VM.FullScreenEvent += VM_FullScreenEvent;
            VM.ExitFullScreenEvent += VM_ExitFullScreenEvent;

            //Win32HostRenderer的键盘输入消息
            Host.FormKeyDownEvent -= Host_FormKeyDownEvent;
            Host.FormKeyDownEvent += Host_FormKeyDownEvent;
            // Raised on every Loaded, including reloads after full-screen moves.
            if (FlashPlayerLoaded != null)
            {
                FlashPlayerLoaded(this, new EventArgs());
            }
        }
        /// <summary>
        /// Flash播放器FormHost键盘事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Host_FormKeyDownEvent(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Alt+F4 pressed inside the hosted form is marked handled and ignored, so it does not
            // close anything from here.
            if (e.Alt && e.KeyCode == System.Windows.Forms.Keys.F4)
            {
                e.Handled = true;
                return;
            }
            
            //退出全屏
            if (e.KeyCode == System.Windows.Forms.Keys.Escape)
            {
                // Escape leaves full screen through the view model's command rather than by
                // setting IsFullScreen directly.
                VM.ExitFullScreenCommand.Execute(this);
            }
        }
        #endregion

        #region flash尺寸改变
        /// <summary>
        /// 播放器尺寸改变响应事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FlashDisplayer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only writes the host's RenderTransform, cast to ScaleTransform, to trace output; the
            // size is not changed here.
            Trace.WriteLine((this.Host1.RenderTransform as ScaleTransform));
        }
        #endregion

        #region propertys
        /// <summary>
        /// 播放的文件路径
        /// </summary>
        public String MediaSource
        {
            get
            {
                return _mediasource;
            }
            set
            {
                if (_mediasource != value)
                {
                    // MediaName takes the file name without its folder and extension, so
                    // "lessons/intro.swf" gives "intro". It is set before _mediasource, so its
                    // notification comes first.
                    this.MediaName = Path.GetFileNameWithoutExtension(value);
                    this.OnPropertyChanged("MediaName");
                    _mediasource = value;
                    this.OnPropertyChanged("MediaSource");
                    // On a canvas in Play mode, a new source restarts playback at once through
                    // SwitchStatus(true); in other modes it only replaces the path.
                    if (isPlayMode)
                    {
                        SwitchStatus(true);
                    }

                }
            }
        }
        /// <summary>
        /// 播放的文件名
        /// </summary>
        public String MediaName
        {
            get
            {
                return mediaName;
            }
            private set
            {
                if (string.Equals(mediaName, value, StringComparison.Ordinal))
                {
                    return;
                }
                mediaName = value;
                this.OnPropertyChanged("MediaName");
            }
        }
        #endregion

        #region click
        /// <summary>
        /// 切换播放状态
        /// </summary>
        private void btnPlay_Click(object sender, RoutedEventArgs e)
        {
            // IsNotPlaying true starts playback, false stops it. The flag is flipped only if the
            // player initialised, so a failed start leaves the control marked as stopped.
            SwitchStatus(IsNotPlaying);
            if (mainflashplayer.InitSuccess)
            {
                IsNotPlaying = !IsNotPlaying;
            }
        }


        public bool IsNotPlaying
        {
            get { return isNotPlaying; }
            set
            {
                if (isNotPlaying == value)
                {
                    return;
                }
                isNotPlaying = value;
                // IPlayStop.CanDelete is computed from isNotPlaying, so its interface-qualified
                // name is announced together with IsNotPlaying.
                this.OnPropertyChanged("MireRa.DrawingBoard.Interface.IPlayStop.CanDelete");
                this.OnPropertyChanged("IsNotPlaying");
            }
        }
        /// <summary>
        /// 控制Flash播放
        /// </summary>
        /// <param name="playornot"></param>
        public void SwitchStatus(bool playornot)
        {
            // Clears any earlier error first. That swaps the error tip back to the normal tip
            // before a new attempt.
            IsError = false;
            if (playornot)
            {
                // Stops other Flash displayers and pauses videos on the current board before this
                // one starts.
                PauseOtherFlash();
               
                if (mainflashplayer != null)
                {
                    // The previous player is stopped and cleared, and a new FlashPlayer is built
                    // on each start.
                    mainflashplayer.Stop();
                    mainflashplayer.Clear();
                }
                mainflashplayer = new FlashPlayer();

                //先判断mainplayer是否初始化成功。
                if (!mainflashplayer.InitSuccess)
                {
                    // On a failed init, the localized "Flash_Tip2" text is shown in the error tip
                    // and the host is not shown or loaded.
                    IsError = true;
                    SetErrorText(R.Get("Flash_Tip2"));
                    return;
                }

                // The player has to be assigned as the host's content and the host shown before
                // the movie is loaded and played.
                Host1.ContentControl = mainflashplayer;
                Host1.Show();

                mainflashplayer.LoadMovie(this.MediaSource);
                mainflashplayer.Play();
                // CommonUtils.WpfApplication.DoEvents runs after Play and before the host's
                // ActualWidth and ActualHeight are read.
                CommonUtils.WpfApplication.DoEvents();
                // 设置尺寸
                mainflashplayer.Width = int.Parse(Math.Round(Host1.ActualWidth, 0).ToString());
                mainflashplayer.Height = int.Parse(Math.Round(Host1.ActualHeight, 0).ToString());
                Host1.Visibility = Visibility.Visible;

                //回调播放事件
                if (FlashPlayerPlayed != null)
                {
                    // Raised only after a successful start.
                    FlashPlayerPlayed(this,new EventArgs());
                }
            }
            else
            {
                if (Host1 != null)
                {
                    // Stopping collapses the host, stops the player and closes the host window;
                    // the player instance is kept for Play, Replay or ReleaseObject.
                    Host1.Visibility = Visibility.Collapsed;
                }
                mainflashplayer.Stop();
                Host1.Close();
            }
        }
        /// <summary>
        /// 停止播放按钮
        /// </summary>
        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            // Stops the player, hides the host and marks the control stopped. PauseOtherFlash
            // calls this on other displayers with null arguments.
            mainflashplayer.Stop();
            SwitchStatus(false);
            IsNotPlaying = true;
        }
        /// <summary>
        /// 重播按钮
        /// </summary>
        private void btnRePlay_Click(object sender, RoutedEventArgs e)
        {
            // RePlay acts on the current instance. SwitchStatus(true) then creates a fresh player
            // and loads MediaSource again, and IsNotPlaying is left as it was.
            this.mainflashplayer.RePlay();
            SwitchStatus(true);
        }

        /// <summary>
        /// 前进
        /// </summary>
        private void btnForward_Click(object sender, RoutedEventArgs e)
        {
            mainflashplayer.GotoForward();
        }
        /// <summary>
        /// 后退
        /// </summary>
        private void btnBackward_Click(object sender, RoutedEventArgs e)
        {
            mainflashplayer.GotoBackward();
        }

        #endregion
        private void Host1_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Size oldsize = e.PreviousSize;
            Size newsize = e.NewSize;

            // The first layout pass reports a zero previous size; returning here avoids dividing
            // by zero.
            if (oldsize.Width == 0 || oldsize.Height == 0)
            {
                return;
            }
            double wr = newsize.Width / oldsize.Width;
            double hr = newsize.Height / oldsize.Height;

            // Zoom follows the smaller of the two ratios. Going from 400x300 to 800x450 gives wr 2
            // and hr 1.5, so ZoomOut receives 150.
            double finalr = 100 * (wr < hr ? wr : hr);
            mainflashplayer.ZoomOut( (int)finalr);
        }

        private bool isPlayMode
        {
            get
            {
                // Play mode is true only when the parent item's visual parent is a DesignerCanvas
                // whose DisplayMode is Play. No parent item, or a parent that is not a canvas,
                // gives false.
                if (ParentItem != null)
                {
                    DesignerCanvas canvas = VisualTreeHelper.GetParent(ParentItem) as DesignerCanvas;
                    if (canvas != null)
                    {
                        return canvas.DisplayMode == DisplayMode.Play;
                    }
                }
                return false;
            }
        }

        #region Drag Thumb
        /// <summary>
        /// Flash控件,DragDelta事件的教育模式处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            DesignerItem item = this.ParentItem;
            // Dragging moves the item only in edit mode and only when this control's AllowDrop is
            // true.
            if (item != null && this.AllowDrop == true)
            {
                if (isPlayMode)
                {
                    return;
                }
                // The parent item computes its new position from the drag delta.
                item.SetControlLocation(item, e);
            }
        }

        private void SetLocation_Started(object sender, DragStartedEventArgs e)
        {
            DesignerItem item = this.ParentItem;
            if (item != null && item.AllowDrop == true)
            {
                if (isPlayMode)
                {
                    return;
                }
                DependencyObject obj = VisualTreeHelper.GetParent(item);
            }
        }
        private void SetLocation_Completed(object sender, DragCompletedEventArgs e)
        {
            DesignerItem item = this.ParentItem;
            if (item != null && item.AllowDrop == true)
            {
                if (isPlayMode)
                {
                    return;
                }
                DependencyObject obj = VisualTreeHelper.GetParent(item);
            }
        }
        #endregion

        private void stopflash(bool hasselected)
        {
            // Selecting leaves the movie running and its flag as it is. Unselecting stops it and
            // marks it stopped.
            if (!hasselected)
            {
                this.SwitchStatus(false);
                IsNotPlaying = true;
            }
        }

        #region Silent
        /// <summary>
        /// 是否静音
        /// </summary>
        public bool IsMute
        {
            get
            {
                return isMute;
            }
            set
            {
                if (isMute == value)
                {
                    return;
                }

                isMute = value;

                this.OnPropertyChanged("IsMute");
            }
        }
        /// <summary>
        /// 静音
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void btnSilent_Click(object sender, RoutedEventArgs e)
        {
            // The assignment toggles IsMute and branches on its new value: true mutes and false
            // restores.
            if (IsMute = !IsMute)
            {
                // The slider keeps its value while muted, and that value is saved so unmuting can
                // reapply it. Only the output volume is set to 0.
                tempVolume = VolumeSlider.Value;
                waveOutSetVolume(IntPtr.Zero, 0);
                this.VolumeSlider.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#676767"));
            }
            else
            {
                // Reapplies the saved level through SetVolume on a 0 to 100 scale, and returns the
                // slider to the active foreground colour.
                VolumeSlider.Value = tempVolume;
                SetVolume(VolumeSlider.Value, 100);
                this.VolumeSlider.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2dbcff"));
            }
        }
        #endregion
        #region 全屏退出全屏

        /// <summary>
        /// 全屏/退出全屏
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnFullScreen_Click(object sender, RoutedEventArgs e)
        {
            // Entering full screen records the current height, width and parent item in the VM, so
            // RemoveFullScreenWindow can restore the size later.
            if (!this.VM.IsFullScreen)
            {
                this.VM.IsFullScreen = true;
                this.VM.NormalScreenHeight = this.Height;
                this.VM.NormalScreenWidth = this.Width;
                this.VM.NormalScreenParent = this.Parent as DesignerItem;
            }
            else
            {
                this.VM.IsFullScreen = false;
            }
            // IsFullScreen is already updated at this point, which FlashPlayerFullScreen relies
            // on.
            if (FullScreenBtnClick != null)
            {
                FullScreenBtnClick(this, e);
            }
        }

        #endregion

        void full_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        #region
        /// <summary>
        /// 音量调节（有估计的BUG，如果在Value_changed里面改变了Value的值这个函数会被调用2次）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider is treated as a 0 to 100 scale.
            SetVolume(e.NewValue, 100);
        }
        /// <summary>
        /// 音量调节
        /// </summary>
        /// <param name="value"></param>
        /// <param name="maxvalue"></param>
        private void SetVolume(double value, double maxvalue)
        {
            // Scales value into 0 to 65535. For value 50 and maxvalue 100, 655.35 * 50 = 32767.5,
            // which truncates to 32767 (0x7FFF).
            int newVolume = (int)((65535 / maxvalue) * value);
            // waveOutSetVolume takes the left channel in the low 16 bits and the right in the high
            // 16 bits, so both get the same level: 32767 becomes 0x7FFF7FFF.
            uint newVolumeAllChannels = (((uint)newVolume & 0x0000ffff) | ((uint)newVolume << 16));
            waveOutSetVolume(IntPtr.Zero, newVolumeAllChannels);
        }
        #endregion
        private void dragThumb_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Playback starts only when stopped, and the flag changes only then.
            if (IsNotPlaying)
            {
                this.SwitchStatus(true);
                // Called with null arguments from Grid_PreviewMouseLeftButtonDown when it detects
                // a double click.
                if (mainflashplayer.InitSuccess)
                {
                    IsNotPlaying = false;
                }
            }
        }

        /// <summary>
        /// Selecting calls stopflash(true), which leaves playback untouched.
        /// </summary>
        public void Selected()
        {
            stopflash(true);
        }

        /// <summary>
        /// Unselecting calls stopflash(false), which stops playback and sets IsNotPlaying.
        /// </summary>
        public void UnSelected()
        {
            stopflash(false);
        }

        #region ILoadControl

        public XElement Save(XElement rawitem)
        {
            // Serialisation is handed to FileControlFactory, which works from this control's
            // state.
            return FileControlFactory.SaveFileControl(this);
        }

        public IElementControl Load(XElement item,bool isEdited = false)
        {
            // Returns null; this control does not rebuild itself from XML here.
            return null;
        }

        /// <summary>
        /// 释放内存
        /// </summary>
        public void ReleaseObject()
        {
            // Stopping first closes the host through SwitchStatus(false), and only then is the
            // host disposed and the player cleared.
            this.SwitchStatus(false);
            this.IsNotPlaying = true;
            this.Host1.Dispose();
            this.mainflashplayer.Clear();
            // Forces a collection, then a generation-2 collection, after the native-hosting
            // objects are released.
            GC.Collect();
            GC.Collect(2);
        }
        #endregion

        #region IFileResourceForm

        public void LoadResource()
        {
            FileControlFactory.LoadResource(this);
        }
        #endregion

        /// <summary>
        /// Same steps as the stop button except the extra Stop call: hide, stop, close and mark
        /// stopped.
        /// </summary>
        public void StopAtPlayMode()
        {
            this.SwitchStatus(false);
            IsNotPlaying = true;
        }


        public void AutoPlayMode(bool iseduaudio = false)
        {

        }
        #region IPlayStop 接口
        //播放状态
        public bool isNotPlaying = true;
        private bool isloop;
        /// <summary>
        /// 视频播放结束后是否循环播放
        /// </summary>
        bool Interface.IPlayStop.IsLoop
        {
            get
            {
                return isloop;
            }
            set
            {
                if (isloop == value) return;
                isloop = value;
                // The change is announced under the interface-qualified property name, the same
                // form IsNotPlaying uses for CanDelete.
                this.OnPropertyChanged("MireRa.DrawingBoard.Interface.IPlayStop.IsLoop");
            }
        }

        private bool isAutoPlay;
        /// <summary>
        /// 是否自动播放
        /// </summary>
        bool Interface.IPlayStop.IsAutoPlay
        {
            get
            {
                return isAutoPlay;
            }
            set
            {
                if (isAutoPlay == value) return;
                isAutoPlay = value;
                this.OnPropertyChanged("MireRa.DrawingBoard.Interface.IPlayStop.IsAutoPlay");
            }
        }

        private bool isOverPage;

        bool Interface.IPlayStop.IsOverPage
        {
            get
            {
                return isOverPage;
            }
            set
            {
                if (isOverPage == value) return;
                isOverPage = value;
                this.OnPropertyChanged("MireRa.DrawingBoard.Interface.IPlayStop.IsOverPage");
            }
        }

        private int planPage;
        /// <summary>
        /// 指定跳转页
        /// </summary>
        int Interface.IPlayStop.PlanPage
        {
            get
            {
                return planPage;
            }
            set
            {
                if (planPage == value) return;
                planPage = value;
                this.OnPropertyChanged("MireRa.DrawingBoard.Interface.IPlayStop.PlanPage");
            }
        }

        /// <summary>
        /// 是否可以删除
        /// </summary>
        bool Interface.IPlayStop.CanDelete
        {
            get
            {
                // Deletion is allowed only while the movie is stopped.
                return isNotPlaying == true;
            }
        }
        #endregion

        #region FileInterface 接口
        /// <summary>
        /// 重置视频播放器
        /// </summary>
        public void ResetFile()
        {

        }
        #endregion
        #region IElementControl 接口


        private DesignerItem parentItem;


        public DesignerItem ParentItem
        {
            get
            {
                return parentItem;
            }
            set
            {
                if (object.Equals(parentItem, value))
                {
                    return;
                }

                parentItem = value;
                // isPlayMode is computed from ParentItem, so a change is announced for it as well.
                this.OnPropertyChanged("isPlayMode");
                this.OnPropertyChanged("ParentItem");
            }
        }
        #endregion

        /// <summary>
        /// Click time, count and position of the first click, used by
        /// Grid_PreviewMouseLeftButtonDown to detect a double click by hand.
        /// </summary>
        private DateTime _firstClickTime;
        private int _clickCount;
        private Point _oldPositon;
        /// <summary>
        /// Set when entering full screen to the grid the control is added to, and used again when
        /// leaving.
        /// </summary>
        private Grid MainGrid;
        private void Grid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Position is taken relative to this control so both clicks are compared in the same
            // coordinates.
            Point newPoint = e.GetPosition(this);

            _clickCount++;
            //执行双击事件
            if (_clickCount == 2)
            {
                // A double click needs the second click within 500 ms of the first and within 20
                // units on each axis. Clicks at (100,100) and then (115,90) after 300 ms qualify.
                if ((DateTime.Now - _firstClickTime) <= TimeSpan.FromMilliseconds(500)
                    && IsClickValid(newPoint)
                    )
                {
                    dragThumb_PreviewMouseDoubleClick(null, null);

                    // After a detected double click the count resets, and the stored position is
                    // moved to (-1,-1) until the next first click overwrites it.
                    _clickCount = 0;
                    _oldPositon = new Point(-1, -1);
                }
                else
                {
                    // A too-slow or too-distant second click becomes the first click of a new
                    // pair.
                    _firstClickTime = DateTime.Now;
                    _clickCount = 1;
                    _oldPositon = newPoint;
                }
                return;
            }

            if (_clickCount == 1)
            {
                _firstClickTime = DateTime.Now;
                _oldPositon = newPoint;
            }
        }

        private bool IsClickValid(Point newPosition)
        {
            bool valid = false;
            // Both axes must be within 20 inclusive. A move of (20, 20) is valid, while (21, 0) is
            // not.
            if (Math.Abs(_oldPositon.X - newPosition.X) <= 20 &&
                Math.Abs(_oldPositon.Y - newPosition.Y) <= 20)
            {
                valid = true;
            }
            return valid;
        }

        public void FlashPlayerFullScreen(FlashDisplayer player)
        {
            // Chooses by the player's own VM flag, which btnFullScreen_Click or the view model
            // sets before raising the event.
            if (player.VM.IsFullScreen)
            {
                this.AddFullScreenWindow(player);
            }
            else
            {
                this.RemoveFullScreenWindow(player);
            }
        }

        private void AddFullScreenWindow(FlashDisplayer player)
        {
            FlashDisplayer.CurrentFlashPlayer = player;
            // Uses the first Grid found depth-first below the window's content as the full-screen
            // container.
            FrameworkElement c = Window.GetWindow(this).Content as FrameworkElement;
            MainGrid = FindChild(c, (DependencyObject d) =>
            {
                return d is Grid;
            }) as Grid;
            if (MainGrid == null)
            {
                // Without a Grid in the window content, full screen cannot proceed and the
                // exception propagates to the caller.
                throw new ApplicationException("主界面样式异常!无法实现全屏!");
            }
            // The grid is also stored on the current board, and ParentItem.Content is then cleared
            // so the control can be given a new visual parent.
            Course.Instance.CurrentBoard.MainGrid = MainGrid;

            //从原控件树中移除
            player.ParentItem.Content = null;

            // Sized to the grid's current actual size; it does not follow later grid resizes.
            player.Height = MainGrid.ActualHeight;
            player.Width = MainGrid.ActualWidth;
            this.MainGrid.Children.Add(player);
            // Spanning int.MaxValue rows and columns makes the control cover every row and column
            // of the grid.
            Grid.SetColumnSpan(player, int.MaxValue);
            Grid.SetRowSpan(player, int.MaxValue);
        }

        private void RemoveFullScreenWindow(FlashDisplayer player)
        {
            // The control has to leave the grid before ParentItem.Content can take it back,
            // because an element can have only one visual parent.
            if (this.MainGrid != null)
            {
                MainGrid.Children.Remove(player);
            }

            // Returns to ParentItem and restores the size saved in the VM when full screen began.
            player.ParentItem.Content = player;
            player.Height = player.VM.NormalScreenHeight;
            player.Width = player.VM.NormalScreenWidth;
            FlashDisplayer.CurrentFlashPlayer = null;
        }

        public static object FindChild(DependencyObject obj, Func<DependencyObject, bool> func)
        {
            // Depth-first pre-order search of the visual tree below obj, excluding obj itself. It
            // returns the first match, or null when nothing matches.
            int childcount = VisualTreeHelper.GetChildrenCount(obj);
            for (int i = 0; i < childcount; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (func.Invoke(child))
                {
                    return child;
                }
                else
                {
                    object result = FindChild(child, func);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }
            return null;
        }


        #region IsError
        /// <summary>
        /// 当前Flash控件资源是否出错
        /// </summary>
        public bool IsError
        {
            get
            {
                return isError;
            }
            set
            {
                if (value != isError)
                {
                    this.isError = value;
                    this.OnPropertyChanged("IsError");

                    // Swaps which tip is visible. Hidden rather than Collapsed keeps both tips'
                    // layout space.
                    if (value)
                    {
                        this.tbTips.Visibility = Visibility.Hidden;
                        this.ErrorTip.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.tbTips.Visibility = Visibility.Visible;
                        this.ErrorTip.Visibility = Visibility.Hidden;
                    }
                }
            }
        }
        /// <summary>
        /// isError
        /// </summary>
        bool isError = false;
        #endregion
        /// <summary>
        /// 设置错误提示
        /// </summary>
        /// <param name="errorTips"></param>
        private void SetErrorText(string errorTips)
        {
            this.WariningTxt.Text = errorTips;
        }
        #region INotifyPropertyChanged

        /// <summary>
        /// PropertyChanged
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// OnPropertyChanged
        /// </summary>
        /// <param name="propertyName"></param>
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
        /// <summary>
        /// 播放或者停止
        /// </summary>
        /// <param name="IsPlay"></param>
        public void PlayFlash(bool IsPlay)
        {
            // Returns when already in the requested state. PlayFlash(true) while IsNotPlaying is
            // false, or PlayFlash(false) while IsNotPlaying is true, does nothing.
            if (!IsPlay == this.IsNotPlaying)//如果当前状态切换则执行函数
            {
                return;
            }
            // Otherwise this acts like the play button: start when stopped, stop when playing. The
            // flag flips only after a successful init.
            SwitchStatus(this.IsNotPlaying);
            if (mainflashplayer.InitSuccess)
            {
                IsNotPlaying = !IsNotPlaying;
            }
        }
        /// <summary>
        /// 暂停视频和flash 和音频的播放
        /// </summary>
        public void PauseOtherFlash()
        {
            // Walks the current board's canvas children. Only items whose type is exactly
            // DesignerItem are considered, so derived item types are skipped.
            foreach (var item in Course.Instance.CurrentBoard.DesingerCanvas.Children)
            {
                if (item.GetType() == typeof(DesignerItem))
                {
                    var desing = item as DesignerItem;
                    if (desing.ChildTypeExtend == DesignerItemType.Flash && desing.Content is FlashDisplayer)
                    {
                        var flashdisplayer = desing.Content as FlashDisplayer;
                        if (this != flashdisplayer)//判断是否是自身避免死循环
                        {
                            // Another Flash displayer is stopped only if it is playing, but it is
                            // always told to leave full screen.
                            if (!flashdisplayer.isNotPlaying)
                            {
                                flashdisplayer.btnStop_Click(null,null);
                            }
                            flashdisplayer.VM.ExitFullScreenCommand.Execute(flashdisplayer);
                        }
                    }
                    else if (desing.ChildTypeExtend == DesignerItemType.Media && desing.Content is VideoDisplayer)
                    {
                        var currentVideo = desing.Content as VideoDisplayer;
                        // Classic video players are paused and their play image shown.
                        currentVideo.wmPause();
                        currentVideo.SetPlayImgVisible(currentVideo, true);
                    }
                    else if (desing.ChildTypeExtend == DesignerItemType.Media && desing.Content is FFmVideoPlayer)
                    {
                        var currentVideo = desing.Content as FFmVideoPlayer;
                        // FFmpeg-based video players are paused through their view model, and
                        // their play image is shown.
                        currentVideo.PlayerVM.Pause();
                        currentVideo.SetPlayImgVisible(currentVideo);
                    }
                }
            }
        }

        /// <summary>
        /// As the play button: starts the movie when it is not playing, otherwise stops it.
        /// </summary>
        public void PlayOrStopByRemote()
        {
            // Passing IsNotPlaying makes the call start a stopped movie and stop a playing one.
            PlayOrStopByRemote(IsNotPlaying);
        }

        public void PlayOrStopByRemote(bool isplay)
        {
            // After a successful init the flag is set from isplay.
            SwitchStatus(isplay);
            if (mainflashplayer.InitSuccess)
            {
                IsNotPlaying = !isplay;
            }
        }
        /// <summary>
        /// 进入触屏，让flash临时可移动，离开不可
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UIElement_OnPreviewTouchDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            // Touching the control turns on the parent item's decorators, drag decorator and
            // centre resizer, so it can be moved by touch.
            if (this.Parent is DesignerItem)
            {
                DesignerItem currdesign = this.Parent as DesignerItem;
                if (currdesign != null)
                {
                    currdesign.ShowDecorator = true;
                    currdesign.ShowDragDecorator = true;
                    currdesign.ShowCenterResizer = true;
                }
            }
        }

        private void SliderVolumeSlider_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var position = e.GetPosition(sender as IInputElement);
            // Maps the click's x position to 0 to 100: a click at x 60 on a 200-wide slider gives
            // 30, and SetVolume turns that into 19660 (0x4CCC). Setting Value can also raise
            // Slider_ValueChanged.
            var newValue = (sender as Slider).Value = position.X / (sender as Slider).ActualWidth * 100;
            SetVolume(newValue, 100);
            VolumeSlider.IsEnabled = true;
            // Clicking the slider unmutes and restores the active colour without going through
            // btnSilent_Click, so tempVolume keeps its older value.
            IsMute = false;
            this.VolumeSlider.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2dbcff"));
        }
        /// <summary>
        /// 音量控制Delegate
        /// </summary>
        /// <param name="hwo"></param>
        /// <param name="dwVolume"></param>
        /// <returns></returns>
        [DllImport("winmm.dll")]
        public static extern int waveOutSetVolume(IntPtr hwo, uint dwVolume);
    }
}
