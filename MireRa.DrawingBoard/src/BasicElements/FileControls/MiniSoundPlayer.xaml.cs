/*
 * A compact audio player control for the drawing board that wraps a WPF MediaPlayer with
 * play/pause, seeking, volume and mute controls, and a width animation that collapses or expands
 * it. A Uri is opened on construction, and MediaOpened fills in the duration and time displays.
 * Play and pause both go through SwitchStatus, which toggles the shared IsPlaying flag. Failures
 * are counted through IsError, and a later play request rebuilds the player. ReleaseObject
 * discards the player, and LoadEve rebuilds it from the stored source the next time the control is
 * loaded.
 */
using MireRa.CommonUtils.Logger;
using MireRa.CommonUtils.PopWindow;
using MireRa.DrawingBoard.BasicElements.FileControls.FileInterface;
using MireRa.DrawingBoard.Core;
using MireRa.DrawingBoard.Core.Model;
using MireRa.Globalization;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml.Linq;
using MireRa.DrawingBoard.Interface;
using System.Diagnostics;

namespace MireRa.DrawingBoard.BasicElements.FileControls
{
    /// <summary>
    /// MiniSoundPlayer.xaml 的交互逻辑
    /// </summary>
    public partial class MiniSoundPlayer : UserControl, IResource, IPlayStop, IFileControl, IDeleteRelease, ISelectControl, INotifyPropertyChanged
    {
        private string resourceName;
        private TimeSpan _totalTime;
        /// <summary>
        /// Backing fields for the explicit IPlayStop properties; isloop is also read in the
        /// MediaEnded handler to decide whether playback restarts.
        /// </summary>
        private bool isloop;
        private bool isAutoPlay;
        private bool isOverPage;
        private int planPage;
        /// <summary>
        /// Created together with each player; its Start and Stop follow playback, dragging of the
        /// time slider, failure and release.
        /// </summary>
        DispatcherTimer _timerVideoTime;
        /// <summary>
        /// True between a press on the time slider and its release, so that ValueChanged only seeks
        /// while the user is dragging.
        /// </summary>
        public bool IsDrag = false;
        /// <summary>
        /// Set to null by ReleaseObject and replaced by LoadEve or ReInitPlayer, which is why most
        /// members test it for null before use.
        /// </summary>
        System.Windows.Media.MediaPlayer mediaPlayerMain;
        /// <summary>
        /// Set only when PlayMethod rebuilds the player after an error, so that the next
        /// MediaOpened starts playback and the next MediaFailed warns the user instead of silently
        /// counting.
        /// </summary>
        public bool isPlay = false;
        public string ResourceName
        {
            get { return resourceName; }
            set
            {
                if (string.Equals(resourceName, value)) return;
                resourceName = value;
                OnPropertyChanged("ResourceName");
            }
        }

        /// <summary>
        /// Explicit interface implementations, so change notifications carry the fully qualified
        /// interface member name rather than the short name.
        /// </summary>
        bool IPlayStop.IsLoop
        {
            get
            {
                return isloop;
            }
            set
            {
                if (isloop == value) return;
                isloop = value;
                OnPropertyChanged("MireRa.DrawingBoard.Interface.IPlayStop.IsLoop");
            }
        }

        bool IPlayStop.IsAutoPlay
        {
            get
            {
                return isAutoPlay;
            }
            set
            {
                if (isAutoPlay == value) return;
                isAutoPlay = value;
                OnPropertyChanged("MireRa.DrawingBoard.Interface.IPlayStop.IsAutoPlay");
            }
        }

        bool IPlayStop.IsOverPage
        {
            get
            {
                return isOverPage;
            }
            set
            {
                if (isOverPage == value) return;
                isOverPage = value;
                OnPropertyChanged("MireRa.DrawingBoard.Interface.IPlayStop.IsOverPage");
            }
        }

        int IPlayStop.PlanPage
        {
            get
            {
                return planPage;
            }
            set
            {
                if (planPage == value) return;
                planPage = value;
                OnPropertyChanged("MireRa.DrawingBoard.Interface.IPlayStop.PlanPage");
            }
        }

        /// <summary>
        /// InitializeComponent must run first because IntializeSoundPlayer reads the named XAML
        /// elements pro2 and VolumeValue.
        /// </summary>
        public MiniSoundPlayer(Uri mediaSource)
        {
            this.InitializeComponent();
            this.IntializeSoundPlayer(mediaSource);
        }
        /// <summary>
        /// Bound to the progress element pro2 through its DataContext; MediaEnded resets it to 0
        /// and ShouQiBtn_Click reads it.
        /// </summary>
        private double _Percent;
        public double Percent
        {
            get { return _Percent; }
            set
            {
                if (_Percent == value)
                    return;
                _Percent = value;
                OnPropertyChanged("Percent");
            }
        }
        /// <summary>
        /// Hooks Loaded, creates the player and timer, and subscribes the media events before
        /// opening, so MediaOpened and MediaFailed cannot be missed; a null Uri leaves the player
        /// unopened.
        /// </summary>
        public void IntializeSoundPlayer(Uri mediaSource)
        {
            this.Loaded += SoundDisplayer_Loaded;
            mediaPlayerMain = new System.Windows.Media.MediaPlayer();
            _timerVideoTime = new System.Windows.Threading.DispatcherTimer();

            mediaPlayerMain.MediaOpened += new EventHandler(mediaPlayerMain_MediaOpened);
            mediaPlayerMain.MediaEnded += new EventHandler(mediaPlayerMain_MediaEnded);
            mediaPlayerMain.MediaFailed += new EventHandler<ExceptionEventArgs>(mediaPlayerMain_MediaFailed);
            mediaPlayerMain.ScrubbingEnabled = false;
            if (mediaSource != null)
                this.OpenMedia(mediaSource);
            pro2.DataContext = this;
            // MediaPlayer.Volume ranges from 0 to 1 while the slider works in percent, so a slider
            // value of 50 gives a volume of 0.5.
            mediaPlayerMain.Volume = VolumeValue.Value / 100;
        }



        /// <summary>
        /// 开启媒体文件URI
        /// </summary>
        /// <param name="uri"></param>
        public void OpenMedia(Uri uri)
        {
            // Stores the Uri in source, the property LoadEve and ReInitPlayer reopen, not in
            // MediaSource.
            source = uri;

            mediaPlayerMain.Open(uri);
        }
        /// <summary>
        /// Clearing IsPlaying before SwitchStatus forces the pause branch, which pauses, stops the
        /// timer and flips IsPlaying back to true.
        /// </summary>
        private void SoundDisplayer_Unloaded(object sender, RoutedEventArgs e)
        {
            IsPlaying = false;
            SwitchStatus(false);
        }
        private void SoundDisplayer_Loaded(object sender, RoutedEventArgs e)
        {
            this.LoadEve();
        }

        /// <summary>
        /// Only rebuilds when ReleaseObject has nulled the player; an existing player is kept with
        /// its position, and a fresh one reopens the stored source.
        /// </summary>
        public void LoadEve()
        {
            if (mediaPlayerMain == null)
            {
                mediaPlayerMain = new System.Windows.Media.MediaPlayer();
                _timerVideoTime = new System.Windows.Threading.DispatcherTimer();

                mediaPlayerMain.MediaOpened += new EventHandler(mediaPlayerMain_MediaOpened);
                mediaPlayerMain.MediaEnded += new EventHandler(mediaPlayerMain_MediaEnded);
                mediaPlayerMain.MediaFailed += new EventHandler<ExceptionEventArgs>(mediaPlayerMain_MediaFailed);
                mediaPlayerMain.ScrubbingEnabled = false;
                mediaPlayerMain.Open(source);
            }
        }

        /// <summary>
        /// Unsubscribing the old player's events keeps its late MediaFailed or MediaOpened
        /// callbacks away from this control before the replacement opens source.
        /// </summary>
        private void ReInitPlayer()
        {
            if (mediaPlayerMain != null)
            {
                mediaPlayerMain.MediaOpened -= new EventHandler(mediaPlayerMain_MediaOpened);
                mediaPlayerMain.MediaEnded -= new EventHandler(mediaPlayerMain_MediaEnded);
                mediaPlayerMain.MediaFailed -= new EventHandler<ExceptionEventArgs>(mediaPlayerMain_MediaFailed);
                mediaPlayerMain.Stop();
            }
            mediaPlayerMain = new System.Windows.Media.MediaPlayer();
            mediaPlayerMain.MediaOpened += new EventHandler(mediaPlayerMain_MediaOpened);
            mediaPlayerMain.MediaEnded += new EventHandler(mediaPlayerMain_MediaEnded);
            mediaPlayerMain.MediaFailed += new EventHandler<ExceptionEventArgs>(mediaPlayerMain_MediaFailed);
            mediaPlayerMain.ScrubbingEnabled = false;
            mediaPlayerMain.Open(source);
        }
        private Uri _mediaSource;
        /// <summary>
        /// Setting a new value reopens it in the current player at once; assigning the same Uri
        /// does nothing.
        /// </summary>
        public Uri MediaSource
        {
            get
            {
                return _mediaSource;
            }
            set
            {
                if (_mediaSource != value)
                {
                    _mediaSource = value;
                    if (mediaPlayerMain != null)
                    {
                        mediaPlayerMain.Open(value);
                    }
                    OnPropertyChanged("MediaSource");
                }
            }
        }
        /// <summary>
        /// Set by the first failure that occurs while not playing, cleared by MediaOpened, and
        /// checked by PlayMethod and the thumb press to choose between rebuilding and warning.
        /// </summary>
        public bool IsError = false;
        /// <summary>
        /// Behaviour depends on isPlay: after a user-requested rebuild it reports to the user, and
        /// otherwise it only records or logs the failure.
        /// </summary>
        void mediaPlayerMain_MediaFailed(object sender, ExceptionEventArgs e)
        {
            if (isPlay)
            {
                if (!IsPreview)
                {
                    // MediaSource.ToString() is tested as a file path; if it exists the file is
                    // handed to the shell through Process.Start to open it outside the control,
                    // and no warning is shown.
                    if (MediaSource != null && File.Exists(MediaSource.ToString()))
                    {
                        Process.Start(new ProcessStartInfo(MediaSource.ToString()));
                        return;
                    }


                    new MessageWindowAutoHide(R.Get("Board_Tip7"), EMessageType.Warn).Show();
                }
                else
                    new MessageWindowAutoHide(R.Get("Board_Tip8"), EMessageType.Warn).Show();
            }
            else
            {
                // The first background failure only sets IsError; a second one, with IsError still
                // set, logs the exception, closes the player and stops the timer.
                if (IsError)
                {
                    Log.Error(e.ErrorException);
                    if (mediaPlayerMain != null)
                        mediaPlayerMain.Close();
                    if (_timerVideoTime != null)
                        _timerVideoTime.Stop();

                }
                else
                    IsError = true;
            }

        }
        /// <summary>
        /// Backing field for ParentItem, the designer item that hosts this control.
        /// </summary>
        private DesignerItem item;
        /// <summary>
        /// Runs on every successful open, including the ones from ReInitPlayer and LoadEve, so it
        /// also clears IsError.
        /// </summary>
        void mediaPlayerMain_MediaOpened(object sender, EventArgs e)
        {
            try
            {
                if (mediaPlayerMain != null)
                {
					IsError = false;
					if (mediaPlayerMain.NaturalDuration != Duration.Automatic)
					{
						if (mediaPlayerMain.NaturalDuration.HasTimeSpan)
						{                                                                                          ////时间显示
							// The slider works in milliseconds and the time display in seconds; a
							// 2:30 clip gives Maximum 150000 and TotalTime 150.
							timeSlider.Maximum = mediaPlayerMain.NaturalDuration.TimeSpan.TotalMilliseconds;
							timeShower.TotalTime = mediaPlayerMain.NaturalDuration.TimeSpan.TotalSeconds;

							// Seeking is only enabled when the media has an audio stream.
							timeSlider.IsEnabled =  mediaPlayerMain.HasAudio;
							_totalTime = mediaPlayerMain.NaturalDuration.TimeSpan;
						}
					}
					_timerVideoTime.Interval = TimeSpan.FromSeconds(1);
					_timerVideoTime.Tick += _timerVideoTime_Tick;
					_timerVideoTime.Start();
					// Completes a play request made while the player was being rebuilt;
					// SwitchStatus starts playback if IsPlaying is still true.
					if (isPlay)
					{
						if (mediaPlayerMain != null)
						{
							if (mediaPlayerMain.NaturalDuration != Duration.Automatic)
							{
								if (mediaPlayerMain.NaturalDuration.HasTimeSpan)
								{                                                                                          ////时间显示
									timeSlider.Maximum = mediaPlayerMain.NaturalDuration.TimeSpan.TotalMilliseconds;
									timeSlider.IsEnabled =  mediaPlayerMain.HasAudio;
									_totalTime = mediaPlayerMain.NaturalDuration.TimeSpan;
								}
							}
						}
						SwitchStatus();
					}
				}
            }
            catch (Exception o)
            {
				Log.Error("打开音频错误：" + o);
			}
        }

        /// <summary>
        /// Rewinds the player and all displays to zero, leaving the control paused with IsPlaying
        /// set so the next toggle plays.
        /// </summary>
        void mediaPlayerMain_MediaEnded(object sender, EventArgs e)
        {
            this.Percent = 0;
            pro2.Visibility = Visibility.Collapsed;
            this.IsPlaying = false;
            SwitchStatus(false);
            this.timeSlider.Value = 0;
            this.timeShower.CurrentTime = 0;
            if (mediaPlayerMain != null)
                mediaPlayerMain.Position = TimeSpan.Zero;
            // Looping is done by calling the normal play path again, since IsPlaying is true after
            // the pause above.
            if (isloop)
                AutoPlayMode(false);
        }

        private void btnPlay_Click(object sender, RoutedEventArgs e)
        {
            PlayMethod();
        }
        /// <summary>
        /// With IsError set it only rebuilds and sets isPlay, and the actual start happens in
        /// MediaOpened; otherwise it refreshes the duration and toggles through SwitchStatus.
        /// </summary>
        public void PlayMethod(bool iseduaudio = false)
        {
            if (IsError)
            {
                ReInitPlayer();
                isPlay = true;
                return;
            }
            else
            {
                if (mediaPlayerMain != null)
                {
                    if (mediaPlayerMain.NaturalDuration != Duration.Automatic)
                    {
                        if (mediaPlayerMain.NaturalDuration.HasTimeSpan)
                        {    ////时间显示
                            timeSlider.Maximum = mediaPlayerMain.NaturalDuration.TimeSpan.TotalMilliseconds;
                            timeSlider.IsEnabled = mediaPlayerMain.HasAudio;
                            _totalTime = mediaPlayerMain.NaturalDuration.TimeSpan;
                        }
                    }
                }
                SwitchStatus(iseduaudio);
            }
            // The progress element is only shown when the control is narrower than 400, as in the
            // collapsed width of 150; a NaN width fails the test.
            if (backgroudBorder.Width < 400)
            {
                pro2.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// IsPlaying holds what the next call does rather than the current state: true plays and
        /// leaves it false, false pauses and leaves it true.
        /// </summary>
        public void SwitchStatus(bool iseduaudio = false)
        {
            if (IsPlaying)
            {
                if (mediaPlayerMain != null)
                    mediaPlayerMain.Play();
                if (_timerVideoTime != null)
                    _timerVideoTime.Start();
                PlayImg.Visibility = Visibility.Collapsed;
                PauseImg.Visibility = Visibility.Visible;
            }
            else
            {
                // Passing true with IsPlaying false skips the pause entirely, but IsPlaying is
                // still flipped to true below.
                if (!iseduaudio)
                {
                    if (mediaPlayerMain != null)
                        mediaPlayerMain.Pause();
                    if (_timerVideoTime != null)
                        _timerVideoTime.Stop();
                    PlayImg.Visibility = Visibility.Visible;
                    PauseImg.Visibility = Visibility.Collapsed;
                }
                
            }
            IsPlaying = !IsPlaying;
        }
		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copies the handler first so a subscriber removed between the null test and the call
        /// cannot cause a null invocation.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

		#endregion

        /// <summary>
        /// Uri that LoadEve and ReInitPlayer reopen; set by OpenMedia and raising "source" change
        /// notifications.
        /// </summary>
        public Uri source
        {
            get { return _source; }
            set
            {
                if (_source == value) return;
                _source = value;
                OnPropertyChanged("source");
            }
        }
        private Uri _source;

        public ToggleButton BtnVolume
        {
            get { return btnVolume; }
        }

        /// <summary>
        /// Stopping the timer on press keeps timer ticks from fighting the user's drag.
        /// </summary>
        private void timeSlider_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (_timerVideoTime != null)
                _timerVideoTime.Stop();
            this.IsDrag = true;
        }
        /// <summary>
        /// Only seeks during a user drag; changes made by code with IsDrag false do not move the
        /// player.
        /// </summary>
        private void timeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (IsDrag)
            {
                if (_timerVideoTime != null)
                    _timerVideoTime.Stop();
                // Negative values are clamped to 0 and the value is truncated to whole
                // milliseconds, so 65000.7 seeks to 1:05.
                int ticks = (int)timeSlider.Value<0?0: (int)timeSlider.Value;
                TimeSpan ts = new TimeSpan(0, 0, 0, 0, ticks);

                // A value of 0 never seeks here; returning to the start happens through MediaEnded
                // or the release handler.
                if (ticks != 0)
                {
                    mediaPlayerMain.Pause();
                    mediaPlayerMain.Position = ts;
                }
            }
        }

        /// <summary>
        /// Seeks to the release point instead of the thumb value: with a width of 200, X at 50 and
        /// Maximum 120000, the value becomes 30000 ms, which seeks through ValueChanged while
        /// IsDrag is still true.
        /// </summary>
        private void timeSlider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // 鼠标在Slider上的位置
            Point mousePoint = e.GetPosition(sender as System.Windows.IInputElement);
            // Slider的长度
            double sliderWidth = timeSlider.ActualWidth;
            // mousePoint.X 是Slider起始位置为0 到鼠标释放的当前位置的长度
            double locationX = mousePoint.X < 0 ? 0 : mousePoint.X ;
            // Maximum是Slider的最大值
            this.timeSlider.Value = locationX / sliderWidth * this.timeSlider.Maximum;
            // The same ratio applied to TotalTime in seconds, rounded, so 50/200 of 120 shows 30.
            this.timeShower.CurrentTime = Math.Round( locationX / sliderWidth * this.timeShower.TotalTime ,0);
            IsDrag = false;
            if (_timerVideoTime != null)
                _timerVideoTime.Start();
            // Playback is started directly, and IsPlaying is set to true so SwitchStatus takes its
            // play branch and leaves the flag false, ready for the next pause.
            this.mediaPlayerMain.Play();
            IsPlaying = true;

            SwitchStatus();
        }
        /// <summary>
        /// Serialisation is delegated to FileControlFactory from the control's own state; rawitem
        /// is not read.
        /// </summary>
        public XElement Save(XElement rawitem)
        {
            return FileControlFactory.SaveFileControl(this);
        }
        public IElementControl Load(XElement item, bool isEdited = false)
        {
            throw new NotImplementedException();
        }
        public DesignerItem ParentItem
        {
            get
            {
                return item;
            }
            set
            {
                if (object.Equals(this.item, value)) return;
                this.item = value;
                // isPlayMode is computed from ParentItem, so its change is announced together with
                // ParentItem's.
                OnPropertyChanged("isPlayMode");
                OnPropertyChanged("ParentItem");
            }
        }
        void stopflash(bool hasselected)
        {
            if (hasselected == true && isPlayMode != null && (bool)isPlayMode == true)
            {
            }
        }
        /// <summary>
        /// Null when there is no parent item or the item's visual parent is not a DesignerCanvas;
        /// otherwise true only in play display mode.
        /// </summary>
        private bool? isPlayMode
        {
            get
            {
                if (ParentItem != null)
                {
                    DependencyObject rooted = VisualTreeHelper.GetParent(ParentItem);
                    if (rooted is DesignerCanvas)
                        return (rooted as DesignerCanvas).DisplayMode == DisplayMode.Play;
                }
                return null;
            }
        }
        /// <summary>
        /// Muting stores the current volume in tempVolume before zeroing it, and unmuting restores
        /// that value.
        /// </summary>
        public void btnSilent_Click()
        {
            IsSilence = !IsSilence;
            if (IsSilence)
            {

                tempVolume = mediaPlayerMain.Volume;
                mediaPlayerMain.Volume = 0;
            }
            else
            {
                mediaPlayerMain.Volume = tempVolume;
            }
        }
        /// <summary>
        /// Starts true so the first SwitchStatus call plays; see SwitchStatus for its inverted
        /// meaning.
        /// </summary>
        public bool IsPlaying = true;
        public bool IsPreview = false;
        public bool IsSilence = false;
        double tempVolume = 1.0;
        /// <summary>
        /// Every change to the volume slider sets the player volume; moving it off zero while muted
        /// also clears the mute state and button.
        /// </summary>
        private void SliderVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {//控制声音
            if (mediaPlayerMain == null) return;
            mediaPlayerMain.Volume = e.NewValue / 100;
            if ((sender as System.Windows.Controls.Slider).Value!=0&& IsSilence)
            {
                IsSilence = false;
                VolumeValue.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2dbcff"));
                btnVolume.IsChecked = false;
            }
        }

        /// <summary>
        /// After this the player is null and the timer stopped; a later Loaded event rebuilds both
        /// through LoadEve.
        /// </summary>
        public void ReleaseObject()
        {
            if (_timerVideoTime != null)
                _timerVideoTime.Stop();
            if (mediaPlayerMain != null)
            {
                mediaPlayerMain.Stop();
                mediaPlayerMain.Close();
                mediaPlayerMain = null;
            }
            GC.Collect();
            GC.Collect(2);
            GC.Collect(3);
        }

        /// <summary>
        /// Same forced pause as the Unloaded handler.
        /// </summary>
        public void StopAtPlayMode()
        {
            IsPlaying = false;
            this.SwitchStatus(false);
        }

        /// <summary>
        /// Delegates to PlayMethod, so an errored player is rebuilt rather than played.
        /// </summary>
        public void AutoPlayMode(bool iseduaudio = false)
        {
            this.PlayMethod(iseduaudio);
        }

        bool IPlayStop.CanDelete => true;

        /// <summary>
        /// Loading is delegated to FileControlFactory with this control as the target.
        /// </summary>
        public void LoadResource()
        {
            FileControlFactory.LoadResource(this);
        }

        public void Selected()
        {
            stopflash(true);
        }

        public void UnSelected()
        {
            stopflash(false);
        }

        System.Windows.Point oldPoi;
        /// <summary>
        /// A press sets the value from the vertical position with the bottom as zero: with a height
        /// of 100 and Y at 25, the value is (100 − 25) / 100 × 100 = 75.
        /// </summary>
        private void SliderVolumeSlider_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // 获取鼠标在声音Slider上的位置
            oldPoi = e.GetPosition(sender as System.Windows.IInputElement);
            // 计算声音
            double volumePercent = (((sender as Slider).Value = ((sender as Slider).ActualHeight - oldPoi.Y) / (sender as Slider).ActualHeight * 100));
            // The player takes the same percentage scaled to 0–1, here 0.75.
            mediaPlayerMain.Volume = volumePercent / 100;
            if ((sender as System.Windows.Controls.Slider).Value!=0&&IsSilence)
            {
                IsSilence = false;
                VolumeValue.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2dbcff"));
            }
            
        }
        private void SliderVolumeSlider_MouseUp(object sender, MouseButtonEventArgs e)
        {

        }
        /// <summary>
        /// Moves the hosting item by the drag delta unless it is locked or this control disallows
        /// dropping.
        /// </summary>
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            DesignerItem designerItem = this.ParentItem;
            if (designerItem != null && AllowDrop && !designerItem.IsLock)
            {
                designerItem.SetControlLocation(designerItem, e);
            }
        }

        private void SetLocation_Started(object sender, DragStartedEventArgs e)
        {
            DesignerItem designerItem = this.ParentItem;
            if (designerItem != null && designerItem.AllowDrop && !designerItem.IsLock)
            {
                DesignerCanvas designerCanvas = VisualTreeHelper.GetParent(designerItem) as DesignerCanvas;

            }

        }

        private void SetLocation_Completed(object sender, DragCompletedEventArgs e)
        {
            DesignerItem designerItem = this.ParentItem;
            if (designerItem != null && designerItem.AllowDrop && !designerItem.IsLock)
            {
                DesignerCanvas designerCanvas = VisualTreeHelper.GetParent(designerItem) as DesignerCanvas;

            }
        }
        double preTicks = 0;
        /// <summary>
        /// DateTime.Ticks counts 100 ns units, so only a second press arriving between 300 ticks
        /// (30 µs) and 1,700,000 ticks (0.17 s) after the previous one acts; the first press only
        /// records its time.
        /// </summary>
        private void Thumb1_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            long tix = DateTime.Now.Ticks;
            double ms = tix - preTicks;
            if (ms > 300.0 && ms < 1700000.0)
            {
                preTicks = tix;
                // When the player has failed, a quick double press opens the file through the
                // shell or shows a warning instead of toggling.
                if (IsError)
                {
                    try
                    {
                        if (!IsPreview)
                        {
                            if (MediaSource != null && File.Exists(MediaSource.ToString()))
                            {
                                Process.Start(new ProcessStartInfo(MediaSource.ToString()));
                                return;
                            }
                            else
                                new MessageWindowAutoHide(R.Get("Board_Tip7"), EMessageType.Warn).Show();

                        }
                        else
                            new MessageWindowAutoHide(R.Get("Board_Tip8"), EMessageType.Warn).Show();
                        
                    }
                    catch (Exception o)
                    {
                        Log.Error(o);
                        return;
                    }
                    return;
                }
                // Refreshes the duration display before toggling, as PlayMethod does.
                if (mediaPlayerMain != null)
                {
                    if (mediaPlayerMain.NaturalDuration != Duration.Automatic)
                    {
                        if (mediaPlayerMain.NaturalDuration.HasTimeSpan)
                        {                                                                                          ////时间显示
                            timeSlider.Maximum = mediaPlayerMain.NaturalDuration.TimeSpan.TotalMilliseconds;

                            timeSlider.IsEnabled = mediaPlayerMain.HasAudio;
                            _totalTime = mediaPlayerMain.NaturalDuration.TimeSpan;
                        }
                    }
                }
                SwitchStatus();
            }
            // Recorded on every press, so the window is always measured from the most recent
            // press.
            preTicks = tix;
        }

        /// <summary>
        /// A touch only turns on the host item's decorators when the logical parent is a
        /// DesignerItem.
        /// </summary>
        private void Thumb1_OnPreviewTouchDown(object sender, TouchEventArgs e)
        {
            if (this.Parent is MireRa.DrawingBoard.Core.DesignerItem)
            {
                DesignerItem designerItem = this.Parent as DesignerItem;
                if (designerItem != null)
                {
                    designerItem.ShowDecorator = true;
                    designerItem.ShowDragDecorator = true;
                    designerItem.ShowCenterResizer = true;
                }
            }
        }

        /// <summary>
        /// 收起
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShouQiBtn_Click(object sender, RoutedEventArgs e)
        {
            // Collapses from 404 to 150 over 0.7 s; BackEase with EaseIn and an amplitude of 0.4
            // first pulls slightly wider before it shrinks. The same animation is applied to the
            // host item, so ParentItem must be set.
            DoubleAnimation dobb = new DoubleAnimation()
            {
                From = 404,
                To = 150,
                Duration = TimeSpan.FromSeconds(0.7),
                EasingFunction = new BackEase()
                {
                    Amplitude = 0.4,
                    EasingMode = EasingMode.EaseIn
                }
            };
            this.backgroudBorder.BeginAnimation(MiniSoundPlayer.WidthProperty, dobb);
            this.ParentItem.BeginAnimation(DesignerItem.WidthProperty, dobb);
            
            setbtn.Visibility = Visibility.Visible;
            shouqibtn.Visibility = Visibility.Collapsed;
			// A nonzero Percent means playback has progressed, so the compact progress element
			// replaces the hidden controls.
			if (this.Percent!=0)
			{
				pro2.Visibility = Visibility.Visible;
			}
            
        }

        /// <summary>
        /// 设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SetBtn_Click(object sender, RoutedEventArgs e)
        {
            // Mirror of the collapse, from 150 back to 404 with EaseOut, so the overshoot happens
            // at the end.
            DoubleAnimation dobb = new DoubleAnimation()
            {
                From = 150,
                To = 404,
                Duration = TimeSpan.FromSeconds(0.7),
                EasingFunction = new BackEase()
                {
                    Amplitude = 0.4,
                    EasingMode = EasingMode.EaseOut
                }
            };
            this.backgroudBorder.BeginAnimation(MiniSoundPlayer.WidthProperty, dobb);
            this.ParentItem.BeginAnimation(DesignerItem.WidthProperty, dobb);
            setbtn.Visibility = Visibility.Collapsed;
            shouqibtn.Visibility = Visibility.Visible;
			// The full-width layout has its own time slider, so the compact progress element is
			// hidden.
			pro2.Visibility = Visibility.Collapsed;
        }
    }
}
