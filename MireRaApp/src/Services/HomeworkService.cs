/*
 * Sends homework, exam and question requests to the course-centre web API and turns the replies
 * into results. Uploads and homework creation go through HttpHelper and EdgeServHttp and return
 * only an ID or a success flag. The query methods all go through PostAsync, which posts the
 * parameters as JSON on one shared HttpClient and lets DeserializeCallback build a RequestResult.
 * Request bodies carry the signed-in user from App.User and, for new homework, the current class
 * selection.
 */
using MireRa.CommonUtils;
using MireRa.Core;
using MireRa.EdgeServ;
using MireRa.Model;
using MireRa.Models;
using MireRa.Models.Homework;
using MireRa.ClassManager.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace MireRa.Services
{
    internal static class HomeworkService
    {
        /// <summary>
        /// Shared by every PostAsync call; its BaseAddress is set once in the static constructor,
        /// and every request URI here is resolved against it.
        /// </summary>
        private static readonly HttpClient httpClient;
        /// <summary>
        /// Used only when reading replies: JSON nulls are skipped instead of being assigned.
        /// </summary>
        private static readonly JsonSerializerSettings settings;

        /// <summary>
        /// Runs once before the class is first used. If building the Uri from WebAPIDomain throws,
        /// the wrapping KeyNotFoundException reaches callers inside a TypeInitializationException,
        /// and the class stays unusable for the rest of the process.
        /// </summary>
        static HomeworkService()
        {
            httpClient = new HttpClient(new HttpClientHandler() { UseProxy = false });

            settings = new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore };

            try
            {
                httpClient.BaseAddress = new Uri(AppConfig.Get("WebAPIDomain"));
            }
            catch (Exception ex)
            {
                throw new KeyNotFoundException("未找到键为“WebAPIDomain”配置节。", ex);
            }
        }

        #region 作业、考试、指导
        /// <summary>
        /// Posts a local file with the user's identity as form values and returns the ID of the
        /// first resource in a successful reply. It returns null for an empty response, a failed
        /// result, an empty or missing list, or any exception (logged as a warning), so callers
        /// must treat null as failure.
        /// </summary>
        public static string UploadFile(string fileUrl, string fileOldName, string url = "")
        {
            try
            {
                NameValueCollection values = new NameValueCollection();

                values.Add("userId", App.User.UserId);
                values.Add("userName", App.User.RealName);
                values.Add("loginPlatformCode", App.User.PlatformData.LoginPlantFormCode);
                values.Add("userSessionId", App.User.USessionId);
                values.Add("fileOldName", fileOldName);
                values.Add("platformCode", App.User.PlatformCode);

                string ret = HttpHelper.HttpUploadFile(url, fileUrl, values, "");

                if (string.IsNullOrEmpty(ret))
                    return null;

                JsonResultAgent jsonAgent = new JsonResultAgent(JObject.Parse(ret), "", "");
                if (jsonAgent.IsSucceed)
                {
                    var ids = jsonAgent.GetData<IList<ResourceInfo>>();

                    if (ids == null || ids.Count < 1)
                        return null;

                    return ids[0].ID;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Warning("作业附件上传失败：{0}", ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// 发布作业、考试
        /// </summary>
        /// <param name="userId">教师Id</param>
        /// <param name="hwType">作业类型 H-作业 ，E-考试</param>
        /// <param name="planFinishTime">计划完成时间</param>
        /// <param name="hwContent">作业内容</param>
        /// <param name="resourceList">资源Id</param>
        /// <param name="classList">班级列表</param>
        /// <param name="userName">用户真实名称</param>
        /// <returns></returns>
        public static bool AddHomework(string userId, string hwType, string planFinishTime
            , string hwContent, List<string> resourceList, List<Class> classList, string userName)
        {
            // Subject, textbook and chapter come from the current class selection, so CurrentClass
            // and its Subject must be set before calling.
            ClassModel model = ClassModel.CurrentClass;
            JObject jObject = new JObject(new JProperty("hwType", hwType)
                , new JProperty("hwContent", hwContent)
                , new JProperty("userId", userId)
                , new JProperty("userName", userName)
                , new JProperty("userSessionId", App.User.USessionId)
                , new JProperty("planFinishTime", planFinishTime)
                , new JProperty("platformCode", App.User.PlatformCode)
                , new JProperty("loginPlatformCode", App.User.PlatformData.LoginPlantFormCode)
                , new JProperty("subjectId", model.Subject.Id)
                , new JProperty("subjectName", model.Subject.ShortName)
                , new JProperty("textbookId", model.BookId)
                , new JProperty("textbookName", model.BookName)
                , new JProperty("chapterId", model.ChapterId)
                , new JProperty("chapterName", model.ChapterName));
            // The classes array is left out when no class is given; each entry carries the full
            // roster, so every class's StudentList must be non-null.
            if (classList != null && classList.Count > 0)
            {
                JArray jArray = new JArray();
                foreach (var item in classList)
                {
                    JObject @class = new JObject();
                    @class.Add(new JProperty("classId", item.ClassId));
                    @class.Add(new JProperty("className", item.ClassName));
                    // students is the same object as @class, so the roster is added to the class
                    // entry itself.
                    JObject students = @class;
                    JArray studentArray = new JArray();
                    foreach (var stm in item.StudentList)
                    {
                        studentArray.Add(new JObject(new JProperty("studentId", stm.UserId),
                            new JProperty("studentName", stm.RealName)));
                    }
                    students.Add("studentList", studentArray);
                    jArray.Add(students);
                }
                jObject.Add("classes", jArray);
            }

            if (resourceList != null && resourceList.Count > 0)
            {
                jObject.Add("resourceIds", new JArray(resourceList));
            }

            // Only the success flag of the reply reaches the caller, and exceptions from the post
            // are not caught here.
            return EdgeServHttp.HttpPostAgent(AppConfig.IsExistEdgeServ, AppConfig.GetHomeworkCreateUrl()
                , AppConfig.HomeworkAddUrl, jObject.ToString(), 10000, "application/json;charset=utf-8").IsSucceed;
        }

        #endregion

        #region 问题
        internal static async Task<RequestResult<QuestionSummary>> GetSummariesAsync(QuerySummariesParameters queryParameters)
        {
            // This path starts with a slash, so it resolves against the host root of BaseAddress,
            // while the other, relative paths resolve against BaseAddress's own path.
            return await PostAsync<QuestionSummary>("/coursecenter_api/hwGuidance/hwGuidanceListNew", queryParameters);
        }
        #endregion

        #region 获取详情
        internal static async Task<IRequestResult<IQuestionDetail>> GetDetailAsync(QueryParameters queryParameters)
        {
            // Chooses endpoint and reply type from the runtime type of the parameters; any other
            // QueryParameters subtype throws NotSupportedException without posting.
            switch (queryParameters)
            {
                case QueryGuidanceDetailParameters _:
                    // Returning RequestResult<GuidanceDetail> as IRequestResult<IQuestionDetail>
                    // compiles only because the interface's type parameter is covariant.
                    return await PostAsync<GuidanceDetail>(@"coursecenter_api/guidance/guidancePushDetail", queryParameters);
                case QueryHomeworkDetailParameters _:
                    return await PostAsync<HomeworkDetail>(@"coursecenter_api/homeWork/homeWorkDetailNew", queryParameters);
                case QueryExamDetailParameters _:
                    return await PostAsync<ExamDetail>(@"coursecenter_api/exampublish/analyzeView", queryParameters);
                default:
                    throw new NotSupportedException();
            }
        }
        #endregion

        #region 提交作业资源
        /// <summary>
        /// The caller chooses TResult, so it must match the shape of the reply's data field.
        /// </summary>
        internal static async Task<IRequestResult<TResult>> GetHomeworkSubmitStudentAsync<TResult>(QueryHomeworkStudentParameters queryParameters)
        {
            return await PostAsync<TResult>(@"coursecenter_api/homeWork/submitStudent", queryParameters);
        }
        #endregion

        #region 请求HTTP响应

        /// <summary>
        /// Serializes with default settings, so null members are sent as JSON nulls. Any exception
        /// while awaiting becomes a result with code "Failed" and the exception message, so callers
        /// check Success instead of catching.
        /// </summary>
        private static async Task<RequestResult<TResult>> PostAsync<TResult>(string requestUri, QueryParameters queryParameters)
        {
            try
            {
                return await httpClient.PostAsync<RequestResult<TResult>>(requestUri, new StringContent(JsonConvert.SerializeObject(queryParameters).ToString(), Encoding.UTF8, "application/json"), DeserializeCallback<TResult>);
            }
            catch (Exception ex)
            {
                return RequestResult.Create<TResult>("Failed", ex.Message, default);
            }
        }

        private static RequestResult<TResult> DeserializeCallback<TResult>(string value)
        {
            // A body that deserializes to null, e.g. the literal null, yields a Failed result
            // holding the raw body, so callers never receive null.
            var result = JsonConvert.DeserializeObject<RequestResult<TResult>>(value, settings);
            // 未知异常
            if (result == null)
                result = RequestResult.Create<TResult>("Failed", string.Format("JSON: {0}", value), default);
            return result;
        }

        #endregion
    }
}
