/*
 * Builds query strings for a set of HTTP endpoints on one server, sends them as blocking POST
 * requests, and hands each reply text to the CallBackResult delegate. The server address is read
 * once from IPConfig. The parameterless constructor copies a user ID, version code, study section
 * and subject ID from the current System.Windows.Application, so most calls can add them to every
 * URL. Each public method collects name=value pairs from its non-blank arguments, may set iflag,
 * and then calls one of three private CreateHttpwebRequest overloads. These differ only in
 * whether, and in what order, the session values come first. The reply, or the exception from a
 * failed request, reaches CallBackResult with the caller's key before the public method returns,
 * so CallBackResult must be assigned before any request.
 */
using System;
using System.Linq;
using System.Net;
using System.IO;
using System.Windows;
using System.Text;
using System.Net.NetworkInformation;
using MireRa.CommonUtils.Logger;

namespace MireRa.CommonUtils
{
    /// <summary>
    /// The attribute's second argument is false, so code using NetProxy still compiles and only
    /// gets a warning pointing to HttpHelper. Each instance builds its endpoint strings at
    /// construction and shares CallBackResult and iflag across all requests made through it.
    /// </summary>
    [Obsolete("已经作废此类，请使用HttpHelper类", false)]
    /// <summary>
    /// silverlight获取结果对象之间的连接类
    /// </summary>
    public class NetProxy
    {
        // 运营
        static string IPAddress = IPConfig.IPEndPoint.ToString();

        /// <summary>
        /// UserInfo is a fixed absolute address and does not follow IPAddress. All the other
        /// address fields are instance fields that join the static IPAddress with a path when each
        /// NetProxy is constructed. IPAddress itself is read from IPConfig.IPEndPoint only once,
        /// during type initialization, so a later change to IPConfig reaches neither it nor any
        /// instance built afterwards.
        /// </summary>
        private const string UserInfo = "http://api.eduyun.cn/eduuser/userinfobyaccount";
        private const string strSymble = "&";
        
        /// <summary>
        /// 登录 地址
        /// </summary>
        string UserLoginUrl = "http://" + IPAddress + "/netbk/userLogin";

        /// <summary>
        /// 入口界面——互动课件地址
        /// </summary>
        string DemoCourseware = "http://" + IPAddress + "/netbk/queryDemoCourseware";
        /// <summary>
        /// Query endpoints for shared courseware and subject tool media. GetShareCoursewareInfo and
        /// GetSubjectToolInfo pass them to CreateHttpwebRequest with the session values added.
        /// </summary>
        string ShareCourseware = "http://" + IPAddress + "/netbk/querySharedCourseware";
        string SubjectMediaResources = "http://" + IPAddress + "/netbk/querySubjectToolInfo";

        #region 预览课件和预览资源信息
        /// <summary>
        /// Both preview endpoints take a single coursewareid pair. They are used by
        /// GetPreviewDemoCoursewareInfo and GetPreviewSubjectToolInfo, which refuse a blank ID
        /// before any request is made.
        /// </summary>
        string PreviewCourse = "http://" + IPAddress + "/netbk/viewDemoCourseware";
        string PreviewSubjectToolMedia = "http://" + IPAddress + "/netbk/viewSubjectToolInfo";
        /// <summary>
        /// 点击发布按钮后，更改数据库中信息,点击发布课件按钮弹出对话框，对话框中点击确定
        /// 课件发布成功
        /// </summary>
        string ReleaseCourseware = "http://" + IPAddress + "/netbk/releaseCourseware";
        /// <summary>
        /// 添加下载、收藏课件或资源信息
        /// </summary>
        string AddDownloadCollect = "http://" + IPAddress + "/netbk/addViewDownloadCollect";
        #endregion

        #region 电子书接口
        /// <summary>
        /// One address serves both GetMyEbookInfo overloads and GetEduEbookInfo. The three requests
        /// differ only in the query pairs they send and in the iflag value set beforehand.
        /// </summary>
        string EBookUrl = "http://" + IPAddress + "/netbk/queryEbook";       
        #endregion

        #region 资源信息
        /// <summary>
        /// 年级接口
        /// </summary>
        string GradeUrl = "http://" + IPAddress + "/netbk/gradeInfoList";
        /// <summary>
        /// 版本信息
        /// </summary>
        string VersionInfo = "http://" + IPAddress + "/netbk/versionInfoList";
        /// <summary>
        /// 章节信息
        /// </summary>
        string ChapterInfoUrl = "http://" + IPAddress + "/netbk/querychapterinfo";
        /// <summary>
        /// 资源列表信息
        /// </summary>
        string MediaResources = "http://" + IPAddress + "/netbk/querySourcematerial";
        /// <summary>
        /// 可视化预览信息
        /// </summary>
        string PreviewMediaResources = "http://" + IPAddress + "/netbk/viewSourcematerialInfo";
        #endregion

        #region 我的课件
        /// <summary>
        /// The "my courseware" endpoints below are used by GetMyCoursewareInfo,
        /// UpdateMyCoursewareInfo, PublishMyCoursewareInfo and DeleteMyCoursewareInfo.
        /// MyCoursewarePublish holds the same path as ReleaseCourseware.
        /// </summary>
        string MyCourseware = "http://" + IPAddress + "/netbk/mycoursewarelist";
        /// <summary>
        /// 更改菜单
        /// </summary>
        string MyCoursewareChangeMenu = "http://" + IPAddress + "/netbk/updatemycourseware";
        /// <summary>
        /// 彻底发布课件信息
        /// </summary>
        string MyCoursewarePublish = "http://" + IPAddress + "/netbk/releaseCourseware";
        /// <summary>
        /// 删除课件信息
        /// </summary>
        string MyCoursewareDelete = "http://" + IPAddress + "/netbk/deletemycourseware";
        #endregion

        /// <summary>
        /// 下载客户端信息地址
        /// </summary>
        string ClientInfo = "http://" + IPAddress + "/netbk/clientInfo";

        /// <summary>
        /// Queried by GetCoursewareTemplateInfo with a querytype pair in front of the usual sort,
        /// grade, version, chapter and paging pairs.
        /// </summary>
        string CoursewareTemplate = "http://" + IPAddress + "/netbk/queryCoursewareTemplate";
        
        /// <summary>
        /// 从课件库获取客户端最新信息(版本、大小)
        /// </summary>
        string skClientInfo = "http://" + IPAddress + "/netbk/skClientInfo";
        /// <summary>
        /// 客户端下载次数统计
        /// </summary>
        string DownloadClientCount = "http://" + IPAddress + "/netbk/addClientDownloadLog";
        /// <summary>
        /// Declared dynamic, so the member names read in the parameterless constructor are resolved
        /// only at run time. A missing member, or a null Application.Current, throws
        /// RuntimeBinderException from that constructor rather than failing at compile time.
        /// </summary>
        dynamic app = System.Windows.Application.Current;
        /// <summary>
        /// These four session values start empty and are filled only by the parameterless
        /// constructor. The CreateHttpwebRequest overloads with IsAddIDandVersion read them, and
        /// the false branch of the four-argument overload still reads section.
        /// </summary>
        string persionID = "";
        string versioncode = "";
        string section = "";
        string subjectId = "";

        /// <summary>
        /// Starts at -1 and is overwritten with a flag value cast to int by some request methods.
        /// It is a single public field shared by every request on this instance, so it holds only
        /// the value from the last method that set it.
        /// </summary>
        public int iflag = (int)-1;

        /// <summary>
        /// result is the reply text, or the exception when the request failed (server unreachable,
        /// HTTP error status); state is the caller's key.
        /// </summary>
        public delegate void CallbackResult(object result, object state);

        /// <summary>
        /// Called synchronously on the thread that made the request. The result is the reply text
        /// on success, or the caught Exception when the request fails, so subscribers must check
        /// the type of result. When this field is null, replies are read and thrown away and
        /// failures are only logged.
        /// </summary>
        public CallbackResult CallBackResult;

        public static string CallService(string url)
        {
            return string.Empty;
        }

        /// <summary>
        /// Does not touch Application.Current, so it works without the session members the other
        /// constructor needs. persionID, versioncode, section and subjectId stay empty strings, and
        /// requests that add them send empty values, for example "personid=&amp;versioncode=".
        /// </summary>
        public NetProxy(Boolean Isplay)
        {
        }

        /// <summary>
        /// Copies the user ID, version code, section and subject ID once. Later changes to the
        /// application's values reach only NetProxy instances created afterwards.
        /// </summary>
        public NetProxy()
        {
            // The chained access NetCallShowUser.UserID is bound at run time, so if
            // NetCallShowUser is null, construction throws before any of the four fields is set.
            persionID = app.NetCallShowUser.UserID;
            versioncode = app.VersionCode;
            section = app.NetSection;
            subjectId = app.SubjectId;
        }
        /// <summary>
        /// 下载客户端次统计
        /// </summary>
        /// <param name="key">
        /// 设置回调函数的类型
        /// </param>
        /// <param name="versioncode">
        /// 版本号，（例如：1.0.0.1）
        /// </param>
        /// <param name="personid">
        /// 用户ID
        /// </param>
        public void DownloadClientCounts(object key, string versioncode, string personid = "")
        {
            StringBuilder builder = new StringBuilder();
            // IsAdd records whether a pair is already in the builder, so "&" goes only between
            // pairs and never before the first one. Every builder method below repeats this
            // pattern.
            Boolean IsAdd = false;
            if (!string.IsNullOrWhiteSpace(versioncode))
            {
                IsAdd = true;
                builder.Append("versioncode=");
                builder.Append(versioncode);
            }
            if (!string.IsNullOrWhiteSpace(personid))
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("personid=");
                builder.Append(personid);
            }
            // The "?" is always added. If both arguments are blank, the URL ends in a bare "?"
            // with no pairs.
            CreateHttpwebRequest(DownloadClientCount + "?" + builder.ToString(), key);
        }
        /// <summary>
        /// 从服务器获取客户端最新信息
        /// </summary>
        /// <param name="key">
        /// 设置回调函数的类型
        /// </param>
        public void GetskClientInfo(object key)
        {
            // Uses the address exactly as stored, with no query string and no session values, and
            // does not change iflag.
            CreateHttpwebRequest(skClientInfo, key);
        }

        /// <summary>
        /// Sends subjectid, personid and studysection from the arguments. It passes
        /// IsAddIDandVersion false, so the four-argument overload also puts the session section
        /// first as "?studysection=". When the studysection argument is given, the query carries
        /// studysection twice, first the session value and then the argument.
        /// </summary>
        public void GetClientInfo(object key, string subjectid, string personid, string studysection)
        {
            StringBuilder builder = new StringBuilder();
            Boolean IsAdd = false;
            if (!string.IsNullOrWhiteSpace(subjectid))
            {
                IsAdd = true;
                builder.Append("subjectid=");
                builder.Append(subjectid);
            }
            if (!string.IsNullOrWhiteSpace(personid))
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("personid=");
                builder.Append(personid);
            }
            if (!string.IsNullOrWhiteSpace(studysection))
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("studysection=");
                builder.Append(studysection);
            }
            // With at least one pair, the four-argument overload is used. With none, the
            // three-argument overload with false sends the bare ClientInfo address.
            if (builder.Length > 0)
            {
                CreateHttpwebRequest(ClientInfo,builder.ToString(), key, false);
            }
            else
            {
                CreateHttpwebRequest(ClientInfo, key, false);
            }
        }

        /// <summary>
        /// 用户登录
        /// </summary>
        /// <param name="key">设置回调函数的类型</param>
        /// <param name="account">account</param>
        /// <param name="password">password</param>
        /// <param name="areacode">areacode</param>
        /// <param name="versioncode">versioncode</param>
        public Boolean UserLogin(object key, string account, string password, string areacode, string versioncode)
        {
            // Account, password and versioncode are required. A blank value in any of them returns
            // false before any request is sent and before iflag changes, while areacode is
            // optional. A true result only means the request was attempted: its reply or exception
            // has already been delivered to CallBackResult.
            StringBuilder builder = new StringBuilder();
            Boolean IsAdd = false;
            if (!string.IsNullOrWhiteSpace(account))
            {
                IsAdd = true;
                builder.Append("account=");
                builder.Append(account);
            }
            else
            {
                return false;
            }
            if (!string.IsNullOrWhiteSpace(password))
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("password=");
                // Only the password is percent-escaped, so characters such as "&" or "=" in it
                // cannot split the query. For example, "a&b" is sent as "a%26b", while account,
                // areacode and versioncode are added as given.
                builder.Append(Uri.EscapeDataString(password));
            }
            else
            {
                return false;
            }

            // Areacode is skipped when blank, and the method still goes on with versioncode.
            if (!string.IsNullOrWhiteSpace(areacode))
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("areacode=");
                builder.Append(areacode);
            }
            if (!string.IsNullOrWhiteSpace(versioncode))
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("versioncode=");
                builder.Append(versioncode);
            }
            else
            {
                return false;
            }
            if (builder.Length > 0)
            {
                // iflag is set before the request, so code inside the CallBackResult callback can
                // read EVENT_USERLOGIN. The call uses IsAddIDandVersion false, giving
                // userLogin?studysection=<section>&account=...
                iflag = (int)flag.EVENT_USERLOGIN;
                CreateHttpwebRequest(UserLoginUrl, builder.ToString(), key, false);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取网校互动课件信息
        /// </summary>
        /// <param name="key">设置回调函数的类型</param>
        /// <param name="sorttype">计算机，图片etc（类型）</param>
        /// <param name="sortbytype">创建时间，课件上传时间</param>
        /// <param name="gradeid">年级ID，有</param>
        /// <param name="versionid">全国通用</param>
        /// <param name="chapterid">章节ID</param>
        /// <param name="currentpage">页数</param>
        /// <param name="pagesize">一页多少条记录</param>
        public void GetDemoCoursewareInfo(object key, string sorttype = "", string sortbytype = "", string gradeid = "", string versionid = "", string chapterid = "", int currentpage = -1, int pagesize = -1)
        {
            // Every filter is optional. Strings are sent only when not blank, and pages only when
            // not -1. For example, gradeid "3", currentpage 1 and pagesize 20 give
            // queryDemoCourseware?personid=..&versioncode=..&subjectid=..&studysection=..&gradeid=3&currentpage=1&pagesize=20.
            StringBuilder builder = new StringBuilder();
            Boolean IsAdd = false;
            if (!string.IsNullOrWhiteSpace(sorttype))
            {
                IsAdd = true;
                builder.Append("sorttype=");
                builder.Append(sorttype);
            }
            if (!string.IsNullOrWhiteSpace(sortbytype))
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("sortbytype=");
                builder.Append(sortbytype);
            }
            if (!string.IsNullOrWhiteSpace(gradeid))
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("gradeid=");
                builder.Append(gradeid);
            }
            if (!string.IsNullOrWhiteSpace(versionid))
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("versionid=");
                builder.Append(versionid);
            }
            if (!string.IsNullOrWhiteSpace(chapterid))
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("chapterid=");
                builder.Append(chapterid);
            }
            // -1 is the "omit" marker, so 0 or any other negative page value is sent as given, for
            // example "currentpage=0".
            if (currentpage != -1)
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("currentpage=");
                builder.Append(currentpage);
            }
            if (pagesize != -1)
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("pagesize=");
                builder.Append(pagesize);
            }
            if (builder.Length > 0)
            {
                CreateHttpwebRequest(DemoCourseware, builder.ToString(), key, true);
            }
            else
            {
                // With no filters, the three-argument overload adds the session values in its own
                // order: personid, versioncode, studysection, then subjectid.
                CreateHttpwebRequest(DemoCourseware, key, true);
            }
            iflag = (int)flag.EVENT_DEMOCOURSEWARE;
        }

        /// <summary>
        /// Works like GetDemoCoursewareInfo against the template endpoint, with an optional
        /// querytype pair first. Strings are sent only when not blank, pages only when not -1, and
        /// the session values are added in front.
        /// </summary>
        public void GetCoursewareTemplateInfo(object key, string querytype, string sorttype = "", string sortbytype = "", string gradeid = "", string versionid = "", string chapterid = "", int currentpage = -1, int pagesize = -1)
        {
            StringBuilder builder = new StringBuilder();
            Boolean IsAdd = false;
            if (!string.IsNullOrWhiteSpace(querytype))
            {
                IsAdd = true;
                builder.Append("querytype=");
                builder.Append(querytype);
            }
            if (!string.IsNullOrWhiteSpace(sorttype))
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("sorttype=");
                builder.Append(sorttype);
            }
            if (!string.IsNullOrWhiteSpace(sortbytype))
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("sortbytype=");
                builder.Append(sortbytype);
            }
            if (!string.IsNullOrWhiteSpace(gradeid))
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("gradeid=");
                builder.Append(gradeid);
            }
            if (!string.IsNullOrWhiteSpace(versionid))
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("versionid=");
                builder.Append(versionid);
            }
            if (!string.IsNullOrWhiteSpace(chapterid))
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("chapterid=");
                builder.Append(chapterid);
            }
            if (currentpage != -1)
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("currentpage=");
                builder.Append(currentpage);
            }
            if (pagesize != -1)
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("pagesize=");
                builder.Append(pagesize);
            }
            if (builder.Length > 0)
            {
                CreateHttpwebRequest(CoursewareTemplate, builder.ToString(), key, true);
            }
            else
            {
                CreateHttpwebRequest(CoursewareTemplate, key, true);
            }
            iflag = (int)flag.EVENT_DEMOCOURSEWARE;
        }

        /// <summary>
        /// 获取学科资源
        /// </summary>
        /// <param name="key">设置回调函数类型</param>
        /// <param name="sorttype">计算机，图片etc（类型）</param>
        /// <param name="sortbytype">创建时间，课件上传时间</param>
        /// <param name="gradeid">年级ID，有</param>
        /// <param name="versionid">全国通用</param>
        /// <param name="chapterid">章节ID</param>
        /// <param name="currentpage">当前页数</param>
        /// <param name="pagesize">一页有多少条记录</param>
        public void GetShareCoursewareInfo(object key, string sorttype = "", string sortbytype = "", string gradeid = "", string versionid = "", string chapterid = "", int currentpage = -1, int pagesize = -1)
        {
            // Same pair building as GetDemoCoursewareInfo, sent to querySharedCourseware with the
            // session values. iflag is set to EVENT_SHARECOURSEWARE once the request has returned.
            StringBuilder builder = new StringBuilder();
            Boolean IsAdd = false;
            if (!string.IsNullOrWhiteSpace(sorttype))
            {
                IsAdd = true;
                builder.Append("sorttype=");
                builder.Append(sorttype);
            }
            if (!string.IsNullOrWhiteSpace(sortbytype))
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("sortbytype=");
                builder.Append(sortbytype);
            }
            if (!string.IsNullOrWhiteSpace(gradeid))
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("gradeid=");
                builder.Append(gradeid);
            }
            if (!string.IsNullOrWhiteSpace(versionid))
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("versionid=");
                builder.Append(versionid);
            }
            if (!string.IsNullOrWhiteSpace(chapterid))
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("chapterid=");
                builder.Append(chapterid);
            }
            if (currentpage != -1)
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("currentpage=");
                builder.Append(currentpage);
            }
            if (pagesize != -1)
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("pagesize=");
                builder.Append(pagesize);
            }
            if (builder.Length > 0)
            {
                CreateHttpwebRequest(ShareCourseware, builder.ToString(), key, true);
            }
            else
            {
                CreateHttpwebRequest(ShareCourseware, key, true);
            }
            iflag = (int)flag.EVENT_SHARECOURSEWARE;
        }

        /// <summary>
        /// 获得科目服务工具包中的媒体资料信息
        /// </summary>
        /// <param name="key">设置回调函数类型</param>
        /// <param name="gradeid">年级ID，有</param>
        /// <param name="versionid">全国通用</param>
        /// <param name="currentpage">当前页数</param>
        /// <param name="pagesize">一页有多少条记录</param>
        public void GetSubjectToolInfo(object key, string gradeid = "", string versionid = "", string subjectid = "", string keywords = "",string type="",int currentpage = -1, int pagesize = -1)
        {
            // Pairs are sent in this order: gradeid, versionid, type, keywords, currentpage,
            // pagesize. Each is skipped when blank or -1. The subject sent to the server is the
            // session subjectId that the request overload adds.
            StringBuilder builder = new StringBuilder();
            Boolean IsAdd = false;
            if (!string.IsNullOrWhiteSpace(gradeid))
            {
                IsAdd = true;
                builder.Append("gradeid=");
                builder.Append(gradeid);
            }
            if (!string.IsNullOrWhiteSpace(versionid))
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("versionid=");
                builder.Append(versionid);
            }
            if (!string.IsNullOrWhiteSpace(type))
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("type=");
                builder.Append(type);
            }
            if (!string.IsNullOrWhiteSpace(keywords))
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("keywords=");
                // Keywords are escaped with Uri.EscapeDataString, so non-ASCII text goes out as
                // UTF-8 percent-escapes and spaces become %20. The other values are added as
                // given.
                builder.Append(Uri.EscapeDataString(keywords));
            }
            
            if (currentpage != -1)
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("currentpage=");
                builder.Append(currentpage);
            }
            if (pagesize != -1)
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("pagesize=");
                builder.Append(pagesize);
            }
            if (builder.Length > 0)
            {
                CreateHttpwebRequest(SubjectMediaResources, builder.ToString(), key, true);
            }
            else
            {
                CreateHttpwebRequest(SubjectMediaResources, key, true);
            }
            iflag = (int)flag.EVENT_SUBJECTMEDIARESOURCE;
        }
         
        /// <summary>
        /// 获取课件预览
        /// </summary>
        /// <param name="key">设置回调函数类型</param>
        /// <param name="coursewareid">课件ID</param>
        /// <returns></returns>
        public bool GetPreviewDemoCoursewareInfo(object key, string coursewareid)
        {
            // A blank coursewareid returns false with no request. Otherwise the method sends
            // coursewareid=<id> with the session values and returns true after the callback has
            // already run.
            if (!string.IsNullOrWhiteSpace(coursewareid))
            {
                StringBuilder builder = new StringBuilder();
                if (!string.IsNullOrWhiteSpace(coursewareid))
                {
                    builder.Append("coursewareid=");
                    builder.Append(coursewareid);
                }
                // Set before the request so the callback can read EVENT_PREVIEWCOURSE.
                iflag = (int)flag.EVENT_PREVIEWCOURSE;
                CreateHttpwebRequest(PreviewCourse, builder.ToString(), key, true);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 预览课件中的构成元素
        /// </summary>
        /// <param name="key">设置回调函数类型</param>
        /// <param name="coursewareid">课件ID</param>
        /// <returns></returns>
        public bool GetPreviewSubjectToolInfo(object key, string coursewareid)
        {
            // Same flow as GetPreviewDemoCoursewareInfo against viewSubjectToolInfo. A blank ID
            // returns false, and iflag is set to EVENT_PREVIEWSUBJECTTOOLSMEDIA before the
            // request.
            if (!string.IsNullOrWhiteSpace(coursewareid))
            {
                StringBuilder builder = new StringBuilder();
                if (!string.IsNullOrWhiteSpace(coursewareid))
                {
                    builder.Append("coursewareid=");
                    builder.Append(coursewareid);
                }
                iflag = (int)flag.EVENT_PREVIEWSUBJECTTOOLSMEDIA;
                CreateHttpwebRequest(PreviewSubjectToolMedia, builder.ToString(), key, true);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 添加下载字段和收藏字段
        /// </summary>
        /// <param name="key">设置回调函数类型</param>
        /// <param name="coursewareid">coursewareid</param>
        /// <param name="adduserid">adduserid</param>
        /// <param name="addtype">addtype</param>
        /// <param name="coursewaretype">coursewaretype</param>
        /// <returns></returns>
        public bool AddDownloadCollectInfo(object key, string coursewareid, string adduserid, string addtype, string coursewaretype)
        {
            // All four values are required, in the order coursewareid, adduserid, addtype,
            // coursewaretype. The first blank one returns false, with no request and iflag
            // unchanged.
            StringBuilder builder = new StringBuilder();
            Boolean IsAdd = false;

            if (!string.IsNullOrWhiteSpace(coursewareid))
            {
                IsAdd = true;
                builder.Append("coursewareid=");
                builder.Append(coursewareid);
            }
            else
            {
                return false;
            }
            if (!string.IsNullOrWhiteSpace(adduserid))
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("adduserid=");
                builder.Append(adduserid);
            }
            else
            {
                return false;
            }
            if (!string.IsNullOrWhiteSpace(addtype))
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("addtype=");
                builder.Append(addtype);
            }
            else
            {
                return false;
            }
            if (!string.IsNullOrWhiteSpace(coursewaretype))
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("coursewaretype=");
                builder.Append(coursewaretype);
            }
            else
            {
                return false;
            }
            if (builder.Length > 0)
            {
                // By this point all four pairs are present, for example
                // coursewareid=9&adduserid=5&addtype=1&coursewaretype=2. iflag is set before the
                // session values and this query are sent.
                iflag = (int)flag.EVENT_ADDDOWNDLOADANDCOLLECT;
                CreateHttpwebRequest(AddDownloadCollect, builder.ToString(), key, true);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取教育资源电子书信息
        /// </summary>
        /// <param name="key">设置回调函数的类型</param>
        /// <param name="userid">教师ID</param>
        /// <param name="gradeid">年级ID</param>
        /// <param name="subjectid">指科目ID</param>
        /// <param name="currentpage">当前页</param>
        /// <param name="pagesize">一页显示多少条记录</param>
        /// <returns></returns>
        public bool GetMyEbookInfo(object key, string userid, string gradeid, string subjectid, int currentpage = -1, int pagesize = -1)
        {
            // userid and gradeid are required, and a blank one returns false with no request.
            // Paging pairs are optional and are skipped at -1.
            StringBuilder builder = new StringBuilder();
            Boolean IsAdd = false;
            if (!string.IsNullOrWhiteSpace(userid))
            {
                IsAdd = true;
                builder.Append("userid=");
                builder.Append(userid);
            }
            else
            {
                return false;
            }
            if (!string.IsNullOrWhiteSpace(gradeid))
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("gradeid=");
                builder.Append(gradeid);
            }
            else
            {
                return false;
            }
            if (currentpage != -1)
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("currentpage=");
                builder.Append(currentpage);
            }
            if (pagesize != -1)
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("pagesize=");
                builder.Append(pagesize);
            }
            if (builder.Length > 0)
            {
                iflag = (int)flag.EVENT_EBOOK;
                CreateHttpwebRequest(EBookUrl, builder.ToString(), key, true);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unlike the string overload, this one treats any value of zero or below as absent. It
        /// builds every pair with a leading "&amp;", sends to EBookUrl with the session values,
        /// returns nothing, and does not set iflag. callbackEnum is passed through as the callback
        /// key.
        /// </summary>
        public void GetMyEbookInfo(object callbackEnum, int gradeid = -1, int versionid = -1, string subjectid = null, int currentpage = -1, int pagesize = -1)
        {
            var builder = new StringBuilder();
            if (gradeid > 0)
            {
                // For example, gradeid 3 and pagesize 10 build "&gradeid=3&pagesize=10". The
                // four-argument overload then adds its own "&" before this text.
                builder.AppendFormat("&gradeid={0}", gradeid);
            }
            if (versionid >0)
            {
                builder.AppendFormat("&versionid={0}", versionid);
            }
            if (currentpage >0)
            {
                builder.AppendFormat("&currentpage={0}", currentpage);
            }
            if (pagesize > 0)
            {
                builder.AppendFormat("&pagesize={0}", pagesize);
            }
            CreateHttpwebRequest(EBookUrl, builder.ToString(), callbackEnum, true);
        }

        /// <summary>
        /// 获取教育资源电子书信息
        /// </summary>
        /// <param name="key">设置回调函数的类型</param>
        /// <param name="gradeid">年级ID</param>
        /// <param name="subjectid">指科目ID</param>
        /// <param name="currentpage">当前页</param>
        /// <param name="pagesize">一页显示多少条记录</param>
        /// <returns></returns>
        public bool GetEduEbookInfo(object key, string gradeid, string subjectid, int currentpage = -1, int pagesize = -1)
        {
            // Only gradeid is required, and no userid is sent, which is what separates this
            // request from GetMyEbookInfo on the same endpoint. iflag becomes EVENT_EDUEBOOK
            // before the request.
            StringBuilder builder = new StringBuilder();
            Boolean IsAdd = false;
         
            if (!string.IsNullOrWhiteSpace(gradeid))
            {
                IsAdd = true;
                builder.Append("gradeid=");
                builder.Append(gradeid);
            }
            else
            {
                return false;
            }
            if (currentpage != -1)
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("currentpage=");
                builder.Append(currentpage);
            }
            if (pagesize != -1)
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("pagesize=");
                builder.Append(pagesize);
            }
            if (builder.Length > 0)
            {
                iflag = (int)flag.EVENT_EDUEBOOK;
                CreateHttpwebRequest(EBookUrl, builder.ToString(), key, true);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取年级信息
        /// </summary>
        /// <param name="key">设置回调函数类型</param>
        public void GetGradeListInfo(object key)
        {
            // No parameters of its own. The request carries only the four session values as its
            // query.
            iflag = (int)flag.EVENT_GRADE;
            CreateHttpwebRequest(GradeUrl, key, true);
            
        }

        /// <summary>
        /// 获取版本信息
        /// </summary>
        /// <param name="key">设置回调函数类型</param>
        /// <param name="gradeid">年级ID</param>
        /// <param name="subjectid">科目ID</param>
        /// <returns></returns>
        public bool GetVersionListInfo(object key, string gradeid, string subjectid)
        {
            // gradeid is required, and a blank one returns false with no request. Only gradeid is
            // sent, beside the session subjectId.
            StringBuilder builder = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(gradeid))
            {
                builder.Append("gradeid=");
                builder.Append(gradeid);
            }
            else
            {
                return false;
            }
            if (builder.Length > 0)
            {
                iflag = (int)flag.EVENT_VERSION;
                CreateHttpwebRequest(VersionInfo, builder.ToString(), key, true);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取章节信息
        /// </summary>
        /// <param name="key">设置回调函数类型</param>
        /// <param name="gradeid">年级ID</param>
        /// <param name="subjectid">科目ID</param>
        /// <param name="versiontype">版本类型</param>
        /// <returns></returns>
        public bool GetChapterInfo(object key, string gradeid, string subjectid, string versiontype)
        {
            // gradeid and versiontype are both required. For example, "7" and "2" give
            // gradeid=7&versiontype=2 after the session values, and a blank one returns false with
            // no request.
            StringBuilder builder = new StringBuilder();
            Boolean IsAdd = false;
            if (!string.IsNullOrWhiteSpace(gradeid))
            {
                IsAdd = true;
                builder.Append("gradeid=");
                builder.Append(gradeid);
            }
            else
            {
                return false;
            }
            if (!string.IsNullOrWhiteSpace(versiontype))
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("versiontype=");
                builder.Append(versiontype);
            }
            else
            {
                return false;
            }
            if (builder.Length > 0)
            {
                iflag = (int)flag.EVENT_CHAPTER;
                CreateHttpwebRequest(ChapterInfoUrl, builder.ToString(), key, true);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取媒体显示列表信息
        /// </summary>
        /// <param name="key">设置回调函数类型</param>
        /// <param name="sorttype">排序类型</param>
        /// <param name="sortbytype">以某字段排序类型</param>
        /// <param name="gradeid">年级ID</param>
        /// <param name="versionid">版本ID</param>
        /// <param name="chapterid">章节ID</param>
        public void GetMediaResourceInfo(object key, string sorttype = "", string sortbytype = "",
            string gradeid = "", string versionid = "", string chapterid = "",
            string currentpage = "", string pagesize = "")
        {
            // Unlike the Demo and Share methods, paging arrives as strings and is skipped when
            // blank rather than at -1. The values are added as given, so "abc" would be sent
            // unchanged.
            StringBuilder builder = new StringBuilder();
            Boolean IsAdd = false;
            if (!string.IsNullOrWhiteSpace(sorttype))
            {
                IsAdd = true;
                builder.Append("sorttype=");
                builder.Append(sorttype);
            }
            if (!string.IsNullOrWhiteSpace(sortbytype))
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("sortbytype=");
                builder.Append(sortbytype);
            }
            if (!string.IsNullOrWhiteSpace(gradeid))
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("gradeid=");
                builder.Append(gradeid);
            }
            if (!string.IsNullOrWhiteSpace(versionid))
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("versionid=");
                builder.Append(versionid);
            }
            if (!string.IsNullOrWhiteSpace(chapterid))
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("chapterid=");
                builder.Append(chapterid);
            }
            if (!string.IsNullOrWhiteSpace(currentpage))
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("currentpage=");
                builder.Append(currentpage);
            }
            if (!string.IsNullOrWhiteSpace(pagesize))
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("pagesize=");
                builder.Append(pagesize);
            }
            if (builder.Length > 0)
            {
                CreateHttpwebRequest(MediaResources, builder.ToString(), key, true);
            }
            else
            {
                CreateHttpwebRequest(MediaResources, key, true);
            }
            iflag = (int)flag.EVENT_MEDIARESOURCE;
        }

        /// <summary>
        /// 获取资源预览信息
        /// </summary>
        /// <param name="key">设置回调函数类型</param>
        /// <param name="coursewareid">课件Id</param>
        /// <returns></returns>
        public bool GetPreviewMediaResourceInfo(object key, string coursewareid)
        {
            // A blank coursewareid returns false with no request. Otherwise the method sets iflag
            // to EVENT_PREVIEWMEDIARESOURCE and sends the one pair with the session values.
            StringBuilder builder = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(coursewareid))
            {
                builder.Append("coursewareid=");
                builder.Append(coursewareid);
            }
            else
            {
                return false;
            }
            if (builder.Length > 0)
            {
                iflag = (int)flag.EVENT_PREVIEWMEDIARESOURCE;
                CreateHttpwebRequest(PreviewMediaResources, builder.ToString(), key, true);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 我的课件信息
        /// </summary>
        /// <param name="key">设置回调函数类型</param>
        /// <param name="personid">个人ID</param>
        /// <param name="versioncode">versioncode</param>
        /// <param name="gradeid">年级ID</param>
        /// <param name="versionid">版本ID</param>
        /// <param name="chapterid">章节ID</param>
        public void GetMyCoursewareInfo(object key, string personid = "", string versioncode = "",
            string gradeid = "", string versionid = "", string chapterid = "",
            string subjectid = "")
        {
            // Filters by gradeid, versionid and chapterid. The person, version code and subject
            // that reach the server are the session values added by the request overload. iflag is
            // not changed.
            StringBuilder builder = new StringBuilder();
            Boolean IsAdd = false;
            if (!string.IsNullOrWhiteSpace(gradeid))
            {
                IsAdd = true;
                builder.Append("gradeid=");
                builder.Append(gradeid);
            }
            if (!string.IsNullOrWhiteSpace(versionid))
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("versionid=");
                builder.Append(versionid);
            }
            if (!string.IsNullOrWhiteSpace(chapterid))
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("chapterid=");
                builder.Append(chapterid);
            }
            // A fixed page size of 10000 asks for the whole list in one page, and no currentpage
            // is sent.
            builder.Append("&pagesize=10000");
            if (builder.Length > 0)
            {
                CreateHttpwebRequest(MyCourseware, builder.ToString(), key, true);
            }
            else
            {
                CreateHttpwebRequest(MyCourseware, key, true);
            }
        }

        /// <summary>
        /// 我的课件中更改菜单信息
        /// </summary>
        /// <param name="key">设置回调函数类型</param>
        /// <param name="coursewareid">课件ID</param>
        /// <param name="personid">个人ID</param>
        /// <param name="versioncode">versioncode</param>
        /// <param name="chapterid">章节ID</param>
        public void UpdateMyCoursewareInfo(object key, string coursewareid, string personid, 
            string versioncode, string chapterid)
        {
            // Sends coursewareid and chapterid when they are not blank, with the session values.
            // Because the session personid and versioncode are added, the same-named arguments are
            // not put in the query.
            StringBuilder builder = new StringBuilder();
            Boolean IsAdd = false;
            if (!string.IsNullOrWhiteSpace(coursewareid))
            {
                IsAdd = true;
                builder.Append("coursewareid=");
                builder.Append(coursewareid);
            }
            if (!string.IsNullOrWhiteSpace(chapterid))
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("chapterid=");
                builder.Append(chapterid);
            }
            if (builder.Length > 0)
            {
                CreateHttpwebRequest(MyCoursewareChangeMenu, builder.ToString(), key, true);
            }
            else
            {
                CreateHttpwebRequest(MyCoursewareChangeMenu, key, true);
            }
        }

        /// <summary>
        /// 我的课件中上传互动课件
        /// </summary>
        /// <param name="key">设置回调函数类型</param>
        /// <param name="coursewareid">课件ID</param>
        /// <param name="publishtime">发布时间</param>
        /// <param name="personid">用户ID</param>
        /// <param name="publishname">发布姓名</param>
        /// <param name="publishprice">发布价格</param>
        /// <param name="versioncode">versioncode</param>
        public void PublishMyCoursewareInfo(object key, string coursewareid, string publishtime,
            string personid, string publishname, string publishprice, string versioncode)
        {
            // Builds the publish query starting with publishuserid. When personid is given, the
            // server receives it both as publishuserid here and as the session personid from the
            // request overload, and the two may differ.
            StringBuilder builder = new StringBuilder();
            Boolean IsAdd = false;
            if (!string.IsNullOrWhiteSpace(personid))
            {
                IsAdd = true;
                builder.Append("publishuserid=");
                builder.Append(personid);
            }
            if (!string.IsNullOrWhiteSpace(coursewareid))
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("coursewareid=");
                builder.Append(coursewareid);
            }
            if (!string.IsNullOrWhiteSpace(publishtime))
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("publishtime=");
                builder.Append(publishtime);
            }
            if (!string.IsNullOrWhiteSpace(publishname))
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                // The argument publishname is sent under the name publishusername, and publishtime
                // and publishprice are added exactly as passed.
                builder.Append("publishusername=");
                builder.Append(publishname);
            }
            if (!string.IsNullOrWhiteSpace(publishprice))
            {
                if (IsAdd)
                {
                    builder.Append("&");
                }
                IsAdd = true;
                builder.Append("publishprice=");
                builder.Append(publishprice);
            }
            if (builder.Length > 0)
            {
                // MyCoursewarePublish has the same address as ReleaseCourseware, so this call
                // reaches the release endpoint.
                CreateHttpwebRequest(MyCoursewarePublish, builder.ToString(), key, true);
            }
            else
            {
                CreateHttpwebRequest(MyCoursewarePublish, key, true);
            }
        }

        /// <summary>
        /// 我的课件中删除信息
        /// </summary>
        /// <param name="key">设置回调函数类型</param>
        /// <param name="coursewareid">课件ID</param>
        /// <param name="personid">个人ID</param>
        /// <param name="versioncode">versioncode</param>
        public void DeleteMyCoursewareInfo(object key, string coursewareid, string personid, string versioncode)
        {
            // Sends only coursewareid with the session values. With a blank ID, the request still
            // goes out with just the session query.
            StringBuilder builder = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(coursewareid))
            {
                builder.Append("coursewareid=");
                builder.Append(coursewareid);
            }
            if (builder.Length > 0)
            {
                CreateHttpwebRequest(MyCoursewareDelete, builder.ToString(), key, true);
            }
            else
            {
                CreateHttpwebRequest(MyCoursewareDelete, key, true);
            }
        }

        private void AddPersionIdAndVersion()
        {
        }

        /// <summary>
        /// 以请求url的类型 调用服务
        /// </summary>
        /// <param name="url">调用服务的url</param>
        /// <param name="key">回调函数的类型</param>
        /// <param name="IsAddIDandVersion">是否添加个人ID和版本号</param>
        private void CreateHttpwebRequest(string url, object key, Boolean IsAddIDandVersion)
        {
            // Blocks the calling thread until the whole reply is read. Called on a UI thread, the
            // interface waits for the server. The callback has already run when this returns. No
            // request body is written, so every value travels in the URL.
            try
            {
                if (IsAddIDandVersion)
                {
                    // Adds the session values with "?", so the url passed in must not already hold
                    // a query string.
                    url += "?personid=" + persionID + "&versioncode=" + versioncode + "&studysection=" + section + "&subjectid=" + subjectId;
                }
                CommonHttpWebRequest commHttpWebRequest = new CommonHttpWebRequest();
                commHttpWebRequest.request = HttpWebRequest.Create(url) as HttpWebRequest;
                commHttpWebRequest.request.Method = "Post";
                commHttpWebRequest.resultkey = key;
                //keep alive 模式为 dalse 表示每次Http请求使用的都是全新的连接，而不是重用以前的连接。
                commHttpWebRequest.request.KeepAlive = false;
                // GetResponse throws WebException when the server cannot be reached or answers
                // with an error status. The outer catch then hands that exception to the callback
                // in place of text.
                WebResponse response = commHttpWebRequest.request.GetResponse();
                // Exceptions raised while reading, including any thrown by the CallBackResult
                // subscriber itself, are caught here and only logged, so the callback is not
                // called a second time with the error.
                try
                {
                    // 获取服务器返回的资源
                    using (Stream responseStream = response.GetResponseStream())
                    {
                        // 读取出这些资源
                        using (StreamReader streamReader = new StreamReader(responseStream))
                        {
                            // 以 UTF-8 的编码解析这些资源
                            string responseText = streamReader.ReadToEnd();
                            // 将获得的资源作为实参传入回调函数中
                            if (CallBackResult != null)
                            {
                                // The reply is read with StreamReader's default UTF-8 decoding and
                                // passed with the stored key. This is the only point where
                                // successful text reaches the caller.
                                this.CallBackResult(responseText, commHttpWebRequest.resultkey);
                            }
                        }
                    }
                }
                catch (Exception err)
                {
                    // Logs read or callback failures and stops them here, so the public request
                    // method returns normally.
                    Log.Error("ResponseCallBack Error[{0}].", err);
                }
                finally
                {
                    // Closing in finally releases the response even when reading fails. Because
                    // KeepAlive is false, the connection is not reused by the next request.
                    response.Close();
                    response = null;

                    //垃圾回收
                    GC.Collect();
                }
            }
            catch (Exception err)
            {
                // Catches failures from building or sending the request and from closing the
                // response, logs them, and passes the exception as the result with the same key.
                Log.Error("CreateHttpwebRequest Error1[{0}].", err);
                // The null-conditional call means that with no subscriber, a failure is only
                // logged.
                this.CallBackResult?.Invoke(err, key);
            }
        }

        /// <summary>
        /// 以请求url的类型 调用服务
        /// </summary>
        /// <param name="url">调用服务的url</param>
        /// <param name="para">添加参数信息</param>
        /// <param name="key">回调函数的类型</param>
        /// <param name="IsAddIDandVersion">是否添加个人ID和版本号</param>
        private void CreateHttpwebRequest(string url, string para, object key, Boolean IsAddIDandVersion)
        {
            // Same blocking send, read and callback flow as the three-argument overload, but it
            // joins para onto the URL. para must be a ready-made query without a leading "?".
            try
            {
                if (IsAddIDandVersion)
                {
                    // Session values come first in the order personid, versioncode, subjectid,
                    // studysection, which differs from the three-argument overload. For example,
                    // para "gradeid=3" gives
                    // url?personid=..&versioncode=..&subjectid=..&studysection=..&gradeid=3.
                    url += "?personid=" + persionID + "&versioncode=" + versioncode + "&subjectid=" + subjectId + "&studysection=" + section;
                    url += "&" + para;
                }
                else {
                    // Without IsAddIDandVersion, section is still sent first. For example, para
                    // "account=t01" gives url?studysection=<section>&account=t01.
                    url += "?studysection=" + section + "&" + para;
                }
                CommonHttpWebRequest commHttpWebRequest = new CommonHttpWebRequest();
                commHttpWebRequest.request = HttpWebRequest.Create(url) as HttpWebRequest;
                commHttpWebRequest.request.Method = "Post";
                commHttpWebRequest.resultkey = key;
                //keep alive 模式为 dalse 表示每次Http请求使用的都是全新的连接，而不是重用以前的连接。
                commHttpWebRequest.request.KeepAlive = false;
                WebResponse response = commHttpWebRequest.request.GetResponse();
                try
                {
                    // 获取服务器返回的资源
                    using (Stream responseStream = response.GetResponseStream())
                    {
                        // 读取出这些资源
                        using (StreamReader streamReader = new StreamReader(responseStream))
                        {
                            // 以 UTF-8 的编码解析这些资源
                            string responseText = streamReader.ReadToEnd();

                            // 将获得的资源作为实参传入回调函数中
                            if (CallBackResult != null)
                            {
                                // Passes the reply text and the key stored with the request to the
                                // callback before this method returns.
                                this.CallBackResult(responseText, commHttpWebRequest.resultkey);
                            }

                        }
                    }
                }
                catch (Exception err)
                {
                    Log.Error("ResponseCallBack Error[{0}].", err);
                }
                finally
                {
                    response.Close();
                    response = null;

                    //垃圾回收
                    GC.Collect();
                }
            }
            catch (Exception err)
            {
                // Failures are reported to the callback as the Exception object, with the caller's
                // key, after logging.
                Log.Error("CreateHttpwebRequest,para Error[{0}].", err);
                this.CallBackResult?.Invoke(err, key);
            }
        }

        /// <summary>
        /// 直接以url 的方式 调用服务
        /// </summary>
        /// <param name="url">调用服务的url</param>
        /// <param name="key">回调函数类型</param>
        private void CreateHttpwebRequest(string url, object key)
        {
            // Sends the url exactly as given, with no session values added. DownloadClientCounts
            // and GetskClientInfo use it. Error handling follows the other two overloads: read
            // errors are only logged, and request errors reach the callback.
            try
            {
                CommonHttpWebRequest commHttpWebRequest = new CommonHttpWebRequest();
                commHttpWebRequest.request = HttpWebRequest.Create(url) as HttpWebRequest;
                commHttpWebRequest.request.Method = "Post";
                commHttpWebRequest.resultkey = key;
                //keep alive 模式为 dalse 表示每次Http请求使用的都是全新的连接，而不是重用以前的连接。
                commHttpWebRequest.request.KeepAlive = false;
                WebResponse response = commHttpWebRequest.request.GetResponse();
                try
                {
                    // 获取服务器返回的资源
                    using (Stream responseStream = response.GetResponseStream())
                    {
                        // 读取出这些资源
                        using (StreamReader streamReader = new StreamReader(responseStream))
                        {
                            // 以 UTF-8 的编码解析这些资源
                            string responseText = streamReader.ReadToEnd();

                            // 将获得的资源作为实参传入回调函数中
                            if (CallBackResult != null)
                            {
                                // Delivers the reply text with the key, and returns only after the
                                // subscriber has finished.
                                this.CallBackResult(responseText, commHttpWebRequest.resultkey);
                            }
                        }
                    }
                }
                catch (Exception err)
                {
                    Log.Error("ResponseCallBack Error[{0}].", err);
                }
                finally
                {
                    response.Close();
                    response = null;

                    //垃圾回收
                    GC.Collect();
                }
            }
            catch (Exception err)
            {
                Log.Error("CreateHttpwebRequest,para Error[{0}].", err);
                // An unreachable server or error status reaches the callback here as the
                // exception, paired with the original key.
                this.CallBackResult?.Invoke(err, key);
            }
        }

    }
}
