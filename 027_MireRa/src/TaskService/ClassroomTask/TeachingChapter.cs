using System;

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

        public TeachingChapter Clone()
        {
            return (TeachingChapter)this.MemberwiseClone();
        }
    }
}
