/*
 * Backs a media player view built on Unosquare.FFME.MediaElement. It holds bindable play state,
 * time, volume, full-screen and warning flags, and raises PropertyChanged for each derived flag
 * whenever a source value changes. Play, Pause and Stop set MediaPlayerStatus first, then await
 * the element held in Media, and report 1, 0 or -1. While playing, a 200 ms DispatcherTimer copies
 * Media.Position into CurrentTimeValue; the slider handlers stop it during a drag and seek on
 * release. Visual work is handed to the public Action fields. Dispose stops all timers and sets
 * IsDispose, which an in-flight Play checks after opening the source.
 */
using AppContext = MireRa.Framework.AppContext;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Runtime;
using MireRa.CommonUtils;
using MireRa.Globalization;
using MireRa.DrawingBoard.Core;
using MireRa.DrawingBoard.Core.Model;
using MireRa.Framework;
using MireRa.DrawingBoard.Model.FileControls;
using MireRa.Framework.Events;
using System.Threading.Tasks;

namespace MireRa.DrawingBoard.BasicElements.FileControls.View.FFmpegVideo
{
    public partial class FFmVideoPlayerViewModel : INotifyPropertyChanged
    {
        #region Field

        private string _videoTitle = "";

        /// <summary>
        /// Starts as Stopped; change it through MediaPlayerStatus so the dependent visibility flags
        /// are refreshed.
        /// </summary>
        private PlayerStatus _mediaPlayerStatus = PlayerStatus.Stopped;
        /// <summary>
        /// 视频文件后缀名，如文件名为：产假通知.avi，则这里为"avi"
        /// </summary>
        public string VideoFileExName { get; private set; } = "";

        private string _videoPath = "";
        private string _videoName = "";
        /// <summary>
        /// Created in the constructor only when SystemUtils.IsWin7() is true or MediaType is Audio
        /// at construction; otherwise it stays null and each use below is null-checked. Play starts
        /// it, while Stop and Dispose stop it.
        /// </summary>
        private DispatcherTimer _timerChcekAudioDev = null;
        /// <summary>
        /// One-shot timer, created on the first rmvb resume in Play and reused afterwards; its tick
        /// seeks once and then stops itself.
        /// </summary>
        private DispatcherTimer _rmvbTimer = null;
        /// <summary>
        /// Position polling timer, created lazily by WmCreateTimer; while it runs, CurrentTimeValue
        /// follows playback every 200 ms.
        /// </summary>
        private DispatcherTimer _timerVideoTimeForWM = null;
        /// <summary>
        /// Total duration in seconds, on the same scale as CurrentTimeValue and the slider maths.
        /// ZuoPinStop can reset it to 0, in which case WmSetPosition skips its download-progress
        /// check instead of dividing by zero.
        /// </summary>
        private double _totalTimeValue = 0.01;
        /// <summary>
        /// Volume on a 0–100 scale; CurrentRealVolumeValue exposes it as 0–1.
        /// </summary>
        private double _currentVolumeValue = 100;
        private bool _isBtnShowerShow = true;
        private bool _isVolumeSliderShow = true;
        private bool _loadCompleted = true;
        private string _bufferingProcessText = R.Get("Video_Tip1");
        /// <summary>
        /// Starts at 3.4 s (3 s plus 400 ms); Play replaces it with 500 ms and
        /// ChangePlayBtnToPlayingStatus with 100 ms.
        /// </summary>
        private TimeSpan _hideMouseTimeSpan = new TimeSpan(0, 0, 0, 3, 400);
        private DateTime _currentTime = DateTime.Now;
        private double _titleMaxWidth = Double.NaN;
        private string _warningInfo = "";
        private string _warningInfoForAudio = "";
        private string _btnPlayContent = "";
        private string _btnPlayToolTip;
        private DateTime _currentFullScreenTime = DateTime.Now;
        /// <summary>
        /// Last position applied by WmSetPosition, read back from Media; Play seeks back to it when
        /// IsPauseAtChangeShowModel is set.
        /// </summary>
        public TimeSpan CurrPos { get; set; } = TimeSpan.FromSeconds(0);
        /// <summary>
        /// Held false while Media.Play or Media.Stop is being awaited, and set back to true once
        /// the call returns.
        /// </summary>
        private bool _canClose = true;

        private bool _isCoverShow;
        private bool _isInJianCe;
        private bool _isInWorkShow;
        private bool _isInYuYu;
        private bool _isRotateShow;
        private double _currentTimeValue;
        private bool _isCurrentTimeValueChanged;
        private double _videoRotate;
        private bool _isSilence;
        private bool _isFullScreen;
        private bool _isExitFromFullScreen;
        private bool _isOnline;
        private bool _isSimpleModel;
        private BitmapImage _thumbnailBitImg;
        private bool _isBuffering;
        private BitmapSource _videoCover;
        private bool _isHideMouse;
        private bool _isMediaOpened;
        private bool _isErrorShow;
        private bool _isDisableBTN;
        private bool _isStartShot;
        private Unosquare.FFME.MediaElement _media;

        /// <summary>
        /// Hooks for work on the view side; each is invoked with ?. so an unassigned one is simply
        /// skipped.
        /// </summary>
        public Action StopHideMouseStoryboardAction;
        public Action StartHideMouseStoryboardAction;
        public Action SetPlayImgVisibleAction;
        public Action StopAction;
        public Action PauseAction;
        public Action ExitFullScreenAction;
        public Action ShotPlayerAction;
        #endregion
        #region Property

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string VideoTitle
        {
            get { return _videoTitle; }
            set
            {
                if (string.Equals(_videoTitle, value, StringComparison.Ordinal))
                {
                    return;
                }
                // A null value is ignored and the old title is kept.
                if (value != null)
                {
                    // Online media get an empty title unless IsInYuYu is set. The equality check
                    // above compares the incoming value with the stored one, so setting the same
                    // online title again still notifies, because the stored value is empty.
                    _videoTitle = (!IsOnline || IsInYuYu) ? value : "";
                    OnPropertyChanged(nameof(VideoTitle));
                }
            }
        }

        public PlayerStatus MediaPlayerStatus
        {
            get { return _mediaPlayerStatus; }
            set
            {
                if (_mediaPlayerStatus == value)
                {
                    return;
                }
                _mediaPlayerStatus = value;
                // Every flag derived from the status is raised before the status itself, so
                // IsPlayBtnShow, IsPauseBtnShow, IsThumbnailShow, IsTimeMiniShow, IsPlaying and
                // IsTimeSliderWorkShowVisible re-read the new value.
                OnPropertyChanged(nameof(IsPlayBtnShow));
                OnPropertyChanged(nameof(IsPauseBtnShow));
                OnPropertyChanged(nameof(IsThumbnailShow));
                OnPropertyChanged(nameof(IsTimeMiniShow));
                OnPropertyChanged(nameof(IsPlaying));
                OnPropertyChanged(nameof(IsTimeSliderWorkShowVisible));
                OnPropertyChanged(nameof(MediaPlayerStatus));
            }
        }

        public bool IsPlaying
        {
            get { return MediaPlayerStatus == PlayerStatus.Playing; }
        }

        public bool IsPlayBtnShow
        {
            get { return MediaPlayerStatus != PlayerStatus.Playing; }
        }

        public bool IsPauseBtnShow
        {
            get
            {
                if (MediaPlayerStatus == PlayerStatus.Playing)
                {
                    // && binds tighter than ||, so the pause button is hidden when the mobile
                    // pause flag and full screen are both set, or whenever the mouse is hidden.
                    // IsFromMobilePlatform_PauseImg raises no notification, so a change to it
                    // appears only when IsFullScreen, IsHideMouse or MediaPlayerStatus next
                    // notifies.
                    if (IsFromMobilePlatform_PauseImg && IsFullScreen || IsHideMouse)
                    {
                        return false;
                    }
                    return true;
                }
                return false;
            }
        }

        public Uri Source { get; set; }

        public MediaType MediaType { get; set; }

        public int OnlineVideoLength { get; set; }

        public bool IsAddAudioByAddFile { get; set; }

        private bool IsQuestion { get; set; }

        public bool HasAudioDev
        {
            get
            {
                // Only audio media need a sound device; any other MediaType reports true without
                // asking the system.
                if (MediaType != MediaType.Audio)
                {
                    return true;
                }
                // Asks winmm for the count of waveform output devices on every read; the
                // audio-check timer reads this five times a second while it runs.
                return CheckHasAudioDevs();
            }
        }

        public string VideoPath
        {
            get { return _videoPath; }
            internal set
            {
                if (string.Equals(_videoPath, value, StringComparison.Ordinal))
                {
                    return;
                }
                _videoPath = value;
                OnPropertyChanged(nameof(VideoPath));
            }
        }

        public string VideoName
        {
            get { return _videoName; }
            internal set
            {
                if (string.Equals(_videoName, value, StringComparison.Ordinal))
                {
                    return;
                }
                _videoName = value;
                OnPropertyChanged(nameof(VideoName));
            }
        }

        public bool IsCoverShow
        {
            get { return _isCoverShow; }
            set
            {
                if (_isCoverShow == value)
                {
                    return;
                }
                _isCoverShow = value;
                OnPropertyChanged(nameof(IsCoverShow));
            }
        }

        public bool IsInJianCe
        {
            get { return _isInJianCe; }
            set
            {
                if (_isInJianCe == value)
                {
                    return;
                }
                _isInJianCe = value;
                OnPropertyChanged(nameof(IsSimpleOnlineOrInJianCe));
                OnPropertyChanged(nameof(IsInJianCe));
            }
        }

        public bool IsInWorkShow
        {
            get { return _isInWorkShow; }
            set
            {
                if (_isInWorkShow == value)
                {
                    return;
                }
                _isInWorkShow = value;
                // IsMainGroupShow, IsTimeMiniShow and IsTimeSliderWorkShowVisible are all computed
                // from this flag, so each one is raised.
                OnPropertyChanged(nameof(IsMainGroupShow));
                OnPropertyChanged(nameof(IsTimeMiniShow));
                OnPropertyChanged(nameof(IsTimeSliderWorkShowVisible));
                OnPropertyChanged(nameof(IsInWorkShow));
            }
        }

        public bool IsInYuYu
        {
            get { return _isInYuYu; }
            set
            {
                if (_isInYuYu == value)
                {
                    return;
                }
                _isInYuYu = value;
                OnPropertyChanged(nameof(IsInYuYu));
            }
        }

        public bool IsRotateShow
        {
            get { return _isRotateShow; }
            set
            {
                if (_isRotateShow == value)
                {
                    return;
                }
                _isRotateShow = value;
                OnPropertyChanged(nameof(IsRotateShow));
            }
        }

        /// <summary>
        /// Playback position in seconds, written by the polling timer, the slider handlers and
        /// WmSetPosition.
        /// </summary>
        public double CurrentTimeValue
        {
            get { return _currentTimeValue; }
            set
            {
                if (_currentTimeValue == value)
                {
                    return;
                }
                _currentTimeValue = value;
                // The change hook runs before the notification. By the time bindings see the new
                // time, IsCurrentTimeValueChanged is already true and the cover is hidden.
                OnCurrentTimeValueChanged();
                OnPropertyChanged(nameof(CurrentTimeValue));
            }
        }

        public bool IsCurrentTimeValueChanged
        {
            get { return _isCurrentTimeValueChanged; }
            set
            {
                if (_isCurrentTimeValueChanged == value)
                {
                    return;
                }
                _isCurrentTimeValueChanged = value;
                // Turning this on hides the thumbnail, because IsThumbnailShow requires it to be
                // false.
                OnPropertyChanged(nameof(IsThumbnailShow));
                OnPropertyChanged(nameof(IsCurrentTimeValueChanged));
            }
        }

        public FileModel FileModel { get; set; }

        public double TotalTimeValue
        {
            get { return _totalTimeValue; }
            set
            {
                if (_totalTimeValue == value)
                {
                    return;
                }
                _totalTimeValue = value;
                OnPropertyChanged(nameof(TotalTimeValue));
            }
        }

        public double VideoRotate
        {
            get { return _videoRotate; }
            set
            {
                if (_videoRotate == value)
                {
                    return;
                }
                _videoRotate = value;
                OnPropertyChanged(nameof(VideoRotate));
            }
        }

        public double CurrentVolumeValue
        {
            get { return _currentVolumeValue; }
            set
            {
                if (_currentVolumeValue == value)
                {
                    return;
                }
                _currentVolumeValue = value;
                // CurrentRealVolumeValue is raised first. OnCurrentVolumeValueChanged then clears
                // IsSilence, which raises it again with the unmuted value.
                OnPropertyChanged(nameof(CurrentRealVolumeValue));
                OnCurrentVolumeValueChanged();
                OnPropertyChanged(nameof(CurrentVolumeValue));
            }
        }

        public bool IsSilence
        {
            get { return _isSilence; }
            set
            {
                if (_isSilence == value)
                {
                    return;
                }
                _isSilence = value;
                // Muting leaves CurrentVolumeValue untouched, so unmuting restores the previous
                // level.
                OnPropertyChanged(nameof(CurrentRealVolumeValue));
                OnPropertyChanged(nameof(IsSilence));
            }
        }

        /// <summary>
        /// Volume on a 0–1 scale for the player: a CurrentVolumeValue of 40 gives 0.4, and the
        /// result is 0 whenever IsSilence is set.
        /// </summary>
        public double CurrentRealVolumeValue
        {
            get
            {
                if (!IsSilence)
                {
                    return CurrentVolumeValue / 100d;
                }
                return 0d;
            }
            set
            {
                // Compares against the computed value, so setting 0 while muted returns here and
                // leaves the player muted.
                if (CurrentRealVolumeValue == value)
                {
                    return;
                }
                // Any other value unmutes and scales back up: 0.25 becomes a CurrentVolumeValue of
                // 25.
                IsSilence = false;
                CurrentVolumeValue = value * 100d;
                OnPropertyChanged(nameof(CurrentRealVolumeValue));
            }
        }

        public bool IsFullScreen
        {
            get { return _isFullScreen; }
            set
            {
                if (_isFullScreen == value)
                {
                    return;
                }
                _isFullScreen = value;
                OnPropertyChanged(nameof(IsPauseBtnShow));
                OnPropertyChanged(nameof(IsFullScreen));
            }
        }

        public bool IsExitFromFullScreen
        {
            get { return _isExitFromFullScreen; }
            set
            {
                if (_isExitFromFullScreen == value)
                {
                    return;
                }
                _isExitFromFullScreen = value;
                OnPropertyChanged(nameof(IsExitFromFullScreen));
            }
        }

        public bool IsShowPlayPress
        {
            get { return _isBtnShowerShow; }
            set
            {
                if (_isBtnShowerShow == value)
                {
                    return;
                }
                _isBtnShowerShow = value;
                OnPropertyChanged(nameof(IsShowPlayPress));
            }
        }

        public bool IsShowVolumePress
        {
            get { return _isVolumeSliderShow; }
            set
            {
                if (_isVolumeSliderShow == value)
                {
                    return;
                }
                _isVolumeSliderShow = value;
                OnPropertyChanged(nameof(IsShowVolumePress));
            }
        }

        public bool IsMainGroupShow
        {
            get { return !IsInWorkShow; }
        }

        public bool IsOnline
        {
            get { return _isOnline; }
            set
            {
                if (_isOnline == value)
                {
                    return;
                }
                _isOnline = value;
                OnPropertyChanged(nameof(IsSimpleOnlineModel));
                OnPropertyChanged(nameof(IsSimpleOnlineOrInJianCe));
                OnPropertyChanged(nameof(IsOnline));
            }
        }

        public bool IsSimpleModel
        {
            get { return _isSimpleModel; }
            set
            {
                if (_isSimpleModel == value)
                {
                    return;
                }
                _isSimpleModel = value;
                OnPropertyChanged(nameof(IsSimpleOnlineModel));
                OnPropertyChanged(nameof(IsSimpleOnlineOrInJianCe));
                OnPropertyChanged(nameof(IsSimpleModel));
            }
        }

        public bool IsSimpleOnlineModel
        {
            get { return IsOnline && IsSimpleModel; }
        }

        /// <summary>
        /// True only in simple mode when the media is online or IsInJianCe is set; IsOnline,
        /// IsSimpleModel and IsInJianCe each raise it.
        /// </summary>
        public bool IsSimpleOnlineOrInJianCe
        {
            get { return IsSimpleModel && (IsOnline || IsInJianCe); }
        }

        public BitmapImage ThumbnailBitImg
        {
            get { return _thumbnailBitImg; }
            set
            {
                if (Equals(_thumbnailBitImg, value))
                {
                    return;
                }
                _thumbnailBitImg = value;
                OnPropertyChanged(nameof(IsThumbnailShow));
                OnPropertyChanged(nameof(ThumbnailBitImg));
            }
        }

        /// <summary>
        /// The thumbnail shows only while one is loaded and the position has not yet changed.
        /// </summary>
        public bool IsThumbnailShow
        {
            get { return ThumbnailBitImg != null && !IsCurrentTimeValueChanged; }
        }

        public bool IsTimeMiniShow
        {
            get { return IsInWorkShow && MediaPlayerStatus == PlayerStatus.Playing; }
        }

        public bool LoadCompleted
        {
            get { return _loadCompleted; }
            set
            {
                if (_loadCompleted == value)
                {
                    return;
                }
                _loadCompleted = value;
                OnPropertyChanged(nameof(LoadCompleted));
            }
        }

        public bool IsBuffering
        {
            get { return _isBuffering; }
            set
            {
                if (_isBuffering == value)
                {
                    return;
                }
                _isBuffering = value;
                OnPropertyChanged(nameof(IsBuffering));
            }
        }

        public string BufferingProcessText
        {
            get { return _bufferingProcessText; }
            set
            {
                if (string.Equals(_bufferingProcessText, value, StringComparison.Ordinal))
                {
                    return;
                }
                _bufferingProcessText = value;
                OnPropertyChanged(nameof(BufferingProcessText));
            }
        }

        public BitmapSource VideoCover
        {
            get { return _videoCover; }
            set
            {
                if (Equals(_videoCover, value))
                {
                    return;
                }
                _videoCover = value;
                OnPropertyChanged(nameof(VideoCover));
            }
        }

        public bool IsHideMouse
        {
            get { return _isHideMouse; }
            set
            {
                if (_isHideMouse == value)
                {
                    return;
                }
                _isHideMouse = value;
                OnPropertyChanged(nameof(IsPauseBtnShow));
                OnPropertyChanged(nameof(IsHideMouse));
            }
        }

        public bool IsAudioModel
        {
            get { return MediaType == MediaType.Audio; }
        }

        public bool IsTimerShowerVisable
        {
            get { return !IsAudioModel; }
        }

        /// <summary>
        /// Non-audio media get NaN for each size limit; audio media get fixed pixel sizes.
        /// </summary>
        public double PlayerMinHeight
        {
            get { return MediaType != MediaType.Audio ? double.NaN : 120d; }
        }

        public double PlayerMaxHeight
        {
            get { return MediaType != MediaType.Audio ? double.NaN : 120d; }
        }

        public double PlayerMinWidth
        {
            get { return MediaType != MediaType.Audio ? double.NaN : 240d; }
        }

        public double PlayerMaxWidth
        {
            get { return MediaType != MediaType.Audio ? double.NaN : 120d; }
        }

        public bool IsMediaOpened
        {
            get { return _isMediaOpened; }
            set
            {
                if (_isMediaOpened == value)
                {
                    return;
                }
                _isMediaOpened = value;
                OnPropertyChanged(nameof(IsMediaOpened));
            }
        }

        public TimeSpan HideMouseTimeSpan
        {
            get { return _hideMouseTimeSpan; }
            set
            {
                if (TimeSpan.Equals(_hideMouseTimeSpan, value))
                {
                    return;
                }
                _hideMouseTimeSpan = value;
                OnPropertyChanged(nameof(HideMouseTimeSpan));
            }
        }

        public DateTime CurrentTime
        {
            get { return _currentTime; }
            internal set
            {
                if (DateTime.Equals(_currentTime, value))
                {
                    return;
                }
                _currentTime = value;
                OnPropertyChanged(nameof(CurrentTime));
            }
        }

        public double TitleMaxWidth
        {
            get { return _titleMaxWidth; }
            set
            {
                if (_titleMaxWidth == value)
                {
                    return;
                }
                _titleMaxWidth = value;
                OnPropertyChanged(nameof(TitleMaxWidth));
            }
        }

        public bool IsErrorShow
        {
            get { return _isErrorShow; }
            set
            {
                if (_isErrorShow == value)
                {
                    return;
                }
                _isErrorShow = value;
                // Both warning visibilities depend on this flag, and MediaType decides which of
                // the two is true.
                OnPropertyChanged(nameof(IsWarningInfoShow));
                OnPropertyChanged(nameof(IsWarningInfoForAudioShow));
                OnPropertyChanged(nameof(IsErrorShow));
            }
        }

        public bool IsDisableBTN
        {
            get { return _isDisableBTN; }
            set
            {
                if (_isDisableBTN == value)
                {
                    return;
                }
                _isDisableBTN = value;
                OnPropertyChanged(nameof(IsDisableBTN));
            }
        }

        public string WarningInfo
        {
            get { return _warningInfo; }
            set
            {
                if (string.Equals(_warningInfo, value, StringComparison.Ordinal))
                {
                    return;
                }
                _warningInfo = value;
                OnPropertyChanged(nameof(WarningInfo));
            }
        }

        public string WarningInfoForAudio
        {
            get { return _warningInfoForAudio; }
            set
            {
                if (string.Equals(_warningInfoForAudio, value, StringComparison.Ordinal))
                {
                    return;
                }
                _warningInfoForAudio = value;
                OnPropertyChanged(nameof(WarningInfoForAudio));
            }
        }

        public bool IsWarningInfoShow
        {
            // MediaType raises no notification, so a type change after an error appears only when
            // IsErrorShow next changes.
            get { return IsErrorShow && MediaType == MediaType.Video; }
        }

        public bool IsWarningInfoForAudioShow
        {
            get { return IsErrorShow && MediaType == MediaType.Audio; }
        }

        public bool IsStartShot
        {
            get { return _isStartShot; }
            set
            {
                if (_isStartShot == value)
                {
                    return;
                }
                _isStartShot = value;
                OnPropertyChanged(nameof(IsStartShot));
            }
        }

        public bool IsFromMobilePlatform { get; internal set; }

        public bool IsFromMobilePlatform_PauseImg { get; internal set; }

        public string BtnPlayContent
        {
            get { return _btnPlayContent; }
            set
            {
                if (string.Equals(_btnPlayContent, value, StringComparison.Ordinal))
                {
                    return;
                }
                _btnPlayContent = value;
                OnPropertyChanged(nameof(BtnPlayContent));
            }
        }

        public string BtnPlayToolTip
        {
            get { return _btnPlayToolTip; }
            set
            {
                if (string.Equals(_btnPlayToolTip, value, StringComparison.Ordinal))
                {
                    return;
                }
                _btnPlayToolTip = value;
                OnPropertyChanged(nameof(BtnPlayToolTip));
            }
        }

        public DateTime CurrentFullScreenTime
        {
            get { return _currentFullScreenTime; }
            internal set
            {
                if (DateTime.Equals(_currentFullScreenTime, value))
                {
                    return;
                }
                _currentFullScreenTime = value;
                OnPropertyChanged(nameof(CurrentFullScreenTime));
            }
        }

        public bool IsTimeSliderWorkShowVisible
        {
            // Visible in work-show mode whenever the status is anything but Stopped, whereas
            // IsTimeMiniShow needs Playing.
            get { return IsInWorkShow && MediaPlayerStatus != PlayerStatus.Stopped; }
        }

        /// <summary>
        /// Set by Dispose; Play checks it after awaiting Media.Open and returns 0 if it is set.
        /// </summary>
        public bool IsDispose { get; set; }

        /// <summary>
        /// Play, Pause, Stop and WmSetPosition skip their element calls while this is null.
        /// </summary>
        public Unosquare.FFME.MediaElement Media
        {
            get { return _media; }
            set
            {
                if (Equals(_media, value))
                {
                    return;
                }
                _media = value;
                OnPropertyChanged(nameof(Media));
            }
        }

        /// <summary>
        /// When set, Play seeks back to CurrPos (with an extra seek for rmvb) and then clears the
        /// flag. An offline Stop also keeps CurrentTimeValue instead of zeroing it.
        /// </summary>
        public bool IsPauseAtChangeShowModel { get; set; }

        public bool IsInitialize { get; set; }

        public bool CanClose
        {
            get { return _canClose; }
            set
            {
                if (_canClose == value)
                {
                    return;
                }
                _canClose = value;
                OnPropertyChanged(nameof(CanClose));
            }
        }
        #endregion
        #region Constructor

        /// <summary>
        /// Builds the audio-device check timer but does not start it. The test uses
        /// SystemUtils.IsWin7() and whatever MediaType holds at construction.
        /// </summary>
        public FFmVideoPlayerViewModel()
        {
            if (SystemUtils.IsWin7() || MediaType == MediaType.Audio)
            {
                if (_timerChcekAudioDev == null)
                {
                    _timerChcekAudioDev = new DispatcherTimer();
                    _timerChcekAudioDev.Interval = TimeSpan.FromMilliseconds(200);
                    // Each 200 ms tick does nothing while a device exists. When none is found, the
                    // timer stops itself and the Video_Tip4 warning is shown with the buttons left
                    // enabled.
                    _timerChcekAudioDev.Tick += (o, e) =>
                    {
                        if (!HasAudioDev)
                        {
                            if (SystemUtils.IsWin7() || MediaType == MediaType.Audio)
                            {
                                if (_timerChcekAudioDev != null)
                                {
                                    _timerChcekAudioDev.Stop();
                                }
                            }
                            SetErrorStatus(R.Get("Video_Tip4"), false);
                        }
                    };
                }
            }
        }

        #endregion
        #region Method | IN SITU


        /// <summary>
        /// 播放
        /// </summary>
        public async Task<int> Play()
        {
            // Status flips to Playing before anything is awaited, so the buttons switch at once; a
            // false result from Media.Play sets it back to Stopped. Returns 1 on success or when
            // Media is null, 0 when disposed during opening or when the element refuses to play,
            // and -1 after a logged exception.
            MediaPlayerStatus = PlayerStatus.Playing;
            try
            {
                if (!IsSimpleModel)
                {
                    // PauseOtherVideo is async void and is not awaited, so the other players on
                    // the board are paused while this one carries on.
                    PauseOtherVideo();
                }
                // Uses the same condition as the constructor, so the check timer is started only
                // when it could have been created.
                if (SystemUtils.IsWin7() || MediaType == MediaType.Audio)
                {
                    if (_timerChcekAudioDev != null)
                    {
                        _timerChcekAudioDev.Start();
                    }
                }
                if (Media != null)
                {
                    // The source is opened lazily on the first play; later plays reuse the opened
                    // media.
                    if(Media.Source==null)
                    {
                        this.IsMediaOpened = false;
                        // Online sources are opened through a new Uri built from the absolute URI
                        // string; local sources pass Source as is.
                        await Media.Open(IsOnline ? new Uri(Source.AbsoluteUri) : Source);
                        // Dispose may run while Open is awaited; returning here keeps a torn-down
                        // player from starting playback.
                        if (IsDispose)
                        {
                            return 0;
                        }
                    }
                    CanClose = false;
                    var rst = await Media.Play();
                    CanClose = true;
                    if (!rst)
                    {
                        MediaPlayerStatus = PlayerStatus.Stopped;
                        IsBuffering = false;
                        return 0;
                    }
                    if (IsPauseAtChangeShowModel)
                    {
                        // Restores the position saved by WmSetPosition before the show model
                        // changed.
                        Media.Position = CurrPos;
                        // 因为Rmvb视频格式限制，首次刷帧时始终播放了最后时间点的帧，第二次刷帧时才是当前所在进度点的帧。
                        if (VideoFileExName.ToLower() == "rmvb")
                        {
                            // The timer and its handler are created only once, so repeated resumes
                            // do not stack handlers. Each tick seeks 200 ms past CurrPos and stops
                            // the timer: a CurrPos of 12 s gives a second seek to 12.2 s about 200
                            // ms after playback starts.
                            if (_rmvbTimer == null)
                            {
                                _rmvbTimer = new DispatcherTimer();
                                _rmvbTimer.Interval = TimeSpan.FromMilliseconds(200);
                                _rmvbTimer.Tick += (o, e) =>
                                {
                                    Media.Position = TimeSpan.FromMilliseconds(CurrPos.TotalMilliseconds + 200);
                                    _rmvbTimer.Stop();
                                };
                            }
                            _rmvbTimer.Start();
                        }
                        // Cleared so the next Play starts from wherever the element is.
                        IsPauseAtChangeShowModel = false;
                    }
                    // The stop/start pair restarts the hide-mouse storyboard with the 500 ms
                    // delay.
                    HideMouseTimeSpan = new TimeSpan(0, 0, 0, 0, 500);
                    StopHideMouseStoryboardAction?.Invoke();
                    StartHideMouseStoryboardAction?.Invoke();
                    // Starts the 200 ms polling that keeps CurrentTimeValue in step with playback.
                    WmStartTimer();
                    // Both paths are static, so this records the current path for every player
                    // instance.
                    Old_videopath = New_videopath;
                }
                CurrentTime = DateTime.Now;
            }
            catch (Exception ex)
            {
                Logger.Log.Error($"Play:{ex}");
                return -1;
            }
            return 1;
        }

        /// <summary>
        /// 停止 
        /// </summary>
        public async Task<int> Stop()
        {
            try
            {
                // Returns 1 for an offline stop or when Media is null, 0 after a successful online
                // stop, and -1 if stopping throws; on -1 the timer cleanup and StopAction below
                // are skipped.
                StopHideMouseStoryboardAction?.Invoke();
                if (Media != null)
                {
                    try
                    {
                        if (IsOnline)
                        {
                            // Online branch: polling stops and the time is zeroed before the
                            // element is awaited, so no tick can move the slider during the stop.
                            WmStopTimer();
                            MediaPlayerStatus = PlayerStatus.Stopped;
                            CurrentTimeValue = 0;
                            CanClose = false;
                            await this.Media.Stop();
                            CanClose = true;
                            if (_timerChcekAudioDev != null)
                            {
                                _timerChcekAudioDev.Stop();
                            }
                            if (!IsPauseAtChangeShowModel)
                            {
                                CurrentTimeValue = 0;
                            }
                            // In YuYu mode the cover is shown again after an online stop.
                            if (IsInYuYu)
                            {
                                IsCoverShow = true;
                            }
                        }
                        else
                        {
                            // Offline branch: only the status and the play image change here;
                            // stopping the timers and resetting the time follow after the try
                            // block.
                            MediaPlayerStatus = PlayerStatus.Stopped;
                            CanClose = false;
                            await this.Media.Stop();
                            CanClose = true;
                            SetPlayImgVisibleAction?.Invoke();
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Log.Error("-->wmp<-- stop error:" + ex);
                        return -1;
                    }
                    // The online branch has already done its cleanup, so it returns here without
                    // invoking StopAction.
                    if (IsOnline)
                    {
                        return 0;
                    }
                    WmStopTimer();
                    if (_timerChcekAudioDev != null)
                    {
                        _timerChcekAudioDev.Stop();
                    }
                    // The time is kept while switching show model, so Play can resume from the
                    // same point.
                    if (!IsPauseAtChangeShowModel)
                    {
                        CurrentTimeValue = 0;
                    }
                    StopAction?.Invoke();
                }
                return 1;
            }
            catch (Exception ex)
            {
                Logger.Log.Error($"Stop:{ex}");
                return -1;
            }
        }
        /// <summary>
        /// Stops the player and, by default, zeroes TotalTimeValue afterwards; pass false to keep
        /// the duration. Returns the result of Stop.
        /// </summary>
        public async Task<int> ZuoPinStop(bool isClearTotalTime = true)
        {
            if (this != null)
            {
                var rsult = await Stop();
                if (isClearTotalTime)
                {
                    TotalTimeValue = 0;
                }
                return rsult;
            }
            return 0;
        }
        /// <summary>
        /// 暂停
        /// </summary>
        public async Task<int> Pause()
        {
            // Returns 1 or 0 from Media.Pause, 0 without touching the status when Media is null,
            // and -1 after a logged exception.
            try
            {
                if (Media != null)
                {
                    // Status changes before the await, so the play button shows at once whatever
                    // Media.Pause returns.
                    MediaPlayerStatus = PlayerStatus.Paused;
                    var rst = await Media.Pause();
                    SetPlayImgVisibleAction?.Invoke();
                    // Polling stops so CurrentTimeValue holds the paused position.
                    WmStopTimer();
                    PauseAction?.Invoke();
                    return rst ? 1 : 0;
                }
                return 0;
            }
            catch (Exception ex)
            {
                Logger.Log.Error($"Pause:{ex}");
                return -1;
            }
        }

        /// <summary>
        /// 错误状态设置
        /// </summary>
        /// <param name="errorTips"></param>
        public void SetErrorStatus(String errorTips,bool isDisableBTN = true)
        {
            // The buttons are disabled unless the caller passes false.
            IsDisableBTN = isDisableBTN;
            IsErrorShow = true;
            // Only one warning text is non-empty at a time: audio media fill WarningInfoForAudio,
            // any other type fills WarningInfo, and the other text is cleared.
            if(MediaType== MediaType.Audio)
            {
                WarningInfoForAudio = errorTips;
                WarningInfo = "";
                return;
            }
            WarningInfoForAudio = "";
            WarningInfo = errorTips;
        }
        #endregion

        #region Method OTHER

        #region WindowsMedia WM_BEGAIN

        public void WmStopTimer()
        {
            if (_timerVideoTimeForWM != null)
            {
                _timerVideoTimeForWM.Stop();
            }
        }

        public void WmStartTimer()
        {
            WmCreateTimer();
            if (_timerVideoTimeForWM != null)
            {
                _timerVideoTimeForWM.Start();
            }
        }

        public void WmCreateTimer()
        {
            // Created once and reused; Dispose nulls the field, after which a later start builds a
            // new timer.
            if (_timerVideoTimeForWM == null)
            {
                _timerVideoTimeForWM = new DispatcherTimer();
                _timerVideoTimeForWM.Interval = TimeSpan.FromMilliseconds(200); ;
                // Copies the element's position in seconds into CurrentTimeValue, which also marks
                // the time as changed and hides the cover. Exceptions are logged so that one
                // failed read does not escape the tick.
                _timerVideoTimeForWM.Tick += (o, e) =>
                {
                    try
                    {
                        if (Media == null)
                        {
                            return;
                        }
                        CurrentTimeValue = Media.Position.TotalSeconds;
                    }
                    catch (Exception ex)
                    {
                        Logger.Log.Error($"timerVideoTimeForWM_Tick:{ex}");
                    }
                };
            }
        }
        #endregion
        #endregion
        #region Other
        /// <summary>
        /// Shared by every instance; Play copies New_videopath into Old_videopath.
        /// </summary>
        public static string New_videopath { get; set; } = "";
        public static string Old_videopath { get; set; } = "";
        public void Dispose()
        {
            // Sets IsDispose first, so a Play that is awaiting Media.Open returns without playing.
            // Each timer is then disabled, stopped and dropped; Media itself is left as it is.
            IsDispose = true;
            if (_timerVideoTimeForWM != null)
            {
                _timerVideoTimeForWM.IsEnabled = false;
                _timerVideoTimeForWM.Stop();
                _timerVideoTimeForWM = null;
            }
            if (_timerChcekAudioDev != null)
            {
                _timerChcekAudioDev.IsEnabled = false;
                _timerChcekAudioDev.Stop();
                _timerChcekAudioDev = null;
            }
            if (_rmvbTimer != null)
            {
                _rmvbTimer.IsEnabled = false;
                _rmvbTimer.Stop();
                _rmvbTimer = null;
            }
        }
        #endregion
        #region Action

        /// <summary>
        /// Toggle behind the play button; it is async void, so callers do not wait for it.
        /// </summary>
        public async void BtnPlay_ClickDo()
        {
            try
            {
                // Only audio media can fail this check; the status goes to Stopped and the
                // Video_Tip4 warning shows with the buttons enabled.
                if (!HasAudioDev)
                {
                    MediaPlayerStatus = PlayerStatus.Stopped;
                    SetErrorStatus(R.Get("Video_Tip4"), false);
                    return;
                }
                // Errors from Pause or Play are logged here. The outer handler, which shows
                // Video_Tip6, is reached only by failures before this block.
                try
                {
                    if (MediaPlayerStatus == PlayerStatus.Playing)
                    {
                        await Pause();
                        return;
                    }
                    await Play();
                }
                catch (Exception ex)
                {
                    Logger.Log.Error("FUNC <WMPlayer_Play> Exception:", ex);
                }
            }
            catch (Exception ex)
            {
                SetErrorStatus(R.Get("Video_Tip6"), false);
                Logger.Log.Error("点击播放出错：" + ex);
            }
        }

        /// <summary>
        /// 滑块鼠标按下
        /// </summary>
        public void TimeSlider_MouseDownDo()
        {
            // Stops polling during a drag so the timer does not overwrite the position the user is
            // moving to.
            if (PlayerStatus.Playing == MediaPlayerStatus)
            {
                WmStopTimer();
            }
        }
        /// <summary>
        /// 滑块鼠标抬起
        /// </summary>
        /// <param name="newPoi"></param>
        /// <param name="oldPoi"></param>
        /// <param name="slider"></param>
        public async void TimeSlider_MouseUpDo(Point newPoi, Point oldPoi, Slider slider)
        {
            // A movement under 8 px counts as a click, and the time is taken from the click's
            // share of the slider width: width 400, X 100 and 80 s total give 20 s. Larger drags
            // leave CurrentTimeValue as it stands.
            if (Math.Abs(newPoi.X - oldPoi.X) < 8)
            {
                var po = newPoi;
                var workWidth = slider.ActualWidth;
                // Online, a click beyond the downloaded fraction is refused with a notice, and
                // polling resumes without seeking: X 300 of 400 is 0.75, so with DownloadProgress
                // 0.5 nothing moves.
                if (IsOnline && workWidth != 0 && po.X / workWidth > Media.DownloadProgress)
                {
                    AppContext.EventFacade.Func<bool>("NotifierShow", "请耐心等待视频缓存完成！");
                    WmStartTimer();
                    return;
                }
                CurrentTimeValue = po.X / workWidth * TotalTimeValue;
            }
            WmStartTimer();
            // A player that is not playing is started first. Play may itself seek to CurrPos when
            // IsPauseAtChangeShowModel is set, and the seek below then overrides that.
            if (PlayerStatus.Playing != MediaPlayerStatus)
            {
                // Same device check as the play button, with a fixed message instead of a resource
                // string.
                if (!HasAudioDev)
                {
                    SetErrorStatus("音频设备错误，请更新音频驱动或者插入音频设备后重新点击“播放”按钮！", false);
                    return;
                }
                await Play();
            }
            //防止定位位置完结后显示进度条的蓝色变深
            WmSetPosition(CurrentTimeValue);
            SetPlayImgVisibleAction?.Invoke();
        }

        /// <summary>
        /// 设置进度
        /// </summary>
        /// <param name="pos"></param>
        public void WmSetPosition(double pos)
        {
                if (Media == null)
                {
                    return;
                }
                var po = TimeSpan.FromSeconds(pos);
                // Online seeks beyond the downloaded share are refused: 60 s of 100 s is 0.6, so
                // with DownloadProgress 0.5 the notice shows and the position stays. A zero total
                // skips the check.
                if (IsOnline && TotalTimeValue != 0 && po.TotalSeconds / TotalTimeValue > Media.DownloadProgress)
                {
                    AppContext.EventFacade.Func<bool>("NotifierShow", "请耐心等待视频缓存完成！");
                    return;
                }
                Media.Position = po;
                // CurrentTimeValue and CurrPos take the element's reported Position after the
                // seek, not pos itself.
                CurrentTimeValue = Media.Position.TotalSeconds;
                CurrPos = Media.Position;
        }
        /// <summary>
        /// 从停止播放到开始播放，或从播放到开始停止时，动态调整相关组件
        /// </summary>
        public void ChangePlayBtnToPlayingStatus(bool blk=true)
        {
                //隐藏、显示不久后鼠标自动消失
                HideMouseTimeSpan = new TimeSpan(0, 0, 0, 0, 100);
                // Stopping and then starting restarts the storyboard with the 100 ms delay set
                // above.
                StopHideMouseStoryboardAction?.Invoke();
                StartHideMouseStoryboardAction?.Invoke();
        }
        public void ExitFullScreen()
        {
            ExitFullScreenAction?.Invoke();
        }

        /// <summary>
        /// 截图的方法
        /// </summary>
        public void ShotPlayer()
        {
            ShotPlayerAction?.Invoke();
        }

        /// <summary>
        /// 修改当前时间时的设置方法
        /// </summary>
        private void CurrentTimeValueChanged()
        {
            // Runs from the CurrentTimeValue setter on every change, including polling ticks, so
            // the cover is hidden as soon as the position moves.
            IsCurrentTimeValueChanged = true;
            if (IsCoverShow) IsCoverShow = false;
        }

        /// <summary>
        /// 音量调整时的方法
        /// </summary>
        private void CurrentVolumeValueChanged()
        {
            // Any volume change, whether from CurrentVolumeValue or CurrentRealVolumeValue, clears
            // mute.
            IsSilence = false;
        }

        /// <summary>
        /// 更换视频源时的设置方法
        /// </summary>
        private void SourceChanged()
        {
            // A null Source leaves the previous extension in place. Otherwise the extension is the
            // text after the last dot of the local path, or of the full URI string when online:
            // C:\v\a.b.mp4 gives mp4. Without a dot, the whole string is used. Play compares the
            // result with rmvb.
            if (null != Source)
            {
                var fs = IsOnline ? this.Source.ToString() : this.Source.LocalPath;
                var ts = fs.Split('.');
                this.VideoFileExName = ts[ts.Length - 1];
            }
        }
        #endregion
        #region Method
        /// <summary>
        /// 删除命令实际执行方法
        /// </summary>
        private void OnDeleteItem()
        {
            // Runs the delete of the current board's canvas with a null sender and null arguments.
            MireRa.DrawingBoard.Core.PageManager.Course.Instance.CurrentBoard.DesingerCanvas.Delete_Executed(null, null);
        }

        #region Static
        /// <summary>
        /// Windows multimedia call that returns the number of waveform output devices.
        /// </summary>
        [DllImport("winmm.dll")]
        public static extern int waveOutGetNumDevs();

        /// <summary>
        /// 检测是否存在音频设备
        /// </summary>
        /// <returns></returns>
        private static bool CheckHasAudioDevs()
        {
            var result = false;
            // Any count above zero counts as having a device.
            if (waveOutGetNumDevs() > 0)
            {
                result = true;
            }
            return result;
        }
        #endregion
        /// <summary>
        /// 暂停其他视频
        /// </summary>
        private async void PauseOtherVideo()
        {
            try
            {
                // Walks the children of the current board's canvas; only items whose runtime type
                // is exactly DesignerItem are checked, so subclasses are skipped.
                foreach (var item in MireRa.DrawingBoard.Core.PageManager.Course.Instance.CurrentBoard.DesingerCanvas.Children)
                {
                    if (item.GetType() == typeof(DesignerItem))
                    {
                        var temprary = item as DesignerItem;
                        if (temprary.ChildTypeExtend == DesignerItemType.Media)
                        {
                            if (temprary.Content is FFmVideoPlayer)
                            {
                                var player = temprary.Content as FFmVideoPlayer;
                                if (this != player.PlayerVM)
                                {
                                    // Another FFmVideoPlayer is paused only if it is playing, with
                                    // the pauses awaited one after another; it is taken out of
                                    // full screen either way.
                                    if (player.PlayerVM.MediaPlayerStatus == PlayerStatus.Playing)
                                    {
                                        await player.PlayerVM.Pause();
                                        player.SetPlayImgVisible();
                                    }
                                    player.ExitFullScreen();
                                }
                            }
                        }
                        else if (temprary.ChildTypeExtend == DesignerItemType.Flash)
                        {
                            // Flash items are stopped with PlayFlash(false).
                            if (temprary.Content is FlashDisplayer)
                            {
                                (temprary.Content as FlashDisplayer).PlayFlash(false);
                            }
                        }
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                // Errors are only logged here; because Play does not await this method, nothing
                // reaches its caller.
                Logger.Log.Error($"PauseOtherVideo:{ex}");
                return;
            }
        }

        #endregion
    }
}
