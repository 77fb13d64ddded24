using Newtonsoft.Json;
using System;

namespace MireRa.Model
{
    /// <summary>
    /// 教材信息
    /// </summary>
    [Serializable]
    public class Book
    {
        /// <summary>
        /// 学科id
        /// </summary>
        [JsonProperty("subjectId")]
        public String SubjectId { get; set; }

        /// <summary>
        /// 学科名称
        /// </summary>
        [JsonProperty("subjectName")]
        public String SubjectName { get; set; }

        /// <summary>
        /// 学段id
        /// </summary>
        [JsonProperty("periodId")]
        public String PeriodId { get; set; }

        /// <summary>
        /// 学段名称
        /// </summary>
        [JsonProperty("periodName")]
        public String PeriodName { get; set; }

        /// <summary>
        /// 版本id
        /// </summary>
        [JsonProperty("editionId")]
        public String EditionId { get; set; }

        /// <summary>
        /// 版本名称
        /// </summary>
        [JsonProperty("editionName")]
        public String EditionName { get; set; }

        /// <summary>
        /// 册别id
        /// </summary>
        [JsonProperty("volumeId")]
        public String VolumeId { get; set; }

        /// <summary>
        /// 册别名称
        /// </summary>
        [JsonProperty("volumeName")]
        public String VolumeName { get; set; }

        /// <summary>
        /// 教材文件夹id
        /// </summary>
        [JsonProperty("textbookId")]
        public String FolderId { get; set; }

        /// <summary>
        /// 教材文件夹名称
        /// </summary>
        [JsonProperty("textbookName")]
        public String FolderName { get; set; }

        /// <summary>
        /// 是否是自己拥有的教材
        /// </summary>
        [JsonProperty("isOwner")]
        public String IsOwner { get; set; }

        /// <summary>
        /// 教材Id
        /// </summary>
        [JsonProperty("id")]
        public String Id { get; set; }

        /// <summary>
        /// 教材年份
        /// </summary>
        [JsonProperty("auditedYear")]
        public int AuditedYear { get; set; }

        /// <summary>
        /// 年级id
        /// </summary>
        [JsonProperty("gradeId")]
        public String GradeId { get; set; }

        /// <summary>
        /// 年级名称
        /// </summary>
        [JsonProperty("gradeName")]
        public String GradeName { get; set; }

        /// <summary>
        /// 教材描述
        /// </summary>
        [JsonProperty("intro")]
        public String Intro { get; set; }

        /// <summary>
        /// 排序号(指上传教材的序号)
        /// </summary>
        [JsonProperty("sortNum")]
        public int SortNum { get; set; }

        /// <summary>
        /// 教材状态
        /// </summary>
        [JsonProperty("status")]
        public String Status { get; set; }

        /// <summary>
        /// 修改人id
        /// </summary>
        [JsonProperty("modifierId")]
        public String ModifierId { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [JsonProperty("createTime")]
        public String CreateTime { get; set; }
    }
}
