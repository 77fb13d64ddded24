/*
 * Query parameter types for service calls: a set of user identity values (user id, session id,
 * platform code and login platform code), a paging pair, and a type that adds identity to paging
 * by deriving from the paging one. Setters are protected, so outside code cannot change the values
 * after construction.
 */
using System;

namespace MireRa.Services
{
    public class UserQuery
    {
        public UserQuery(string userId, string sessionId, string platformCode, string loginPlatformCode)
        {
            UserId = userId;
            SessionId = sessionId;
            PlatformCode = platformCode;
            LoginPlatformCode = loginPlatformCode;
        }
        public string SessionId { get; protected set; }
        public string UserId { get; protected set; }
        public string PlatformCode { get; protected set; }
        public string LoginPlatformCode { get; protected set; }
    }
    /// <summary>
    /// Carries the same four identity values as UserQuery plus paging. The base constructor checks
    /// page index and size before these are assigned.
    /// </summary>
    public class UserPageQuery : PageQuery
    {
        public UserPageQuery(string userId, string sessionId, string platformCode, string loginPlatformCode,
            int pageIndex, int pageSize) : base(pageIndex, pageSize)
        {
            UserId = userId;
            SessionId = sessionId;
            PlatformCode = platformCode;
            LoginPlatformCode = loginPlatformCode;
        }
        public string SessionId { get; protected set; }
        public string UserId { get; protected set; }
        public string PlatformCode { get; protected set; }
        public string LoginPlatformCode { get; protected set; }
    }
    public class PageQuery
    {
        public PageQuery(int pageIndex, int pageSize)
        {
            // The smallest accepted value for each is 1. A zero or negative page index or page
            // size throws before any property is set.
            if (pageIndex <= 0 || pageSize <= 0)
            {
                throw new ArgumentOutOfRangeException("pageSize must larger than zero");
            }
            PageIndex = pageIndex;
            PageSize = pageSize;
        }
        public int PageSize { get; protected set; }
        public int PageIndex { get; protected set; }
    }
}
