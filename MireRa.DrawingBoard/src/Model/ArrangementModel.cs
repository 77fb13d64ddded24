using System;

namespace MireRa.DrawingBoard.Model
{
    /// <summary>
    /// Place, size, stacking and rotation of one item on a page. The DesignerItem follows every
    /// change (Canvas.Left/Top, Width/Height, ZIndex, rotation), and its own moves and resizes are
    /// written back here.
    /// </summary>
    public class ArrangementModel : ObservableObject
    {
        private double _locationX;
        private double _locationY;
        private uint _width;
        private uint _height;
        private int _zIndex;
        private double _rotateAngle;
        private double _locationMenuYForHtmlEdux;

        public double LocationX
        {
            get { return _locationX; }
            set
            {
                if (_locationX == value) return;
                _locationX = value;
                OnPropertyChanged("LocationX");
            }
        }

        public double LocationY
        {
            get { return _locationY; }
            set
            {
                if (_locationY == value) return;
                _locationY = value;
                OnPropertyChanged("LocationY");
            }
        }

        /// <summary>
        /// Whole units, as saved in the page file.
        /// </summary>
        public uint Width
        {
            get { return _width; }
            set
            {
                if (_width == value) return;
                _width = value;
                OnPropertyChanged("Width");
            }
        }

        public uint Height
        {
            get { return _height; }
            set
            {
                if (_height == value) return;
                _height = value;
                OnPropertyChanged("Height");
            }
        }

        public int ZIndex
        {
            get { return _zIndex; }
            set
            {
                if (_zIndex == value) return;
                _zIndex = value;
                OnPropertyChanged("ZIndex");
            }
        }

        /// <summary>
        /// Clockwise degrees about the item's centre.
        /// </summary>
        public double RotateAngle
        {
            get { return _rotateAngle; }
            set
            {
                if (_rotateAngle == value) return;
                _rotateAngle = value;
                OnPropertyChanged("RotateAngle");
            }
        }

        /// <summary>
        /// Vertical offset of the function menu of an HTML exercise item.
        /// </summary>
        public double LocationMenuYForHtmlEdux
        {
            get { return _locationMenuYForHtmlEdux; }
            set
            {
                if (_locationMenuYForHtmlEdux == value) return;
                _locationMenuYForHtmlEdux = value;
                OnPropertyChanged("LocationMenuYForHtmlEdux");
            }
        }
    }
}
