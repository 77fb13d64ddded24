/*
 * Query parameters for fetching summaries: the base paging and user data, plus a search time and a
 * version point that are written into the JSON request.
 */
using MireRa.Model;
using Newtonsoft.Json;

namespace MireRa.Models.Homework
{
    internal sealed class QuerySummariesParameters : QueryParameters
    {
        #region 属性

        [JsonProperty(PropertyName = "searchTime")]
        public string SearchTime { get; set; }

        [JsonProperty(PropertyName = "versionPoint")]
        public int Version
        {
            // Getter-only and constant, so every serialized request sends version 1.
            get { return 1; }
        }

        #endregion

        #region 构造函数

        public QuerySummariesParameters(User user, PageInfo pageInfo)
            : base(user, pageInfo)
        {
        }

        #endregion
    }
}
