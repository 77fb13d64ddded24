/*
 * Read-only user identity, made of an id and a name.
 */
namespace Quanevel.Common.Data
{
    public interface IUser
    {
        string UserId { get; }
        string UserName { get; }
    }
}
