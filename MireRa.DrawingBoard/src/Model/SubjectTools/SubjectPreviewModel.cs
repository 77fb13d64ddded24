/*
 * Observable data for previewing one subject resource: provider, tool type, format, update time,
 * size, description, preview image paths, save and preview paths, HTML preview, file name and run
 * time. All the text properties, including size and the times, are strings compared ordinally, so
 * a change fires only for a differing character sequence. The image path list is created on first
 * read and compared by reference when it is assigned.
 */
namespace MireRa.DrawingBoard.Model.SubjectTools {
    using System;
    using System.Collections.Generic;

    public class SubjectPreviewModel : ObservableObject {
        /// <summary>
        /// All the string fields start null, unlike ChineseToolsModel, whose text fields start
        /// empty, so any view bound here must cope with null.
        /// </summary>
        private string _provider;
        private string _toolsType;
        private string _fileFormat;
        private string _updateTime;
        /// <summary>
        /// The size is kept as a string, so no arithmetic or unit conversion happens here.
        /// </summary>
        private string _fileSize;
        private string _fileDiscrip;
        private List<string> _listFileImage;
        private string _filesavepath;
        private string _previewFilePath;
        private string _docPreviewHtml;
        private string _fileName;
        private string _runTime;

        /// <summary>
        ///     提供者
        /// </summary>
        public string Provider {
            get { return this._provider; }
            set {
                if (string.Equals(this._provider, value, StringComparison.Ordinal)) {
                    return;
                }
                this._provider = value;
                this.OnPropertyChanged("Provider");
            }
        }

        /// <summary>
        ///     工具的类型
        /// </summary>
        public string ToolsType {
            get { return this._toolsType; }
            set {
                if (string.Equals(this._toolsType, value, StringComparison.Ordinal)) {
                    return;
                }
                this._toolsType = value;
                this.OnPropertyChanged("ToolsType");
            }
        }

        /// <summary>
        ///     文件格式
        /// </summary>
        public string FileFormat {
            get { return this._fileFormat; }
            set {
                if (string.Equals(this._fileFormat, value, StringComparison.Ordinal)) {
                    return;
                }
                this._fileFormat = value;
                this.OnPropertyChanged("FileFormat");
            }
        }

        /// <summary>
        ///     上传时间
        /// </summary>
        public string UpdateTime {
            get { return this._updateTime; }
            set {
                if (string.Equals(this._updateTime, value, StringComparison.Ordinal)) {
                    return;
                }
                this._updateTime = value;
                this.OnPropertyChanged("UpdateTime");
            }
        }

        /// <summary>
        ///     文件大小
        /// </summary>
        public string FileSize {
            get { return this._fileSize; }
            set {
                if (string.Equals(this._fileSize, value, StringComparison.Ordinal)) {
                    return;
                }
                this._fileSize = value;
                this.OnPropertyChanged("FileSize");
            }
        }

        /// <summary>
        ///     简介
        /// </summary>
        public string FileDiscrip {
            get { return this._fileDiscrip; }
            set {
                if (string.Equals(this._fileDiscrip, value, StringComparison.Ordinal)) {
                    return;
                }
                this._fileDiscrip = value;
                this.OnPropertyChanged("FileDiscrip");
            }
        }

        /// <summary>
        ///     文件预览路径数组
        /// </summary>
        public List<string> ListFileImage {
            // Created on first read without a notification, so ListFileImage never returns null.
            get {
                if (this._listFileImage == null) {
                    this._listFileImage = new List<string>();
                }
                return this._listFileImage;
            }
            set {
                // This reads through the getter, so a null field is first replaced by an empty
                // list. List equality is by reference, so assigning the same list after changing
                // its items raises nothing, while a different list with identical items still
                // raises ListFileImage.
                if (this.ListFileImage.Equals(value)) {
                    return;
                }
                // Assigning null stores null and notifies; the next read then builds a new empty
                // list.
                this._listFileImage = value;
                this.OnPropertyChanged("ListFileImage");
            }
        }

        /// <summary>
        ///     文件下载路径
        /// </summary>
        public string FileSavePath {
            get { return this._filesavepath; }
            set {
                if (string.Equals(this._filesavepath, value, StringComparison.Ordinal)) {
                    return;
                }
                this._filesavepath = value;
                this.OnPropertyChanged("FileSavePath");
            }
        }

        /// <summary>
        ///     预览文件的路径
        /// </summary>
        public string PreviewFilePath {
            get { return this._previewFilePath; }
            set {
                if (string.Equals(this._previewFilePath, value, StringComparison.Ordinal)) {
                    return;
                }
                this._previewFilePath = value;
                this.OnPropertyChanged("PreviewFilePath");
            }
        }

        public string DocPreviewHtml {
            get { return this._docPreviewHtml; }
            set {
                // The whole HTML text is compared as one ordinal string, so any single character
                // difference notifies.
                if (string.Equals(this._docPreviewHtml, value, StringComparison.Ordinal)) {
                    return;
                }
                this._docPreviewHtml = value;
                this.OnPropertyChanged("DocPreviewHtml");
            }
        }

        public string FileName {
            get { return this._fileName; }
            set {
                if (string.Equals(this._fileName, value, StringComparison.Ordinal)) {
                    return;
                }
                this._fileName = value;
                this.OnPropertyChanged("FileName");
            }
        }

        public string RunTime {
            get { return this._runTime; }
            set {
                // The run time is kept as a string, like the update time; it is not parsed here.
                if (string.Equals(this._runTime, value, StringComparison.Ordinal)) {
                    return;
                }
                this._runTime = value;
                this.OnPropertyChanged("RunTime");
            }
        }
    }
}
