/*
 * Declares logging in with a user name and password, and reading the current user's information.
 */
using MireRa.Interface;

namespace MireRa.TerminalServices
{
    /// <summary>
    /// 用户服务代理
    /// </summary>
    public interface IUserServiceAgent
    {
        IUser Login(string userName, string password);

        IUser GetCurrentUserInfo();
    }
}
