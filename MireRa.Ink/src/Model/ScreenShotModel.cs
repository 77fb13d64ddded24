/*
 * Holds the position and size of a screenshot region together with the captured bitmap, and raises
 * PropertyChanged for each property that actually changes so bound views can follow. Height and
 * width are clamped to a minimum when set, while top and left accept any value. Every setter goes
 * through OnPropertyChanged, passing the property name as a literal string.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows;

namespace MireRa.Model
{
    public class ScreenShotModel : INotifyPropertyChanged
    {
        /// <summary>
        /// These floors are read by the ShotHeight and ShotWidth setters on each assignment, so
        /// changing them later does not re-clamp sizes already stored.
        /// </summary>
        public int MINHEIGHT = 64;
        public int MINWIDTH = 64;

        private double _shotTop;
        private double _shotLeft;
        private double _shotHeight;
        private double _shotWidth;
        private Bitmap _currentBitmap;

        public double ShotTop
        {
            get
            {
                return _shotTop;
            }
            set
            {
                if (value != _shotTop)
                {
                    _shotTop = value;
                    OnPropertyChanged("ShotTop");
                }
            }
        }

        public double ShotLeft
        {
            get
            {
                return _shotLeft;
            }
            set
            {
                if (value != _shotLeft)
                {
                    _shotLeft = value;
                    OnPropertyChanged("ShotLeft");
                }
            }
        }

        public double ShotHeight
        {
            get
            {
                return _shotHeight;
            }
            set
            {
                // The check compares the unclamped value. With 64 stored, setting 10 stores
                // Math.Max(64, 10) = 64 again and still raises ShotHeight.
                if (value != _shotHeight)
                {
                    _shotHeight = Math.Max(MINHEIGHT, value);
                    OnPropertyChanged("ShotHeight");
                }
            }
        }

        public double ShotWidth
        {
            get
            {
                return _shotWidth;
            }
            set
            {
                if (value != _shotWidth)
                {
                    _shotWidth = Math.Max(MINWIDTH, value);
                    OnPropertyChanged("ShotWidth");
                }
            }
        }

        public Bitmap CurrentBitmap
        {
            get
            {
                return _currentBitmap;
            }

            set
            {
                // Static object.Equals returns true for the same instance or for null over null,
                // so those assignments raise nothing.
                if (Equals(_currentBitmap, value))
                    return;
                _currentBitmap = value;
                OnPropertyChanged("CurrentBitmap");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

    }
}
