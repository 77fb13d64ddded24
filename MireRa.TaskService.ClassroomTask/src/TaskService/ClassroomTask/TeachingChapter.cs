using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace MireRa.TaskService.ClassroomTask
{
    /// <summary>
    /// 教学资源课时包中的某个课程
    /// </summary>
    [Serializable]
    public class TeachingChapter
    {
        public TeachingChapter()
        {
            this.ObjectName = this.GradeId = this.SubjectId = this.ChapterId = this.ChapterName = this.SubjectName = this.GradeName = this.TextbookId =  this.TextbookName = this.VolumeId = this.VolumeName = string.Empty;
         }

        public string Id { get; set; }

        /// <summary>
        /// 父节点
        /// </summary>
        public string ParentId { get; set; }

        /// <summary>
        /// 节点名称
        /// </summary>
        public string ObjectName { get; set; }

        /// <summary>
        /// 年级ID
        /// </summary>
        public string GradeId { get; set; }

        /// <summary>
        /// 学段
        /// </summary>
        public string PeriodId { get; set; }

        /// <summary>
        /// 知识块ID
        /// </summary>
        public string SubjectId { get; set; }

        /// <summary>
        /// 章节ID
        /// </summary>
        public string ChapterId { get; set; }   

        /// <summary>
        /// 章节名称
        /// </summary>
        public string ChapterName { get; set; }

        /// <summary>
        /// 知识块名称
        /// </summary>
        public string SubjectName { get; set; }

        /// <summary>
        /// 年级名称
        /// </summary>
        public string GradeName { get; set; }

        /// <summary>
        /// 教材版本Id
        /// </summary>
        public string EditionId { get; set; }

        /// <summary>
        /// 教材版本名称
        /// </summary>
        public string EditionName { get; set; }

        /// <summary>
        /// 教材Id
        /// </summary>
        public string TextbookId { get; set; }

        /// <summary>
        /// 教材名称
        /// </summary>
        public string TextbookName { get; set; }

        /// <summary>
        /// 教材册Id
        /// </summary>
        public string VolumeId { get; set; }

        /// <summary>
        /// 教材册名称
        /// </summary>
        public string VolumeName { get; set; }

        /// <summary>
        /// 教材（课本）Id
        /// </summary>
        public string BookId { get; set; }

        /// <summary>
        /// Whether the node is opened in the chapter tree.
        /// </summary>
        public bool IsExpanded { get; set; }

        /// <summary>
        /// The chapters under this one, filled when the tree is built (TreeHelper.GenerateTree).
        /// </summary>
        public List<TeachingChapter> Children { get; set; } = new List<TeachingChapter>();

        /// <summary>
        /// The chapter above this one in the tree; null for a top-level node. Not stored.
        /// </summary>
        [JsonIgnore]
        public TeachingChapter ParentNode
        {
            get { return parentNode; }
            set { parentNode = value; }
        }

        [NonSerialized]
        private TeachingChapter parentNode;

        /// <summary>
        /// 是否本人的教材（"1"/"0"，随查询目录请求发出；未设时按 "0"）
        /// </summary>
        public string IsOwner { get; set; }

        /// <summary>
        /// 本机是否已有该教材
        /// </summary>
        public bool IsLocalBook { get; set; }

        public TeachingChapter Clone()
        {
            return (TeachingChapter)this.MemberwiseClone();
        }
    }
}
