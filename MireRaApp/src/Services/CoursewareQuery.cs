namespace MireRa.Services
{
    /// <summary>
    /// 课件搜索条件
    /// </summary>
    public class CoursewareQuery : UserPageQuery
    {
        /// <summary>
        /// 章节ID
        /// </summary>
        public string ChapterId { get; protected set; }
        /// <summary>
        /// 共享类型
        /// </summary>
        public string ShareType { get; protected set; }
        /// <summary>
        /// 类型
        /// </summary>
        public string Type { get; protected set; }
        /// <summary>
        /// 地区
        /// </summary>
        public string AreaId { get; protected set; }
        /// <summary>
        /// 排序
        /// </summary>
        public string Order { get; protected set; }
      
        /// <summary>
        /// 组织ID
        /// </summary>
        public string OrgId { get; protected set; }

        /// <summary>
        /// The constructor is protected and the setters are protected, so instances come from
        /// CreateMyCoursewareQuery or subclasses and stay fixed after construction.
        /// </summary>
        protected CoursewareQuery(string userId, string sessionId, string platformCode, string loginPlatformCode,
           string chapterId, string type, string shareType, string areaId, string order, string orgId, int pageIndex, int pageSize)
            : base(userId, sessionId, platformCode, loginPlatformCode, pageIndex, pageSize)
        {
            this.ChapterId = chapterId;
            this.ShareType = shareType;
            this.Type = type;
            this.AreaId = areaId;
            this.Order = order;
            this.OrgId = orgId;
        }

        /// <summary>
        /// 新建课件搜索引擎
        /// </summary>
        /// <param name="userId">用户ID</param>
        /// <param name="sessionId">会话ID</param>
        /// <param name="platformCode">平台代码</param>
        /// <param name="loginPlatformCode">登陆平台代码</param>
        /// <param name="chapterId">章节ID</param>
        /// <param name="type">类型</param>
        /// <param name="shareType">共享类型</param>
        /// <param name="areaId">省市区ID</param>
        /// <param name="order">排序方式</param>
        /// <param name="orgId">组织ID</param>
        /// <param name="pageIndex">当前页</param>
        /// <param name="pageSize">页大小</param>
        public static CoursewareQuery CreateMyCoursewareQuery(string userId, string sessionId, string platformCode, string loginPlatformCode, string chapterId, 
            string type, string shareType, string areaId, string order, string orgId, int pageIndex, int pageSize)
        {
            // The arguments pass straight through. Note that type comes before shareType here, the
            // reverse of the property order.
            return new CoursewareQuery(userId, sessionId, platformCode, loginPlatformCode, chapterId, type, shareType, areaId, order, orgId, pageIndex, pageSize);
        }

      
    }
}
