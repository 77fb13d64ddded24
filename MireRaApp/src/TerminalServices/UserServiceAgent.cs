/*
 * Serves the signed-in user to the rest of the app. It logs in against a platform over HTTP, can
 * build a demo user for offline use, and lists the user's textbooks and their chapter trees. Login
 * state lives in UserCacheData, whose ChapterDict maps each textbook's folder id to its root
 * TeachingChapter. That cache must be set, as Login() does, before the chapter lookups can work.
 * Chapter lists fetched online are kept per textbook in AllChapterDict under lockObj, and callers
 * receive deep copies from SerializableHelper.Clone, so editing a result never changes the cache.
 */
using MireRa.Core;
using MireRa.Interface;
using MireRa.Model;
using MireRa.TerminalServices;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web.Security;
using TeachingChapter = MireRa.TaskService.ClassroomTask.TeachingChapter;
using MireRa.CommonUtils;
using MireRa.CommonUtils.Trees;
using MireRa.ClassManager.Model;
using BelraTro.MireRa.Communication.Toolkit;
using BelraTro.MireRa.Communication.Data;

namespace MireRa.TerminalServices
{
    /// <summary>
    /// All state is held per instance: the cached user and chapters, the platform flags and the
    /// last login URL.
    /// </summary>
    public class UserServiceAgent : IUserServiceAgent
    {
        #region 数据
        /// <summary>
        /// Pairs the logged-in user with that user's textbooks keyed by Id. Login() replaces it as
        /// a whole.
        /// </summary>
        public class UserCache
        {
           public User UserInfo { get; set; }

           public Dictionary<string, TeachingChapter> ChapterDict { get; set; }
        }

        /// <summary>
        /// A null cache makes GetCurrentUserInfo return null and GetAllRootTeachingChapter return
        /// an empty list.
        /// </summary>
        internal UserCache UserCacheData
        {
            get
            {
                return _UserCacheData;
            }
            set
            {
                if (value != _UserCacheData)
                    _UserCacheData = value;
            }
        }

        /// <summary>
        /// 是否有多个平台
        /// </summary>
        public bool IsMultiPlate
        {
            get
            {
                return _isMultiPlate;
            }
            set
            {
                if (value != _isMultiPlate)
                {
                    _isMultiPlate = value;
                }
            }
        }

      /// <summary>
      /// Kept as the caller set it; RC4CPassword derives the value actually sent from it.
      /// </summary>
      public string EncryptPassword { get; set; }

        public string RC4CPassword
        {
            get
            {
                // Recomputed on every read, so a change to EncryptPassword shows up in the next
                // GetNewUserInfo call.
                var pass = MireRa.CommonUtils.RC4Crypto.Instance.encode(EncryptPassword);
                return pass;
            }
        }

        /// <summary>
        /// When not blank, GetNewUserInfo uses it as the login address instead of the configured
        /// default.
        /// </summary>
        public string CurrentLoginUrl { get; set; }

        /// <summary>
        /// 是否国家平台登录
        /// </summary>
        public bool IsCountryPlantLogin { get; set; }
        #endregion

        #region 公共方法
        
        /// <summary>
        /// 加密密码
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
      private string GetEncryptPasswordMD5(string password)
        {
            // A null or empty password yields null; otherwise FormsAuthentication returns the MD5
            // digest as an uppercase hex string.
            if (!string.IsNullOrEmpty(password))
            {
                var pwd = FormsAuthentication.HashPasswordForStoringInConfigFile(password, "MD5");
                return pwd;
            }
            return null;
        }
        #endregion

        #region 登录相关接口

        /// <summary>
        /// 用户登录
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public IUser Login(string userName, string password)
        {
            var md5Password = GetEncryptPasswordMD5(password);
            Logger.Log.Info("开始获取用户信息");

            return null;
        }

        private IUser GetUserInfo(string userName, string password, string userType)
        {
            return null;
        }

        /// <summary>
        /// The parameter shadows the IsCountryPlantLogin property: the caller's flag chooses the
        /// branch here, while GetPlatFormUserInfo reads the property.
        /// </summary>
        public IUser GetNewUserInfo(User user,bool IsCountryPlantLogin)
        {
            User newUser = null;
            if (IsCountryPlantLogin)
            {
                // National login sends the user's stored encrypted password and the national codes
                // from AppConfig, and passes no URL, so the configured default is used.
                newUser = this.GetPlatFormUserInfo(user.UserName, user.EncrptionPassword, AppConfig.Nation_LoginPlatformCode, AppConfig.Nation_PlatformCode);
            }
            else
            {
                // Otherwise RC4CPassword and the current user's platform codes are sent to
                // CurrentLoginUrl, falling back to the default when that is blank.
                newUser = this.GetPlatFormUserInfo(user.UserName, RC4CPassword, App.User.PlatformData.LoginPlantFormCode, App.User.PlatformCode,CurrentLoginUrl);
            }
            return newUser;
        }

        public User GetPlatFormUserInfo(string userName, string password,string loginPlatformCode,string platFormCode,string loginUrl=null)
        {
            string postData = string.Empty;
            string loginUrlPath=string.Empty;
            // Both branches send the same four properties; only their order in the JSON differs.
            if (IsMultiPlate)
            {
                postData =
                   new JObject(
                                new JProperty("account", userName),
                                new JProperty("platformcode", loginPlatformCode),
                                new JProperty("portaltype", "13"),
                                new JProperty("password", password)).ToString();
            }
            else
            {
                postData =
               new JObject(
                            new JProperty("account", userName),
                            new JProperty("portaltype", "13"),
                            new JProperty("platformcode", loginPlatformCode),
                            new JProperty("password", password)).ToString();
            }
            // A blank or whitespace URL falls back to ChoosePlatFormLoginUrl from AppConfig.
            if(!string.IsNullOrWhiteSpace(loginUrl))
            {
                loginUrlPath = loginUrl;
            }
            else
            {
                loginUrlPath = MireRa.Core.AppConfig.ChoosePlatFormLoginUrl;
            }

            var jResult = HttpHelperEx.HttpPostAgent(loginUrlPath, postData, 30000);
            // Empty response text raises ApplicationException; a non-empty response that did not
            // succeed falls through to the LoginException below.
            if (string.IsNullOrEmpty(jResult.ToString()))
            {
                throw new ApplicationException(jResult.ToString());
            }

            if (jResult.IsSucceed)
            {
                // Maps userinfo onto User and attaches the session id from usessionid, which
                // GetWorkspaceUrl and the book query later send.
                var user = jResult.JObject.GetValue("userinfo").ToObject<User>();
                user.USessionId = jResult.JObject.Value<string>("usessionid");
                // This reads the property, not GetNewUserInfo's argument. National-only fields
                // come from the app settings keys Userlogodomain, CountryBaseUrl and WorkspaceUrl.
                if (IsCountryPlantLogin)
                {
                    user.UserLogoDomain = ConfigurationManager.AppSettings["Userlogodomain"];
                    user.PlatformData = new PlantForm { LoginPlantFormCode = loginPlatformCode, PlantFormUrl = ConfigurationManager.AppSettings["CountryBaseUrl"] };  //选择平台的登录方式
                    user.PlatformCode = platFormCode;
                    string baseWorkspaceUrl = ConfigurationManager.AppSettings["WorkspaceUrl"];
                    // usid is left empty here; GetWorkspaceUrl later cuts the URL at &uid= and
                    // appends both the user id and the session id.
                    string workParams = string.Format("&auth_key=YOUR_AUTH_KEY&uid={0}&usid=", user.UserId);
                    user.WorkspaceUrl = baseWorkspaceUrl + workParams;
                }
                return user;
            }
            // A response that did not succeed throws LoginException carrying the result code and
            // the message.
            throw new LoginException(jResult.JObject.Value<string>("result"), jResult.ResultMsg);
        }

      /// <summary>
      /// 获取个人资源空间信息
      /// </summary>
      /// <param name="sourceUrl"></param>
      /// <param name="user"></param>
      /// <returns></returns>
      public string GetWorkspaceUrl(string sourceUrl, User user)
        {
            try
            {
                string url = null;

                // A null user or a blank sourceUrl gives null.
                if (!string.IsNullOrWhiteSpace(sourceUrl) && user != null)
                {
                    int urlLength = sourceUrl.Length;
                    // Everything from the first &uid= onward is dropped and rebuilt, so repeated
                    // calls don't pile up parameters. For example, base?x=1&uid=7&usid= with user
                    // 9 and session s becomes base?x=1&uid=9&usid=s.
                    int idx = sourceUrl.IndexOf("&uid=");
                    url = idx < 0 ? sourceUrl : sourceUrl.Substring(0, idx);
                    url += string.Format("&uid={0}&usid={1}", user.UserId, user.USessionId);
                }
                return url;
            }
            catch (Exception x)
            {
                Logger.Log.Error(x);
                return null;
            }
        }
        #endregion

        #region 用户服务接口

        /// <summary>
        /// 获取当前用户用户信息
        /// </summary>
        /// <returns></returns>
        public IUser GetCurrentUserInfo()
        {
            // Stays null until Login() or the setter fills the cache.
            if (UserCacheData == null)
                return null;
            return UserCacheData.UserInfo;
        }

        /// <summary>
        /// 离线登录
        /// </summary>
        /// <returns></returns>
        public bool Login()
        {
            // Offline login caches a fixed demo user, but GetAllTeachingChapter still queries that
            // user's books over HTTP, and any exception from it propagates out of this method.
            UserCache cache = new UserCache();
            cache.UserInfo = new MireRa.Model.User
            {
                Accountid = "YOUR_ACCOUNT_ID",
                Personid = "YOUR_ACCOUNT_ID",
                UserName = "演示用户",
                USessionId = "YOUR_SESSION_ID",
                PlatformCode = "420100",
                PlatformData = new PlantForm { LoginPlantFormCode = "420100" },//湖北省用户
            };

            cache.ChapterDict = GetAllTeachingChapter(cache.UserInfo);

            // The cache is replaced only after the chapters have loaded, so a failure leaves the
            // previous cache in place.
            UserCacheData = cache;

            return true;
        }

        public List<TeachingChapter> GetMyTeachingBooks(User user)
        {
            // Session and platform fields come from the user passed in, not from App.User.
            JObject postData =
                new JObject(
                                new JProperty("userId", user.UserId),
                                new JProperty("userSessionId", user.USessionId),
                                new JProperty("loginPlatformCode", user.LoginPlatformCode),
                                new JProperty("src", "2"),
                                new JProperty("version", AppConfig.Get("Version")),
                                new JProperty("platformCode", user.PlatformCode));

            List<Book> books = HttpHelperEx.HttpPostAgent(MireRa.Core.AppConfig.QueryMyBooksUrl, postData.ToString()).GetData<List<Book>>();

            List<TeachingChapter> chapterList = new List<TeachingChapter>();
            foreach (var book in books)
            {
                //去掉02开头
                int length = book.FolderName.Length;
                // Drops the first two characters of each folder name, so 02Maths becomes Maths; a
                // name shorter than two characters throws ArgumentOutOfRangeException. The Book
                // object itself is changed too.
                book.FolderName = book.FolderName.Substring(2, length - 2);
                var chapter = new TeachingChapter
                {
                    GradeId = string.Empty,
                    PeriodId = book.PeriodId,
                    SubjectId = book.SubjectId,
                    ChapterId = string.Empty,
                    ParentId = string.Empty,
                    SubjectName = book.SubjectName,
                    EditionId = book.EditionId,
                    EditionName = book.EditionName,
                    TextbookId = book.FolderId,
                    TextbookName = book.FolderName,
                    ObjectName = book.FolderName,
                    VolumeId = book.VolumeId,
                    VolumeName = book.VolumeName,
                    IsExpanded = true,

                    BookId = book.Id
                };
                // Id and TextbookId both hold the folder id; Id is the key used in ChapterDict and
                // AllChapterDict.
                chapter.Id = book.FolderId;
                chapterList.Add(chapter);
            }
            return chapterList;
        }

        public List<TeachingChapter> GetBookChapersOnline(TeachingChapter textbookChapter)
        {
            try
            {
                // Unlike GetMyTeachingBooks, the session and platform values come from App.User,
                // and IsOwner is sent as 0 when it is null.
                JObject postData =
                    new JObject(
                                  new JProperty("parentType", "0"),
                                  new JProperty("userSessionId", App.User.USessionId),
                                  new JProperty("platformCode", App.User.PlatformCode),
                                  new JProperty("loginPlatformCode", App.User.LoginPlatformCode),
                                  new JProperty("parentId", textbookChapter.TextbookId),
                                  new JProperty("id", textbookChapter.BookId),
                                  new JProperty("isOwner", textbookChapter.IsOwner == null ? "0" : textbookChapter.IsOwner),
                                  new JProperty("orgId", App.User.OrgId),
                                  new JProperty("retType", "0")
                     );
                var pageData = HttpHelperEx.HttpPostAgent(MireRa.Core.AppConfig.QueryCatalogUrl, postData.ToString(), 10000).GetPageData<Chapter>();
                var dataList = new List<TeachingChapter>();
                // Each catalog entry inherits subject, grade, edition, volume and textbook fields
                // from the textbook chapter it was requested for.
                foreach (var item in pageData.DataList)
                {
                    var chapter = new TeachingChapter
                    {
                        Id = item.ChapterId,
                        PeriodId = textbookChapter.PeriodId,
                        GradeId = textbookChapter.GradeId,
                        SubjectId = textbookChapter.SubjectId,
                        ChapterId = item.ChapterId,
                        ChapterName = item.ChapterTitle,
                        ParentId = item.ChapterPId,
                        ObjectName = item.ChapterTitle,
                        SubjectName = textbookChapter.SubjectName,
                        GradeName = textbookChapter.GradeName,
                        TextbookId = textbookChapter.TextbookId,
                        TextbookName = textbookChapter.TextbookName,
                        VolumeId = textbookChapter.VolumeId,
                        VolumeName = textbookChapter.VolumeName,
                        EditionId = textbookChapter.EditionId,
                        EditionName = textbookChapter.EditionName
                    };

                    // Top-level chapters report parent 0; they are re-parented to the textbook's
                    // Id so they hang under the textbook node.
                    if (item.ChapterPId == "0")
                    {
                        chapter.ParentId = textbookChapter.Id;
                    }
                    dataList.Add(chapter);
                }

                return dataList;
            }
            catch (Exception ex)
            {
                // Errors are logged and null is returned; GetTeachingChapterByRootId turns that
                // null into an exception.
                Logger.Log.Error("获取章节目录内容异常！", ex);
            }
            return null;
        }

        public IList<TeachingChapter> GetTeachingChapterByRoot(TeachingChapter chapter)
        {
            return GetTeachingChapterByRootId(chapter.Id);
        }

        public IList<TeachingChapter> GetTeachingChapterByRootId(string id)
        {
            // The first request for an id fetches the chapters online; later requests are served
            // from AllChapterDict.
            if (!AllChapterDict.ContainsKey(id))
            {
                // Only ids of the cached user's own textbooks can be loaded.
                if (!UserCacheData.ChapterDict.ContainsKey(id))
                {
                    throw new ApplicationException("加载章节信息发生异常！");
                }



                var chapters = GetBookChapersOnline(UserCacheData.ChapterDict[id]);
                if (chapters == null || chapters.Count <= 0)
                {
                    throw new ApplicationException("加载章节信息失败！");
                }

                // The lock guards writes to the shared dictionary. The ContainsKey check is
                // repeated inside it because another thread may have added the same id while this
                // one was fetching.
                lock (lockObj)
                {
                    // The textbook node goes first, so each list is the root followed by its
                    // chapters; GetNoRootTeachingChapterTreeByRoot filters that root back out by
                    // Id.
                    chapters.Insert(0, UserCacheData.ChapterDict[id]);
                    if (!AllChapterDict.ContainsKey(id))
                    {
                        AllChapterDict.Add(id, chapters);
                    }


                }
            }


            // Callers get a deep copy, so changes to the returned chapters never reach the cache.
            return SerializableHelper.Clone(AllChapterDict[id]); ;
        }

        public IList<TeachingChapter> GetTeachingChapterTreeByRoot(TeachingChapter chapter)
        {
            return GetTeachingChapterByRoot(chapter).GenerateTree<TeachingChapter>();
        }

        public IList<TeachingChapter> GetNoRootTeachingChapterTreeByRoot(TeachingChapter chapter)
        {
            return GetNoRootTeachingChapterTreeByRoot(chapter.Id);
        }

        public IList<TeachingChapter> GetNoRootTeachingChapterTreeByRoot(string id)
        {
            try
            {

                // Removes the textbook node itself, leaving only its chapters for GenerateTree to
                // arrange.
                return GetTeachingChapterByRootId(id).Where(r => r.Id != id).ToList().GenerateTree<TeachingChapter>(); ;

            }
            catch (Exception ex)
            {
                // Logs the error, then passes it on to the caller.
                Logger.Log.Error(ex);
                throw ex;
            }
        }

        public Dictionary<string, TeachingChapter> GetAllTeachingChapter(User user)
        {
            Dictionary<string, TeachingChapter> chapterDict = new Dictionary<string, TeachingChapter>();

            List<TeachingChapter> chapters = null;
            // chapters is null at this point, so the books are always fetched with
            // GetMyTeachingBooks.
            if (chapters == null || chapters.Count <= 0)
            {
                chapters = GetMyTeachingBooks(user);
            }

            if (chapters != null)
            {
                foreach (var item in chapters)
                {
                    // When two books share an Id, the first one is kept.
                    if (!chapterDict.ContainsKey(item.Id))
                    {
                        chapterDict[item.Id] = item;
                    }

                }
            }

            return chapterDict;
        }

        public IList<TeachingChapter> GetAllRootTeachingChapter()
        {
            try
            {

                if (UserCacheData != null)
                {

                    // Returns a deep copy of the root textbook chapters; any error, including a
                    // failed clone, gives an empty list instead of an exception.
                    return SerializableHelper.Clone(UserCacheData.ChapterDict.Values.ToList());
                }


                return new List<TeachingChapter>();
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex);
                return new List<TeachingChapter>();
            }
        }
        public List<IClass> GetAllClass()
        {
            var list = new List<IClass>();
            //临时构造
            for (int i = 0; i < 10; i++)
            {
                MireRa.ClassManager.Model.ClassModel model = new MireRa.ClassManager.Model.ClassModel();
                model.Id = "1";
                model.Name = "班级";
                list.Add(model);
            }
            return list;

        }
        /// <summary>
        /// Chapter lists keyed by textbook Id, each starting with the textbook node.
        /// GetTeachingChapterByRootId fills it lazily, and nothing in this class removes entries.
        /// </summary>
        private Dictionary<string, List<TeachingChapter>> AllChapterDict = new Dictionary<string, List<TeachingChapter>>();

        private UserCache _UserCacheData;
        private bool _isMultiPlate;

        /// <summary>
        /// Serializes additions to AllChapterDict.
        /// </summary>
        private object lockObj = new object();
        #endregion



    }
}
