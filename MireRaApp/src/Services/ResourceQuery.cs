using MireRa.CommonUtils;

namespace MireRa.Services
{
    /// <summary>
    /// 资源搜索条件
    /// </summary>
    public class ResourceQuery : UserPageQuery
    {
        #region property
        /// <summary>
        /// 章节ID
        /// </summary>
        public string ChapterId { get; protected set; }
        /// <summary>
        /// 共享类型
        /// </summary>
        public ShareType ShareType { get; protected set; }
        /// <summary>
        /// 共享范围类型
        /// </summary>
        public ShareRegionStyle ShareRegionStyle { get; protected set; }
        /// <summary>
        /// 课程类别
        /// </summary>
        public string CourseType { get; protected set; }
        /// <summary>
        /// 学校ID
        /// </summary>
        public string SchoolId { get; protected set; }
        /// <summary>
        /// 地区ID
        /// </summary>
        public string AreaId { get; protected set; }
        /// <summary>
        /// 资源类型
        /// </summary>
        public string ResFormat { get; protected set; }
        /// <summary>
        /// 查询字符串
        /// </summary>
        public string QueryString { get; protected set; }
        /// <summary>
        /// 排序方式
        /// </summary>
        public string Order { get; protected set; }
        #endregion

        #region ctor
        /// <summary>
        /// 资源搜索引擎
        /// </summary>
        /// <param name="userId">用户ID</param>
        /// <param name="sessionId">会话ID</param>
        /// <param name="chapterId">章节ID</param>
        /// <param name="shareType">共享类型</param>
        /// <param name="shareRegionStyle">共享范围类型</param>
        /// <param name="courseType">课程类型</param>
        /// <param name="schoolId">学校ID</param>
        /// <param name="areaId">地区ID</param>
        /// <param name="resFormat">资源类型</param>
        /// <param name="queryString">查询字符</param>
        /// <param name="order">排序方式</param>
        /// <param name="platformCode">平台代码</param>
        /// <param name="pageIndex">当前页</param>
        /// <param name="pageSize">页面大小</param>
        protected ResourceQuery(string userId, string sessionId, string platformCode, string loginPlatformCode, 
            string chapterId, ShareType shareType, ShareRegionStyle shareRegionStyle, string courseType, 
            string schoolId, string areaId, string resFormat, string queryString, string order, int pageIndex, int pageSize)
            : base(userId, sessionId, platformCode, loginPlatformCode, pageIndex, pageSize)
        {
           
            // Values are assigned once. The protected setters let only this class and its
            // subclasses change them.
            this.ChapterId = chapterId;
            this.ShareType = shareType;
            this.ShareRegionStyle = shareRegionStyle;
            this.CourseType = courseType;
            this.SchoolId = schoolId;
            this.AreaId = areaId;
            this.ResFormat = resFormat;
            this.QueryString = queryString;
            this.Order = order;

        }
        #endregion

        #region method

        /// <summary>
        /// 创建查询我的资源的实例
        /// </summary>
        /// <param name="userId">用户ID</param>
        /// <param name="sessionId">会话ID</param>
        /// <param name="loginPlatformCode">登陆平台代码</param>
        /// <param name="chapterId">章节ID</param>
        /// <param name="courseType">课程类型：西部课程等</param>
        /// <param name="resFormat">资源格式：.gif，.jpg等</param>
        /// <param name="queryString">查询关键字</param>
        /// <param name="order">排序方式：按创建时间排序等</param>
        /// <param name="pageIndex">当前页</param>
        /// <param name="pageSize">页大小</param>
        /// <returns>一个查询课件的实例</returns>
        public static ResourceQuery CreateMyResourceQuery(string userId, string sessionId, string platformCode, string loginPlatformCode, 
            string chapterId, string courseType, string resFormat, 
            string queryString, string order, int pageIndex, int pageSize)
        {
            // A "my resource" query always uses ShareType.MyResource and
            // ShareRegionStyle.AllPerson, with empty school and area IDs.
            return new ResourceQuery(userId, sessionId, platformCode, loginPlatformCode, chapterId, ShareType.MyResource, 
                ShareRegionStyle.AllPerson, courseType, string.Empty, string.Empty, resFormat, queryString, 
                order, pageIndex, pageSize);

        }

        /// <summary>
        /// 创建查询我的资源的实例
        /// </summary>
        /// <param name="userId">用户ID</param>
        /// <param name="sessionId">会话ID</param>
        /// <param name="loginPlatformCode">登陆平台代码</param>
        /// <param name="chapterId">章节ID</param>
        /// <param name="courseType">课程类型：西部课程等</param>
        /// <param name="pageIndex">当前页</param>
        /// <param name="pageSize">页大小</param>
        /// <returns>一个查询课件的实例</returns>
        public static ResourceQuery CreateMyResourceQuery(string userId, string sessionId, string platformCode, string loginPlatformCode, string chapterId, 
            string courseType, int pageIndex, int pageSize)
        {
            // This short form defaults resFormat and queryString to empty and order to "3". The
            // share query's short form uses "2" instead.
            return CreateMyResourceQuery(userId, sessionId, platformCode, loginPlatformCode, chapterId, courseType, string.Empty, string.Empty, "3", pageIndex, pageSize);

        }

        /// <summary>
        /// 创建查询共享资源搜索引擎
        /// </summary>
        /// <param name="userId">用户ID</param>
        /// <param name="sessionId">会话ID</param>
        /// <param name="chapterId">章节ID</param>
        /// <param name="region">共享范围</param>
        /// <param name="courseType">课程类型：西部课程等</param>
        /// <param name="resFormat">资源格式：.gif，.jpg等</param>
        /// <param name="queryString">查询关键字</param>
        /// <param name="order">排序方式：按创建时间排序等</param>
        /// <param name="platformCode">平台代码</param>
        /// <param name="pageIndex">当前页</param>
        /// <param name="pageSize">页大小</param>
        /// <returns>返回新的实例</returns>
        public static ShareResourceQuery CreateShareResQuery(string userId, string sessionId, string platformCode, string loginPlatformCode, 
            string chapterId, ShareRegionStyle region, string courseType, string resFormat, 
            string queryString, string order, int pageIndex, int pageSize)
        {

            // In ShareResourceQuery's constructor, order comes before schoolId and areaId, unlike
            // the base constructor. Both IDs are empty here.
            return new ShareResourceQuery(userId, sessionId, platformCode, loginPlatformCode, chapterId, region,
                courseType, resFormat, queryString, order, string.Empty, string.Empty, pageIndex, pageSize);
        }

        /// <summary>
        /// 创建查询共享资源的实例
        /// </summary>
        /// <param name="userId">用户ID</param>
        /// <param name="sessionId">会话ID</param>
        /// <param name="chapterId">章节ID</param>
        /// <param name="region">分享者类型</param>
        /// <param name="courseType">课程类型：西部课程等</param>
        /// <param name="pageIndex">当前页</param>
        /// <param name="pageSize">页大小</param>
        /// <returns>一个查询课件的实例</returns>
        public static ShareResourceQuery CreateShareResQuery(string userId, string sessionId, string platformCode, string loginPlatformCode, string chapterId, 
            ShareRegionStyle region, string courseType, int pageIndex, int pageSize)
        {
            // The order default is "2" here, while CreateMyResourceQuery uses "3".
            return CreateShareResQuery(userId, sessionId, platformCode, loginPlatformCode, chapterId, region, courseType, string.Empty, string.Empty, "2", pageIndex, pageSize);
        }
  
        /// <summary>
        /// 创建查询精品资源搜索引擎
        /// </summary>
        /// <param name="userId">用户ID</param>
        /// <param name="sessionId">会话ID</param>
        /// <param name="chapterId">章节ID</param>
        /// <param name="resFormat">资源格式：.gif，.jpg等</param>
        /// <param name="platformCode">平台代码</param>
        /// <param name="pageIndex">当前页</param>
        /// <param name="pageSize">页大小</param>
        /// <returns>返回新的实例</returns>
        public static ExcellentResourceQuery CreateExcellentResQuery(string userId, string sessionId, string platformCode, string loginPlatformCode,
            string chapterId, string resFormat, int pageIndex, int pageSize)
        {
            // The excellent-resource query holds only user, chapter, format and paging. Session
            // and platform codes do not go into it.
            return new ExcellentResourceQuery(userId, chapterId, resFormat, pageIndex, pageSize);
        }
        #endregion
    }
    /// <summary>
    /// 精品课件搜索条件
    /// </summary>
    public class ExcellentResourceQuery : PageQuery
    {
        /// <summary>
        /// 新建精品课件查询实例
        /// </summary>
        public ExcellentResourceQuery(string userId, string chapterId, string resFormat, int pageIndex, int pageSize) : base(pageIndex, pageSize)
        {
            // Keyword, SortKey and ClassificationId are not set here and stay null until a caller
            // assigns them.
            UserId = userId;
            ChapterId = chapterId;
            ResFormat = resFormat;
        }
       
        /// <summary>
        /// UserId is fixed after construction, while the other properties have public setters.
        /// </summary>
        public string UserId { get; private set; }
        public string Keyword { get; set; }
        public string SortKey { get; set; }
        /// <summary>
        /// 分类ID
        /// </summary>
        public string ClassificationId { get; set; }
        public string ChapterId { get; set; }

        public string ResFormat { get; set; }
    }

    /// <summary>
    /// 共享资源搜索条件
    /// </summary>
    public class ShareResourceQuery : ResourceQuery
    {
        #region ctor
        /// <summary>
        /// This constructor is internal, so share queries are created inside this assembly,
        /// normally through ResourceQuery.CreateShareResQuery. ShareType is always Share.
        /// </summary>
        internal ShareResourceQuery(string userId, string sessionId, string platformCode, string loginPlatformCode, string chapterId, 
            ShareRegionStyle shareRegionStyle, string courseType, string resFormat, string queryString, 
            string order, string schoolId, string areaId, int pageIndex, int pageSize)
            : base(userId, sessionId, platformCode, loginPlatformCode, chapterId, ShareType.Share, shareRegionStyle,
            courseType, schoolId, areaId, resFormat, queryString, order, pageIndex, pageSize)
        {

        }
        #endregion
    }
}
