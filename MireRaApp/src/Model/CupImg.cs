/*
 * Observable record of an image path and its display size. Each setter returns early on an equal
 * value; otherwise it stores the new value and calls both OnPropertyChanged and Notify from
 * ObservableObject with the property name.
 */
using MireRa.CommonUtils;
using System;

namespace MireRa.Model
{
    public class CupImg : ObservableObject
    {
        private string _path;
        private double _width;
        private double _height;

        /// <summary>
        /// The constructor assigns the fields directly, so construction raises no notifications.
        /// </summary>
        public CupImg(string p, double w, double h)
        {
            _path = p;
            _width = w;
            _height = h;
        }

        public string Path
        {
            get
            {
                return _path;
            }
            set
            {
                // The comparison is ordinal, so a path that differs only in letter case counts as
                // a change.
                if (String.Equals(_path, value, StringComparison.Ordinal))
                    return;
                _path = value;
                OnPropertyChanged("Path");
                Notify("Path");
            }
        }

        public double Width
        {
            get
            {
                return _width;
            }
            set
            {
                // This is exact double equality. NaN never equals itself, so assigning NaN always
                // notifies.
                if (_width == value)
                    return;
                _width = value;
                OnPropertyChanged("Width");
                Notify("Width");
            }
        }

        public double Height
        {
            get
            {
                return _height;
            }
            set
            {
                if (_height == value)
                    return;
                _height = value;
                OnPropertyChanged("Height");
                Notify("Height");
            }
        }
    }
}
