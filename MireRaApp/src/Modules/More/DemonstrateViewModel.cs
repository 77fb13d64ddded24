/*
 * Holds bindable state for an ink demonstration view: a stroke collection, the work area size and
 * scale, the control size and a sharing flag. Each setter ignores a value equal to the stored one.
 * Otherwise it stores the value and raises OnPropertyChanged with the property name. Every
 * property except IsSharing then also calls Notify with that same name.
 */
using System;
using System.Windows.Ink;
using MireRa.CommonUtils;

namespace MireRa.Modules.More
{
    public class DemonstrateViewModel : ObservableObject
    {
        private StrokeCollection _strokes;
        public StrokeCollection Strokes
        {
            get { return _strokes; }
            set
            {
                // object.Equals tolerates a null old or new value, and assigning the same
                // collection instance again raises no notification.
                if (object.Equals(_strokes, value))
                    return;
                _strokes = value;
                OnPropertyChanged("Strokes");
                this.Notify("Strokes");
            }
        }

        /// <summary>
        /// The work area starts at 0 by 0 until a caller or binding sets it.
        /// </summary>
        private double _workWidth = 0;
        public double WorkWidth
        {
            get { return _workWidth; }
            set
            {
                // Exact double comparison: assigning 0.5 twice notifies once, but NaN never equals
                // itself, so assigning NaN notifies every time.
                if (_workWidth != value)
                {
                    _workWidth = value;
                    OnPropertyChanged("WorkWidth");
                    this.Notify("WorkWidth");
                }
            }
        }

        private double _workHeight = 0;
        public double WorkHeight
        {
            get { return _workHeight; }
            set
            {
                if (_workHeight != value)
                {
                    _workHeight = value;
                    OnPropertyChanged("WorkHeight");
                    this.Notify("WorkHeight");
                }
            }
        }

        /// <summary>
        /// Starts at 1, so content is unscaled until Scale is set.
        /// </summary>
        private double _scale = 1;
        public double Scale
        {
            get { return _scale; }
            set
            {
                if (_scale != value)
                {
                    _scale = value;
                    OnPropertyChanged("Scale");
                    this.Notify("Scale");
                }
            }
        }

        private bool _isSharing;
        /// <summary>
        /// 是否把所选学生的屏幕分享出去
        /// </summary>
        public bool IsSharing
        {
            get { return _isSharing; }
            set
            {
                if (_isSharing != value)
                {
                    _isSharing = value;
                    // Unlike the other setters, this one raises only OnPropertyChanged and does
                    // not call Notify.
                    OnPropertyChanged("IsSharing");
                }
            }
        }

        private double _controlWidth;
        public double ControlWidth
        {
            get { return _controlWidth; }
            set
            {
                // Uses the same exact comparison as the work size setters, including the NaN case.
                if (_controlWidth != value)
                {
                    _controlWidth = value;
                    OnPropertyChanged("ControlWidth");
                    this.Notify("ControlWidth");
                }
            }
        }

        private double _controlHeight;
        public double ControlHeight
        {
            get { return _controlHeight; }
            set
            {
                if (_controlHeight != value)
                {
                    _controlHeight = value;
                    OnPropertyChanged("ControlHeight");
                    this.Notify("ControlHeight");
                }
            }
        }
    }
}
