/*
 * Asks the central server which edge servers serve a given organisation and platform. It wraps the
 * query's OrgId and PlatformCode as the single entry of a "list" array and posts it with a
 * 10-second timeout. It returns the "list" member of the typed result.
 */
using System.Collections.Generic;
using MireRa.Model.EdgeServ;
using MireRa.CommonUtils;
using Newtonsoft.Json.Linq;
using MireRa.Core;

namespace MireRa.Services
{
    /// <summary>
    /// 边缘服务器访问类。
    /// </summary>
    public class EdgeServAgent : IEdgeServAgent
    {
        /// <summary>
        /// 获取服务器地址信息。
        /// </summary>
        /// <param name="query">带服务器地址信息的查询实例。</param>
        /// <returns>返回一个包含服务器地址信息的系列。</returns>
        public IEnumerable<ServerInfoModel> GetServerInfo(EdgeServListQuery query)
        {
            // The request body has the shape {"list":[{"orgId":…,"platformCode":…}]}, which is one
            // element built from the query.
            JObject jsonObj = new JObject(
                new JProperty("list", new JArray(new JObject
                        (  new JProperty("orgId", query.OrgId),
                        new JProperty("platformCode", query.PlatformCode)
                    ))));
            // A result holding an empty list is passed into HttpPost alongside the body, and
            // HttpPost's return value replaces it.
            ListResult<List<ServerInfoModel>> res = new ListResult<List<ServerInfoModel>>(new List<ServerInfoModel>());
            res = HttpHelperEx.HttpPost<ListResult<List<ServerInfoModel>>>(AppConfig.EdgeServListUrl, jsonObj.ToString(), res, 10 * 1000, "application/json;charset=utf-8");
            return res.list;
        }
    }
}
