/*
 * A process-wide singleton that sends classroom requests to the server. GetMyClassroomList builds
 * a paged query body. It fills the session and platform fields from the static App.User and posts
 * it. UploadClassroom does the same for a new lesson, but takes those fields from the IUser it is
 * given. It posts through the edge-server-aware helper and returns the server-assigned "cid". The
 * two methods share no state. Each call is one independent synchronous HTTP post with a 10-second
 * timeout.
 */
using Newtonsoft.Json.Linq;
using System;
using MireRa.CommonUtils;

using MireRa.Core;
using MireRa.Core.Transports;
using MireRa.Interface;
using MireRa.EdgeServ;

namespace MireRa.Services
{
    /// <summary>
    /// 课堂管理
    /// </summary>
    public sealed class ClassroomManager
    {
        /// <summary>
        /// 本地实例
        /// </summary>
        /// <returns>实例</returns>
        public static ClassroomManager Instance { get { return _Instance; } }

        /// <summary>
        /// Created eagerly when the type is first used, so Instance is never null and every caller
        /// shares this one object.
        /// </summary>
        private static readonly ClassroomManager _Instance = new ClassroomManager();

        #region method

        /// <summary>
        /// 获取我的教室
        /// </summary>
        /// <param name="chapterId">章节ID</param>
        /// <param name="userId">用户ID</param>
        /// <param name="currentPage">当前页</param>
        /// <param name="pageSize">页大小</param>
        public void GetMyClassroomList(string chapterId, string userId, int currentPage, int pageSize)
        {
            // The paging values go in a nested "pageInfo" object as currPage and pageSize; all the
            // other values are top-level properties.
            JObject jsonObj = new JObject(
                 new JProperty("chapterId", chapterId),
                 new JProperty("userId", userId),
                 new JProperty("userSessionId", App.User.USessionId),
                 new JProperty("loginPlatformCode", App.User.PlatformData.LoginPlantFormCode),
                 new JProperty("platformCode", App.User.PlatformCode),
                 new JProperty("pageInfo",
                     new JObject(
                         new JProperty("currPage", currentPage),
                         new JProperty("pageSize", pageSize)
                     )
               )
             );

            // The response from HttpPostAgent is not read or returned here, so this method gives
            // its caller no list and reports no result.
            HttpHelperEx.HttpPostAgent(AppConfig.QueryMyClassroomListUrl, jsonObj.ToString(), 10 * 1000, "application/json;charset=utf-8");
        }

        /// <summary>
        /// 上传本堂课
        /// </summary>
        /// <param name="classroom">本堂课</param>
        /// <param name="user">用户</param>
        /// <returns>本堂课ID</returns>
        public string UploadClassroom(UploadClassroomModel classroom, IUser user)
        {
            // classTime is sent as 24-hour "yyyy-MM-dd HH:mm:ss" text, so five past two in the
            // afternoon becomes 14:05:00 in the time part.
            JObject jsonObj = new JObject(
                 new JProperty("classId", classroom.ClassId),
                 new JProperty("classname", classroom.ClassName),
                 new JProperty("textbookId", classroom.TextbookId),
                 new JProperty("textbookName", classroom.TextbookName),
                 new JProperty("subjectId", classroom.SubjectId),
                 new JProperty("subjectName", classroom.SubjectName),
                 new JProperty("chapterId", classroom.ChapterId),
                 new JProperty("chapterName", classroom.ChapterName),
                 new JProperty("title", classroom.Title),
                 new JProperty("context", classroom.Context),
                 new JProperty("createUserid", user.UserId),
                 new JProperty("creator", user.RealName),
                 new JProperty("resourceId", classroom.ResourceId),
                 new JProperty("classTime", classroom.ClassTime.ToString("yyyy-MM-dd HH:mm:ss")),
                 new JProperty("userSessionId", user.USessionId),
                 new JProperty("loginPlatformCode", user.LoginPlatformCode),
                 new JProperty("platformCode", user.PlatformCode)
             );
            // Both the edge-server upload URL and the central UploadClassroomUrl are passed along
            // with the IsExistEdgeServ flag; EdgeServHttp picks which one to use.
            JsonResultAgent res = EdgeServHttp.HttpPostAgent(AppConfig.IsExistEdgeServ, AppConfig.GetUploadClassroomUrl(), AppConfig.UploadClassroomUrl, jsonObj.ToString(), 10 * 1000, "application/json;charset=utf-8");

            try
            {
                // A response with no "data" object throws here and goes to the catch. If "data"
                // exists but has no "cid", Value<string> returns null and that null is returned
                // without an error.
                return res.JObject.GetValue("data").Value<string>("cid");
            }
            catch (Exception ex)
            {
                // The whole response object is logged before rethrowing, so a malformed reply can
                // be inspected in the log.
                Logger.Log.Error(string.Format("接口:{0}数据返回有误!\r\n{1}", AppConfig.UploadClassroomUrl, res));
                throw ex;
            }
        }
        #endregion
    }
}
