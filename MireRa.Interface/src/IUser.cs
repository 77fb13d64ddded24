/*
 * Read-only profile of a user: ids, user and real names, a session id, email, type, gender and
 * status, the school and class with their names, two platform codes, and an image as raw bytes.
 * Every member is a getter only, so each implementation decides how the values are filled.
 */
namespace MireRa.Interface
{
    /// <summary>
    /// 用户信息
    /// </summary>
    public interface IUser
    {
        /// <summary>
        /// 用户Id
        /// </summary>
        string UserId { get; }

        /// <summary>
        /// 用户名
        /// </summary>
        string UserName { get; }

        /// <summary>
        /// 唯一的USession
        /// </summary>
        string USessionId { get; }

        /// <summary>
        /// 用户的真实姓名，与UserName不同
        /// </summary>
        string RealName { get; }

        string Email { get; }

        string UserType { get; }

        string Gender { get; }

        string Status { get; }

        string SchoolId { get; }

        string SchoolName { get; }

        string ClassId { get; }

        string ClassName { get; }

        byte[] ImageByte { get; }

        string PlatformCode { get; }

        string LoginPlatformCode { get; }
    }
}
