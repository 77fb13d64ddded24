/*
 * Describes one resource entry exchanged as JSON, with change notification for data binding.
 * Serialization is opt-in, so only members marked JsonProperty are read or written. Several JSON
 * keys differ from the property names: classificationId maps to ClassfiitonId, userName to
 * CreatorName, fileName to Title and isCollect to IsCollected. Every setter returns early when the
 * new value equals the stored one; otherwise it stores the value and raises a notification through
 * the inherited OnPropertyChanged, using the property name rather than the JSON key.
 */
using MireRa.CommonUtils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace MireRa.Model.Net
{
    /// <summary>
    /// With OptIn, Json.NET ignores the backing fields and any member that lacks JsonProperty.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ExcellentResModel : ObservableObject
    {
        private string productCode;

        /// <summary>
        /// 资源code
        /// </summary>
        [JsonProperty("productCode")]
        public string ProductCode
        {
            get { return productCode; }
            set
            {
                // Ordinal comparison is case-sensitive and culture-independent, and two nulls
                // count as equal, so assigning null to a fresh instance raises nothing; every
                // string property below follows the same pattern.
                if (String.Equals(productCode, value, StringComparison.Ordinal)) return;
                productCode = value;
                OnPropertyChanged("ProductCode");
            }
        }
        /// <summary>
        /// Bound to the JSON key classificationId, while the notification uses the property's own
        /// spelling ClassfiitonId, which bindings must match.
        /// </summary>
        private string classfiitonId;

        /// <summary>
        /// 所属分类Id
        /// </summary>
        [JsonProperty("classificationId")]
        public string ClassfiitonId
        {
            get { return classfiitonId; }
            set
            {
                if (String.Equals(classfiitonId, value, StringComparison.Ordinal)) return;
                classfiitonId = value;
                OnPropertyChanged("ClassfiitonId");
            }
        }
        private string classificationName;

        /// <summary>
        /// 所属分类Name
        /// </summary>
        [JsonProperty("classificationName")]
        public string ClassificationName
        {
            get { return classificationName; }
            set
            {
                if (String.Equals(classificationName, value, StringComparison.Ordinal)) return;
                classificationName = value;
                OnPropertyChanged("ClassificationName");
            }
        }
        private string productName;


        /// <summary>
        /// 资源名(文件夹名或图集名，图集开发时可为空)
        /// </summary>
        [JsonProperty("productName")]
        public string ProductName
        {
            get { return productName; }
            set
            {
                if (String.Equals(productName, value, StringComparison.Ordinal)) return;
                productName = value;
                OnPropertyChanged("ProductName");
            }
        }
        /// <summary>
        /// Holds the JSON userName but is exposed and notified as CreatorName.
        /// </summary>
        private string userName;

        /// <summary>
        /// 创建者姓名
        /// </summary>
        [JsonProperty("userName")]
        public string CreatorName
        {
            get { return userName; }
            set
            {
                if (String.Equals(userName, value, StringComparison.Ordinal)) return;
                userName = value;
                OnPropertyChanged("CreatorName");
            }
        }
        private string desc;


        /// <summary>
        /// 描述
        /// </summary>
        [JsonProperty("desc")]
        public string Desc
        {
            get { return desc; }
            set
            {
                if (String.Equals(desc, value, StringComparison.Ordinal)) return;
                desc = value;
                OnPropertyChanged("Desc");
            }
        }
        private double score;


        /// <summary>
        /// 评分
        /// </summary>
        [JsonProperty("score")]
        public double Score
        {
            get { return score; }
            set
            {
                // Exact double comparison: NaN never equals itself, so assigning NaN raises a
                // notification every time.
                if (score == value) return;
                score = value;
                OnPropertyChanged("Score");
            }
        }
        /// <summary>
        /// Read from and written to the JSON key fileName, not title.
        /// </summary>
        private string title;

        /// <summary>
        /// 标题(视为文件名，图集只需要填写文件夹名)
        /// </summary>
        [JsonProperty("fileName")]
        public string Title
        {
            get { return title; }
            set
            {
                if (String.Equals(title, value, StringComparison.Ordinal)) return;
                title = value;
                OnPropertyChanged("Title");
            }
        }
        private string[] resIdList;


        /// <summary>
        /// 资源Id集合 数组 只有一个资源时数组长度为1 
        /// </summary>
        [JsonProperty("resIdList")]
        public string[] ResIdList
        {
            get { return resIdList; }
            set
            {
                // Object.Equals on arrays compares references. A new array with the same ids still
                // replaces the old one and notifies, while changing elements of the current array
                // notifies nothing.
                if (Object.Equals(resIdList, value)) return;
                resIdList = value;
                OnPropertyChanged("ResIdList");
            }
        }
        /// <summary>
        /// A long, so values above int.MaxValue (2,147,483,647) are kept without overflow.
        /// </summary>
        private long fileLength;


        /// <summary>
        /// 文件长度
        /// </summary>
        [JsonProperty("fileLength")]
        public long FileLength
        {
            get { return fileLength; }
            set
            {
                if (fileLength == value) return;
                fileLength = value;
                OnPropertyChanged("FileLength");
            }
        }
        /// <summary>
        /// Typed as a string, unlike the int CollectedCount and ViewCount, so comparisons of this
        /// value are textual: "9" sorts after "10".
        /// </summary>
        private string downCount;

        /// <summary>
        /// 被下载次数
        /// </summary>
        [JsonProperty("downCount")]
        public string DownCount
        {
            get { return downCount; }
            set
            {
                if (String.Equals(downCount, value, StringComparison.Ordinal)) return;
                downCount = value;
                OnPropertyChanged("DownCount");
            }
        }

        /// <summary>
        /// If the collectedCount key is absent, the field keeps its default 0 and no notification
        /// is raised.
        /// </summary>
        private int _CollectedCount;

        /// <summary>
        /// 收藏次数
        /// </summary>
        [JsonProperty("collectedCount")]
        public int CollectedCount
        {
            get { return _CollectedCount; }
            set
            {
                if (_CollectedCount == value)
                {
                    return;
                }

                _CollectedCount = value;
                this.OnPropertyChanged("CollectedCount");
            }
        }

        private string commentCount;


        /// <summary>
        /// 被评论数
        /// </summary>
        [JsonProperty("commentCount")]
        public string CommentCount
        {
            get { return commentCount; }
            set
            {
                if (String.Equals(commentCount, value, StringComparison.Ordinal)) return;
                commentCount = value;
                OnPropertyChanged("CommentCount");
            }
        }

        private int _ViewCount;
        /// <summary>
        /// 浏览量
        /// </summary>
        [JsonProperty("viewCount")]
        public int ViewCount
        {
            get { return _ViewCount; }
            set
            {
                if (_ViewCount == value)
                {
                    return;
                }

                _ViewCount = value;
                this.OnPropertyChanged("ViewCount");
            }
        }

        /// <summary>
        /// Json.NET parses this into a DateTime. The default comparer compares ticks only and
        /// ignores DateTimeKind, so the same instant tagged with a different Kind counts as
        /// unchanged.
        /// </summary>
        private DateTime createTime;

        /// <summary>
        /// 创建时间
        /// </summary>
        [JsonProperty("createTime")]
        public DateTime CreateTime
        {
            get { return createTime; }
            set
            {
                if (EqualityComparer<DateTime>.Default.Equals(createTime, value)) return;
                createTime = value;
                OnPropertyChanged("CreateTime");
            }
        }

        /// <summary>
        /// Kept as text, unlike CreateTime, so no date parsing or time zone handling applies to
        /// this value.
        /// </summary>
        private string modifyTime;

        /// <summary>
        /// 修改时间
        /// </summary>
        [JsonProperty("modifyTime")]
        public string ModifyTime
        {
            get { return modifyTime; }
            set
            {
                if (String.Equals(modifyTime, value, StringComparison.Ordinal)) return;
                modifyTime = value;
                OnPropertyChanged("ModifyTime");
            }
        }

        private string chapterId;

        /// <summary>
        /// 章节主键
        /// </summary>
        [JsonProperty("chapterId")]
        public string ChapterId
        {
            get { return chapterId; }
            set
            {
                if (String.Equals(chapterId, value, StringComparison.Ordinal)) return;
                chapterId = value;
                OnPropertyChanged("ChapterId");
            }
        }

        private string chapterName;

        /// <summary>
        /// 章节名称
        /// </summary>
        [JsonProperty("chapterName")]
        public string ChapterName
        {
            get { return chapterName; }
            set
            {
                if (String.Equals(chapterName, value, StringComparison.Ordinal)) return;
                chapterName = value;
                OnPropertyChanged("ChapterName");
            }
        }

        private string fileExt;

        /// <summary>
        /// 文件格式
        /// </summary>
        [JsonProperty("fileExt")]
        public string FileExt
        {
            get { return fileExt; }
            set
            {
                if (String.Equals(fileExt, value, StringComparison.Ordinal)) return;
                fileExt = value;
                OnPropertyChanged("FileExt");
            }
        }

        private string fid;
        /// <summary>
        /// 主键
        /// </summary>
        [JsonProperty("fid")]
        public string Fid
        {
            get { return fid; }
            set
            {
                if (String.Equals(fid, value, StringComparison.Ordinal)) return;
                fid = value;
                OnPropertyChanged("Fid");
            }
        }

        /// <summary>
        /// Nullable, so a missing or null isCollect stays distinct from 0. Nullable.Equals treats
        /// two nulls as equal and null as different from any number.
        /// </summary>
        private int? isCollected;

        /// <summary>
        /// 收藏情况
        /// </summary>
        [JsonProperty("isCollect")]
        public int? IsCollected
        {
            get
            {
                return isCollected;
            }
            set
            {
                if (Nullable.Equals<int>(isCollected, value))
                {
                    return;
                }
                isCollected = value;
                OnPropertyChanged("IsCollected");
            }
        }



      
    }




}
