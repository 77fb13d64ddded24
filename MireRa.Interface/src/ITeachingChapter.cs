/*
 * Describes one teaching chapter with its textbook, volume, grade and subject labels; Children
 * holds further chapters of the same type, so chapters form a tree that callers can walk
 * recursively.
 */
using System.Collections.Generic;

namespace MireRa.Interface
{
    /// <summary>
    /// 教学章节
    /// </summary>
    public interface ITeachingChapter
    {
        string Id { get; }
        string ParentId { get; }
        string ObjectName { get; }
        string PeriodId { get; }
        string GradeId { get; }
        string SubjectId { get; }
        string ChapterId { get; }
        string SubjectName { get; }
        string GradeName { get; }
        string TextbookId { get; }
        string TextbookName { get; }
        string VolumeId { get; }
        string VolumeName { get; }
        IEnumerable<ITeachingChapter> Children { get; }
    }
}
