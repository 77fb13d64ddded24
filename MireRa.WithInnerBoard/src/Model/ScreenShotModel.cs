/*
 * Holds the position and size of a screenshot selection plus the captured bitmap, raising
 * PropertyChanged on each position or size change so bound views can follow. Height and width are
 * clamped below by public minimum fields, which start at 64 and are read on every assignment, so
 * changing a minimum affects only later sets, not the stored value.
 */
using System;
using System.ComponentModel;
using System.Linq;
using PropertyChanged;
using System.Windows;
using System.Drawing;

namespace MireRa.WithInnerBoard.Model
{
    public class ScreenShotModel: INotifyPropertyChanged
    {
        private double _shotTop;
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
                    this.OnPropertyChanged("ShotTop");
                }
            }
        }

        private double _shotLeft;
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
                    this.OnPropertyChanged("ShotLeft");
                }
            }
        }

        private double _shotHeight;
        /// <summary>
        /// Mutable per instance; a new value applies from the next ShotHeight assignment onward.
        /// </summary>
        public int MINHEIGHT = 64;
        public double ShotHeight
        {
            get
            {
                return _shotHeight;
            }
            set
            {
                // The comparison uses the unclamped value: with 64 stored, assigning 10 passes the
                // check, stores Math.Max(64, 10) = 64 and raises the event again although nothing
                // changed.
                if (value != _shotHeight)
                {
                    _shotHeight = Math.Max(MINHEIGHT, value);
                    this.OnPropertyChanged("ShotHeight");
                }
            }
        }

        private double _shotWidth;
        public int MINWIDTH = 64;
        public double ShotWidth
        {
            get
            {
                return _shotWidth;
            }
            set
            {
                // Same clamping as height, e.g. 200 stays 200 while 30 becomes 64.
                if (value != _shotWidth)
                {
                    _shotWidth = Math.Max(MINWIDTH, value);
                    this.OnPropertyChanged("ShotWidth");
                }
            }
        }

        private Bitmap _currentBitmap;
        public Bitmap CurrentBitmap
        {
            get => _currentBitmap;
            // Unlike the other properties this setter raises no PropertyChanged, so bindings are
            // not told of a new bitmap.
            set
            {
                _currentBitmap = value;
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null and nothing is raised.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
