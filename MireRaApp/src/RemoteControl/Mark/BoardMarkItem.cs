/*
 * Bindable model of one board mark entry. Each setter compares the new value with its backing
 * field and raises a change notification through NotifyBase only when the value differs, so
 * assigning the same value again does not trigger bindings. Index, id, MD5, image size and
 * dimensions are serialized to JSON. The local image path, file position, open file stream and
 * image source are marked JsonIgnore and exist only at runtime.
 */
using System;
using System.Windows.Media;
using Newtonsoft.Json;
using MireRa.CommonUtils;
using MireRa.RemoteControl.RemoteFile;
using MireRa.CommonUtils.Logger;
using System.IO;

namespace MireRa.RemoteControl.Mark
{
    /// <summary>
    /// 黑板标注数据
    /// </summary>
    public class BoardMarkItem : NotifyBase
    {
        #region property
        int index = 0;
        string boardId = "";
        string boardMD5 = "";

        /// <summary>
        /// The empty-string initializers also run when Newtonsoft creates an item, so a
        /// deserialized item starts with an empty image path, because that property is ignored in
        /// JSON.
        /// </summary>
        string boardImgPath = "";
        int boardImageSize = 0;
        int boardWidth = 0;
        int boardHeight = 0;



        /// <summary>
        /// Backing fields for the JsonIgnore properties below; their values never travel through
        /// serialization.
        /// </summary>
        int filePos = 0;
        FileStream fStream;
        ImageSource bitmapImageSource;


        [JsonProperty("index")]
        public int Index
        {
            // Returning early on an unchanged value keeps RaisePropertyChanged from firing for
            // no-op assignments.
            set
            {
                if (index == value)
                {
                    return;
                }
                index = value;
                this.RaisePropertyChanged("Index");
            }
            get { return index; }
        }

        [JsonProperty("boardId")]
        public string BoardId
        {
            set
            {
                // string.Equals on two strings compares ordinally and treats two nulls as equal.
                // Assigning null over the initial empty string therefore still counts as a change
                // and notifies.
                if (!string.Equals(boardId, value))
                {
                    boardId = value;
                    this.RaisePropertyChanged("BoardId");
                }
            }
            get { return boardId; }
        }
        [JsonProperty("boardMD5")]
        public string BoardMD5
        {
            set
            {
                if (!string.Equals(boardMD5, value))
                {
                    boardMD5 = value;
                    this.RaisePropertyChanged("BoardMD5");
                }
            }
            get { return boardMD5; }
        }

        /// <summary>
        /// Because this property is excluded from JSON, the path has to be set locally after
        /// deserialization.
        /// </summary>
        [JsonIgnore]
        public string BoardImgPath
        {
            set
            {
                if (!string.Equals(boardImgPath, value))
                {
                    boardImgPath = value;
                    this.RaisePropertyChanged("BoardImgPath");
                }
            }
            get { return boardImgPath; }
        }
        [JsonProperty("boardImageSize")]
        public int BoardImageSize
        {
            set
            {
                if (boardImageSize == value)
                {
                    return;
                }
                boardImageSize = value;
                this.RaisePropertyChanged("BoardImageSize");
            }
            get { return boardImageSize; }
        }
        [JsonProperty("boardWidth")]
        public int BoardWidth
        {
            set
            {
                if (boardWidth == value)
                {
                    return;
                }
                boardWidth = value;
                this.RaisePropertyChanged("BoardWidth");
            }
            get { return boardWidth; }
        }
        [JsonProperty("boardHeight")]
        public int BoardHeight
        {
            set
            {
                if (boardHeight == value)
                {
                    return;
                }
                boardHeight = value;
                this.RaisePropertyChanged("BoardHeight");
            }
            get { return boardHeight; }
        }



        [JsonIgnore]
        public int FilePos
        {
            set
            {
                if (filePos == value)
                {
                    return;
                }
                filePos = value;
                this.RaisePropertyChanged("FilePos");
            }
            get { return filePos; }
        }

        /// <summary>
        /// For a FileStream, object.Equals compares references. Only a different instance, or null
        /// over an existing stream, raises a notification. The setter neither closes nor disposes
        /// the stream it replaces, so whoever assigns a new stream must release the old one first.
        /// </summary>
        [JsonIgnore]
        public FileStream FStream
        {
            get { return this.fStream; }
            set
            {
                if (object.Equals(this.fStream, value))
                {
                    return;
                }
                this.fStream = value;
                this.RaisePropertyChanged("FStream");
            }
        }
        /// <summary>
        /// Also compared by reference, so reassigning the same ImageSource instance leaves bound
        /// views untouched.
        /// </summary>
        [JsonIgnore]
        public ImageSource BitmapImageSource
        {
            set
            {
                if (object.Equals(bitmapImageSource, value))
                {
                    return;
                }
                bitmapImageSource = value;
                this.RaisePropertyChanged("BitmapImageSource");
            }
            get { return bitmapImageSource; }
        }
        #endregion


    }
}
