/*
 * Builds the JSON request bodies for homework, guidance and exam queries. The abstract base copies
 * the user id, session id, platform code and login platform code from a User at construction, so
 * every derived query carries the same identity fields. Each subclass adds the ids of what it
 * looks up. Setters are private, so all values are fixed once constructed.
 */
using MireRa.Model;
using Newtonsoft.Json;

namespace MireRa.Models.Homework
{
    /// <summary>
    /// 分页
    /// </summary>
    internal sealed class PageInfo
    {
        public PageInfo(int currPage, int pageSize)
        {
            CurrPage = currPage;
            PageSize = pageSize;
        }

        /// <summary>
        /// Serialized inside the query body under pageInfo as currPage and pageSize.
        /// </summary>
        [JsonProperty("currPage")]
        public int CurrPage { get; set; }

        [JsonProperty("pageSize")]
        public int PageSize { get; set; }
    }

    /// <summary>
    /// 查询参数：用户身份（与分页）
    /// </summary>
    internal abstract class QueryParameters
    {
        protected QueryParameters(User user, PageInfo pageInfo = null)
        {
            // user and its PlatformData are dereferenced directly, so a null user or a null
            // PlatformData throws here.
            UserId = user.UserId;
            UserSessionId = user.USessionId;
            PlatformCode = user.PlatformCode;
            LoginPlatformCode = user.PlatformData.LoginPlantFormCode;
            PageInfo = pageInfo;
        }

        [JsonProperty("userId")]
        public string UserId { get; private set; }

        [JsonProperty("userSessionId")]
        public string UserSessionId { get; private set; }

        [JsonProperty("platformCode")]
        public string PlatformCode { get; private set; }

        [JsonProperty("loginPlatformCode")]
        public string LoginPlatformCode { get; private set; }

        /// <summary>
        /// None of the derived classes passes a page, so for them PageInfo stays null and the key
        /// is left out of the JSON rather than sent as null.
        /// </summary>
        [JsonProperty("pageInfo", NullValueHandling = NullValueHandling.Ignore)]
        public PageInfo PageInfo { get; private set; }
    }

    internal sealed class QueryGuidanceDetailParameters : QueryParameters
    {
        public QueryGuidanceDetailParameters(User user, string guidanceId)
            : base(user)
        {
            GuidanceId = guidanceId;
        }

        [JsonProperty("guidanceId")]
        public string GuidanceId { get; private set; }
    }

    internal sealed class QueryHomeworkDetailParameters : QueryParameters
    {
        public QueryHomeworkDetailParameters(User user, string homeworkId, string classId)
            : base(user)
        {
            HomeworkId = homeworkId;
            ClassId = classId;
        }

        [JsonProperty("homeworkId")]
        public string HomeworkId { get; private set; }

        [JsonProperty("classId")]
        public string ClassId { get; private set; }
    }

    internal sealed class QueryExamDetailParameters : QueryParameters
    {
        public QueryExamDetailParameters(User user, string paperId)
            : base(user)
        {
            PaperId = paperId;
        }

        [JsonProperty("paperId")]
        public string PaperId { get; private set; }
    }

    /// <summary>
    /// 提交了作业的学生
    /// </summary>
    internal sealed class QueryHomeworkStudentParameters : QueryParameters
    {
        /// <summary>
        /// Same body shape as the homework detail query, without the class id.
        /// </summary>
        public QueryHomeworkStudentParameters(User user, string homeworkId)
            : base(user)
        {
            HomeworkId = homeworkId;
        }

        [JsonProperty("homeworkId")]
        public string HomeworkId { get; private set; }
    }
}
