/*
 * Holds the state bound by a video player view: current and total playback time, rotation, volume,
 * full screen, mute, and whether the play and volume bars show. Each setter returns early when the
 * value is unchanged. Otherwise it stores the value and raises a change notification through
 * OnPropertyChanged, so bindings refresh only on real changes. No property reads or adjusts
 * another; the view or its code-behind drives them all.
 */
using MireRa.DrawingBoard.Model.FileControls;
using System;

namespace MireRa.DrawingBoard.BasicElements.FileControls.ViewModel
{
    public class VideoDisplayerViewModel : ObservableObject
    {
        // 滑块时间进度绑定的是可变化的时间值
        private double _currentTimeValue;

        /// <summary>
        ///  滑块进度条显示可变化的时间值，整个工具栏绑定了一个数据源
        /// </summary>
        public double CurrentTimeValue
        {
            get { return this._currentTimeValue; }
            set
            {
                // Exact double comparison, so even tiny slider movements count as changes and
                // notify.
                if (this._currentTimeValue == value)
                    return;
                this._currentTimeValue = value;
                this.OnPropertyChanged("CurrentTimeValue");
            }
        }

        //  整个控件绑定在这个数据源上
        private FileModel _fileModel;

        public FileModel FileModel
        {
            get { return this._fileModel; }
            set
            {
                // object.Equals handles null on either side and uses FileModel's own Equals if it
                // defines one, otherwise reference identity.
                if (object.Equals(this._fileModel, value))
                    return;
                this._fileModel = value;
                this.OnPropertyChanged(nameof(FileModel));
            }
        }

        // 视频文件总播放时长
        private double _totalTimeValue = 0.01;

        /// <summary>
        ///  滑块进度条显示初始值,为了避免最值相除等于0 的情况，初始值不设为0  ，如果单位时间为秒，默认值为0.01
        /// </summary>
        public double TotalTimeValue
        {
            get { return this._totalTimeValue; }
            set
            {
                // Zero is still accepted here. The 0.01 start only prevents a zero total until the
                // first assignment, so anything dividing by this value must still check.
                if (this._totalTimeValue == value)
                    return;
                this._totalTimeValue = value;
                this.OnPropertyChanged("TotalTimeValue");
            }
        }
        /// <summary>
        /// Nothing limits the value to the documented angles; any int is stored and notified.
        /// </summary>
        private int _videoRotate;

        /// <summary>
        /// 视频旋转，（0， 90， 180， 270）度
        /// </summary>
        public int VideoRotate
        {
            get { return this._videoRotate; }
            set
            {
                if (this._videoRotate == value)
                    return;
                this._videoRotate = value;
                this.OnPropertyChanged("VideoRotate");
            }
        }
        /// <summary>
        /// Starts at 100. No range is enforced, so the setter stores whatever scale the view uses.
        /// </summary>
        private double _currentVolumeValue = 100d;

        /// <summary>
        ///  音量可变动或指定的值
        /// </summary>
        public double CurrentVolumeValue
        {
            get { return this._currentVolumeValue; }
            set
            {
                if (this._currentVolumeValue == value)
                    return;
                this._currentVolumeValue = value;
                this.OnPropertyChanged("CurrentVolumeValue");
            }
        }
        private bool _isFullScreen;

        /// <summary>
        /// 是否全屏
        /// </summary>
        public bool isFullScreen
        {
            get { return this._isFullScreen; }
            set
            {
                if (this._isFullScreen == value)
                    return;
                this._isFullScreen = value;
                // The notification string matches the lower-case property name, so bindings must
                // use isFullScreen exactly as written.
                this.OnPropertyChanged("isFullScreen");
            }
        }
        private bool _isSilence;
        public bool IsSilence
        {
            get { return this._isSilence; }
            set
            {
                if (this._isSilence == value)
                    return;
                this._isSilence = value;
                this.OnPropertyChanged("IsSilence");
            }
        }
        /// <summary>
        /// Both bars start visible.
        /// </summary>
        private bool _isShowPlayPress = true;
        public bool IsShowPlayPress
        {
            get { return this._isShowPlayPress; }
            set
            {
                if (this._isShowPlayPress == value)
                    return;
                this._isShowPlayPress = value;
                this.OnPropertyChanged("IsShowPlayPress");
            }
        }
        private bool _isShowVolumePress = true;

        public bool IsShowVolumePress
        {
            get { return this._isShowVolumePress; }
            set
            {
                if (this._isShowVolumePress == value)
                    return;
                this._isShowVolumePress = value;
                this.OnPropertyChanged("IsShowVolumePress");
            }
        }

        /// <summary>
        /// All initial state comes from the field initialisers above.
        /// </summary>
        public VideoDisplayerViewModel()
        {

        }
    }
}
