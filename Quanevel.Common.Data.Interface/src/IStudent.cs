/*
 * Identifies a student by user id and real name, both settable.
 */
namespace Quanevel.Common.Data.Interface {
    public interface IStudent {
        string UserId { get; set; }
        string RealName { get; set; }
    }
}
