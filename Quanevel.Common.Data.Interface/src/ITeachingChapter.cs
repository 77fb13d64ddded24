/*
 * Describes one node of a teaching chapter tree, with its parent's id and the period, grade,
 * subject, textbook and volume it belongs to.
 */
using System.Collections.Generic;
namespace Quanevel.Common.Data.Interface {
    public interface ITeachingChapter {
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
        /// <summary>
        /// Children are the same type, so the tree can nest to any depth.
        /// </summary>
        IEnumerable<ITeachingChapter> Children { get; }
    }
}
