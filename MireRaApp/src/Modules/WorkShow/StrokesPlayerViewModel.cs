/*
 * Carries the bindable state of one stroke playback: the strokes to replay, an image path and
 * name, the play and stop flags, and the sizes and scale used for layout. Each setter ignores a
 * value equal to the current one and otherwise raises both OnPropertyChanged and Notify.
 * StrokesPlayerWindow.Init passes Strokes to its player and keeps IsPlay and IsStop in step with
 * the player's buttons and events.
 */
using System;
using System.Windows.Ink;
using MireRa.CommonUtils;

namespace MireRa.Modules.WorkShow
{
    /// <summary> 笔迹播放viewModel
    /// </summary> 
    public class StrokesPlayerViewModel : ObservableObject
    {
        /// <summary>
        /// Passed to the player only by StrokesPlayerWindow.Init, so it must be set before Init
        /// runs; a later change is not forwarded by the window.
        /// </summary>
        private StrokeCollection _strokes;
        private string _imgPath;
        private string _name;
        private bool _isPlay;
        /// <summary>
        /// Starts true so a new model reads as stopped rather than paused. Playing is IsPlay true
        /// and IsStop false, paused is both false, and stopped is IsPlay false with IsStop true.
        /// </summary>
        private bool _isStop = true;
        private double _workWidth;
        private double _workHeight;
        /// <summary>
        /// Starts at 1, meaning no scaling relative to the original until something sets it.
        /// </summary>
        private double _scale = 1;
        private double _controlWidth;
        private double _controlHeight;

        /// <summary> 构造方法
        /// </summary>
        public StrokesPlayerViewModel()
        {
        }

        /// <summary> 笔迹
        /// </summary>
        public StrokeCollection Strokes
        {
            get { return _strokes; }
            set
            {
                // Assigning the same collection again returns here without raising any
                // notification.
                if (Equals(_strokes, value))
                {
                    return;
                }
                _strokes = value;
                OnPropertyChanged("Strokes");
                Notify("Strokes");
            }
        }

        /// <summary> 图片路径
        /// </summary>
        public string ImgPath
        {
            get { return _imgPath; }
            set
            {
                if (_imgPath != value)
                {
                    _imgPath = value;
                    OnPropertyChanged("ImgPath");
                    Notify("ImgPath");
                }
            }
        }

        /// <summary> 名字
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                    Notify("Name");
                }
            }
        }

        /// <summary> 正在播放标记
        /// </summary>
        public bool IsPlay
        {
            get { return _isPlay; }
            set
            {
                // Equal values return silently, so repeated writes of the same state, as
                // CheckState and Reset make, raise no change events.
                if (_isPlay != value)
                {
                    _isPlay = value;
                    OnPropertyChanged("IsPlay");
                    Notify("IsPlay");
                }
            }
        }

        /// <summary> 正在停止状态标记
        /// </summary>
        public bool IsStop
        {
            get { return _isStop; }
            set
            {
                if (_isStop != value)
                {
                    _isStop = value;
                    OnPropertyChanged("IsStop");
                    Notify("IsStop");
                }
            }
        }

        /// <summary> 作品实际宽度
        /// </summary>
        public double WorkWidth
        {
            get { return _workWidth; }
            set
            {
                // The double fields are compared with !=, so any difference counts as a change;
                // NaN never equals itself, so assigning NaN notifies every time.
                if (_workWidth != value)
                {
                    _workWidth = value;
                    OnPropertyChanged("WorkWidth");
                    Notify("WorkWidth");
                }
            }
        }

        /// <summary> 作品实际高度
        /// </summary>
        public double WorkHeight
        {
            get { return _workHeight; }
            set
            {
                if (_workHeight != value)
                {
                    _workHeight = value;
                    OnPropertyChanged("WorkHeight");
                    Notify("WorkHeight");
                }
            }
        }

        /// <summary> 播放控件缩放比例（相对于原稿）
        /// </summary>
        public double Scale
        {
            get { return _scale; }
            set
            {
                if (_scale != value)
                {
                    _scale = value;
                    OnPropertyChanged("Scale");
                    Notify("Scale");
                }
            }
        }

        /// <summary> 播放控件宽度
        /// </summary>
        public double ControlWidth
        {
            get { return _controlWidth; }
            set
            {
                if (_controlWidth != value)
                {
                    _controlWidth = value;
                    OnPropertyChanged("ControlWidth");
                    Notify("ControlWidth");
                }
            }
        }

        /// <summary> 播放控件高度
        /// </summary>
        public double ControlHeight
        {
            get { return _controlHeight; }
            set
            {
                if (_controlHeight != value)
                {
                    _controlHeight = value;
                    OnPropertyChanged("ControlHeight");
                    Notify("ControlHeight");
                }
            }
        }

    }
}
