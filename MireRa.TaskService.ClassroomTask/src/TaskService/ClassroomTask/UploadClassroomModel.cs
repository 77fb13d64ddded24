using Newtonsoft.Json;
using System;

namespace MireRa.TaskService.ClassroomTask
{
    /// <summary>
    /// Not [Serializable], unlike User and PlantForm, so BinaryFormatter-based SaveAsBinary and
    /// Clone throw SerializationException for it. FileExt has no JsonProperty and maps under its
    /// own name "FileExt". ClassTime is a DateTime, so Json.NET writes it in its ISO 8601 form
    /// unless the serializer settings set another format.
    /// </summary>
    public class UploadClassroomModel
    {
        /// <summary>
        /// 班级id
        /// </summary>
        [JsonProperty("classId")]
        public string ClassId { get; set; }

        /// <summary>
        /// 班级名称
        /// </summary>
        [JsonProperty("className")]
        public string ClassName { get; set; }

        /// <summary>
        /// 上课记录ID
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// 教材ID
        /// </summary>
        [JsonProperty("textbookId")]
        public string TextbookId { get; set; }

        /// <summary>
        /// 教材名称
        /// </summary>
        [JsonProperty("textbookName")]
        public string TextbookName { get; set; }

        /// <summary>
        /// 章节ID
        /// </summary>
        [JsonProperty("subjectId")]
        public string SubjectId { get; set; }

        /// <summary>
        /// 章节名称
        /// </summary>
        [JsonProperty("subjectName")]
        public string SubjectName { get; set; }

        /// <summary>
        /// 课程ID
        /// </summary>
        [JsonProperty("chapterId")]
        public string ChapterId { get; set; }

        /// <summary>
        /// 课程名称
        /// </summary>
        [JsonProperty("chapterName")]
        public string ChapterName { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        [JsonProperty("title")]
        public string Title { get; set; }

        /// <summary>
        /// 课堂描述
        /// </summary>
        [JsonProperty("context")]
        public string Context { get; set; }

        /// <summary>
        /// 创建者ID
        /// </summary>
        [JsonProperty("createUserid")]
        public string CreatorId { get; set; }

        /// <summary>
        /// 创建者名称
        /// </summary>
        [JsonProperty("creator")]
        public string Creator { get; set; }

        /// <summary>
        /// 资源Id
        /// </summary>
        [JsonProperty("resourceId")]
        public string ResourceId { get; set; }


        /// <summary>
        /// 上传班级上课数据文件的扩展名
        /// </summary>
        public string FileExt { get; set; }

        /// <summary>
        /// 上课时间 格式为YYYY-MM-dd HH:mm:ss
        /// </summary>
        [JsonProperty("classTime")]
        public DateTime ClassTime { get; set; }

    }
}
