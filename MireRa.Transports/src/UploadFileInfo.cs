/*
 * JSON model of the server's record for one uploaded file, mapped through Newtonsoft property
 * names. Uploader receives it from the create-fid and uncompleted-files endpoints and replaces it
 * with each chunk reply. FilePos compared with FileLength decides both where the next chunk starts
 * and when the upload is done.
 */
using System;
using Newtonsoft.Json;

namespace MireRa.Transports
{
    /// <summary>
    /// Uploader posts FId, UserId, FileLength, FileMd5, FileNameLocal and FilePos back with every
    /// chunk, so these fields must survive the JSON round trip.
    /// </summary>
    public class UploadFileInfo
    {
        /// <summary>
        /// 文件ID
        /// </summary>
        [JsonProperty("fid")]
        public string FId { get; set; }
        /// <summary>
        /// 文件总大小（单位:Byte）
        /// </summary>
        [JsonProperty("fileLength")]
        public long FileLength { get; set; }
        /// <summary>
        /// 文件MD5码
        /// </summary>
        [JsonProperty("fileMd5")]
        public string FileMd5 { get; set; }
        /// <summary>
        /// 文件名称
        /// </summary>
        [JsonProperty("fileNameLocal")]
        public string FileNameLocal { get; set; }

        /// <summary>
        /// 文件名称
        /// </summary>
        [JsonProperty("fileNameRemote")]
        public string FileNameRemote { get; set; }
        /// <summary>
        /// Matches the filePathLocal form field that CreateUploadFileInfo posts when it asks for a
        /// new record.
        /// </summary>
        [JsonProperty("filePathLocal")]
        public string FilePathLocal { get; set; }
        [JsonProperty("filePathRemote")]
        public string FilePathRemote { get; set; }
        /// <summary>
        /// 当前已上传文件大小
        /// </summary>
        [JsonProperty("filePos")]
        public long FilePos { get; set; }
        /// <summary>
        /// Held as a string, unlike the numeric FileLength.
        /// </summary>
        [JsonProperty("fileSize")]
        public string FileSize { get; set; }
        /// <summary>
        /// 扩展名
        /// </summary>
        [JsonProperty("fileExt")]
        public string FileExt { get; set; }
        /// <summary>
        /// 是否被删除
        /// </summary>
        [JsonProperty("isDeleted")]
        public string IsDeleted { get; set; }

        /// <summary>
        /// 是否全部上传完毕标记：Y表示已经上传完所有大小。N表示没有上传完成
        /// </summary>
        [JsonProperty("postComplete")]
        public string PostComplete { get; set; }
        /// <summary>
        /// 当前已上传文件大小
        /// </summary>
        [JsonProperty("postedLength")]
        public long PostedLength { get; set; }
        /// <summary>
        /// 文件上传时间
        /// </summary>
        [JsonProperty("postedTime")]
        public string PostedTime { get; set; }
        /// <summary>
        /// 用户ID
        /// </summary>
        [JsonProperty("userId")]
        public string UserId { get; set; }
        /// <summary>
        /// Separate from DownloadUrl below; Uploader reads neither of them.
        /// </summary>
        [JsonProperty("downUrl")]
        public string DownUrl { get; set; }
        /// <summary>
        /// 播放URL:
        /// </summary>
        [JsonProperty("playUrl")]
        public string playUrl { get; set; }
        /// <summary>
        /// 下载URL:一般为m3u8
        /// </summary>
        [JsonProperty("downloadUrl")]
        public string DownloadUrl { get; set; }
        /// <summary>
        /// 预览URL(HTML4 格式)
        /// </summary>
        [JsonProperty("prevUrlForHtml4")]
        public string PrevUrlForHtml4 { get; set; }

        /// <summary>
        /// 预览URL(Html5格式)
        /// </summary>
        [JsonProperty("prevUrl")]
        public string PrevUrl { get; set; }
    }
}
