/*
 * Collects the application's settings from the executable's appSettings section: service
 * endpoints, feature switches, numeric limits and communication protocol choices. Most endpoint
 * fields join a domain setting with a path setting. They are computed once, when the class is
 * first used, so later writes through Set do not change them. The paired Get*Url methods choose on
 * each call between a local edge node and the central service, and HttpCombine builds the edge
 * form. They use the edge node only when IsExistEdgeServ is true and CurrentServerInfo has a
 * non-blank LocationAddress. Typed properties read their key on every access and fall back to
 * fixed defaults, and Get<T> writes a default back to the file when a key is missing or cannot be
 * converted.
 */
using MireRa.CommonUtils.Logger;
using MireRa.Model.EdgeServ;
using System;
using System.Configuration;
using BelraTro.MireRa.Communication.Data;
using BelraTro.MireRa.Communication.Data.Command;


namespace MireRa.Core
{
    /// <summary>
    /// 配置文件
    /// </summary>
    public sealed class AppConfig
    {
        #region Service URL

        /// <summary>
        /// 获取帮助地址
        /// </summary>
        public readonly static string GetHelpUrl = Get("GetHelpUrl");
        /// <summary>
        /// Read as stored, with no domain prefix; a missing key leaves this field null.
        /// </summary>
        public readonly static string GetHelpUrl_Param = Get("GetHelpUrl_Param");

        // 获取用户平台信息（文件更新地址）
        public readonly static string GetUserPlatFormParamsUrl = Get("HTDomain") + Get("GetUserPlatFormParamsUrl");


        /// <summary>
        /// CMS类型
        /// </summary>
        public static string GetCmsType = "huijiaoyun";


        /// <summary>
        /// 登录Url
        /// </summary>
        public readonly static string LoginUrl = Get("HTDomain") + Get("LoginUrl");

        //登录URL基础地址
        public readonly static string LoginUrlPlatformInfo = Get("LoginUrlPlatformInfo");

        /// <summary>
        /// Both platform codes are raw setting values with no domain prefix.
        /// </summary>
        public readonly static string Nation_LoginPlatformCode = Get("Nation_LoginPlatformCode");
        public readonly static string Nation_PlatformCode = Get("Nation_PlatformCode");

        /// <summary>
        /// A missing domain key adds nothing, because concatenating null with a string gives just
        /// the string, so the field would hold only the path.
        /// </summary>
        public readonly static string ChoosePlatFormLoginUrl = Get("HTDomain") + Get("ChoosePlatFormLoginUrl");

        /// <summary>
        /// 接口地址
        /// </summary>
        public readonly static string ClientInterfaceUrl = ConfigurationManager.AppSettings["HTDomain"] + Get("ClientInterfaceUrl");

        //	课堂学生
        public readonly static string queryClassStudentReq = Get("queryClassStudentReq");
        /// <summary>
        /// 用户在线就绪时间 
        /// </summary>
        public readonly static string SynUserInfoUrl = ConfigurationManager.AppSettings["HDDomain"] + Get("SynUserInfoUrl");

        /// <summary>
        /// 用户积分同步
        /// </summary>
        public readonly static string UserScore = ConfigurationManager.AppSettings["HDDomain"] + Get("UserScore");



        /// <summary>
        /// 使用密码验证 
        /// </summary>
        public static string FindPasswordUrl;


        // 扫码URL
        public readonly static string LoginFlagCheck = Get("LoginFlagCheck");
        /// <summary>
        /// The scan-login endpoints hold only their configured value, with no domain put in front.
        /// </summary>
        public readonly static string PostQRLoginStatus = Get("PostQRLoginStatus");
        public readonly static string PostLocalIPInfo = Get("PostLocalIPInfo");

        /// <summary>
        /// 边缘节点URL
        /// </summary>
        public readonly static string EdgeServListUrl = Get("EdgeCenterDomain") + Get("EdgeServList");
        /// <summary>
        /// Unlike EdgeServListUrl, these edge values carry no domain. The Get*Url methods append
        /// them to an edge node's LocationAddress through HttpCombine, so each must start with its
        /// own separator, such as "/list".
        /// </summary>
        public readonly static string EdgeServResourceListUrl = Get("EdgeServResourceList");
        public readonly static string EdgeServCoursewareListUrl = Get("EdgeServCoursewareList");
        /// <summary>
        /// This value is a format template. GetDownLoadCoursewareUrl passes it to string.Format
        /// with the file id as argument {0}, so the id appears only if the template contains that
        /// placeholder.
        /// </summary>
        public readonly static string EdgeServDownLoadCoursewareUrl = Get("EdgeServDownLoadCourseware");
        public readonly static string EdgeServDownLoadResUrl = Get("EdgeServDownLoadRes");
        public readonly static string EdgeServUpLoadResUrl = Get("EdgeServUpLoadRes");
        public readonly static string EdgeServDeleteResUrl = Get("EdgeServDeleteRes");
        public readonly static string EdgeServHomeworkCreateUrl = Get("EdgeServHomeworkCreate");
        public readonly static string EdgeServHomeworkUploadUrl = Get("EdgeServHomeworkUpload");
        public readonly static string EdgeServHomeworkListUrl = Get("EdgeServHomeworkList");
        public readonly static string EdgeServHomeworkDetailUrl = Get("EdgeServHomeworkDetail");

        public readonly static string Edge_CreateFidUrl = Get("Edge_CreateFidUrl");
        public readonly static string Edge_FileResumeUrl = Get("Edge_FileResumeUrl");
        public readonly static string Edge_UncompletedFilesUrl = Get("Edge_UncompletedFilesUrl");
        public readonly static string Edge_DeleteUncompleteFilesUrl = Get("Edge_DeleteUncompleteFiles");
        public readonly static string Edge_ClassroomCreateUrl = Get("Edge_ClassroomCreate");
        public readonly static string Edge_ClassroomFileResumeUrl = Get("Edge_ClassroomFileResume");
        /// <summary>
        /// This reads the same QueryClassRoomFileLogger key as ClassroomUncompletedFiles, so the
        /// edge and central unfinished-file queries share one path under different hosts.
        /// </summary>
        public readonly static string Edge_QueryClassRoomFileLogger = Get("Edge_QueryClassRoomFileLogger");
        public readonly static string Edge_UploadClassroomUrl = Get("Edge_UploadClassroomUrl");
        /// <summary>
        /// Edge paths used by the question, exam paper and analysis getters further down.
        /// </summary>
        public readonly static string EdgeServGetMyQuestionList = Get("EdgeServGetMyQuestionList");
        public readonly static string EdgeServGetQuesAnaly = Get("EdgeServGetQuesAnaly");
        public readonly static string EdgeServExamPapersList = Get("EdgeServExamPapersList");
        public readonly static string EdgeServAnalyzeView = Get("EdgeServAnalyzeView");

        //点评器widget        
        public readonly static string StatisticsWidgetInfo = ConfigurationManager.AppSettings["HDDomain"] + Get("StatisticsWidgetInfo");
        /// <summary>
        /// 网络检测URL
        /// </summary>
        public readonly static string TestNetWorkUrl = ConfigurationManager.AppSettings["HTDomain"] + Get("TestNetWorkUrl");

        /// <summary>
        /// 教材
        /// </summary>
        public readonly static string QueryPeriodsUrl = ConfigurationManager.AppSettings["WebAPIDomain"] + Get("QueryPeriodsUrl");
        /// <summary>
        /// All textbook lookups share the WebAPIDomain prefix, so changing that one key changes
        /// every one of them, but only on the next start, since these fields are fixed at type
        /// initialization.
        /// </summary>
        public readonly static string QuerySubjectsUrl = ConfigurationManager.AppSettings["WebAPIDomain"] + Get("QuerySubjectsUrl");
        public readonly static string QueryEditionsUrl = ConfigurationManager.AppSettings["WebAPIDomain"] + Get("QueryEditionsUrl");
        public readonly static string QueryVolumesUrl = ConfigurationManager.AppSettings["WebAPIDomain"] + Get("QueryVolumesUrl");
        public readonly static string QueryMyBooksUrl = ConfigurationManager.AppSettings["WebAPIDomain"] + Get("QueryMyBooksUrl");
        /// <summary>
        /// This field is not readonly, unlike its neighbours, so code can replace its value at run
        /// time.
        /// </summary>
        public static string QueryCatalogUrl = ConfigurationManager.AppSettings["WebAPIDomain"] + Get("QueryCatalogUrl");

        /// <summary>
        /// 授权提醒日数 
        /// </summary>
        public readonly static int RemindDays = 30;

        /// <summary>
        /// 授权查询URL (老接口，可以是共享授权)
        /// </summary>
        public readonly static string LicenceQuery = ConfigurationManager.AppSettings["AuthDomain"] + Get("LicenceQuery");

        /// <summary>
        /// 授权绑定URL (老接口，可以是共享授权)
        /// </summary>
        public readonly static string LicenceBinding = ConfigurationManager.AppSettings["AuthDomain"] + Get("LicenceBinding");

        /// <summary>
        /// 授权绑定URL (新接口，独占授权)
        /// </summary>
        public readonly static string LicenceBinding2 = ConfigurationManager.AppSettings["AuthDomain"] + Get("LicenceBinding2");

        /// <summary>
        /// 授权验证URL (老接口，可以是共享授权)
        /// </summary>
        public readonly static string LicenceValidate = ConfigurationManager.AppSettings["AuthDomain"] + Get("LicenceValidate");

        /// <summary>
        /// 授权验证URL (新接口，独占授权)
        /// </summary>
        public readonly static string LicenceValidate2 = ConfigurationManager.AppSettings["AuthDomain"] + Get("LicenceValidate2");

        /// <summary>
        /// 授权找回URL (老接口，可以是共享授权)
        /// </summary>
        public readonly static string LicenceRecover = ConfigurationManager.AppSettings["AuthDomain"] + Get("LicenceRecover");

        /// <summary>
        /// 授权找回URL (新接口，独占授权)
        /// </summary>
        public readonly static string LicenceRecover2 = ConfigurationManager.AppSettings["AuthDomain"] + Get("LicenceRecover2");

        /// <summary>
        /// 升级授权系统地址
        /// </summary>
        public readonly static string ServicesAuthorization = ConfigurationManager.AppSettings["HTDomain"] + Get("ServicesAuthorization");

        /// <summary>
        /// DeveloperKey
        /// </summary>
        public readonly static string DeveloperKey = Get("developerKey");

        /// <summary>
        /// AppKey
        /// </summary>
        public readonly static string AppKey = Get("appKey");

        /// <summary>
        /// 移动班牌Web服务URL
        /// </summary>
        public readonly static string CloudUrl = Get("cloudUrl");

        /// <summary>
        /// 移动班牌Web服务CapKey
        /// </summary>
        public readonly static string CapKey = Get("capKey");


        // 课堂实录URL
        public readonly static string ClassroomCreate = ConfigurationManager.AppSettings["WebAPIDomain"] + Get("ClassroomCreate");
        public readonly static string ClassroomFileResume = ConfigurationManager.AppSettings["WebAPIDomain"] + Get("ClassroomFileResume");
        /// <summary>
        /// Built from the QueryClassRoomFileLogger key, not from a key named after the field.
        /// </summary>
        public readonly static string ClassroomUncompletedFiles = ConfigurationManager.AppSettings["WebAPIDomain"] + Get("QueryClassRoomFileLogger");
        /// <summary>
        /// Central fallback that GetUploadClassroomUrl returns when no edge node applies.
        /// </summary>
        public readonly static string UploadClassroomUrl = ConfigurationManager.AppSettings["WebAPIDomain"] + Get("UploadClassroomUrl");
        public readonly static string QueryMyClassroomListUrl = ConfigurationManager.AppSettings["WebAPIDomain"] + Get("QueryMyClassroomListUrl");

        // 课件URL
        public static string CMS_CreateFidUrl = ConfigurationManager.AppSettings["CMSDomain"] + Get("CMS_CreateFidUrl");
        /// <summary>
        /// The CMS_ group can be assigned and uses CMSDomain. GetConfigParam answers for the same
        /// names with edge addresses, not with these values.
        /// </summary>
        public static string CMS_FileResumeUrl = ConfigurationManager.AppSettings["CMSDomain"] + Get("CMS_FileResumeUrl");
        public static string CMS_UncompletedFilesUrl = ConfigurationManager.AppSettings["CMSDomain"] + Get("CMS_UncompletedFilesUrl");
        public static string CMS_DeleteUncompleteFiles = ConfigurationManager.AppSettings["CMSDomain"] + Get("CMS_DeleteUncompleteFiles");
        public static string GetDownLoadCoursewareUrl(string fid)
        {
            // Edge use needs all three checks, because the flag alone is not enough without a
            // server record that has a non-blank address. The same condition guards every
            // edge-aware getter below.
            if (
                isExistEdgeServ &&
                CurrentServerInfo != null &&
                !string.IsNullOrWhiteSpace(CurrentServerInfo.LocationAddress)
               )
            {
                return HttpCombine(CurrentServerInfo.LocationAddress, string.Format(EdgeServDownLoadCoursewareUrl, fid)); ;
            }

            // With no logged-in user there is no session id or platform code, so the result is an
            // empty string rather than a URL.
            if (App.User == null)
            {
                return string.Empty;
            }

            // Central route: BuildDonwloadCoursewareURL appends fid, session id and platform code
            // as query parameters to DownCoursewareUrl.
            return BuildDonwloadCoursewareURL(fid, App.User.USessionId, App.User.PlatformCode);
        }

        // 资源URL
        public readonly static string ResourceTypeName = Get("ResourceTypeName");
        /// <summary>
        /// The resource type name and id are raw values with no domain.
        /// </summary>
        public readonly static string ResourceTypeID = Get("ResourceTypeID");
        public readonly static string QueryMyResourceListUrl = Get("WebAPIDomain") + Get("QueryMyResourceListUrl");
        /// <summary>
        /// Central upload and delete endpoints, used when no edge node applies.
        /// </summary>
        public readonly static string UploadResourceUrl = ConfigurationManager.AppSettings["WebAPIDomain"] + Get("UploadResourceUrl");
        public readonly static string DeleteResourceUrl = ConfigurationManager.AppSettings["WebAPIDomain"] + Get("DeleteResourceUrl");

        /// <summary>
        /// Returns the edge resource list address when an edge node applies, else the central
        /// QueryMyResourceListUrl. The choice is made on each call, so a change to IsExistEdgeServ
        /// or CurrentServerInfo takes effect at once.
        /// </summary>
        public static string GetMyResourceListUrl()
        {
            if (
                isExistEdgeServ &&
                CurrentServerInfo != null &&
                !string.IsNullOrWhiteSpace(CurrentServerInfo.LocationAddress)
               )
            {
                return HttpCombine(CurrentServerInfo.LocationAddress, EdgeServResourceListUrl);
            }
            return QueryMyResourceListUrl;
        }

        /// <summary>
        /// Uploads use the same per-call choice; the edge form has no domain setting of its own,
        /// only the node address.
        /// </summary>
        public static string GetUploadResourceUrl()
        {
            if (
                isExistEdgeServ &&
                CurrentServerInfo != null &&
                !string.IsNullOrWhiteSpace(CurrentServerInfo.LocationAddress)
               )
            {
                return HttpCombine(CurrentServerInfo.LocationAddress, EdgeServUpLoadResUrl);
            }
            return UploadResourceUrl;
        }

        /// <summary>
        /// Deletion follows the same rule, so uploads and deletes reach the same host whenever the
        /// edge state is unchanged between calls.
        /// </summary>
        public static string GetDeleteResourceUrl()
        {
            if (
                isExistEdgeServ &&
                CurrentServerInfo != null &&
                !string.IsNullOrWhiteSpace(CurrentServerInfo.LocationAddress)
               )
            {
                return HttpCombine(CurrentServerInfo.LocationAddress, EdgeServDeleteResUrl);
            }
            return DeleteResourceUrl;
        }


        /// <summary>
        /// DownCoursewareUrl is the base to which BuildDonwloadCoursewareURL adds its query string.
        /// </summary>
        public readonly static string QueryMyCoursewareListUrl = ConfigurationManager.AppSettings["WebAPIDomain"] + Get("QueryMyCoursewareListUrl");
        public readonly static string DownCoursewareUrl = ConfigurationManager.AppSettings["WebAPIDomain"] + Get("DownCoursewareUrl");
        /// <summary>
        /// Courseware listing picks the edge path EdgeServCoursewareListUrl or the central list URL
        /// by the same test.
        /// </summary>
        public static string GetMyCoursewareListUrl()
        {
            if (
                isExistEdgeServ &&
                CurrentServerInfo != null &&
                !string.IsNullOrWhiteSpace(CurrentServerInfo.LocationAddress)
               )
            {
                return HttpCombine(CurrentServerInfo.LocationAddress, EdgeServCoursewareListUrl);
            }
            return QueryMyCoursewareListUrl;
        }
        // 作业
        public readonly static string HomeworkUploadUrl = ConfigurationManager.AppSettings["WebAPIDomain"] + Get("HomeworkUploadUrl");
        /// <summary>
        /// The central create endpoint is HomeworkAddUrl; GetHomeworkCreateUrl pairs it with the
        /// edge EdgeServHomeworkCreate path.
        /// </summary>
        public readonly static string HomeworkAddUrl = ConfigurationManager.AppSettings["WebAPIDomain"] + Get("HomeworkAddUrl");
        /// <summary>
        /// Get reads the same appSettings entry as the direct indexer used above, so both forms of
        /// prefix give the same result.
        /// </summary>
        public readonly static string HomeworkListUrl = Get("WebAPIDomain") + Get("HomeworkListUrl");
        public readonly static string HomeworkDetailUrl = Get("WebAPIDomain") + Get("HomeworkDetailUrl");

        public static string GetHomeworkCreateUrl()
        {
            if (
                isExistEdgeServ &&
                CurrentServerInfo != null &&
                !string.IsNullOrWhiteSpace(CurrentServerInfo.LocationAddress)
               )
            {
                return HttpCombine(CurrentServerInfo.LocationAddress, EdgeServHomeworkCreateUrl);
            }
            return HomeworkAddUrl;
        }
        public static string GetHomeworkUploadUrl()
        {
            if (
                isExistEdgeServ &&
                CurrentServerInfo != null &&
                !string.IsNullOrWhiteSpace(CurrentServerInfo.LocationAddress)
               )
            {
                return HttpCombine(CurrentServerInfo.LocationAddress, EdgeServHomeworkUploadUrl);
            }
            return HomeworkUploadUrl;
        }

        public static string GetHomeworkListUrl()
        {
            if (
                isExistEdgeServ &&
                CurrentServerInfo != null &&
                !string.IsNullOrWhiteSpace(CurrentServerInfo.LocationAddress)
               )
            {
                return HttpCombine(CurrentServerInfo.LocationAddress, EdgeServHomeworkListUrl);
            }
            return HomeworkListUrl;
        }
        public static string GetHomeworkDetailUrl()
        {
            if (
                isExistEdgeServ &&
                CurrentServerInfo != null &&
                !string.IsNullOrWhiteSpace(CurrentServerInfo.LocationAddress)
               )
            {
                return HttpCombine(CurrentServerInfo.LocationAddress, EdgeServHomeworkDetailUrl);
            }
            return HomeworkDetailUrl;
        }


        #region 习题

        /// <summary>
        /// These are the central fallbacks for questions, each with an edge twin among the EdgeServ
        /// fields, chosen by the getters below. ViewAnswerSheet has no edge twin.
        /// </summary>
        public readonly static string MyQuestionListUrl = Get("WebAPIDomain") + Get("GetMyQuestionList");
        public readonly static string GetQuesAnaly = Get("WebAPIDomain") + Get("GetQuesAnaly");
        public readonly static string ExamPapersList = Get("WebAPIDomain") + Get("ExamPapersList");
        public readonly static string AnalyzeView = ConfigurationManager.AppSettings["WebAPIDomain"] + Get("AnalyzeView");
        public readonly static string ViewAnswerSheet = ConfigurationManager.AppSettings["WebAPIDomain"] + Get("ViewAnswerSheet");

        public static string GetConfigParam(string name)
        {
            string result = string.Empty;
            switch (name)
            {
                case "CMS_CreateFidUrl":
                    result = HttpCombine(CurrentServerInfo.LocationAddress, Edge_CreateFidUrl);
                    break;
                case "CMS_FileResumeUrl":
                    result = HttpCombine(CurrentServerInfo.LocationAddress, Edge_FileResumeUrl);
                    break;
                case "CMS_UncompletedFilesUrl":
                    result = HttpCombine(CurrentServerInfo.LocationAddress, Edge_UncompletedFilesUrl);
                    break;
                case "CMS_DeleteUncompleteFiles":
                    result = HttpCombine(CurrentServerInfo.LocationAddress, Edge_DeleteUncompleteFilesUrl);
                    break;
                case "IsExistEdgeServ":
                    // bool.ToString gives "True" or "False", capitalised.
                    result = isExistEdgeServ.ToString();
                    break;
                default:
                    break;
            }
            return result;
        }
        /// <summary>
        /// Returns an edge classroom endpoint for one of four names. It gives an empty string when
        /// no edge node applies or the name is not recognised. It has no central fallback, so the
        /// empty string is the only sign that no edge address exists.
        /// </summary>
        public static string GetClassroomAddress(string name)
        {
            string result = string.Empty;

            if (
                isExistEdgeServ &&
                CurrentServerInfo != null &&
                !string.IsNullOrWhiteSpace(CurrentServerInfo.LocationAddress)
               )
            {
                switch (name)
                {
                    case "Classroom_CreateFidUrl":
                        result = HttpCombine(CurrentServerInfo.LocationAddress, Edge_ClassroomCreateUrl);
                        break;
                    case "Classroom_FileResumeUrl":
                        result = HttpCombine(CurrentServerInfo.LocationAddress, Edge_ClassroomFileResumeUrl);
                        break;
                    case "Classroom_UncompletedFilesUrl":
                        result = HttpCombine(CurrentServerInfo.LocationAddress, Edge_QueryClassRoomFileLogger);
                        break;
                    case "Classroom_UploadClassroomUrl":
                        result = HttpCombine(CurrentServerInfo.LocationAddress, Edge_UploadClassroomUrl);
                        break;
                    default:
                        break;
                }
            }

            return result;
        }
        /// <summary>
        /// Unlike GetClassroomAddress, this falls back to the central UploadClassroomUrl, not to an
        /// empty string.
        /// </summary>
        public static string GetUploadClassroomUrl()
        {
            if (
                isExistEdgeServ &&
                CurrentServerInfo != null &&
                !string.IsNullOrWhiteSpace(CurrentServerInfo.LocationAddress)
               )
            {
                return HttpCombine(CurrentServerInfo.LocationAddress, Edge_UploadClassroomUrl);
            }
            return UploadClassroomUrl;
        }
        /// <summary>
        /// Question lists use the same edge-or-central choice as the resource getters.
        /// </summary>
        public static string GetMyQuestionListUrl()
        {
            if (
                isExistEdgeServ &&
                CurrentServerInfo != null &&
                !string.IsNullOrWhiteSpace(CurrentServerInfo.LocationAddress)
               )
            {
                return HttpCombine(CurrentServerInfo.LocationAddress, EdgeServGetMyQuestionList);
            }
            return MyQuestionListUrl;
        }
        /// <summary>
        /// The fallback returned here is the field GetQuesAnaly, which shares its name stem with
        /// this method.
        /// </summary>
        public static string GetQuesAnalyUrl()
        {
            if (
                isExistEdgeServ &&
                CurrentServerInfo != null &&
                !string.IsNullOrWhiteSpace(CurrentServerInfo.LocationAddress)
               )
            {
                return HttpCombine(CurrentServerInfo.LocationAddress, EdgeServGetQuesAnaly);
            }
            return GetQuesAnaly;
        }
        /// <summary>
        /// Exam paper lists follow the same rule, falling back to ExamPapersList.
        /// </summary>
        public static string GetExamPapersListUrl()
        {
            if (
                isExistEdgeServ &&
                CurrentServerInfo != null &&
                !string.IsNullOrWhiteSpace(CurrentServerInfo.LocationAddress)
               )
            {
                return HttpCombine(CurrentServerInfo.LocationAddress, EdgeServExamPapersList);
            }
            return ExamPapersList;
        }
        /// <summary>
        /// Analysis view falls back to the central AnalyzeView field.
        /// </summary>
        public static string GetAnalyzeViewUrl()
        {
            if (
                isExistEdgeServ &&
                CurrentServerInfo != null &&
                !string.IsNullOrWhiteSpace(CurrentServerInfo.LocationAddress)
               )
            {
                return HttpCombine(CurrentServerInfo.LocationAddress, EdgeServAnalyzeView);
            }
            return AnalyzeView;
        }
        #endregion

        #endregion

        #region Http 请求

        /// <summary>
        /// 生成下载课件URL
        /// </summary>
        /// <param name="fid"></param>
        /// <param name="usessionid"></param>
        /// <param name="platformCode"></param>
        /// <returns></returns>
        public static string BuildDonwloadCoursewareURL(string fid, string usessionid, string platformCode)
        {
            // Values are inserted verbatim with no escaping: base D, fid f1, session s and
            // platform p give D?fId=f1&userSessionId=s&platformCode=p.
            return string.Format("{0}?fId={1}&userSessionId={2}&platformCode={3}", DownCoursewareUrl, fid, usessionid, platformCode);
        }

        /// <summary>
        /// 获取源动有道词典API
        /// </summary>
        /// <returns></returns>
        public static string GetYouDaoUrl()
        {
            // The settings are read on every call, unlike the static endpoint fields. The result
            // ends with an empty q= parameter, so the word to look up is appended to the returned
            // string, while the other parameters are fixed in the template.
            return string.Format("{0}?keyfrom={1}&key={2}&type=data&doctype=json&version=1.1&only=dict&q=",
                ConfigurationManager.AppSettings["YouDaoApi"],
                ConfigurationManager.AppSettings["YouDaoKeyFrom"],
                 ConfigurationManager.AppSettings["YouDaoKey"]);
        }

        #endregion

        #region 1.0版本 公共属性，来源于App.Config

        public readonly static string QrCodeDownloadMobUrl = Get("QrCodeDownloadMobUrl");


        /// <summary>
        /// Read once at type initialization; null when the Version key is absent.
        /// </summary>
        public readonly static string SoftwareVersion = ConfigurationManager.AppSettings["Version"];


        /// <summary>
        /// 添加错题本网址
        /// </summary>
        public static string ErrorNoteAddUrl = Get("ErrorNoteAddUrl");
        
        

        /// <summary>
        /// Read on every access through Get&lt;double&gt;, so edits made by Set show up at once.
        /// </summary>
        public static double BarrageSpeed
        {
            get
            {
                // When the key is missing or not a number, Get<double> returns 0 and writes "0"
                // back to the config file. The check below then turns 0 into 5, so the file holds
                // 0 while callers see 5.
                double barrageSpeed = Get<double>("BarrageSpeed");
                // Negative values are replaced by 5 as well.
                if (barrageSpeed <= 0.0D)
                {
                    barrageSpeed = 5.0D;
                }

                return barrageSpeed;
            }
        }

        // 最大校区教室数量
        private static int maxClientCount = int.MaxValue;

        /// <summary>
        /// 最大校区教室数量
        /// </summary>
        public static int MaxClientCount
        {
            get { return maxClientCount; }
            set
            {
                // There is no bounds check, so any value, zero or negative included, replaces the
                // int.MaxValue default.
                maxClientCount = value;
            }
        }

        /// <summary>
        /// 文件大小
        /// 单位：兆
        /// </summary>
        public static int FileSendMaximumSize
        {
            get
            {
                // Same pattern as BarrageSpeed: a missing or invalid value stores 0 in the file
                // through Get<int>, and zero or a negative value returns 100 megabytes.
                int fileSendMaximumSize = Get<int>("FileSendMaximumSize");
                if (fileSendMaximumSize <= 0)
                {
                    fileSendMaximumSize = 100;
                }
                return fileSendMaximumSize;
            }
        }
        /// <summary>
        /// 判断是否网络连接正常
        /// </summary>
        private static bool _isOnline = true;

        /// <summary>
        /// 判断是否网络连接正常
        /// </summary>
        public static bool IsOnline
        {
            get { return AppConfig._isOnline; }
            set
            {
                // Only a real change is passed on, so repeated assignments of the same value never
                // touch App.IsOnline.
                if (value != AppConfig._isOnline)
                {
                    // App.IsOnline is assigned before the local field, so anything that reads
                    // AppConfig.IsOnline while that assignment runs still sees the previous value.
                    App.IsOnline = value;

                    AppConfig._isOnline = value;
                }
            }
        }


        /// <summary>
        /// 静默下载功能  是否研发
        /// </summary>
        private static bool isActive = true;
        /// <summary>
        /// 静默下载功能是否启用
        /// </summary>
        public static bool IsActive
        {
            get { return isActive; }
            set { isActive = value; }
        }

        /// <summary>
        /// 是否存在边缘节点 已经是否上线
        /// </summary>
        private static bool isExistEdgeServ = false;
        /// <summary>
        /// 是否存在边缘节点
        /// </summary>
        public static bool IsExistEdgeServ
        {
            get
            {
                // The flag starts false, so every getter returns central addresses until it is set
                // to true.
                return isExistEdgeServ;
            }
            set
            {
                // Assigning the flag switches every edge-aware getter at once. Edge addresses are
                // used only when CurrentServerInfo also holds a non-blank LocationAddress, so both
                // must be set.
                isExistEdgeServ = value;
            }
        }

        /// <summary>
        /// 当前边缘节点服务器信息
        /// </summary>
        public static ServerInfoModel CurrentServerInfo { get; set; }
        #endregion

        #region 通讯协议（专用方法）

        /// <summary>
        /// Each protocol property reads its key again on every access. Enum.TryParse accepts a
        /// member name, matched case-sensitively, or a numeric string. A missing or unparseable key
        /// gives the fixed default.
        /// </summary>
        public static CommandProtocolType WritingCollectProtocolType
        {
            get
            {
                // On failure TryParse overwrites this starting value with
                // default(CommandProtocolType), so the failure branch returns the default itself
                // rather than relying on protocolType.
                var protocolType = CommandProtocolType.BasicProtocol;
                if (AppConfig.TryGetCommandProtocolType("WritingCollectProtocolType", out protocolType))
                {
                    return protocolType;
                }
                else
                {
                    return CommandProtocolType.BasicProtocol;
                }
            }
        }

        public static CommandProtocolType ClassAnswerVoteProtocolType
        {
            get
            {
                var protocolType = CommandProtocolType.BasicProtocol;
                if (AppConfig.TryGetCommandProtocolType("ClassAnswerVoteProtocolType", out protocolType))
                {
                    return protocolType;
                }
                else
                {
                    return CommandProtocolType.BasicProtocol;
                }
            }
        }

        public static CommandProtocolType ClasssAnswerResponderProtocolType
        {
            get
            {
                var protocolType = CommandProtocolType.BasicProtocol;
                if (AppConfig.TryGetCommandProtocolType("ClasssAnswerResponderProtocolType", out protocolType))
                {
                    return protocolType;
                }
                else
                {
                    return CommandProtocolType.BasicProtocol;
                }
            }
        }

        public static CommandProtocolType ClassAnswerHandUpProtocolType
        {
            get
            {
                var protocolType = CommandProtocolType.BasicProtocol;
                if (AppConfig.TryGetCommandProtocolType("ClassAnswerHandUpProtocolType", out protocolType))
                {
                    return protocolType;
                }
                else
                {
                    return CommandProtocolType.BasicProtocol;
                }
            }
        }

        public static CommandProtocolType ClasssExamProtocolType
        {
            get
            {
                var protocolType = CommandProtocolType.BasicProtocol;
                if (AppConfig.TryGetCommandProtocolType("ClasssExamProtocolType", out protocolType))
                {
                    return protocolType;
                }
                else
                {
                    return CommandProtocolType.BasicProtocol;
                }
            }
        }

        public static CommandProtocolType StudentScreenMonitorInSmallModeProtocolType
        {
            get
            {
                var protocolType = CommandProtocolType.BasicProtocol;
                if (AppConfig.TryGetCommandProtocolType("StudentScreenMonitorInSmallModeProtocolType", out protocolType))
                {
                    return protocolType;
                }
                else
                {
                    return CommandProtocolType.BasicProtocol;
                }
            }
        }

        /// <summary>
        /// Big-mode monitoring falls back to ScreenProtocol, not BasicProtocol, when its key is
        /// absent or invalid.
        /// </summary>
        public static CommandProtocolType StudentScreenMonitorInBigModeProtocolType
        {
            get
            {
                var protocolType = CommandProtocolType.ScreenProtocol;
                if (AppConfig.TryGetCommandProtocolType("StudentScreenMonitorInBigModeProtocolType", out protocolType))
                {
                    return protocolType;
                }
                else
                {
                    return CommandProtocolType.ScreenProtocol;
                }
            }
        }


        /// <summary>
        /// The student shower also falls back to ScreenProtocol.
        /// </summary>
        public static CommandProtocolType StudentShowerProtocolType
        {
            get
            {
                var protocolType = CommandProtocolType.ScreenProtocol;
                if (AppConfig.TryGetCommandProtocolType("StudentShowerProtocolType", out protocolType))
                {
                    return protocolType;
                }
                else
                {
                    return CommandProtocolType.ScreenProtocol;
                }
            }
        }



        /// <summary>
        /// 答题卡通讯协议
        /// </summary>
        public static CommandProtocolType AnswerCardProtocolType
        {
            // The answer card falls back to BasicProtocol like the other classroom interactions.
            get
            {
                var protocolType = CommandProtocolType.BasicProtocol;
                if (AppConfig.TryGetCommandProtocolType("AnswerCardProtocolType", out protocolType))
                {
                    return protocolType;
                }
                else
                {
                    return CommandProtocolType.BasicProtocol;
                }
            }
        }
        #endregion

        #region 课堂专用公共属性
        /// <summary>
        /// 通信协议版本
        /// </summary>
        public static CommunicationProtocolVersion CommunicationProtocolVersion
        {
            // A missing, blank or non-numeric value keeps MultiSend. Any integer is cast to the
            // enum without checking that it names a defined member, so 99 gives an unnamed value.
            get
            {
                var version = CommunicationProtocolVersion.MultiSend;
                string versionStr = string.Empty;
                try
                {
                    // The AppSettings access can throw ConfigurationErrorsException when the
                    // config file cannot be loaded; the empty catch leaves versionStr empty, so
                    // the default applies.
                    versionStr = ConfigurationManager.AppSettings["CommunicationProtocolVersion"];
                }
                catch { }

                int tmpValue = default(int);
                if (!string.IsNullOrWhiteSpace(versionStr))
                {
                    if (int.TryParse(versionStr, out tmpValue))
                    {
                        version = (CommunicationProtocolVersion)tmpValue;
                    }
                }
                return version;
            }
        }

        /// <summary>
        /// 学生展示类型
        /// </summary>
        public static bool IsStudentShowNewSolution
        {
            get
            {
                bool isShowNewSolution = false;
                string showType = string.Empty;
                try
                {
                    showType = ConfigurationManager.AppSettings["StudentShowType"];
                }
                catch { }

                // Only the exact string "1" turns this on. " 1" or "true" leave it false, because
                // string.Equals compares ordinally and nothing is trimmed.
                if (!string.IsNullOrWhiteSpace(showType) && showType.Equals("1"))
                {
                    isShowNewSolution = true;
                }

                return isShowNewSolution;
            }
        }

        /// <summary>
        /// 读取配置文件 [CountOfClientsInCritical]。
        /// 作用：定义在班学生数量 （课堂）
        /// </summary>
        public static int CountOfClientsInCritical
        {
            get
            {
                int count = 0;

                string countString = string.Empty;

                // 未找到 键 [CountOfClientsInCritical] ，为空。
                try
                {
                    // A read failure is swallowed and leaves countString empty, which the parse
                    // step treats like a missing key.
                    countString = ConfigurationManager.AppSettings["CountOfClientsInCritical"];
                }
                catch { }

                var tmpValue = default(int);
                // A missing or non-numeric value leaves tmpValue at 0, so the result is 0; a
                // parsed number is returned as read.
                if (int.TryParse(countString, out tmpValue) || tmpValue >= 0)
                {
                    count = tmpValue;
                }

                return count;
            }
        }
        #endregion

        #region 动作
        /// <summary>
        /// 新增或修改配置项
        /// </summary>
        /// <param name="key">配置文件节点 key</param>
        /// <param name="value">配置文件节点 value</param>
        public static void Set(string key, string value)
        {
            try
            {
                // Opens the executable's own config file, not a per-user one, then adds the key or
                // overwrites its value.
                System.Configuration.Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                KeyValueConfigurationCollection cfg = config.AppSettings.Settings;

                if (cfg[key] == null)
                {
                    cfg.Add(key, value);
                }
                else
                {
                    cfg[key].Value = value;
                }

                // Saving with Full writes every property back, not only the changed one.
                // RefreshSection must follow, or ConfigurationManager would keep serving the
                // cached old value to Get and Get<T>. Static fields that are already initialised
                // keep their old values either way.
                config.Save(ConfigurationSaveMode.Full);
                System.Configuration.ConfigurationManager.RefreshSection("appSettings");
            }
            catch (Exception e)
            {
                // Any failure, such as a file that cannot be written, is logged with the key and
                // value and then swallowed, so Set returns normally even when nothing was saved.
                Log.Error("配置文件 Set 方法异常。Key: {0}, Value: {1}。{2}{3}", key, value, Environment.NewLine, e.ToString());
            }
        }

        /// <summary>
        /// 获取配置项
        /// </summary>
        /// <param name="key">配置文件节点 key</param>
        /// <returns>返回配置文件节点 value。未找到，返回 Null</returns>
        public static string Get(string key)
        {
            // Returns null for a missing key; the concatenated endpoint fields above then hold
            // only their other part.
            return ConfigurationManager.AppSettings[key];
        }

        /// <summary>
        /// 获取配置项
        /// </summary>
        /// <typeparam name="T">模板类型</typeparam>
        /// <param name="key">配置文件节点 key</param>
        /// <param name="defaultValue">默认返回值</param>
        /// <returns>键值。未找到或发生异常，则返回 defaultValue</returns>
        public static T Get<T>(string key, T defaultValue = default(T))
        {
            // setWhenError is raised on both the missing-key path and the conversion-failure path,
            // and the finally block then writes defaultValue back through Set. For example,
            // Get<int>("FileSendMaximumSize") with the key absent returns 0 and stores "0".
            bool setWhenError = false;

            try
            {
                string value = ConfigurationManager.AppSettings[key];
                if (value == null)
                {
                    setWhenError = true;
                    return defaultValue;
                }
                else
                {
                    // A failed conversion, such as "abc" for int, throws and ends in the catch.
                    // Numbers are parsed with the current culture, so decimal separators follow
                    // the machine's locale.
                    return (T)Convert.ChangeType(value, typeof(T));
                }
            }
            catch
            {
                setWhenError = true;
                return defaultValue;
            }
            finally
            {
                if (setWhenError)
                {
                    // This runs after the return value is chosen. It also replaces a stored value
                    // that could not be converted with the default, so the bad text is gone from
                    // the file after the first read.
                    Set(key, defaultValue.ToString());
                }
            }
        }

        
        /// <summary>
        /// 尝试获取协议类型
        /// </summary>
        /// <param name="name"></param>
        /// <param name="protocolType"></param>
        /// <returns></returns>
        public static bool TryGetCommandProtocolType(string name, out CommandProtocolType protocolType)
        {
            // A missing key passes null to Enum.TryParse, which returns false. Numeric strings are
            // accepted even when they match no defined member.
            return Enum.TryParse<CommandProtocolType>(ConfigurationManager.AppSettings[name], out protocolType);
        }

        /// <summary>
        /// 拼接地址
        /// </summary>
        /// <param name="localAddress">本地地址</param>
        /// <param name="edgeAddress">边缘地址</param>
        /// <returns></returns>
        public static string HttpCombine(string localAddress,string edgeAddress)
        {
            return string.Format("{0}{1}{2}", "http://", localAddress, edgeAddress);
        }
        #endregion
    }
}
