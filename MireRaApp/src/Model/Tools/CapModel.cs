/*
 * Holds a region's start point, width, height and integer rotation angle for binding, each raising
 * OnPropertyChanged and Notify only when the value changes. TransRightOrLeft is computed from
 * TransAngle and has no setter, so the TransAngle setter also raises its notification.
 */
using System;
using MireRa.CommonUtils;
using System.Windows;

namespace MireRa.Model.Tools
{
    public class CapModel : ObservableObject
    {
        private Point _startpoint;

        public Point StartPoint
        {
            get { return _startpoint; }
            set
            {
                // Point's != compares the X and Y values, so assigning an equal point raises
                // nothing.
                if (value != _startpoint)
                {
                    _startpoint = value;
                    OnPropertyChanged("StartPoint");
                    Notify("StartPoint");
                }
            }
        }
        private double _width;

        public double Width
        {
            get { return _width; }
            set
            {
                if (value != _width)
                {
                    _width = value;
                    OnPropertyChanged("Width");
                    Notify("Width");
                }
            }
        }
        private double _height;

        public double Height
        {
            get { return _height; }
            set
            {
                if (value != _height)
                {
                    _height = value;
                    OnPropertyChanged("Height");
                    Notify("Height");
                }
            }
        }
        private int _transAngle;

        public int TransAngle
        {
            get { return _transAngle; }
            set
            {
                if (value != _transAngle)
                {
                    _transAngle = value;
                    // TransRightOrLeft changes whenever TransAngle does, so its bindings are told
                    // here; it goes only through OnPropertyChanged, not Notify.
                    OnPropertyChanged("TransRightOrLeft");
                    OnPropertyChanged("TransAngle");
                    Notify("TransAngle");
                }
            }
        }
        public bool TransRightOrLeft
        {
            get
            {
                // True when the angle is not a multiple of 180. For example, 90 and -90 give true
                // because the C# remainder keeps the sign (-90 % 180 is -90), while 0, 180 and
                // -180 give false.
                return TransAngle % 180 != 0;
            }
        }
    }
}
