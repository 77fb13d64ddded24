/*
 * Holds the bindable state of one file item in a list: its path, name, product name, index,
 * selection and popup flags, scaling flag, arrangement reference and download progress. Every
 * setter returns early when the new value equals the old one; otherwise it stores the value and
 * raises a change notification through the ObservableObject base. The Index setter also drives
 * IsShowBottom, so that flag follows Index unless it is set directly.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace MireRa.DrawingBoard.Model.FileControls
{
    /// <summary>
    /// 文件模态
    /// </summary>
    public class FileModel : ObservableObject, IFileModel
    {
        /// <summary>
        /// 排序
        /// </summary>
        private ArrangementModel _arrangeVM;

        public ArrangementModel ArrangeVM
        {
            get
            {
                return _arrangeVM;
            }
            set
            {
                // object.Equals returns true when both sides are null, so assigning null over null
                // raises nothing; in other cases it defers to the stored value's Equals.
                if (object.Equals(_arrangeVM, value))
                {
                    return;
                }

                _arrangeVM = value;
                OnPropertyChanged("ArrangeVM");
            }
        }
        /// <summary>
        /// 文件路径
        /// </summary>
        private string _sourcePath;

        public string SourcePath
        {
            get
            {
                return _sourcePath;
            }
            set
            {
                // Ordinal comparison makes case count: changing "a.png" to "A.png" raises a
                // notification, and so does going from null to "", since the two differ.
                if (string.Equals(_sourcePath, value, StringComparison.Ordinal))
                {
                    return;
                }

                _sourcePath = value;
                OnPropertyChanged("SourcePath");
            }
        }
        /// <summary>
        /// 是否弹出
        /// </summary>
        private bool _isPopupShow;

        public bool IsPopupShow
        {
            get
            {
                return _isPopupShow;
            }
            set
            {
                if (_isPopupShow == value)
                {
                    return;
                }

                _isPopupShow = value;
                OnPropertyChanged("IsPopupShow");
            }
        }
        /// <summary>
        /// 资源名称
        /// </summary>
        private string _sourceName;

        public string SourceName
        {
            get
            {
                return _sourceName;
            }
            set
            {
                if (string.Equals(_sourceName, value, StringComparison.Ordinal))
                {
                    return;
                }

                _sourceName = value;
                OnPropertyChanged("SourceName");
            }
        }

        /// <summary>
        /// 资源索引
        /// </summary>
        private string _index = "";

        public string Index
        {
            get
            {
                return this._index;
            }
            set
            {
                // This is ordinal string equality, so only a real change goes on to recompute
                // IsShowBottom and raise a notification.
                if (this._index != value)
                {
                    this._index = value;
                    // IsShowBottom is true exactly when the new Index is not empty: setting "3"
                    // turns it on, and setting "" or null turns it off. The initial Index of ""
                    // agrees with IsShowBottom starting as false.
                    if (string.IsNullOrEmpty(this._index))
                    {
                        this.IsShowBottom = false;
                    }
                    else
                    {
                        this.IsShowBottom = true;
                    }
                    // Index is announced after IsShowBottom has already changed, so a handler
                    // reacting to Index sees both values in their new state.
                    this.OnPropertyChanged("Index");
                }
            }
        }

        /// <summary>
        /// 产品名称
        /// </summary>
        private string _productName = "";

        public string ProductName
        {
            get
            {
                return this._productName;
            }
            set
            {
                if (this._productName != value)
                {
                    this._productName = value;
                    this.OnPropertyChanged("ProductName");
                }
            }
        }

        /// <summary>
        /// 是否被选择
        /// </summary>
        private bool _isSelected = false;

        public bool IsSelected
        {
            get
            {
                return this._isSelected;
            }
            set
            {
                if (this._isSelected != value)
                {
                    this._isSelected = value;
                    this.OnPropertyChanged("IsSelected");
                }
            }
        }
        /// <summary>
        /// 是否显示背景框
        /// </summary>
        private bool _isShowBottom = false;

        public bool IsShowBottom
        {
            get
            {
                return this._isShowBottom;
            }
            set
            {
                if (this._isShowBottom != value)
                {
                    this._isShowBottom = value;
                    this.OnPropertyChanged("IsShowBottom");
                }
            }
        }

        /// <summary>
        /// 是否智能缩放
        /// </summary>
        private bool _intelliScale = false;
        
        /// <summary>
        /// IntelliScale only stores the flag; nothing in this class reacts to it.
        /// </summary>
        public bool IntelliScale
        {
            get { return _intelliScale; }
            set
            {
                if (_intelliScale != value)
                {
                    _intelliScale = value;
                    OnPropertyChanged("IntelliScale");
                }
            }
        }

        /// <summary>
        /// 下载进度
        /// </summary>
        private double _progressPercentage;
        public double ProgressPercentage
        {
            get { return _progressPercentage; }
            set
            {
                // Doubles are compared with plain !=, and NaN never equals itself, so assigning
                // NaN again still stores it and raises notifications each time.
                if(_progressPercentage != value)
                {
                    _progressPercentage = value;
                    OnPropertyChanged("ProgressPercentage");
                    // A second notification is raised under the name IsDownloading, so anything
                    // bound to that name reads it again whenever the progress value changes.
                    OnPropertyChanged("IsDownloading");
                }
            }
        }
    }
}
