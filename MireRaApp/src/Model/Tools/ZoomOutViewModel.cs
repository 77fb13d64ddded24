/*
 * Holds the preview window's bindable state: favourite flag, title, a page index starting at 1 and
 * the page count. Every setter skips an unchanged value. A changed value raises PropertyChanged
 * through OnPropertyChanged and again through Notify, so each subscriber receives two events per
 * change.
 */
using System;
using System.ComponentModel;

namespace MireRa.Model.Tools
{
    public class ZoomOutViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void Notify(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        private bool _isFavorate;

        public bool IsFavorate
        {
            get { return _isFavorate; }
            set
            {
                if (_isFavorate == value)
                {
                    return;
                }

                _isFavorate = value;
                this.OnPropertyChanged("IsFavorate");
                Notify("IsFavorate");
            }
        }

        private string _title = string.Empty;

        public string Title
        {
            get { return _title; }
            set
            {
                // The comparison is ordinal, so strings differing only in case count as a change.
                if (string.Equals(_title, value, StringComparison.Ordinal))
                {
                    return;
                }

                _title = value;
                this.OnPropertyChanged("Title");
                Notify("Title");
            }
        }

        /// <summary>
        /// 第几页，从1开始
        /// </summary>
        private int _index = 1;

        public int Index
        {
            get { return _index; }
            set
            {
                if (_index == value)
                {
                    return;
                }

                // Clamps to 1..ImageCount: with ImageCount 5, setting 8 stores 5 and setting 0
                // stores 1. The equality check runs on the raw value, and changing ImageCount
                // later does not clamp Index again.
                _index = Math.Min(this.ImageCount, Math.Max(1, value));
                this.OnPropertyChanged("Index");
                Notify("Index");
            }
        }

        /// <summary>
        /// 总图片页数
        /// </summary>
        private int _imageCount = 1;

        public int ImageCount
        {
            get { return _imageCount; }
            set
            {
                if (_imageCount == value)
                {
                    return;
                }

                _imageCount = value;
                this.OnPropertyChanged("ImageCount");
                Notify("ImageCount");
            }
        }

        public ZoomOutViewModel()
        {
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the handler first means a subscriber removed between the check and the call
            // cannot cause a null invocation.
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
