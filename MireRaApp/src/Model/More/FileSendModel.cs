/*
 * Holds the state of one file being sent for a data-bound view, plus an observable list of such
 * items. Each FileSendModel setter raises change notifications, and several setters cascade into
 * others: IsFailed resets Percent, SendSpeed, IsStart, ShowDelete and IsShowSpeed; IsFinished
 * toggles ShowDelete and IsShowSpeed; Percent can switch IsShowSpeed on; and stopping IsStart sets
 * SendSpeed. FileSize drives the derived FileSizeEx and Suffix pair, which together show a
 * human-readable size. Id is assigned only through InvalidateID. The collection uses Id to mark an
 * item finished and can report whether every item is done.
 */
using MireRa.CommonUtils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace MireRa.Model.More
{
    public sealed class FileSendModel : INotifyPropertyChanged
    {

        /// <summary>
        /// Binary size thresholds in bytes. iGb is 1,073,741,824, which still fits in an int, and
        /// the comparisons below promote these to double against _fileSize.
        /// </summary>
        private const int iKb = 1024;
        private const int iMb = 1024 * 1024;
        private const int iGb = 1024 * 1024 * 1024;
        private string id;

        /// <summary>
        /// IM 发送文件Id
        /// </summary>
        public string Id
        {
            get { return id; }
            // Only InvalidateID assigns this, so Id stays null until that method is called.
            private set
            {
                if (String.Equals(id, value, StringComparison.Ordinal)) return;
                id = value;
                OnPropertyChanged("Id");
            }
        }


        private string _fileName = "";

        public string FileName
        {
            get { return _fileName; }
            set
            {
                if (value != _fileName)
                {
                    _fileName = value;
                    OnPropertyChanged("FileName");
                }
            }
        }
        private string _filePath = "";

        public string FilePath
        {
            get { return _filePath; }
            set
            {
                if (value != _filePath)
                {
                    _filePath = value;
                    OnPropertyChanged("FilePath");
                }
            }
        }
        private double _fileSize = 0;

        /// <summary>
        /// 文件大小(以字节为单位)
        /// </summary>
        public double FileSize
        {
            get { return _fileSize; }
            set
            {
                if (value != _fileSize)
                {
                    _fileSize = value;
                    // FileSizeEx and Suffix have no backing fields and are computed from
                    // _fileSize, so their notifications are raised here so that bindings re-read
                    // them.
                    this.OnPropertyChanged("FileSizeEx");
                    this.OnPropertyChanged("Suffix");
                    OnPropertyChanged("FileSize");
                }
            }
        }

        public double FileSizeEx
        {
            get
            {
                double result;
                // Scales to the largest unit not exceeding the size and rounds to two decimals.
                // For example, 1,536 bytes gives 1.5 with Suffix " KB", 5,242,880 gives 5 with "
                // MB", and anything below 1,024, including zero, stays in bytes.
                if (_fileSize < iKb)
                {
                    result = _fileSize;
                }
                else if (_fileSize >= iKb && _fileSize < iMb)
                {
                    result = _fileSize / iKb;
                }
                else if (_fileSize >= iMb && _fileSize < iGb)
                {
                    result = _fileSize / iMb;
                }
                else
                {
                    // Every size of 1 GB and above stays in GB, so 2,199,023,255,552 bytes shows
                    // as 2048.
                    result = _fileSize / iGb;
                }
                return Math.Round(result, 2);
            }
        }

        public string Suffix
        {
            get
            {
                var result = "";
                // Must keep the same thresholds as FileSizeEx so that the number and its unit
                // agree.
                if (_fileSize < iKb)
                {
                    result = " B";
                }
                else if (_fileSize >= iKb && _fileSize < iMb)
                {
                    result = " KB";
                }
                else if (_fileSize >= iMb && _fileSize < iGb)
                {
                    result = " MB";
                }
                else
                {
                    result = " GB";
                }
                return result;
            }
        }


        private string _fileType = "";

        public string FileType
        {
            get { return _fileType; }
            set
            {
                if (value != _fileType)
                {
                    _fileType = value;
                    OnPropertyChanged("FileType");
                }
            }
        }

        private string _modifyTime="";

        public string ModifyTime
        {
            get { return _modifyTime; }
            set
            {
                if (value != _modifyTime)
                {
                    _modifyTime = value;
                    OnPropertyChanged("ModifyTime");
                }
            }
        }



        private double _percent = 0;

        public double Percent
        {
            get { return _percent; }
            set
            {
                if (value != _percent)
                {
                   
                    // While failed, any incoming value is stored as 0. The assignment happens
                    // inside the condition, so IsShowSpeed is turned on only when the stored value
                    // is positive and the file is not finished. The notification below still fires
                    // whenever the incoming value differed from the old one, even if 0 was stored.
                    if ((_percent = _isFailed ? 0 : value) > 0)
                    {
                        if (!_isFinished && !_isShowSpeed)
                        {
                            // Once on, IsShowSpeed is turned off again only by IsFinished or
                            // IsFailed.
                            IsShowSpeed = true;
                        }
                    }
                    OnPropertyChanged("Percent");
                }
            }
        }

        private DateTime _percentUpdateTime;


        public DateTime PercentUpdateTime
        {
            get { return _percentUpdateTime; }
            set
            {
                if (EqualityComparer<DateTime>.Default.Equals(_percentUpdateTime, value)) return;
                _percentUpdateTime = value;
                this.OnPropertyChanged("PercentUpdateTime");
            }
        }

        private bool _isFinished = false;

        public bool IsFinished
        {
            get { return _isFinished; }
            set
            {
                if (value != _isFinished)
                {
                    // The assignment happens inside the condition. Finishing shows the delete
                    // button and hides the speed, while clearing IsFinished shows the speed again.
                    // These dependent notifications fire before the one for IsFinished.
                    if (_isFinished = value) {

                        ShowDelete = true;
                        IsShowSpeed = false;

                    } else
                    {
                        IsShowSpeed = true;
                    }
                    OnPropertyChanged("IsFinished");
                }
            }
        }

        private double _sendspeed = 0;
        public double SendSpeed
        {
            get { return _sendspeed; }
            set
            {
                if (_sendspeed != value)
                {
                    _sendspeed = value;
                    OnPropertyChanged("SendSpeed");
                }
            }
        }

        private bool _isStart = false;
        /// <summary>
        /// 是否为发送状态
        /// </summary>
        public bool IsStart
        {
            get { return _isStart; }
            set
            {
                if (value != _isStart)
                {
                    // Setting this to false stores -1 in SendSpeed; setting it to true leaves
                    // SendSpeed as it was.
                    if (!(_isStart = value))
                    {
                        SendSpeed = -1;
                    }
                    OnPropertyChanged("IsStart");
                }
            }
        }


        private bool _isShowSpeed = false;
        /// <summary>
        /// 是否显示上传速度
        /// </summary>
        public bool IsShowSpeed
        {
            get { return _isShowSpeed; }
            // Private setter: only Percent, IsFinished and IsFailed change this value.
            private set
            {
                if (value != _isShowSpeed)
                {
                    _isShowSpeed = value;
                    OnPropertyChanged("IsShowSpeed");
                }
            }
        }

        /// <summary>
        /// Starts true, so the delete button shows before any state change.
        /// </summary>
        private bool showDelete = true;
        /// <summary>
        /// 是否显示删除按钮
        /// </summary>
        public bool ShowDelete
        {
            get { return showDelete; }
            set
            {
                if (value != showDelete)
                {
                    showDelete = value;
                    OnPropertyChanged("ShowDelete");
                }
            }
        }


        private bool _isFailed = false;
        public bool IsFailed
        {
            get { return _isFailed; }
            set
            {
                if (value != _isFailed)
                {

                    // _isFailed is assigned before Percent is set, so the Percent setter already
                    // sees the failed state and stores 0. Clearing IsFailed restores none of the
                    // values reset here.
                    if (_isFailed = value)
                    {
                        this.Percent = 0;
                        this.SendSpeed = -1;
                        // Turning IsStart off would also set SendSpeed to -1, which the line above
                        // already did, so no second SendSpeed notification follows.
                        IsStart = false;
                        ShowDelete = true;
                        IsShowSpeed = false;
                    }

                    OnPropertyChanged("IsFailed");
                }
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local means a concurrent unsubscribe cannot null it
            // between the check and the call.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        internal void InvalidateID()
        {
            // A new GUID is issued only for items that are neither finished nor being sent. Items
            // in progress or done keep the Id that SetFileFinished matches on.
            if (!IsFinished && !_isStart)
            {
                Id = Guid.NewGuid().ToString();
            }
        }
    }


    public sealed class FileSendCollectionModel : ObservableCollection<FileSendModel>
    {

        public FileSendCollectionModel() : base() { }

        public FileSendCollectionModel(IEnumerable<FileSendModel> collection) : base(collection) { }


        /// <summary>
        /// Computed on each read and raises no change notification. An empty collection counts as
        /// all finished.
        /// </summary>
        public bool IsAllFileFinished
        {
            get
            {
                foreach (var item in this)
                {
                    if (item.IsFinished == false) return false;
                }
                return true;
            }
        }


        public void SetFileFinished(string id)
        {
            // Takes the first item whose Id equals the given one by ordinal string equality. If
            // nothing matches, nothing happens, and with duplicate Ids only the first item is
            // marked.
            var model = this.FirstOrDefault(f => f.Id.Equals(id));
            if (model != null)
            {
                model.IsFinished = true;
            }

        }

    }
}
