/*
 * Holds the fields shown in a resource preview: provider, tool type, file format, update time,
 * size, description and a list of image strings. Each string setter compares ordinally and calls
 * OnPropertyChanged only on a real change. Every value, including time and size, is stored as
 * text, so any formatting happens before assignment.
 */
using System;
using System.Collections.Generic;

namespace MireRa.DrawingBoard.Model.CallResource
{
    public class ResourcePreviewModel : ObservableObject
    {
        private string _provider;

        public string Provider
        {
            get
            {
                return _provider;
            }
            set
            {
                // Ordinal comparison: values differing only in case count as changes, and null to
                // null is no change.
                if (string.Equals(_provider, value, StringComparison.Ordinal)) return;
                _provider = value;
                OnPropertyChanged("Provider");
            }
        }

        private string _toolsType;

        public string ToolsType
        {
            get
            {
                return _toolsType;
            }
            set
            {
                if (string.Equals(_toolsType, value, StringComparison.Ordinal)) return;
                _toolsType = value;
                OnPropertyChanged("ToolsType");
            }
        }

        private string _fileFormat;

        public string FileFormat
        {
            get
            {
                return _fileFormat;
            }
            set
            {
                if (string.Equals(_fileFormat, value, StringComparison.Ordinal)) return;
                _fileFormat = value;
                OnPropertyChanged("FileFormat");
            }
        }

        private string _updateTime;

        public string UpdateTime
        {
            get
            {
                return _updateTime;
            }
            set
            {
                if (string.Equals(_updateTime, value, StringComparison.Ordinal)) return;
                _updateTime = value;
                OnPropertyChanged("UpdateTime");
            }
        }

        private string _fileSize;

        public string FileSize
        {
            get
            {
                return _fileSize;
            }
            set
            {
                if (string.Equals(_fileSize, value, StringComparison.Ordinal)) return;
                _fileSize = value;
                OnPropertyChanged("FileSize");
            }
        }

        private string _fileDiscrip;

        public string FileDiscrip
        {
            get
            {
                return _fileDiscrip;
            }
            set
            {
                if (string.Equals(_fileDiscrip, value, StringComparison.Ordinal)) return;
                _fileDiscrip = value;
                OnPropertyChanged("FileDiscrip");
            }
        }

        private List<string> _listFileImage;

        public List<string> ListFileImage
        {
            get
            {
                // Created lazily, so the getter never returns null; the first read allocates an
                // empty list without a notification.
                if (_listFileImage == null)
                {
                    _listFileImage = new List<string>();
                }

                return _listFileImage;
            }
            set
            {
                // Compares through the getter, which first replaces a null field with an empty
                // list; equality is by reference, so assigning a different list with the same
                // items still notifies, and assigning null stores null until the next read.
                if (object.Equals(ListFileImage, value)) return;
                _listFileImage = value;
                OnPropertyChanged("ListFileImage");
            }
        }
    }
}
