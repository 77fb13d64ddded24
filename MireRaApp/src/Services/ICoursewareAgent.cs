/*
 * Lists the teacher's coursewares one page at a time. ServiceFactory hands out a single
 * CoursewareAgent, created on first use. It builds a JSON query, posts it through EdgeServHttp
 * with the edge-server flag and both list URLs, and splits the parsed page into items and page
 * info.
 */
using System.Collections.Generic;
using MireRa.CommonUtils;
using MireRa.Core;
using MireRa.EdgeServ;
using MireRa.Model;
using Newtonsoft.Json.Linq;

namespace MireRa.Services
{
    /// <summary>
    /// Lists the teacher's coursewares on the server.
    /// </summary>
    public interface ICoursewareAgent
    {
        IEnumerable<CoursewareModel> GetCoursewares(CoursewareQuery query, out PageInfoAgent pageInfo);
    }

    public static partial class ServiceFactory
    {
        private static ICoursewareAgent coursewareService;

        /// <summary>
        /// Lists the teacher's coursewares.
        /// </summary>
        public static ICoursewareAgent CoursewareService
        {
            // Created on first read and reused for every later read.
            get { return coursewareService ?? (coursewareService = new CoursewareAgent()); }
        }
    }

    /// <summary>
    /// Lists coursewares through the gateway (the school's edge server first when there is one).
    /// </summary>
    public class CoursewareAgent : ICoursewareAgent
    {
        public IEnumerable<CoursewareModel> GetCoursewares(CoursewareQuery query, out PageInfoAgent pageInfo)
        {
            // The out pageInfo is assigned only after the post and parse return; if either throws,
            // the exception reaches the caller.
            PageListAgent<CoursewareModel> page = EdgeServHttp.HttpPostAgent(AppConfig.IsExistEdgeServ, AppConfig.GetMyCoursewareListUrl(),
                AppConfig.QueryMyCoursewareListUrl, BuildRequest(query).ToString(), 10000, "application/json;charset=utf-8").GetPageData<CoursewareModel>();
            pageInfo = page.PageInfo;
            return page.DataList;
        }

        /// <summary>
        /// The request body of a courseware query; empty conditions are left out.
        /// </summary>
        private static JObject BuildRequest(CoursewareQuery query)
        {
            // These keys are always sent, with JSON null for any unset string value.
            JObject body = new JObject(
                new JProperty("pageInfo", new JObject(
                    new JProperty("currPage", query.PageIndex),
                    new JProperty("pageSize", query.PageSize))),
                new JProperty("userId", query.UserId),
                new JProperty("userSessionId", query.SessionId),
                new JProperty("platformCode", query.PlatformCode),
                new JProperty("loginPlatformCode", query.LoginPlatformCode),
                new JProperty("chapterId", query.ChapterId));
            // Optional conditions as key/value pairs. None of their keys repeats a fixed key
            // above, which JObject.Add would reject.
            string[][] conditions =
            {
                new[] { "type", query.Type },
                new[] { "shareType", query.ShareType },
                new[] { "areaId", query.AreaId },
                new[] { "order", query.Order },
                new[] { "orgId", query.OrgId }
            };
            foreach (string[] condition in conditions)
            {
                // E.g. Type "ppt" with ShareType, AreaId, Order and OrgId null or empty adds only
                // "type":"ppt" to the body.
                if (!string.IsNullOrEmpty(condition[1]))
                {
                    body.Add(condition[0], condition[1]);
                }
            }
            return body;
        }
    }
}
