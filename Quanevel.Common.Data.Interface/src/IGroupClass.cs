/*
 * Describes a class group by id and name, with its students.
 */
using System.Collections.Generic;
namespace Quanevel.Common.Data.Interface {
    public interface IGroupClass {
        string Id { get; }
        string Name { get; }
        IEnumerable<IStudent> StudentList { get; }
    }
}
