/*
 * View model for the object-display camera window, built on AForge DirectShow capture.
 * LoadDevicesAsync, NotifyDeviceChange and NotifyDeviceRemove enumerate filtered cameras on
 * background threads, then publish Devices and SelectedDevice on the UI thread. Changing
 * SelectedDevice is the only path to StartPlay: after a two-second delay it stops the old source
 * and starts the new one if IsStarted is set. So Start must come before a device is selected for
 * video to appear. StartPlay picks a resolution, wires the source into the player and closes the
 * popup on the first frame. The commands resize, rotate and capture the view through the shared
 * CapInfo.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Drawing;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using AForge.Controls;
using AForge.Video.DirectShow;
using AForge.Video;
using System.Linq;
using System.Windows.Controls;
using MireRa.Common;
using MireRa.Model;
using MireRa.CommonUtils;
using System.Text.RegularExpressions;
using MireRa.Framework;
using MireRa.Controls;
using MireRa.Model.Tools;
using MireRa.CommonUtils.PopWindow;

namespace MireRa.Modules.Tools
{
    /// <summary>
    /// 实物展示窗口
    /// </summary>
    public class PhotoWindowViewModel : ObservableObject
    {
        #region private members

        /// <summary>
        /// Size saved by AdaptCapSize before turning sideways and restored when turning back; both
        /// fields stay 0 until the first save.
        /// </summary>
        private double oldw;

        private double oldh;

        /// <summary>
        /// Rendering control that hosts videoSource; its first NewFrame after StartPlay triggers
        /// OnClosePopup.
        /// </summary>
        private VideoPlayer player;

        private Border canvas;

        /// <summary>
        /// Current capture device; null before StartPlay and after CloseVideoSource.
        /// </summary>
        private VideoCaptureDevice videoSource;

        /// <summary>
        /// Last filtered enumeration, overwritten from pool threads by LoadDevicesAsync and
        /// NotifyDeviceRemove.
        /// </summary>
        private FilterInfoCollection videoDevices;

        private CapModel capinfo = new CapModel();

        private ObservableCollection<CapDevice> devices = new ObservableCollection<CapDevice>();

        private CapDevice selectedDevice;
        
        /// <summary>
        /// Raised on the UI thread once per StartPlay, when the first frame arrives.
        /// </summary>
        public Action OnClosePopup;
        /// <summary>
        /// Raised on the UI thread at the end of every StartPlay call, even when no device could be
        /// started.
        /// </summary>
        public Action OnOpenPopup;

        /// <summary>
        /// Raised on the UI thread by OnCloseWindow.
        /// </summary>
        public Action OnClose;

        /// <summary>
        /// Progress ring that is closed when the video source reports an error.
        /// </summary>
        private BusyLoadProgressRing _loadWin;

        private bool isStarted = false;

        /// <summary>
        /// JPEG bytes of the last capture, exposed through CaptureData.
        /// </summary>
        byte[] bix;
        
        /// <summary>
        /// Starts true while canClick starts false, matching the pair the ShowIndicater setter
        /// keeps opposite.
        /// </summary>
        private bool showIndicater = true;

        private bool canClick = false;

        #endregion

        public PhotoWindowViewModel(VideoPlayer player, Border canvas, BusyLoadProgressRing loadWin)
        {
            try
            {
                this.player = player;
                this.canvas = canvas;
                _loadWin = loadWin;

                // The view starts 120 below screen height at a 4:3 ratio: on a 1080-high screen
                // that gives 960 high and 1280 wide.
                CapInfo.Height = SystemParameters.PrimaryScreenHeight - 120;
                CapInfo.Width = (CapInfo.Height * 4) / 3;
            }
            catch (Exception ex)
            {
                MireRa.CommonUtils.Logger.Log.Error("PhotoWindowViewModel->PhotoWindowViewModel():" + ex);
            }
        }

        /// <summary>
        /// Runs on the capture thread; Invoke blocks that thread until OnClosePopup returns, then
        /// the handler unsubscribes so the popup closes only once.
        /// </summary>
        void player_NewFrame(object sender, ref Bitmap image)
        {
            App.Current.Dispatcher.Invoke(() =>
            {
                if (OnClosePopup != null)
                {
                    OnClosePopup();
                };
            });

            player.NewFrame -= player_NewFrame;
        }

        /// <summary>
        /// The returned task completes once OnClose has run on the UI thread.
        /// </summary>
        public Task OnCloseWindow()
        {
            return Task.Factory.StartNew(() =>
            {
                 App.Current.Dispatcher.Invoke(() =>
                {
                    if (OnClose != null)
                    {
                        OnClose();
                    };
                });
            });
        }

        /// <summary>
        /// Rebuilds the device list, keeping the previously selected device if its moniker is still
        /// present and otherwise picking the first one.
        /// </summary>
        public Task LoadDevicesAsync()
        {
            return Task.Factory.StartNew(() =>
            {
                videoDevices = FilterDevices();
                if (videoDevices.Count > 0)
                {
                    List<CapDevice> deviceNameList = new List<CapDevice>();
                    CapDevice newSelected = null;
                    for (int i = 0, n = videoDevices.Count; i < n; ++i)
                    {
                        var filterInfo = videoDevices[i];
                        var capDevice = new CapDevice() { DevicesName = filterInfo.Name, DevicesMonikerString = filterInfo.MonikerString };
                        deviceNameList.Add(capDevice);

                        // The newSelected == null check keeps the first match if two devices share
                        // a moniker.
                        if (this.SelectedDevice != null && newSelected == null
                            && this.SelectedDevice.DevicesMonikerString == capDevice.DevicesMonikerString)
                        {
                            newSelected = capDevice;
                        }
                    }

                    if (newSelected == null)
                    {
                        newSelected = deviceNameList[0];
                    }

                    // The list and selection are bound to the UI, so they are replaced on the UI
                    // thread; the assignment to SelectedDevice is what schedules playback.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        this.Devices = new ObservableCollection<CapDevice>(deviceNameList);
                        this.SelectedDevice = newSelected;
                    });
                }
                else
                {
                    // The SelectedDevice setter ignores null, so the old selection object stays;
                    // StopPlay is what halts the video here.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Devices.Clear();
                        this.SelectedDevice = null;
                        StopPlay();
                    });
                }
            }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
        }

        /// <summary>
        /// Keeps only monikers containing "usb" or "display" (case-sensitive), then drops those
        /// whose "device:…:" segment contains "sw".
        /// </summary>
        private FilterInfoCollection FilterDevices()
        {
            var devices = new FilterInfoCollection(FilterCategory.VideoInputDevice);

            // Matches "device:" followed by one to three word characters and a colon; ToString
            // gives the matched text, or an empty string when nothing matches.
            Regex regex = new Regex("device:(\\w{1,3}):");
            // Walking backwards lets RemoveAt remove entries without shifting the ones not yet
            // visited.
            for (int i = devices.Count - 1; i >= 0; --i)
            {
                var str = devices[i].MonikerString;
                if (!str.Contains("usb")
                    && !str.Contains("display"))
                {
                    devices.RemoveAt(i);
                }
                else
                {
                    string match = regex.Match(str).ToString();
                    if (!string.IsNullOrEmpty(match))
                    {
                        if (match.Contains("sw"))
                        {
                            devices.RemoveAt(i);
                        }
                    }
                }
            }

            return devices;
        }

        /// <summary>
        /// Enumerates the hardware again on every call.
        /// </summary>
        public bool HasCamera()
        {
            return FilterDevices().Count > 0;
        }

       /// <summary>
       /// Must run on the UI thread; if it is called from elsewhere, it re-runs itself there
       /// through the dispatcher.
       /// </summary>
       private void StartPlay()
       {
           if (Application.Current.CheckAccess())
           {
               // The list is enumerated again here, so a camera unplugged since the selection was
               // made skips the start.
               if (FilterDevices().Count > 0 && SelectedDevice != null && !string.IsNullOrEmpty(SelectedDevice.DevicesMonikerString))
               {
                   videoSource = new VideoCaptureDevice(SelectedDevice.DevicesMonikerString);
                   VideoCapabilities[] videoCapabilities = videoSource.VideoCapabilities;
                   if (videoCapabilities.Count() > 0)
                   {
                       // Sorts capabilities from widest to narrowest.
                       Array.Sort(videoCapabilities, (vc1, vc2) =>
                       {
                           return vc2.FrameSize.Width.CompareTo(vc1.FrameSize.Width);
                       });
                   }
                   // The choice is the narrowest mode at least 1280 wide, or the widest mode if
                   // none reaches 1280: widths 2560, 1920, 800 give index 1 (1920), and 1920,
                   // 1280, 640 give index 1 (1280).
                   int index = 0;
                   try
                   {
                       if (videoCapabilities[0].FrameSize.Width <= 1280)
                       {
                           index = 0;
                       }
                       else
                       {
                           for (int i = 0; i < videoCapabilities.Length; i++)
                           {
                               if (videoCapabilities[i].FrameSize.Width < 1280)
                               {
                                   break;
                               }
                               index = i;
                           }
                       }
                   }
                   catch (Exception ex)
                   {
                       // If the lookup throws, the first (widest) mode is used and the exception
                       // is logged.
                       index = 0;
                       MireRa.CommonUtils.Logger.Log.Error(ex.ToString());
                   }

                   // Subscribed before starting so the very first frame is seen.
                   player.NewFrame += player_NewFrame;

                   videoSource.VideoResolution = videoCapabilities[index];
                   videoSource.VideoSourceError += videoSource_VideoSourceError;
                   videoSource.PlayingFinished += videoSource_PlayingFinished;
                   player.VideoSource = videoSource;
                   videoSource.SnapshotFrame += videoSource_SnapshotFrame;
                   player.Start();
               }

           }
           else
           {
               // The nested call does the work and raises OnOpenPopup; control then falls through,
               // so OnOpenPopup is raised a second time below.
               App.Current.Dispatcher.Invoke(StartPlay);
           }

           App.Current.Dispatcher.Invoke(() =>
           {
               if (OnOpenPopup != null)
               {
                   OnOpenPopup();
               };
           });
       }

        /// <summary>
        /// Stops the source first, then signals the player and detaches it; SignalToStop returns
        /// without waiting for the threads to end.
        /// </summary>
        private void StopPlay()
        {
            if (Application.Current.CheckAccess())
            {
                if (videoSource != null && videoSource.IsRunning)
                {
                    CloseVideoSource();
                }

                if (player.IsRunning)
                {
                    player.SignalToStop();
                    player.VideoSource = null;
                }
            }
            else
            {
                App.Current.Dispatcher.Invoke(StopPlay);
            }
        }

        /// <summary>
        /// Only sets the flag; playback begins at the next change of SelectedDevice.
        /// </summary>
        public void Start()
        {
            IsStarted = true;
        }

        public void Stop()
        {
            IsStarted = false;
            StopPlay();
        }

        /// <summary>
        /// Unsubscribes every handler StartPlay attached and drops the reference, so IsPlaying then
        /// depends only on the player.
        /// </summary>
        private void CloseVideoSource()
        {
            if (videoSource != null)
            {
                videoSource.SignalToStop();

                videoSource.VideoSourceError -= videoSource_VideoSourceError;
                videoSource.PlayingFinished -= videoSource_PlayingFinished;
                videoSource.SnapshotFrame -= videoSource_SnapshotFrame;
                videoSource = null;
            }
        }

        /// <summary>
        /// Waits two seconds before re-enumerating; neither the continuation nor the inner
        /// LoadDevicesAsync task is awaited.
        /// </summary>
        public void NotifyDeviceChange()
        {
            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(2 * 1000);
            }).ContinueWith((r) =>
            {
                return LoadDevicesAsync();
            }, TaskScheduler.Default);
        }

        /// <summary>
        /// Re-enumerates on a pool thread. If the selected device's moniker has disappeared, or no
        /// camera is left, the window is closed and the list is left as it was. Otherwise the list
        /// is replaced.
        /// </summary>
        public void NotifyDeviceRemove()
        {
            ThreadPool.QueueUserWorkItem((state) =>
            {
                videoDevices = FilterDevices();

                if (videoDevices.Count > 0)
                {
                    List<CapDevice> deviceNameList = new List<CapDevice>();
                    int selectIndex = -1;
                    bool found = false;
                    for (int i = 0, n = videoDevices.Count; i < n; ++i)
                    {
                        var filterInfo = videoDevices[i];
                        var capDevice = new CapDevice() { DevicesName = filterInfo.Name, DevicesMonikerString = filterInfo.MonikerString };
                        deviceNameList.Add(capDevice);

                        if (!found && SelectedDevice.DevicesMonikerString.Equals(filterInfo.MonikerString))
                        {
                            found = true;
                            selectIndex = i;
                        }
                    }

                    if (!found)
                    {
                        // 消失的设备是正在展示的设备，这是需要出发关闭
                        //  捕获设备消失的事件偶欧时 在摄像头设备打开时，实物展示窗口已关闭。此处做个判断
                        this.OnCloseWindow();
                        return;
                    }

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        this.Devices = new ObservableCollection<CapDevice>(deviceNameList);
                        // selectIndex is valid here because found is true, and it indexes the same
                        // loop order used to build deviceNameList.
                        this.SelectedDevice = deviceNameList[selectIndex];
                    });
                }
                else
                {
                    // 设备列表为空，正在展示的设备消失了，这是需要关闭实物展示窗口

                    this.OnCloseWindow();
                }
            });
        }

        /// <summary>
        /// Raised on the capture thread when the device stops, for example when it is unplugged.
        /// </summary>
        private void videoSource_PlayingFinished(object sender, ReasonToFinishPlaying reason)
        {
            CloseVideoSource();
        }

        private void videoSource_VideoSourceError(object sender, VideoSourceErrorEventArgs eventArgs)
        {
            // Runs asynchronously on the UI thread. ShowDialog blocks, so the progress ring is
            // closed only after the warning window goes away.
            App.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                Logger.Log.Error("摄像头启动失败:" + eventArgs.Description);
                new MessageWindowAutoHide("摄像头启动失败，请重新连接", EMessageType.Warning).ShowDialog();

                // This Invoke is already on the UI thread, so it runs inline.
                App.Current.Dispatcher.Invoke(() =>
                {
                    _loadWin.IsOpen = false;
                });
            }));
        }

        private void videoSource_SnapshotFrame(object sender, NewFrameEventArgs eventArgs)
        {
        }

        #region public members

        /// <summary>
        /// the display settings of the captured view
        /// </summary>
        public CapModel CapInfo
        {
            get
            {
                return capinfo;
            }
            // The command properties return new instances on each read, so raising their names
            // makes bindings fetch fresh commands that see the new CapInfo.
            set
            {
                if (this.capinfo != value)
                {
                    this.capinfo = value;
                    OnPropertyChanged("CaptureCommand");
                    OnPropertyChanged("ZoonInCommand");
                    OnPropertyChanged("ZoonOutCommand");
                    OnPropertyChanged("TransLeftCommand");
                    OnPropertyChanged("TransRightCommand");
                    OnPropertyChanged("CapInfo");
                    this.Notify("CapInfo");
                }
            }
        }

        /// <summary>
        /// Capture data in jpg format
        /// </summary>
        public byte[] CaptureData
        {
            get
            {
                return bix;
            }
            private set
            {
                // Equals on byte arrays compares references, so a new array with the same bytes
                // still counts as a change.
                if (Equals(bix, value))
                    return;
                bix = value;
                OnPropertyChanged("CaptureCommand");
                OnPropertyChanged("CaptureData");
            }
        }
        /// <summary>
        /// the list of device
        /// </summary>
        public ObservableCollection<CapDevice> Devices
        {
            get
            {
                return devices;
            }
            set
            {
                if (Equals(devices, value))
                    return;
                // The check is on the current field, not on value; replacement happens only while
                // the existing collection is non-null.
                if (devices != null)
                {
                    devices = value;
                    OnPropertyChanged("Devices");
                    this.Notify("Devices");
                }
            }
        }

        /// <summary>
        /// the selected device
        /// </summary>
        public CapDevice SelectedDevice
        {
            get
            {
                return selectedDevice;
            }
            set
            {
                if (Equals(selectedDevice, value))
                    return;

                // Null and the same instance are ignored; any other value schedules its own
                // delayed restart, so quick successive changes each run a continuation.
                if (selectedDevice != value && value != null)
                {
                    selectedDevice = value;
                    OnPropertyChanged("SelectedDevice");
                    this.Notify("SelectedDevice");

                    //选择设备发生更改时,先停止播放当前设备,2秒后再启动播放新摄像头
                    Task.Factory.StartNew(() =>
                    {
                        Thread.Sleep(2 * 1000);
                    }).ContinueWith(r =>
                    {
                        //判断如果实物展示或预览状态时
                        if (IsPlaying)
                        {
                            var currentSource = videoSource;
                            // VideoCaptureDevice.Source holds the moniker string passed to its
                            // constructor, so this compares monikers.
                            if (currentSource != null && value.DevicesMonikerString == currentSource.Source)
                            {
                                //播放设备与摄像头设备一致时，则不需要停止播放
                                return;
                            }
                            else
                                StopPlay();
                        }
                        //判断如果摄像头阵列预览时
                        if (IsStarted)//判断摄像头阵列是否打开 bool : visible
                        {
                            StartPlay();
                        }

                    }, TaskScheduler.Default);
                }
            }
        }

        /// <summary>
        /// the state of previewing and capturing device
        /// </summary>
        public bool IsPlaying
        {
            get
            {
                // True if either the capture device or the player still reports running.
                return (videoSource != null && videoSource.IsRunning) || player.IsRunning;
            }
        }

        /// <summary>
        /// the state of whether the window is open
        /// </summary>
        public bool IsStarted
        {
            get
            {
                return isStarted;
            }
            private set
            {
                if (isStarted == value)
                    return;

                isStarted = value;
                OnPropertyChanged("IsStarted");
            }
        }

        private static double MaxHeight
        {
            get
            {
                // Upper size limit: it caps height in normal orientation and width when turned
                // sideways.
                return SystemParameters.PrimaryScreenHeight - 10;
            }
        }

        private static double MinHeight
        {
            get
            {
                // Lower size limit, used the same way as MaxHeight.
                return 300;
            }
        }

        /// <summary>
        /// 显示一个背景Indicater
        /// </summary>
        public bool ShowIndicater
        {
            get { return showIndicater; }
            set
            {
                if (showIndicater == value) return;
                showIndicater = value;
                this.OnPropertyChanged("ShowIndicater");
                // CanClick is kept as the opposite of ShowIndicater, but only when ShowIndicater
                // actually changes.
                this.CanClick = !showIndicater;
                this.Notify("ShowIndicater");
            }
        }

        /// <summary>
        /// 实物展示过程中的功能是否可以使用
        /// </summary>
        public bool CanClick
        {
            get { return canClick; }
            set
            {
                if (canClick == value) return;
                canClick = value;
                OnPropertyChanged("CanClick");
                this.Notify("CanClick");
            }
        }
        #endregion

        #region command

        /// <summary>
        /// Capture the image of windows camera to save as .jpg
        /// </summary>
        public DelegateCommand CaptureCommand
        {
            get
            {
                // Renders the canvas to JPEG at the current rotation; a null result aborts.
                // Otherwise the image is saved to file and published as CupImg with the canvas
                // height and width.
                return new DelegateCommand(() =>
                {

                    CaptureData = Utils.GetJpgImage(canvas, 60, 1, CapInfo.TransAngle);
                    if (CaptureData == null)
                    {
                        return;
                    }

                    var img = new CupImg(Common.ImageTool.GetInstanse().SaveImgFile(CaptureData),canvas.ActualHeight,canvas.ActualWidth);
                    Framework.AppContext.EventFacade.GetEvent<CapOneShootEvent>().Publish(img);
                });
            }
        }

        public DelegateCommand ZoonInCommand
        {
            get
            {
                // Enlarges by 10% with rounding. Example on a 1080 screen (MaxHeight 1070),
                // upright: 960 becomes 1056 and fits; the next step, 1162, is capped to height
                // 1070 and width 1426.67. Sideways, width is capped instead and height becomes 3/4
                // of 1070.
                return new DelegateCommand(() =>
                {
                    double newWidth = Math.Round(CapInfo.Width * 1.1, 0);

                    double newHeight = Math.Round(CapInfo.Height * 1.1, 0);

                    if (CapInfo.TransRightOrLeft)
                    {
                        if (newWidth >= MaxHeight)
                        {
                            newWidth = MaxHeight;
                            newHeight = (MaxHeight * 3) / 4;
                        }
                    }
                    else
                    {
                        if (newHeight >= MaxHeight)
                        {
                            newHeight = MaxHeight;
                            newWidth = (MaxHeight * 4) / 3;
                        }
                    }

                    CapInfo.Width = newWidth;
                    CapInfo.Height = newHeight;
                });
            }
        }

        public DelegateCommand ZoonOutCommand
        {
            get
            {
                // Shrinks by 10% with rounding, with a floor of 300. Upright the floor gives
                // height 300 and width 400; sideways it gives width 300 and height 225.
                return new DelegateCommand(() =>
                {
                    double newWidth = Math.Round(CapInfo.Width / 1.1, 0);

                    double newHeight = Math.Round(CapInfo.Height / 1.1, 0);

                    if (CapInfo.TransRightOrLeft)
                    {
                        if (newWidth <= MinHeight)
                        {
                            newWidth = MinHeight;
                            newHeight = (MinHeight * 3) / 4;
                        }
                    }
                    else
                    {
                        if (newHeight <= MinHeight)
                        {
                            newHeight = MinHeight;
                            newWidth = (MinHeight * 4) / 3;
                        }
                    }

                    CapInfo.Width = newWidth;
                    CapInfo.Height = newHeight;
                });
            }
        }

        public DelegateCommand TransLeftCommand
        {
            get
            {
                // AdaptCapSize runs before the angle changes, so it sees CapInfo as it was before
                // this rotation.
                return new DelegateCommand(() =>
                {
                    //转向后，重新适配下可放大的尺寸
                    AdaptCapSize();
                    CapInfo.TransAngle -= 90;
                });
            }
        }

        public DelegateCommand TransRightCommand
        {
            get
            {
                // Same order as TransLeftCommand: the size is adapted first, then the angle moves
                // by 90.
                return new DelegateCommand(() =>
                {
                    //转向后，重新适配下可放大的尺寸
                    AdaptCapSize();
                    CapInfo.TransAngle += 90;
                });
            }
        }

        /// <summary>
        /// 向左向右旋转时，由于长宽比例发生变化，致使以前的尺寸不适合新的角度，故做以下处理。
        /// </summary>
        private void AdaptCapSize()
        {
            // When TransRightOrLeft is already set, the saved size is restored; before any save,
            // that size is 0 by 0.
            if (CapInfo.TransRightOrLeft)
            {
                //旋转回原始方向，还原之前的尺寸，使高度尽量变大。
                CapInfo.Width = oldw;
                CapInfo.Height = oldh;
            }
            else
            {
                // Before turning sideways, the current size is saved and the width is capped.
                // Example with MaxHeight 1070: a width of 1426 becomes 1070 and the height becomes
                // 802.5.
                oldw = CapInfo.Width;
                oldh = CapInfo.Height;
                //旋转90度时，只判断是否超过最大值
                if (CapInfo.Width > MaxHeight)
                {
                    CapInfo.Width = MaxHeight;
                    CapInfo.Height = (MaxHeight * 3) / 4;
                }
            }
        }

        #endregion


    }
}
