/*
 * Holds one resource, share or favourite record as a change-notifying model, filled from JSON by
 * the names in its JsonProperty attributes. Nearly every setter follows one pattern: compare with
 * the stored value, return early when equal, otherwise store and raise PropertyChanged, so
 * rebinding the same data raises nothing. Three display properties are derived from JSON-bound
 * ones rather than stored. FileLength reads the nullable fileLength, ThumbnailUrl reads
 * thumbnailUrl, and ResModifyTime reads ModifyTime with CreateTime as a fallback. For this reason,
 * setters of the underlying values also raise notifications for the derived names.
 */
using MireRa.CommonUtils;
using Newtonsoft.Json;
using System;
using System.Net.NetworkInformation;

namespace MireRa.Model.Resource
{
    /// <summary>
    ///     资源 分享 收藏文件模型
    /// </summary>
    public class ResFile : NotifyBase
    {
        #region 资源基本信息 Json 反序列化

        /// <summary>
        ///     课程信息 验证时是必需的
        /// </summary>
        [JsonProperty("courseId")]
        public string CourseId
        {
            get { return courseId; }
            set
            {
                // The static string.Equals compares ordinally and accepts nulls, so null to null
                // counts as unchanged and null to "" counts as a change; every string setter here
                // follows the same rule.
                if (string.Equals(courseId, value)) return;
                courseId = value;
                RaisePropertyChanged(nameof(CourseId));
            }
        }

        private string courseId;

        /// <summary>
        ///     分享ID
        /// </summary>        
        [JsonProperty("shareId")]
        public string SharedId
        {
            get { return shareId; }
            set
            {
                if (string.Equals(shareId, value)) return;
                shareId = value;
                RaisePropertyChanged(nameof(SharedId));
            }
        }

        private string shareId;

        /// <summary>
        ///     资源ID
        /// </summary>        
        [JsonProperty("resId")]
        public string ResId
        {
            get { return resId; }
            set
            {
                if (string.Equals(resId, value)) return;
                resId = value;
                RaisePropertyChanged(nameof(ResId));
            }
        }

        private string resId;

        /// <summary>
        ///     标题
        /// </summary>        
        [JsonProperty("title")]
        public string Title
        {
            get { return title; }
            set
            {
                if (string.Equals(title, value)) return;
                title = value;
                RaisePropertyChanged(nameof(Title));
                // Title is also announced through a lambda selector on top of the nameof call
                // above, so both notification styles see the change.
                this.RaisePropertyChanged(r => r.Title);
            }
        }

        private string title;

        /// <summary>
        ///     简介
        /// </summary>        
        [JsonProperty("intro")]
        public string Intro
        {
            get { return intro; }
            set
            {
                if (string.Equals(intro, value)) return;
                intro = value;
                RaisePropertyChanged(nameof(Intro));
            }
        }

        private string intro;

        /// <summary>
        ///     资源Fid
        /// </summary>        
        [JsonProperty("fid")]
        public string Fid
        {
            get { return fid; }
            set
            {
                if (string.Equals(fid, value)) return;
                fid = value;
                RaisePropertyChanged(nameof(Fid));
            }
        }

        private string fid;

        /// <summary>
        ///     资源文件大小
        /// </summary>        
        [JsonProperty("fileSize")]
        public string FileSize
        {
            get { return fileSize; }
            set
            {
                if (string.Equals(fileSize, value)) return;
                fileSize = value;
                RaisePropertyChanged(nameof(FileSize));
            }
        }

        private string fileSize;

        /// <summary>
        ///     资源文件类型
        /// </summary>        
        [JsonProperty("fileExt")]
        public string FileExt
        {
            get { return fileExt; }
            set
            {
                if (string.Equals(fileExt, value)) return;
                fileExt = value;
                RaisePropertyChanged(nameof(FileExt));
            }
        }

        private string fileExt;

        /// <summary>
        ///     资源文件大小 Long类型
        /// </summary>        
        [JsonProperty("fileLength")]
        public long? fileLength
        {
            get { return filelength; }
            set
            {
                // Nullable.Equals treats two nulls as equal and a null against any number as
                // different, so clearing an already-null length raises nothing.
                if (Nullable.Equals(filelength, value)) return;
                filelength = value;
                // FileLength is computed from this value, so it is announced here; without this,
                // bindings to FileLength would not refresh after deserialization sets fileLength.
                RaisePropertyChanged(nameof(FileLength));
                RaisePropertyChanged(nameof(fileLength));
            }
        }

        private long? filelength;

        /// <summary>
        ///     资源文件大小
        /// </summary>
        public long FileLength
        {
            // A missing length reads as 0, so a null from JSON shows as a zero size rather than
            // failing to bind.
            get { return fileLength != null ? fileLength.Value : 0; }
            set
            {
                // The comparison uses the mapped value, not the backing field; assigning 0 while
                // fileLength is null returns here and leaves fileLength null.
                if (FileLength == value) return;
                // Writing through the fileLength property stores the value and raises both names
                // from that setter, so FileLength is announced again on the next line.
                fileLength = value;
                RaisePropertyChanged(nameof(FileLength));
            }
        }

        /// <summary>
        ///     是否已经收藏
        /// </summary>        
        public bool IsCollect
        {
            // This plain flag is not bound to JSON; the server's collect state arrives separately
            // through the nullable int isCollect further down.
            get { return _isCollect;}
            set
            {
                if (_isCollect == value) return;
                _isCollect = value;
                RaisePropertyChanged(nameof(IsCollect));
            }
        }

        /// <summary>
        /// 是否收藏
        /// </summary>
        public bool _isCollect;
        /// <summary>
        ///     修改时间
        /// </summary>        
        [JsonProperty("modifyTime")]
        public DateTime? ModifyTime
        {
            get { return modifyTime; }
            set
            {
                if (Nullable.Equals(modifyTime, value)) return;
                modifyTime = value;
                // ResModifyTime falls back to CreateTime only when this is null, so any change
                // here can change what it shows.
                RaisePropertyChanged(nameof(ResModifyTime));
                RaisePropertyChanged(nameof(ModifyTime));
            }
        }


        public DateTime? ResModifyTime
        {
            // Example: with ModifyTime null and CreateTime set, this returns CreateTime; once
            // ModifyTime is set, it wins.
            get { return ModifyTime ?? CreateTime; }
            set
            {
                // The check is against the combined value; assigning CreateTime's own value while
                // ModifyTime is null returns here, and ModifyTime stays null.
                if (Nullable.Equals(ResModifyTime, value)) return;
                // Only ModifyTime is ever written; CreateTime is never changed by this setter, and
                // the ModifyTime setter already raises ResModifyTime too.
                ModifyTime = value;
                RaisePropertyChanged(nameof(ResModifyTime));
            }
        }

        private DateTime? modifyTime;

        /// <summary>
        ///     创建时间
        /// </summary>        
        [JsonProperty("createTime")]
        public DateTime? CreateTime
        {
            get { return createTime; }
            set
            {
                if (Nullable.Equals(createTime, value)) return;
                createTime = value;
                // CreateTime feeds the fallback in ResModifyTime, so that name is announced
                // whenever the creation time changes.
                RaisePropertyChanged(nameof(ResModifyTime));
                RaisePropertyChanged(nameof(CreateTime));
            }
        }

        private DateTime? createTime;

        /// <summary>
        ///     资源评分
        /// </summary>        
        [JsonProperty("score")]
        public double Score
        {
            get { return _score; }
            set
            {
                // The score is compared exactly as a double, so any difference, however small,
                // counts as a change.
                if (_score == value) return;
                _score = value;
                RaisePropertyChanged(nameof(Score));
                this.RaisePropertyChanged(r => r.Score);
            }
        }

        private double _score;

        /// <summary>
        ///     评论数
        /// </summary>        
        [JsonProperty("commentCount")]
        public int CommentCount
        {
            get { return commentCount; }
            set
            {
                if (commentCount == value) return;
                commentCount = value;
                RaisePropertyChanged(nameof(CommentCount));
            }
        }

        private int commentCount;

        /// <summary>
        ///     预览数
        /// </summary>        
        [JsonProperty("viewCount")]
        public int ViewCount
        {
            get { return _ViewCount; }
            set
            {
                if (_ViewCount == value) return;
                _ViewCount = value;
                RaisePropertyChanged(nameof(ViewCount));
                this.RaisePropertyChanged(r => r.ViewCount);
            }
        }

        private int _ViewCount;

        /// <summary>
        ///     下载数
        /// </summary>
        [JsonProperty("downCount")]
        public int DownCount
        {
            get { return _DownCount; }
            set
            {
                if (_DownCount == value) return;
                _DownCount = value;
                RaisePropertyChanged(nameof(DownCount));
                this.RaisePropertyChanged(r => r.DownCount);
            }
        }

        private int _DownCount;

        /// <summary>
        ///     下载URL
        /// </summary>
        [JsonProperty("downUrl")]
        public string DownUrl
        {
            get { return downUrl; }
            set
            {
                if (string.Equals(downUrl, value)) return;
                downUrl = value;
                RaisePropertyChanged(nameof(DownUrl));
            }
        }

        private string downUrl;

        /// <summary>
        ///     预览URL
        /// </summary>        
        [JsonProperty("previewUrl")]
        public string PreviewUrl
        {
            get { return previewUrl; }
            set
            {
                if (string.Equals(previewUrl, value)) return;
                previewUrl = value;
                RaisePropertyChanged(nameof(PreviewUrl));
            }
        }

        private string previewUrl;

        /// <summary>
        ///     是否已经分享
        /// </summary>  
        [JsonProperty("isShare")]
        public int? isShare
        {
            get { return isshare; }
            set
            {
                // isShare keeps the server's numeric form, with null when the JSON omits it; no
                // bool view of it exists in this class.
                if (Nullable.Equals(isshare, value)) return;
                isshare = value;
                RaisePropertyChanged(nameof(isShare));
            }
        }

        private int? isshare;

        /// <summary>
        ///     是否已经收藏
        /// </summary> 
        [JsonProperty("isCollect")]
        public int? isCollect
        {
            get { return iscollected; }
            set
            {
                // This is the JSON-bound collect state; it is not kept in step with the bool
                // IsCollect above.
                if (Nullable.Equals(iscollected, value)) return;
                iscollected = value;
                RaisePropertyChanged(nameof(isCollect));
            }
        }

        private int? iscollected;

        /// <summary>
        ///     资源来源 Resource Source Platform
        /// </summary>        
        [JsonProperty("source")]
        public string Source
        {
            get { return source; }
            set
            {
                if (string.Equals(source, value)) return;
                source = value;
                RaisePropertyChanged(nameof(Source));
            }
        }

        private string source;

        /// <summary>
        ///     分享类型
        /// </summary>        
        [JsonProperty("shareType")]
        public string ShareType
        {
            get { return shareType; }
            set
            {
                if (string.Equals(shareType, value)) return;
                shareType = value;
                RaisePropertyChanged(nameof(ShareType));
            }
        }

        private string shareType;

        /// <summary>
        ///     被收藏数
        /// </summary>
        [JsonProperty("collectedCount")]
        public int CollectedCount
        {
            get { return _CollectedCount; }
            set
            {
                if (_CollectedCount == value) return;
                _CollectedCount = value;
                RaisePropertyChanged(nameof(CollectedCount));
                this.RaisePropertyChanged(r => r.CollectedCount);
            }
        }

        private int _CollectedCount;

        /// <summary>
        ///     创建者ID
        /// </summary>        
        [JsonProperty("creatorId")]
        public string CreatorId
        {
            get { return creatorId; }
            set
            {
                if (String.Equals(creatorId, value)) return;
                creatorId = value;
                RaisePropertyChanged(nameof(CreatorId));
            }
        }

        private string creatorId;

        /// <summary>
        ///     创建者名称
        /// </summary>        
        [JsonProperty("creatorName")]
        public string CreatorName
        {
            get { return creatorName; }
            set
            {
                if (string.Equals(creatorName, value)) return;
                creatorName = value;
                RaisePropertyChanged(nameof(CreatorName));
            }
        }

        private string creatorName;

        /// <summary>
        ///     缩略图URL
        /// </summary>        
        [JsonProperty("thumbnailUrl")]
        public string thumbnailUrl
        {
            get { return thumb; }
            set
            {
                if (string.Equals(thumb, value)) return;
                thumb = value;
                // ThumbnailUrl is derived from this value, so both names are announced whenever it
                // changes.
                RaisePropertyChanged(nameof(ThumbnailUrl));
                RaisePropertyChanged(nameof(thumbnailUrl));
            }
        }
        public string ThumbnailUrl
        {
            // An empty string reads as null, so bindings get null instead of "" when no thumbnail
            // is given.
            get { return string.IsNullOrEmpty(thumbnailUrl) ? null : thumbnailUrl; }
            set
            {
                // The check compares the mapped value; assigning "" while the field is null
                // passes, since null differs from "", and stores "". The getter still reads null
                // afterwards.
                if (string.Equals(ThumbnailUrl, value)) return;
                // Writing through thumbnailUrl stores the value and raises both names there,
                // before the two notifications that follow.
                thumbnailUrl = value;
                this.RaisePropertyChanged(r => r.ThumbnailUrl);
                RaisePropertyChanged(nameof(ThumbnailUrl));
            }
        }

        private string thumb;

        /// <summary>
        ///     分类ID
        /// </summary>        
        [JsonProperty("classfiitonId")]
        public string ClassfiitonId
        {
            get { return classfiitonId; }
            set
            {
                if (string.Equals(classfiitonId, value)) return;
                classfiitonId = value;
                RaisePropertyChanged(nameof(ClassfiitonId));
            }
        }

        private string classfiitonId;

        /// <summary>
        ///     文件MD5
        /// </summary>        
        [JsonProperty("md5")]
        public string Md5
        {
            get { return md5; }
            set
            {
                if (string.Equals(md5, value)) return;
                md5 = value;
                RaisePropertyChanged(nameof(Md5));
            }
        }
        private string md5;

        /// <summary>
        ///     海量地址
        /// </summary>        
        [JsonProperty("showSpaceUrl")]
        public string ShowSpaceUrl
        {
            get { return showSpaceUrl; }
            set
            {
                if (string.Equals(showSpaceUrl, value)) return;
                showSpaceUrl = value;
                RaisePropertyChanged(nameof(ShowSpaceUrl));
            }
        }

        private string showSpaceUrl;

        /// <summary>
        /// 资源状态
        /// </summary>
        public string ResStatus
        {
            get { return resStatus; }
            set
            {
                if (String.Equals(resStatus, value)) return;
                resStatus = value;
                RaisePropertyChanged(nameof(ResStatus));
                this.RaisePropertyChanged(r => r.ResStatus);
            }
        }

        /// <summary>
        /// Newtonsoft writes this private field directly because of the attribute, so a
        /// deserialized status arrives without passing through the ResStatus setter and without
        /// change notifications.
        /// </summary>
        [JsonProperty("resStatus")]
        private string resStatus;
        #endregion //资源基本信息 Json 反序列化

    }
}
