/*
 * Contract for a class: a read-only Id, a renamable Name and its students.
 */
using System.Collections.Generic;

namespace MireRa.Interface
{
    /// <summary>
    /// 班级
    /// </summary>
    public interface IGroupClass
    {
        string Id { get; }

        string Name { get; set; }

        IEnumerable<IStudent> StudentList { get; }
    }
}
