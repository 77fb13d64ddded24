/*
 * Holds one thumbnail entry: an image path, a tag and a group name, presumably listed through the
 * BackgroundModel collection. Each setter returns early on an equal value, then stores it and
 * reports the change twice, first through OnPropertyChanged and then through Notify, by literal
 * property name.
 */
using System;
using MireRa.CommonUtils;

namespace MireRa.Model.Tools
{
    /// <summary>
    /// 缩略图模型
    /// </summary>
    public class ThumbModel : ObservableObject
    {
        #region 字段

        private string _filePath;
        private string _tag;
        private string _groupName;
        #endregion 字段

        #region 属性

        /// <summary>
        /// 图片路径
        /// </summary>
        public string FilePath
        {
            get { return _filePath; }

            set
            {
                // The == on strings compares contents ordinally, and null equals only null, so
                // replacing null with "" still raises a notification.
                if (value == _filePath) return;

                _filePath = value;
                OnPropertyChanged("FilePath");
                // Every property of this class reports through both OnPropertyChanged and Notify,
                // in that order.
                Notify("FilePath");
            }
        }

        /// <summary>
        /// 标签
        /// </summary>
        public string Tag
        {
            get { return _tag; }

            set
            {
                if (value == _tag) return;

                _tag = value;
                OnPropertyChanged("Tag");
                Notify("Tag");
            }
        }

        /// <summary>
        /// 分组名称
        /// </summary>
        public string GroupName
        {
            get { return _groupName; }

            set
            {
                if (value == _groupName) return;

                _groupName = value;
                OnPropertyChanged("GroupName");
                Notify("GroupName");
            }
        }

        #endregion 属性
    }
}
