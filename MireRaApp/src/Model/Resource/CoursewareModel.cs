using System.Windows;
using MireRa.CommonUtils;
using MireRa.Transports;
using Newtonsoft.Json;

namespace MireRa.Model
{
    /// <summary>
    /// One of the teacher's coursewares: what the server (or the offline cache) lists, and its
    /// local state (downloaded, up to date, downloading).
    /// </summary>
    public class CoursewareModel : NotifyBase
    {
        private string fileName;
        private bool resIsExist;
        private bool resIsNew = true;
        private bool isDownloading;
        private bool selected;

        public string Id { get; set; }

        /// <summary>
        /// File id the courseware is downloaded by.
        /// </summary>
        public string ResId { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// File type, e.g. "edux" or ".pptx".
        /// </summary>
        public string Extension { get; set; }

        public string MD5 { get; set; }

        public string ChapterId { get; set; }

        public string TextbookId { get; set; }

        public string UserId { get; set; }

        public string PlatFormCode { get; set; }

        /// <summary>
        /// Name of the file: as listed, or the title with the extension.
        /// </summary>
        public string FileName
        {
            get
            {
                if (!string.IsNullOrEmpty(fileName))
                {
                    return fileName;
                }
                string extension = (Extension ?? string.Empty).TrimStart('.');
                return extension.Length == 0 ? Title : Title + "." + extension;
            }
            set { fileName = value; }
        }

        /// <summary>
        /// A copy is saved locally.
        /// </summary>
        [JsonIgnore]
        public bool ResIsExist
        {
            get { return resIsExist; }
            set
            {
                if (resIsExist == value)
                {
                    return;
                }
                resIsExist = value;
                RaisePropertyChanged("ResIsExist");
            }
        }

        /// <summary>
        /// The local copy (if any) matches the listed one.
        /// </summary>
        [JsonIgnore]
        public bool ResIsNew
        {
            get { return resIsNew; }
            set
            {
                if (resIsNew == value)
                {
                    return;
                }
                resIsNew = value;
                RaisePropertyChanged("ResIsNew");
            }
        }

        [JsonIgnore]
        public bool IsDownloading
        {
            get { return isDownloading; }
            set
            {
                if (isDownloading == value)
                {
                    return;
                }
                isDownloading = value;
                RaisePropertyChanged("IsDownloading");
            }
        }

        /// <summary>
        /// Picked in the pad's courseware list.
        /// </summary>
        [JsonIgnore]
        public bool Selected
        {
            get { return selected; }
            set
            {
                if (selected == value)
                {
                    return;
                }
                selected = value;
                RaisePropertyChanged("Selected");
            }
        }

        /// <summary>
        /// The running download.
        /// </summary>
        [JsonIgnore]
        public INetTask NetTask { get; set; }

        /// <summary>
        /// Where on the board the courseware was dropped.
        /// </summary>
        [JsonIgnore]
        public Point DropPoint { get; set; }
    }
}
