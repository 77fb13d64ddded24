/*
 * Holds the client's login state in one shared instance and turns credentials into a User by
 * posting JSON to remote login, interface and profile endpoints. Along the way it keeps the
 * platform list, interface list, password digest and current login URL in its own properties so
 * later calls can reuse them. Login drives the path: for a provincial login it calls
 * GetPlatFormInfo, which calls GetUserLoginInterfaceInfo and may finish the login itself through
 * GetPlatFormUserInfo. When a step throws, IsCanOfflineLogin decides whether OffLineLogin may
 * rebuild the User from a LocalUser that SaveUserInfo wrote earlier. RC4CPassword, getNewUserInfo
 * and UpdateClientInterfaceInfo expect Login to have run first, because they read the digest and
 * URL it stores. Chapter, class and student lookups read UserCacheData and expect it to be
 * assigned, and saved users and students go through DatEx into .Dat files beside the executable.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using ICSharpCode.SharpZipLib.Zip;
using MireRa.CommonUtils;
using MireRa.CommonUtils.Trees;
using MireRa.Core;
using TeachingChapter = MireRa.TaskService.ClassroomTask.TeachingChapter;
using MireRa.Interface;
using MireRa.Model;
using MireRa.Model.Login;
using MireRa.Modules.Login;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using MODEL = MireRa.Models;
using Class = MireRa.Models.Class;
using Logger = MireRa.CommonUtils.Logger;
using MireRa.Models;
using MireRa.Framework;
using MireRa.Common;

namespace MireRa.Services
{
    /// <summary>
    /// 用户Manager
    /// </summary>
    public class UserManager
    {
        #region Field
        /// <summary>
        /// Key under the "userInfo" DatEx section where the list of saved LocalUser entries lives;
        /// GetLocalUser reads it, and SaveUserNameForTS and SaveUserInfo write the whole list back
        /// under it.
        /// </summary>
        private String LocalUserName = "loginUsers";
        /// <summary>
        /// Backing value for IsFirstLocalLogin; it starts true and LoginOut sets it back to true.
        /// </summary>
        private bool _isFirstLocalLogin = true;

        /// <summary>
        /// 是否已进入主界面
        /// </summary>
        public bool HasEnterMainView;

        /// <summary>
        /// 是否为离线登录
        /// </summary>
        public bool IsOfflineLoginAction;

        /// <summary>
        /// Offline counter copied from the saved LocalUser by OffLineLogin. When saving while
        /// offline, SaveUserInfo adds one to it, so a saved count of 2 is written back as 3; a
        /// count of 0 or less restarts at 1 with today's date.
        /// </summary>
        private int offCount;
        /// <summary>
        /// First offline date copied from the saved LocalUser by OffLineLogin. SaveUserInfo carries
        /// it forward unchanged while the counter keeps rising, and replaces it with today's date
        /// only when the counter restarts.
        /// </summary>
        private string offDate;

        /// <summary>
        /// 登录根目录
        /// </summary>
        public string EndPath = ConfigurationManager.AppSettings["LoginEndPath"];

        /// <summary>
        /// Lazily filled cache of flat chapter lists, keyed by a textbook chapter's Id.
        /// GetTeachingChapterByRoot stores the textbook root at index 0 followed by its chapters.
        /// ClearChapterDict is the one method here that empties it; LoginOut leaves it untouched.
        /// </summary>
        private Dictionary<string, List<TeachingChapter>> AllChapterDict = new Dictionary<string, List<TeachingChapter>>();

        /// <summary>
        /// Created when the type is initialised and handed out by Instance; the public constructor
        /// does not stop other code from making separate instances with their own state.
        /// </summary>
        private static readonly UserManager _Instance = new UserManager();
        /// <summary>
        /// Plain password remembered by Login; UpdateClientInterfaceInfo passes it back to
        /// GetPlatFormInfo when it refreshes the platform list on a worker thread.
        /// </summary>
        private String loginpassword = "";
        /// <summary>
        /// Guards insertion into AllChapterDict in GetTeachingChapterByRoot, where several callers
        /// may load chapters for the same textbook at once.
        /// </summary>
        private object lockObj = new object();

        /// <summary>
        /// 用户反馈地址
        /// </summary>
        public string userFeedbackUrl = ConfigurationManager.AppSettings["UserFeedbackUrl"];
        #endregion

        #region Constructor

        /// <summary>
        /// EndPath and userFeedbackUrl are read from configuration by field initialisers when the
        /// instance is built, so they keep those values for the life of the instance.
        /// </summary>
        public UserManager()
        {

        }

        #endregion

        #region Property

        /// <summary>
        /// Return UserManager Instance
        /// </summary>
        public static UserManager Instance
        {
            get
            {
                return _Instance;
            }
        }

        /// <summary>
        /// 离线登录的次数
        /// </summary>
        public int OffLineLoginTimes { get; set; }

        /// <summary>
        /// 教师所授班级列表
        /// </summary>
        public List<MODEL.Class> ClassList { get; set; }

        public Action CloseAction { get; set; }

        public Action UpdateUserImageAction { get; set; }

        /// <summary>
        /// 当前登录用户的认证地址
        /// </summary>
        public string CurrentLoginUrl { get; set; }

        /// <summary>
        /// 是否已获取授权信息
        /// </summary>
        public bool IsGetLocalClientInterfanceInfo { get; set; }

        /// <summary>
        /// 远程根目录
        /// </summary>
        public string BaseUsersPath
        {
            get
            {
                // Directory that holds the executing assembly, recomputed on each read;
                // SaveUserInfo and SaveUserNameForTS create it if it is missing.
                return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
        }

        /// <summary>
        /// 用户文件目录
        /// </summary>
        public string UsersPath
        {
            get
            {
                // Full path of UsersInfo.Dat next to the executing assembly. GetLocalUser loads
                // this file, and SaveUserInfo and SaveUserNameForTS overwrite it with the saved
                // user list.
                return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "UsersInfo.Dat");
            }
        }

        public string VersionCode
        {
            // Read from application settings on each access; Login and UpdateClientInterfaceInfo
            // pass it to GetPlatFormInfo.
            get { return ConfigurationManager.AppSettings["Version"]; }
        }

        /// <summary>
        /// 同一用户登录失败次数
        /// </summary>
        private int ContinuedFailTimes { get; set; }

        /// <summary>
        /// 是否为第一次本机登录
        /// </summary>
        public bool IsFirstLocalLogin
        {
            get
            {
                return _isFirstLocalLogin;
            }
            set
            {
                // Assigns only when the value changes; no change notification is raised, so this
                // behaves like a plain field, as do the similar setters below.
                if (value != _isFirstLocalLogin)
                {
                    _isFirstLocalLogin = value;
                }
            }
        }

        /// <summary>
        /// 用户所在平台编码
        /// </summary>
        public string PlatFormCode { get; set; }

        /// <summary>
        /// 是国家平台登录还是省级平台登录
        /// </summary>
        public bool IsCountryPlantLogin
        {
            get
            {
                // True when the LoginPlatformFlag setting is "0". Login then takes the national
                // branch and skips the interface and workspace adjustments after login.
                // OffLineLogin returns the locally rebuilt User without choosing a platform.
                return "0".Equals(ConfigurationManager.AppSettings["LoginPlatformFlag"].ToString());
            }
        }

        /// <summary>
        /// 国家平台平台编码
        /// </summary>
        public string Nation_PlatformCode
        {
            get
            {
                // Setting copied into User.PlatformCode after a successful national login.
                return ConfigurationManager.AppSettings["Nation_PlatformCode"];
            }
        }

        /// <summary>
        /// 国家平台登录查询省平台列表时，用到的登录平台编号
        /// </summary>
        public string Nation_LoginPlatformCode
        {
            get
            {
                // Setting sent as the platformcode in the national login request, and again when
                // getNewUserInfo logs in on the national path.
                return ConfigurationManager.AppSettings["Nation_LoginPlatformCode"];
            }
        }

        #region 扫码登录
        private string _loginGuid;
        /// <summary>
        /// 获得guid
        /// </summary>
        public string LoginGuid
        {
            get
            {
                // Returns the stored value or, when none is stored yet, calls GetClientGuid, which
                // stores the value it makes. Later reads return that same value unless
                // GetClientGuid is called directly again.
                return _loginGuid ?? GetClientGuid();
            }
        }

        /// <summary>
        /// 扫码登录返回的用户信息
        /// </summary>
        public QRCLoginUserInfo QRCodeUserInfo { get; set; }

        #endregion

        private ObservableCollection<PlantForm> _platFormList;
        public ObservableCollection<PlantForm> PlatFormList
        {
            get
            {
                // The getter never returns null: a null assigned through the setter is replaced
                // with a new empty collection on the next read. GetPlatFormInfo fills it,
                // GetUserInfoFromLocal restores it from a saved user, and SaveUserInfo writes it
                // into the saved entry.
                return _platFormList ?? (_platFormList = new ObservableCollection<PlantForm>());
            }
            set
            {
                if (value != _platFormList)
                {
                    _platFormList = value;
                }
            }
        }

        private ObservableCollection<ClientInterfaceInfo> _clientInterfaceList;
        public ObservableCollection<ClientInterfaceInfo> ClientInterfaceList
        {
            get
            {
                // Same lazy creation as PlatFormList. Entries come from GetUserLoginInterfaceInfo,
                // where each carries the SecretType copied from its platform. Login later rewrites
                // their WorkspaceUrl with the user's id and session.
                return _clientInterfaceList ?? (_clientInterfaceList = new ObservableCollection<ClientInterfaceInfo>());
            }
            set
            {
                if (value != _clientInterfaceList)
                {
                    _clientInterfaceList = value;
                }
            }
        }

        /// <summary>
        /// 账号是否属于多个平台
        /// </summary>
        private bool _isMultiPlate;
        /// <summary>
        /// Set by GetPlatFormInfo from the lookup result code. Login reads it to choose between
        /// looking the account up again and logging straight into the platform code the caller
        /// passes. OffLineLogin rejects a non-multi-platform account whose saved platform list
        /// holds more than one entry.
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
        /// 帐号是否只有一个平台
        /// </summary>
        private bool _isOnlyOne;
        /// <summary>
        /// Set true by GetPlatFormInfo when the lookup answer lets it finish the whole login
        /// itself; Login then uses the returned User as it is instead of calling
        /// GetPlatFormUserInfo again.
        /// </summary>
        public bool IsOnlyOne
        {
            get
            {
                return _isOnlyOne;
            }
            set
            {
                if (value != _isOnlyOne)
                {
                    _isOnlyOne = value;
                }
            }
        }

        private bool hasAction;
        public bool HasAction
        {
            get
            {
                return hasAction;
            }
            set
            {
                if (value != hasAction)
                {
                    hasAction = value;
                }
            }
        }

        private UserCache _UserCacheData;
        internal UserCache UserCacheData
        {
            get
            {
                return _UserCacheData;
            }
            set
            {
                if (value != _UserCacheData)
                {
                    // 发布用户切换的消息
                    User user = (value != null ? value.UserInfo : null);
                    // The event is published before the field changes, so a handler that runs
                    // synchronously and reads UserCacheData still sees the previous cache.
                    // Assigning null, as LoginOut does, publishes a null user; assigning the same
                    // object again publishes nothing.
                    MireRa.Framework.AppContext.EventFacade.GetEvent<UserChanagedEvent>().Publish(user);
                    _UserCacheData = value;
                }
            }
        }

        /// <summary>
        /// 本地保存的用户对象列表
        /// </summary>
        public ObservableCollection<LocalUser> LocalUserList
        {
            get;
            set;
        }

        /// <summary>
        /// 当前本地登录对象
        /// </summary>
        public LocalUser CurrentLocalUser
        {
            get;
            set;
        }

        private bool _IsChangeLogin;
        public bool IsChangeLogin
        {
            get
            {
                return _IsChangeLogin;
            }
            set
            {
                if (value != _IsChangeLogin)
                {
                    _IsChangeLogin = value;
                }
            }
        }

        /// <summary>
        /// 加密后的密码
        /// </summary>
        public string EncryptPassword { get; set; }

        /// <summary>
        /// rc4编码后的登录密码
        /// </summary>
        public string RC4CPassword
        {
            get
            {
                // Computed on each read from EncryptPassword, the upper-case MD5 hex that Login
                // stores, so it depends on Login having run with the current password. It is the
                // password form sent to platforms whose interface has no SecretType.
                return RC4Crypto.Instance.encode(this.EncryptPassword);
            }
        }

        #endregion

        #region Method

        /// <summary>
        /// 清除ChapterDict缓存
        /// </summary>
        public void ClearChapterDict()
        {
            // Clears the per-textbook chapter lists built by GetTeachingChapterByRoot; the
            // textbook roots in UserCacheData.ChapterDict are kept.
            AllChapterDict.Clear();
        }

        /// <summary>
        /// Base64加密
        /// </summary>
        /// <param name="encode">使用的字符编码</param>
        /// <param name="source">源字符串</param>
        /// <returns></returns>
        public static string EncodeBase64(Encoding encode, string source)
        {
            // Encoding happens outside the try, so a null source throws from GetBytes; the catch
            // covers the Base64 step alone and returns the source unchanged if that fails. For
            // example, "ab" in UTF-8 gives "YWI=".
            byte[] bytes = encode.GetBytes(source);
            try
            {
                return Convert.ToBase64String(bytes);
            }
            catch
            {
                return source;
            }
        }

        /// <summary>
        /// 取得随机数
        /// </summary>
        /// <param name="len"></param>
        /// <returns></returns>
        public static string getRandomString(int len)
        {
            // Each character is one random byte reduced modulo 9, so the result holds len digits
            // from 0 to 8; a len of 0 gives an empty string.
            StringBuilder randomseq = new StringBuilder(len);
            using (var random = new System.Security.Cryptography.RNGCryptoServiceProvider())
            {
                byte[] buffer = new byte[1];
                for (int i = 0; i < len; i++)
                {
                    random.GetBytes(buffer);
                    randomseq.Append(buffer[0] % 9);
                }
            }
            return randomseq.ToString();
        }

        /// <summary>
        /// 根据加密方式加密密码
        /// </summary>
        /// <param name="password"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public string getPwdByEncryptType(string password, string type)
        {
            string pwd = "";
            // The type is upper-cased first, so "md5" and "MD5" match, and a null type throws.
            // "MD5" sends the MD5 hex. "BAOAN" and "SHA1" share a branch that Base64-encodes the
            // password followed by nine random digits. Any other value, such as the "normal" that
            // Login passes on the national path, RC4-encodes the MD5 hex with encodenew. For
            // "SHA1" and password "abc", the text encoded is "abc" plus nine digits, such as
            // "abc583020174".
            switch (type.ToUpper())
            {
                case "MD5":
                    pwd = GetEncryptPasswordMD5_new(password);
                    break;
                case "BAOAN":
                case "SHA1":
                    pwd = EncodeBase64(Encoding.UTF8, (password + getRandomString(9)));
                    break;
                default:
                    pwd = RC4Crypto.Instance.encodenew(GetEncryptPasswordMD5_new(password));
                    break;
            }
            return pwd;
        }

        #region 扫码登录

        /// <summary>
        /// 扫码登录，通过guid获取用户登录信息
        /// </summary>
        /// <param name="loginFlag">登录guid</param>
        /// <returns></returns>
        public QRCLoginUserInfo GetQRCLoginInfo(string loginFlag)
        {
            // Posts loginFlag as "guid" to the LoginFlagCheck endpoint with a ten-second timeout.
            // The result code is logged only when it is "000000". The whole response object is
            // deserialised into QRCLoginUserInfo whatever the code is, so a failing answer still
            // yields an object. If the response has no "result" member, ToString on the missing
            // value throws.
            JObject jo = new JObject(new JProperty("guid", loginFlag));

            var result = HttpHelperEx.HttpPost(AppConfig.LoginFlagCheck, jo.ToString(), 10 * 1000, "application/json;charset=utf-8");

            var resultCode = result.JObject.GetValue("result").ToString();
            if (resultCode == "000000")
            {
                Logger.Log.Info("扫码登录返回信息成功");
            }
            var userInfo = result.JObject.ToObject<QRCLoginUserInfo>();

            return userInfo;
        }
        #endregion

        /// <summary>
        /// 验证用户帐密
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="versionCode"></param>
        /// <returns></returns>
        public User GetPlatFormInfo(string userName, string password, string versionCode)
        {
            // Lookup request for the account's platforms. The password argument is not part of
            // this body; it is used only when the answer is "000010" and the method goes on to log
            // in.
            JObject jo = new JObject(
                new JProperty("userName", userName),
                new JProperty("password", "E1786865F3D7024B76DFD51F520D51DF"),
                new JProperty("versionCode", AppConfig.SoftwareVersion),
                new JProperty("version", AppConfig.SoftwareVersion),
                new JProperty("src", "2")
                );

            // Thirty-second timeout. An empty body becomes an ApplicationException whose message
            // IsCanOfflineLogin does not list, so Login may fall back to an offline login.
            var result = HttpHelperEx.HttpPostAgent(AppConfig.LoginUrl, jo.ToString(), 30 * 1000, "application/json;charset=utf-8");
            if (string.IsNullOrEmpty(result.JsonString))
            {
                throw new ApplicationException(result.ToString());
            } 
            // On success both flags are cleared and the account's platforms and their interfaces
            // are stored. PlatformData is filled only when exactly one platform comes back. The
            // lists are replaced only when non-empty, so an empty answer leaves the previous lists
            // in place, and an interface request failure throws out of this method.
            if (result.IsSucceed)
            {
                User userinfo = new User();
                Logger.Log.Info("返回账号所在平台地址成功！");
                IsMultiPlate = false;
                IsOnlyOne = false;
                List<PlantForm> plantformList = result.JObject.GetValue("data").ToObject<List<PlantForm>>();
                if (plantformList != null && plantformList.Count == 1)
                {
                    userinfo.PlatformData = plantformList[0];
                }
                var clientInterfaceInfo = GetUserLoginInterfaceInfo(plantformList);
                IsGetLocalClientInterfanceInfo = false;
                if (clientInterfaceInfo != null && clientInterfaceInfo.Count > 0)
                {
                    this.ClientInterfaceList = new ObservableCollection<ClientInterfaceInfo>(clientInterfaceInfo);
                }
                if (plantformList != null && plantformList.Count > 0)
                {
                    this.PlatFormList = new ObservableCollection<PlantForm>(plantformList);
                }
                this.PlatFormCode = userinfo.PlatformCode;
                return userinfo;
            }

            // Handles result codes other than success. "301000" stores the platform and interface
            // lists, sets IsMultiPlate and still reaches the LoginException at the end, carrying
            // that code. Login's catch does not fall back offline for it, so the next Login call
            // sees IsMultiPlate true and logs straight into the platform code the caller passes.
            var code = result.JObject.Value<string>("result");
            //如果是返回各平台信息则跳转
            if (code == "301000")
            {
                this.IsMultiPlate = true;
                this.IsOnlyOne = false;
                var plantformList = result.JObject.GetValue("data").ToObject<List<PlantForm>>();
                var clientInterfaceInfo = GetUserLoginInterfaceInfo(plantformList);
                IsGetLocalClientInterfanceInfo = false;
                if (clientInterfaceInfo != null && clientInterfaceInfo.Count > 0)
                {
                    this.ClientInterfaceList = new ObservableCollection<ClientInterfaceInfo>(clientInterfaceInfo);
                }
                if (plantformList != null && plantformList.Count > 0)
                {
                    PlatFormList = new ObservableCollection<PlantForm>(plantformList);
                }

            }
            else if (result.JObject.Value<string>("result") == "000010")
            {
                // For "000010" the method completes the login itself with the first platform and
                // first interface. It uses RC4CPassword unless that interface names a SecretType,
                // and returns the finished User, which Login takes as it is because IsOnlyOne is
                // set.
                this.IsMultiPlate = false;
                this.IsOnlyOne = true;
                var plantformList = result.JObject.GetValue("data").ToObject<List<PlantForm>>();
                if (plantformList != null && plantformList.Count > 0)
                {
                    PlatFormList = new ObservableCollection<PlantForm>(plantformList);
                }
                var clientInterfaceInfo = GetUserLoginInterfaceInfo(plantformList);
                IsGetLocalClientInterfanceInfo = false;
                if (clientInterfaceInfo != null && clientInterfaceInfo.Count > 0)
                {
                    this.ClientInterfaceList = new ObservableCollection<ClientInterfaceInfo>(clientInterfaceInfo);
                }
                this.CurrentLoginUrl = plantformList[0].LoginUrl;

                string pwdparam = RC4CPassword;
                if (!string.IsNullOrWhiteSpace(clientInterfaceInfo[0].SecretType))
                {
                    pwdparam = this.getPwdByEncryptType(password, clientInterfaceInfo[0].SecretType);
                }
                var tempUser = this.GetPlatFormUserInfo(userName, pwdparam, this.PlatFormList[0].LoginPlantFormCode, this.CurrentLoginUrl, clientInterfaceInfo[0].AAM_url);
                tempUser.PlatformData = this.PlatFormList[0];
                tempUser.PlatformCode = this.PlatFormList[0].LoginPlantFormCode;
                tempUser.ClientCurrentInterfaceInfo = clientInterfaceInfo[0];

                return tempUser;
            }
            else
            {
                // Any other code clears both flags before the LoginException, so a later Login
                // call looks the account up again.
                this.IsMultiPlate = false;
                this.IsOnlyOne = false;
            }
            throw new LoginException(code, result.ResultMsg);
        }

        /// <summary>
        /// 配置了pad登录平台时，发送登录信息
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="loginPlatformCode"></param>
        /// <param name="loginUrl"></param>
        /// <param name="platformUrl"></param>
        /// <returns></returns>
        public User GetPlatFormUserInfo(string userName, string password, string loginPlatformCode, string loginUrl = null, string platformUrl = null)
        {
            #region 获取用户信息
            // Both branches send the same four fields and differ only in property order, so the
            // request content is the same apart from key order.
            string tempData = string.Empty;
            string realLoginUrl = string.Empty;
            if (this.IsMultiPlate)
            {
                tempData = new JObject(
                new JProperty("account", userName),
                new JProperty("platformcode", loginPlatformCode),
                new JProperty("portaltype", "13"),
                new JProperty("password", password)).ToString();
            }
            else
            {
                tempData = new JObject(
                    new JProperty("account", userName),
                    new JProperty("portaltype", "13"),
                    new JProperty("platformcode", loginPlatformCode),
                    new JProperty("password", password)
                    ).ToString();
            }
            // A blank loginUrl falls back to AppConfig.ChoosePlatFormLoginUrl.
            if (!string.IsNullOrWhiteSpace(loginUrl))
            {
                realLoginUrl = loginUrl;
            }
            else
            {
                realLoginUrl = AppConfig.ChoosePlatFormLoginUrl;
            }

            var result = HttpHelperEx.HttpPostAgent(realLoginUrl, tempData, 30 * 1000, "application/json;charset=utf-8");
            // An empty body throws an ApplicationException that carries that empty body as its
            // message.
            if (string.IsNullOrEmpty(result.JsonString))
            {
                throw new ApplicationException(result.JsonString);
            }
            if (result.IsSucceed)
            {
                User user = result.JObject.GetValue("userinfo").ToObject<User>();
                #endregion

                #region 获取其他信息
                // The profile endpoint is required: without platformUrl the method throws code
                // "999999", which IsCanOfflineLogin treats as not allowing offline login.
                if (string.IsNullOrEmpty(platformUrl))
                {
                    throw new LoginException("999999", "内部方法调用错误");
                }
                var userResult = HttpHelper.HttpGet(platformUrl + "/user/" + user.UserId, null, 0);

                var userInfo = JObject.Parse(userResult);
                var info = (JObject)userInfo.GetValue("userinfo");
                // The account keeps the name from the login answer when the profile lacks it. The
                // other fields become null when missing, so a profile without "idcardno"
                // overwrites any IdCardno from the login answer with null.
                user.UserName = info.GetValue("account") == null ? user.UserName : info.GetValue("account").ToString();//用户账号
                user.IdCardno = info.GetValue("idcardno") == null ? null : info.GetValue("idcardno").ToString();//身份证号码
                user.OrgId = info.GetValue("orgaid") == null ? null : info.GetValue("orgaid").ToString();//学校机构id
                user.OrgName = info.GetValue("organame") == null ? null : info.GetValue("organame").ToString();//学校机构名称
                user.CityName = info.GetValue("cityname") == null ? null : info.GetValue("cityname").ToString();//登录用户地市名称
                user.CityCode = info.GetValue("citycode") == null ? null : info.GetValue("citycode").ToString();//登录用户地市编码
                user.ProvinceName = info.GetValue("provicename") == null ? null : info.GetValue("provicename").ToString();//登录用户省名称
                user.ProvinceCode = info.GetValue("provicecode") == null ? null : info.GetValue("provicecode").ToString();//登录用户省编码

                // Logo and taught-subject lists are replaced only when present. TeachingInfoList
                // feeds ClassList in Login and the class dictionary in GetClassStudentsInfo.
                JToken jtoken = ((JObject)userInfo.GetValue("userinfo")).GetValue("userlogolist");
                if (jtoken != null)
                {
                    List<UserLogo> userLogoList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<UserLogo>>(jtoken.ToString());
                    user.UserLogoList = new ObservableCollection<UserLogo>(userLogoList);
                }

                jtoken = ((JObject)userInfo.GetValue("userinfo")).GetValue("teachesubjectlist");
                if (jtoken != null)
                {
                    List<TeachingInfo> teachingInfoList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<TeachingInfo>>(jtoken.ToString());
                    user.TeachingInfoList = new ObservableCollection<TeachingInfo>(teachingInfoList);
                }
                #endregion

                // The session id comes from the login answer, not the profile; GetWorkspaceUrl and
                // SynUserInfo send it later.
                user.USessionId = result.JObject.Value<string>("usessionid");

                return user;
            }

            // Failure codes from the login endpoint travel as LoginException so that
            // IsCanOfflineLogin can check them.
            var resultCode = result.JObject.Value<string>("result");
            throw new LoginException(resultCode, result.ResultMsg);
        }

        /// <summary>
        /// 根据平台编码返回接口信息
        /// </summary>
        /// <param name="loginPlatformList"></param>
        /// <returns></returns>
        public List<ClientInterfaceInfo> GetUserLoginInterfaceInfo(List<PlantForm> loginPlatformList)
        {
            #region 根据平台编码返回接口信息
            // Collects the login platform codes into a JSON array; a null or empty list still
            // posts an empty array.
            JArray basicalTypes = new JArray();
            List<ClientInterfaceInfo> clientInterface = new List<ClientInterfaceInfo>();

            if (loginPlatformList != null && loginPlatformList.Count >= 1)
            {
                foreach (var plant in loginPlatformList)
                {
                    basicalTypes.Add(plant.LoginPlantFormCode);
                }
            }

            JObject jo = new JObject(
                    new JProperty("loginPlatformCode", basicalTypes)
                    );
            var result = HttpHelperEx.HttpPostAgent(AppConfig.ClientInterfaceUrl, jo.ToString(), 30 * 1000, "application/json;charset=utf-8");
            if (string.IsNullOrEmpty(result.JsonString))
            {
                throw new ApplicationException(result.ToString());
            }

            if (result.IsSucceed)
            {
                // Each returned interface receives the Encryption of the platform with the same
                // code, which callers later read as SecretType to choose getPwdByEncryptType over
                // RC4CPassword. With platform A using "MD5" and platform B with none, A's
                // interface gets "MD5" and B's gets null. Interfaces with no matching platform
                // keep what the server sent.
                clientInterface = result.JObject.GetValue("clientInterface").ToObject<List<ClientInterfaceInfo>>();
                foreach (var item in clientInterface)
                {
                    foreach (var platform in loginPlatformList)
                    {
                        if (item.PlatformCode.Equals(platform.LoginPlantFormCode))
                        {
                            item.SecretType = platform.Encryption;
                        }
                    }
                }
                // The list keeps the server's order; callers that take element 0 rely on it.
                return clientInterface;
            }

            // Non-success answers surface as LoginException with the server's code and message.
            var resultCode = result.JObject.Value<string>("result");
            throw new LoginException(resultCode, result.ResultMsg);
            #endregion
        }

        /// <summary>
        /// 用户登录
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public UserCache Login(string userName, string password, string loginPlatFormCode, LocalUser luser, bool isScanLogin = false)
        {
            #region 获取用户信息

            User userInfo = null;
            Logger.Log.Info("开始获取用户信息");
            // Scan login builds a UserCache directly and returns before the password digest, the
            // offline fallback and the teacher-type check of the normal path.
            if (isScanLogin)
            {
                UserCache userCacheScan = new UserCache();
                try
                {
                    #region 扫码登录获取用户信息
                    // Fetches the interface for the scanned platform code and makes it the current
                    // list.
                    var clientInterfaceInfo = GetUserLoginInterfaceInfo(new List<PlantForm>() { new PlantForm() { LoginPlantFormCode = loginPlatFormCode } });
                    IsGetLocalClientInterfanceInfo = false;
                    if (clientInterfaceInfo != null && clientInterfaceInfo.Count > 0)
                    {
                        this.ClientInterfaceList = new ObservableCollection<ClientInterfaceInfo>(clientInterfaceInfo);
                    }
                    string tempPlatformUrl = string.Empty;
                    foreach (var item in this.ClientInterfaceList)
                    {
                        if (item.PlatformCode.Equals(loginPlatFormCode))
                        {
                            this.CurrentLoginUrl = item.AAM_url + "/commonAccount/login";
                            tempPlatformUrl = item.AAM_url;
                        }
                    }
                    // The login URL and profile base used for the request come from
                    // LoginViewModel's LoginUrl and PlatformUrl and replace whatever the loop
                    // above set. The password is sent as received, with no encoding.
                    this.CurrentLoginUrl = LoginViewModel.LoginUrl;
                    tempPlatformUrl = LoginViewModel.PlatformUrl;
                    userInfo = this.GetPlatFormUserInfo(userName, password, loginPlatFormCode, this.CurrentLoginUrl, tempPlatformUrl);

                    // The first interface in the list becomes the current one, and PlatformData is
                    // rebuilt from the scanned code and the URLs used.
                    userInfo.ClientCurrentInterfaceInfo = ClientInterfaceList[0];
                    userInfo.PlatformData = new PlantForm() { LoginPlantFormCode = loginPlatFormCode, PlantFormUrl = tempPlatformUrl, LoginUrl = CurrentLoginUrl };
                    userCacheScan.UserInfo = userInfo;

                    // ClassList is rebuilt from the taught-subject list; a null list throws here,
                    // and the catch below passes the exception on to the caller.
                    ClassList = new List<Class>();
                    foreach (TeachingInfo teachingInfo in userInfo.TeachingInfoList)
                    {
                        Class classEntity = new Class();
                        classEntity.ClassId = teachingInfo.ClassId;
                        classEntity.ClassName = teachingInfo.ClassName;
                        ClassList.Add(classEntity);
                    }
                    #endregion
                }
                catch (Exception exc)
                {
                    throw exc;
                }

                return userCacheScan;
            }

            // These are stored before any request, so RC4CPassword has the new digest when the
            // branches below read it, and OffLineLogin can compare against luser.
            loginpassword = password;
            this.EncryptPassword = this.GetEncryptPasswordMD5(password);
            this.CurrentLocalUser = luser;
            // With IsOnline false the method goes straight to OffLineLogin, which throws unless a
            // saved password matches; no request is made.
            if (AppConfig.IsOnline)
            {
                this.IsOfflineLoginAction = false;

                if (IsCountryPlantLogin)
                {
                    try
                    {
                        //国家平台登录
                        var listClientInterfaceInfo = GetUserLoginInterfaceInfo(new List<PlantForm>() { new PlantForm() { LoginPlantFormCode = "000000" } });
                        if (listClientInterfaceInfo == null || listClientInterfaceInfo.Count == 0)
                        {
                            throw new LoginException("999999", null);
                        }
                        else
                        {
                            ClientInterfaceList = new ObservableCollection<ClientInterfaceInfo>(listClientInterfaceInfo);
                            var clientInterfaceInfo = listClientInterfaceInfo[0];
                            // The login URL is the interface's AAM_url plus the LoginEndPath
                            // setting, and the password takes getPwdByEncryptType's default branch
                            // because "normal" matches no case.
                            this.CurrentLoginUrl = clientInterfaceInfo.AAM_url + EndPath;
                            string loginUrl = this.CurrentLoginUrl;
                            userInfo = this.GetPlatFormUserInfo(userName, getPwdByEncryptType(password, "normal"), Nation_LoginPlatformCode, loginUrl, clientInterfaceInfo.AAM_url);
                            userInfo.PassWord = password;
                            userInfo.UserLogoDomain = clientInterfaceInfo.Userlogodomain;
                            userInfo.PlatformData = new PlantForm() { LoginPlantFormCode = "000000", PlantFormUrl = clientInterfaceInfo.AAM_url };
                            userInfo.PlatformCode = Nation_PlatformCode;

                            string prefix = clientInterfaceInfo.WorkspaceUrl.Substring(0, clientInterfaceInfo.WorkspaceUrl.IndexOf('&'));
                            string newURL = string.Format("&auth_key=YOUR_AUTH_KEY&uid={0}&usid={1}", userInfo.UserId, userInfo.USessionId);
                            userInfo.WorkspaceUrl = prefix + newURL;
                        }
                    }
                    catch (Exception e2)
                    {
                        // Falls back offline only when IsCanOfflineLogin allows it and no offline
                        // login has happened since the last LoginOut. OffLineLogin increments
                        // OffLineLoginTimes and LoginOut resets it, so a second failure in the
                        // same session rethrows.
                        Logger.Log.Error(e2);
                        if (IsCanOfflineLogin(e2))
                        {
                            if (OffLineLoginTimes >= 1)
                            {
                                throw e2;
                            }
                            userInfo = OffLineLogin(luser, password, userInfo, loginPlatFormCode);
                            userInfo.PassWord = password;
                        }
                        else
                        {
                            throw e2;
                        }
                    }
                }
                else
                //省平台登录
                {
                    try
                    {
                        // 如果为非多平台帐号则直接给PlatFormCode赋值为“000000”，并获取接口
                        if (!IsMultiPlate)
                        {
                            // Accounts not yet known to be multi-platform are looked up first. If
                            // the lookup answers with the multi-platform code, GetPlatFormInfo
                            // throws and the catch rethrows it, leaving IsMultiPlate true for the
                            // next call.
                            var platformInfo = GetPlatFormInfo(userName, password, this.VersionCode);
                            //保存密码(用于在线重登录使用)
                            platformInfo.PassWord = password;

                            if (IsOnlyOne)
                            {
                                userInfo = platformInfo;
                            }
                            else
                            {
                                // When GetPlatFormInfo returned without logging in, the login uses
                                // the PlatformData it set, which it fills only when the lookup
                                // returned exactly one platform.
                                this.CurrentLoginUrl = platformInfo.PlatformData.LoginUrl;
                                // RC4CPassword unless the first interface names a SecretType, the
                                // same choice GetPlatFormInfo makes.
                                string passWord = RC4CPassword;
                                if (!string.IsNullOrWhiteSpace(ClientInterfaceList[0].SecretType))
                                {
                                    passWord = this.getPwdByEncryptType(password, ClientInterfaceList[0].SecretType);
                                }
                                userInfo = this.GetPlatFormUserInfo(userName, passWord, platformInfo.PlatformData.LoginPlantFormCode, this.CurrentLoginUrl, platformInfo.PlatformData.PlantFormUrl);
                            }
                            userInfo.PlatformData = platformInfo.PlatformData;
                            if (ClientInterfaceList == null || ClientInterfaceList.Count <= 0)
                            {
                                ClientInterfaceList = new ObservableCollection<ClientInterfaceInfo>();
                                ClientInterfaceList[0] = ClientInterfaceList.FirstOrDefault(r => r.PlatformCode == loginPlatFormCode);
                                this.IsGetLocalClientInterfanceInfo = true;
                            }
                            userInfo.ClientCurrentInterfaceInfo = ClientInterfaceList[0];
                            // 未获取用户PlateFormCode则返回全局或者默认的PlatFormCode给用户
                            if (string.IsNullOrWhiteSpace(userInfo.PlatformCode))
                            {
                                // PlatFormCode is the value GetPlatFormInfo stored on its success
                                // path.
                                userInfo.PlatformCode = PlatFormCode;
                            }
                        }
                        else
                        {
                            // Multi-platform path: the caller's platform code selects the
                            // interface from the list GetPlatFormInfo stored, and the URL ends in
                            // "/commonAccount/login" rather than EndPath.
                            var clientInterfaceInfo = ClientInterfaceList.FirstOrDefault(r => r.PlatformCode == loginPlatFormCode);
                            this.CurrentLoginUrl = clientInterfaceInfo.AAM_url + "/commonAccount/login";
                            string passWord = RC4CPassword;
                            if (!string.IsNullOrWhiteSpace(clientInterfaceInfo.SecretType))
                            {
                                passWord = this.getPwdByEncryptType(password, clientInterfaceInfo.SecretType);
                            }
                            userInfo = this.GetPlatFormUserInfo(userName, passWord, loginPlatFormCode, this.CurrentLoginUrl, clientInterfaceInfo.AAM_url);
                            userInfo.PassWord = password;
                            userInfo.PlatformData = PlatFormList.FirstOrDefault(r => r.LoginPlantFormCode == loginPlatFormCode);
                            userInfo.ClientCurrentInterfaceInfo = clientInterfaceInfo;

                            // 未获取用户PlateFormCode则返回全局或者默认的PlatFormCode给用户
                            if (string.IsNullOrWhiteSpace(userInfo.PlatformCode))
                            {
                                // The fallback uses the chosen platform's login code.
                                userInfo.PlatformCode = userInfo.PlatformData.LoginPlantFormCode;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Same offline rule as the national branch: allowed codes and a zero
                        // offline count lead to OffLineLogin, anything else is rethrown.
                        Logger.Log.Error(ex);
                        if (IsCanOfflineLogin(ex))
                        {
                            if (OffLineLoginTimes >= 1)
                            {
                                throw ex;
                            }
                            userInfo = OffLineLogin(luser, password, userInfo, loginPlatFormCode);
                            userInfo.PassWord = password;
                        }
                        else
                        {
                            throw ex;
                        }
                    }
                }

            }
            else
            {
                Logger.Log.Error("网络断开");
                userInfo = OffLineLogin(luser, password, userInfo, loginPlatFormCode);//无网络登录
            }
            Logger.Log.Info("获取用户信息结束！");
            if (userInfo != null)
            {
                //与HT台老师用户验证，如果不是老师报错
                if (userInfo.UserType != "1" && userInfo.UserType != "6")
                {
                    // Accepted user types are "1" and "6". This check runs after the try blocks
                    // above, so the ApplicationException reaches the caller directly, and its
                    // message is one IsCanOfflineLogin also rejects.
                    throw new ApplicationException("当前登录用户不是教师！");
                }
                userInfo.EncrptionPassword = this.EncryptPassword;
                UserCache userCache = new UserCache();
                // Provincial logins only: finishes the interface list and workspace URLs. Failures
                // here are logged and the login still succeeds.
                if (!IsCountryPlantLogin)
                {
                    try
                    {
                        // IsGetLocalClientInterfanceInfo is reset to false after each online
                        // interface fetch. In that case every interface's WorkspaceUrl is
                        // rewritten with the user's id and session, and the manager's list is
                        // copied onto the User.
                        if (!IsGetLocalClientInterfanceInfo)
                        {
                            if (ClientInterfaceList != null && ClientInterfaceList.Count > 0)
                            {
                                foreach (var item in ClientInterfaceList)
                                {
                                    item.WorkspaceUrl = GetWorkspaceUrl(item.WorkspaceUrl, userInfo);
                                }
                                userInfo.ClientInterfaceList = ClientInterfaceList;
                                userInfo.PlatformResTag = userInfo.ClientCurrentInterfaceInfo.PlatformResTag;
                            }
                        }
                        else
                        {
                            // When the flag is set, a non-blank PlatformResTag on the current
                            // interface is kept along with the saved user's list. Otherwise the
                            // interfaces are fetched again for PlatFormList, and the current
                            // interface is the single entry or the entry for the chosen code. The
                            // tag then defaults to "0".
                            if (!string.IsNullOrWhiteSpace(userInfo.ClientCurrentInterfaceInfo.PlatformResTag))//有权限就跳过允许使用权限接口
                            {
                                userInfo.PlatformResTag = userInfo.ClientCurrentInterfaceInfo.PlatformResTag;
                                userInfo.ClientInterfaceList = luser.ClientInterfaceList;
                            }
                            else
                            {
                                ClientInterfaceList = new ObservableCollection<ClientInterfaceInfo>(GetUserLoginInterfaceInfo(PlatFormList.ToList()));
                                userInfo.ClientInterfaceList = ClientInterfaceList;
                                if (ClientInterfaceList != null && ClientInterfaceList.Count == 1)
                                {
                                    userInfo.ClientCurrentInterfaceInfo = ClientInterfaceList[0];
                                }
                                else
                                {
                                    userInfo.ClientCurrentInterfaceInfo = ClientInterfaceList.FirstOrDefault(r => r.PlatformCode == loginPlatFormCode);
                                }
                                if (!string.IsNullOrWhiteSpace(userInfo.ClientCurrentInterfaceInfo.PlatformResTag))
                                {
                                    userInfo.PlatformResTag = userInfo.ClientCurrentInterfaceInfo.PlatformResTag;
                                }
                                else
                                {
                                    userInfo.PlatformResTag = "0";
                                }
                            }
                        }
                        // Rewriting again is harmless because GetWorkspaceUrl cuts off an existing
                        // "&uid=" part before appending.
                        userInfo.ClientCurrentInterfaceInfo.WorkspaceUrl = GetWorkspaceUrl(userInfo.ClientCurrentInterfaceInfo.WorkspaceUrl, userInfo);
                    }
                    catch (Exception exc)
                    {
                        Logger.Log.Error(exc);
                    }
                }
                userCache.UserInfo = userInfo;
                try
                {
                    // Same ClassList rebuild as the scan path, but a failure here is logged and
                    // the login continues with whatever classes were already added.
                    ClassList = new List<Class>();
                    foreach (TeachingInfo teachingInfo in userInfo.TeachingInfoList)
                    {
                        Class classEntity = new Class();
                        classEntity.ClassId = teachingInfo.ClassId;
                        classEntity.ClassName = teachingInfo.ClassName;
                        ClassList.Add(classEntity);
                    }
                }
                catch (Exception e1)
                {
                    Logger.Log.Error(e1);
                }

                return userCache;
            }
            #endregion

            // Reached only when no branch produced a User.
            throw new ApplicationException("用户名或密码错误！");
        }

        /// <summary>
        /// 更新本地保存的直通车访问地址
        /// </summary>
        public void UpdateClientInterfaceInfo()
        {
            // Runs on a pool thread and returns at once; every failure inside is logged and
            // dropped.
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    int Count = 0;
                    #region 检测本地保存的许可地址是否有更改或本地未保存后台直通车访问许可地址修改连接地址
                    // EncryptPassword is set by a password login, so this call refreshes
                    // PlatFormList and ClientInterfaceList through GetPlatFormInfo's side effects;
                    // its return value is not used. For an account answered with the
                    // multi-platform code it throws, and the whole refresh ends in the catch.
                    if (!string.IsNullOrEmpty(EncryptPassword))
                    {   //重新获取平台地址
                        var acountPlam = GetPlatFormInfo(App.User.UserName, loginpassword, VersionCode);
                    }
                    // Counts saved interfaces that are missing from the new answer or whose
                    // UpdateTime changed. With saved A and B and a new answer where only B's time
                    // differs, Count is 1 and App.User takes the new list.
                    var result = GetUserLoginInterfaceInfo(PlatFormList.ToList());
                    if (result != null && result.Count > 0)
                    {
                        if (CurrentLocalUser != null)
                        {
                            foreach (var item in CurrentLocalUser.ClientInterfaceList)
                            {
                                var tempItem = result.FirstOrDefault(r => r.PlatformCode == item.PlatformCode);
                                if (tempItem == null || tempItem.UpdateTime != item.UpdateTime)
                                {
                                    Count++;
                                }
                            }
                        }
                        if (Count > 0)
                        {
                            App.User.ClientInterfaceList = new ObservableCollection<ClientInterfaceInfo>(result);
                        }
                    }
                    #endregion
                    // Saves App.User even when nothing changed; SaveUserInfo writes the manager's
                    // ClientInterfaceList into the saved entry, not App.User's.
                    this.SaveUserInfo(App.User);
                }
                catch (Exception exc)
                {
                    Logger.Log.Error(exc);
                }
            });
        }

        /// <summary>
        /// 调用服务校验
        /// </summary>
        /// <param name="u"></param>
        /// <returns></returns>
        private string CheckServicesAuthorization(User u)
        {
            try
            {
                // Null fields are sent as empty strings so every key is present. The method
                // returns the server's result code, and it logs and then rethrows any failure.
                JObject jo = new JObject(
                new JProperty("userId", u.UserId == null ? "" : u.UserId),
                new JProperty("userPlatformCode", u.PlatformCode == null ? "" : u.PlatformCode),
                new JProperty("loginPlatformCode", u.LoginPlatformCode == null ? "" : u.LoginPlatformCode),
                new JProperty("areaCode", u.AreaId == null ? "" : u.AreaId),
                new JProperty("orgId", u.OrgId == null ? "" : u.OrgId)
                );

                var result = HttpHelperEx.HttpPostAgent(AppConfig.ServicesAuthorization, jo.ToString(), 10 * 1000, "application/json;charset=utf-8");

                var resultcode = result.JObject.Value<string>("result");
                return resultcode;
            }
            catch (Exception exc)
            {
                Logger.Log.Error(exc);
                throw exc;
            }
        }

        /// <summary>
        /// 用户求情信息的byte数组
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        public BitmapImage GetUserLogo(byte[] b)
        {
            if (b == null || b.Length == 0)
            {
                // Null or empty bytes give the packaged default image; otherwise Utils.GetUserLogo
                // decodes them.
                return new BitmapImage(new Uri("../../Images/Login/头像.png", UriKind.RelativeOrAbsolute));
            }
            return Utils.GetUserLogo(b);
        }

        /// <summary>
        /// 获取此用户所带班级的所有学生
        /// </summary>
        /// <returns></returns>
        public List<Student> GetAllStudent()
        {
            #region 获取此用户所带班级的所有学生
            List<Student> studnetList = new List<Student>();
            // Concatenates the StudentList of each cached class, so a student in two classes
            // appears twice. UserCacheData and its ClassDict must be set, or this throws.
            foreach (Class classInfo in this.UserCacheData.ClassDict.Values)
            {
                studnetList.AddRange(classInfo.StudentList);
            }
            return studnetList;
            #endregion
        }

        /// <summary>
        /// 获取此用户所带班级的所有班级
        /// </summary>
        /// <returns></returns>
        public List<Class> GetAllClass()
        {
            // Uses the cached classes when present; otherwise GetClassStudentsInfo rebuilds
            // ClassDict and returns its classes.
            if (this.UserCacheData.ClassDict != null && this.UserCacheData.ClassDict.Count > 0)
            {
                return this.UserCacheData.ClassDict.Values.ToList();
            }
            else
            {
                return GetClassStudentsInfo();
            }
        }

        /// <summary>
        /// 查询班级成员
        /// </summary>
        /// <param name="classId"></param>
        /// <returns></returns>
        public List<Student> QueryClassMember(string classId, string url)
        {
            try
            {
                // Asks for members from 0 to 1000 in a single request.
                JObject reqinfo = new JObject(
                new JProperty("classid", classId),
                new JProperty("start", 0),
                new JProperty("end", 1000)
                );
                var result = HttpHelperEx.HttpPostAgent(url, reqinfo.ToString(), 30 * 1000, "application/json;charset=utf-8");
                // Returns null when the answer has no "userinfo" member.
                var resultArg = result.JObject.GetValue("userinfo");
                if (resultArg != null)
                {
                    return resultArg.ToObject<List<Student>>();
                }
                return null;
            }
            catch (Exception exc)
            {
                // Any failure, including a timeout, becomes one generic ApplicationException; the
                // original error appears only in the log.
                Logger.Log.Error(exc);
                throw new ApplicationException("加载学生数据失败！");
            }
        }

        /// <summary>
        /// 获取当前登录用户
        /// </summary>
        /// <returns></returns>
        public User GetCurrentUserInfo()
        {
            // Returns null before any login or after LoginOut, instead of throwing.
            if (UserCacheData == null)
            {
                return null;
            }
            return UserCacheData.UserInfo;
        }

        /// <summary>
        /// 获取所有电子课本信息
        /// </summary>
        /// <returns></returns>
        public IList<TeachingChapter> GetAllRootTeachingChapter()
        {
            try
            {
                if (this.UserCacheData != null)
                {
                    // Returns a copy made by SerializableHelper.Clone so callers do not hold the
                    // cached objects. With no cache, or on any error such as a null ChapterDict,
                    // an empty list is returned.
                    return SerializableHelper.Clone(this.UserCacheData.ChapterDict.Values.ToList());
                }
                return new List<TeachingChapter>();
            }
            catch (Exception exc)
            {
                Logger.Log.Error(exc);
                return new List<TeachingChapter>();
            }

        }

        /// <summary>
        /// 根据下载的电子课本信息，添加或删除教材章节缓存对象
        /// </summary>
        /// <param name="book"></param>
        public void UpdateTeachingChapterCache(Book book, bool isAdd)
        {
            try
            {
                if (this.UserCacheData != null)
                {
                    // Builds a root chapter from the book, using FolderId as both Id and
                    // TextbookId; TextbookId is the key in ChapterDict.
                    TeachingChapter bookChapter = new TeachingChapter
                    {
                        GradeId = string.Empty,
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
                        Id = book.FolderId,
                        BookId = book.Id,
                        PeriodId = book.PeriodId
                    };
                    // Adding keeps an existing entry for the same key, and removing deletes by
                    // key. Neither touches AllChapterDict, so chapters already loaded for that
                    // textbook stay cached until ClearChapterDict.
                    if (isAdd)
                    {
                        if (!this.UserCacheData.ChapterDict.ContainsKey(bookChapter.TextbookId))
                        {
                            this.UserCacheData.ChapterDict[bookChapter.TextbookId] = bookChapter;
                        }
                    }
                    else
                    {
                        if (this.UserCacheData.ChapterDict.ContainsKey(bookChapter.TextbookId))
                        {
                            this.UserCacheData.ChapterDict.Remove(bookChapter.TextbookId);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Logger.Log.Error(exc);
            }
        }

        /// <summary>
        /// 根据电子课本获取所有其章节信息
        /// </summary>
        /// <param name="chapter"></param>
        /// <returns></returns>
        public IList<TeachingChapter> GetTeachingChapterByRoot(TeachingChapter chapter)
        {
            return GetTeachingChapterByRootId(chapter.Id);
        }

        /// <summary>
        /// 根据电子课本获取所有其章节信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public IList<TeachingChapter> GetTeachingChapterByRootId(string id)
        {
            // The textbook must be in ChapterDict, otherwise a generic ApplicationException is
            // thrown; its chapters are loaded for App.User.
            if (!this.UserCacheData.ChapterDict.ContainsKey(id))
            {
                throw new ApplicationException("加载章节信息发生异常！");
            }
            TeachingChapter textbookChapter = this.UserCacheData.ChapterDict[id];
            return GetTeachingChapterByRoot(textbookChapter, App.User);
        }

        /// <summary>
        /// 根据电子课本获取所有其章节信息
        /// </summary>
        /// <param name="textbookChapter"></param>
        /// <returns></returns>
        public IList<TeachingChapter> GetTeachingChapterByRoot(TeachingChapter textbookChapter, IUser user)
        {
            // Loads outside the lock and checks again inside it, so two threads loading the same
            // textbook may both fetch, but only the first list is stored. The root is placed at
            // index 0, so the stored list is the root followed by its chapters.
            if (!AllChapterDict.ContainsKey(textbookChapter.Id))
            {
                List<TeachingChapter> list = AssociateBookManager.Instance.GetBookChapers(textbookChapter, user);
                if (list == null || list.Count == 0)
                {
                    // An empty or missing chapter list counts as failure and nothing is cached, so
                    // the next call fetches again.
                    throw new ApplicationException("加载章节信息失败！");
                }
                lock (lockObj)
                {
                    list.Insert(0, textbookChapter);
                    if (!AllChapterDict.ContainsKey(textbookChapter.Id))
                    {
                        AllChapterDict.Add(textbookChapter.Id, list);
                    }
                }
            }
            // Each caller gets its own copy, so building a tree from it does not alter the cache.
            return SerializableHelper.Clone(AllChapterDict[textbookChapter.Id]);
        }

        /// <summary>
        /// 根据电子课本获取其章节树形结构, 包含根节点
        /// </summary>
        /// <param name="chapter"></param>
        /// <returns></returns>
        public IList<TeachingChapter> GetTeachingChapterTreeByRoot(TeachingChapter chapter)
        {
            // The tree is built from the root and its chapters, so the root is included.
            return TreeHelper.GenerateTree(GetTeachingChapterByRoot(chapter));
        }

        /// <summary>
        /// 获取指点跟电子课本下的树形章节结构，不包含跟节点
        /// </summary>
        /// <param name="chapter"></param>
        /// <returns></returns>
        public IList<TeachingChapter> GetNoRootTeachingChapterTreeByRoot(TeachingChapter chapter)
        {
            return GetNoRootTeachingChapterTreeByRoot(chapter.Id);
        }

        /// <summary>
        /// 获取指点跟电子课本下的树形章节结构，不包含跟节点
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public IList<TeachingChapter> GetNoRootTeachingChapterTreeByRoot(string id)
        {
            // Drops the entry whose Id equals the textbook Id before building the tree, leaving
            // only chapters.
            return TreeHelper.GenerateTree(GetTeachingChapterByRootId(id).Where(r => r.Id != id).ToList());
        }

        public Dictionary<string, TeachingChapter> GetAllTeachingChapter(User user)
        {
            Dictionary<string, TeachingChapter> dictionary = new Dictionary<string, TeachingChapter>();
            // Local books are read first so that remote books can be marked by BookId.
            var localBooks = AssociateBookManager.Instance.GetTextBookInfoFromLocal(user);
            List<TeachingChapter> textBookInfoList = null;
            if (AppConfig.IsOnline)
            {
                try
                {
                    // When online, a non-null remote list is used, and an exception sets it to
                    // null. The request data built below is only written to the log, not sent.
                    textBookInfoList = AssociateBookManager.Instance.GetMyTeachingBooks(user);
                    if (textBookInfoList == null || textBookInfoList.Count == 0)
                    {
                        JObject reqInfo = new JObject(
                            new JProperty("userId", user.UserId),
                            new JProperty("loginPlatformCode", user.LoginPlatformCode),
                            new JProperty("platformCode", user.PlatformCode)
                            );
                        Logger.Log.Info("远程返回章节为空：" + AppConfig.QueryMyBooksUrl + " " + reqInfo.ToString());
                    }
                }
                catch (Exception exp)
                {
                    textBookInfoList = null;
                    Logger.Log.Error(exp);
                }
                if (textBookInfoList != null)
                {
                    foreach (var item in textBookInfoList)
                    {
                        // Each remote book is marked as local when a local book has the same
                        // BookId, and the marked list is then saved through SaveTextBookListInfo.
                        if (localBooks.Find(x => x.BookId.Equals(item.BookId)) != null)
                        {
                            item.IsLocalBook = true;
                        }
                        else
                        {
                            item.IsLocalBook = false;
                        }
                    }
                    AssociateBookManager.Instance.SaveTextBookListInfo(new ObservableCollection<TeachingChapter>(textBookInfoList), user);
                }
            }

            // A non-null remote list wins even when empty, so an online answer with no books
            // yields an empty dictionary and the local books are ignored. Local books are used
            // when the remote list is null: offline, after a failure, or when the server gives
            // none. For duplicate Ids the first book is kept.
            if (textBookInfoList != null)
            {
                foreach (TeachingChapter bookInfo in textBookInfoList)
                {
                    if (!dictionary.ContainsKey(bookInfo.Id))
                    {
                        dictionary[bookInfo.Id] = bookInfo;
                    }
                }
            }
            else
            {
                if (localBooks != null)
                {
                    foreach (TeachingChapter bookInfo in localBooks)
                    {
                        if (!dictionary.ContainsKey(bookInfo.Id))
                        {
                            dictionary[bookInfo.Id] = bookInfo;
                        }
                    }
                }
            }
            return dictionary;
        }

        /// <summary>
        /// 老师----所有授课班级及班级学生列表
        /// </summary>
        public List<MODEL.Class> GetClassStudentsInfo()
        {
            // Replaces ClassDict with a new dictionary on every call, so classes from an earlier
            // call are dropped; UserCacheData must be set. Failures are logged and rethrown.
            try
            {
                //初始化班级
                this.UserCacheData.ClassDict = new Dictionary<string, MODEL.Class>();
                if (App.User != null && App.User.TeachingInfoList != null && App.User.TeachingInfoList.Count > 0)
                {
                    foreach (TeachingInfo teachingInfo in App.User.TeachingInfoList)
                    {
                        MODEL.Class newClass = new MODEL.Class();
                        newClass.ClassId = teachingInfo.ClassId;
                        newClass.ClassName = teachingInfo.ClassName;

                        // Repeated ClassIds in the taught-subject list are added once.
                        if (!this.UserCacheData.ClassDict.ContainsKey(newClass.ClassId))
                        {
                            // Students saved locally are used first. The server is asked only when
                            // none are stored and the client is online, and a failing query throws
                            // out of this method.
                            var students = GetStudentsLocal(newClass.ClassId); //获取本地学生信息

                            if (students == null || students.Count <= 0)
                            {
                                if (AppConfig.IsOnline)
                                {
                                    var stus = this.QueryClassMember(newClass.ClassId, App.User.PlatformData.PlantFormUrl + AppConfig.queryClassStudentReq);
                                    if (stus != null && stus.Count > 0)
                                    {
                                        students = new ObservableCollection<Student>(stus);
                                    }
                                }
                            }
                            if (students != null)
                            {
                                // Each student is stamped with its class, and a UserId already in
                                // the class is skipped. A class with no students is still added.
                                foreach (var stu in students)
                                {
                                    stu.ClassId = newClass.ClassId;
                                    stu.ClassName = newClass.ClassName;
                                    if (!newClass.StudentList.Select(r => r.UserId).ToList().Contains(stu.UserId))
                                    {
                                        newClass.StudentList.Add(stu);
                                    }
                                }
                            }
                            this.UserCacheData.ClassDict.Add(newClass.ClassId, newClass);
                        }
                    }
                }
                return this.UserCacheData.ClassDict.Values.ToList();
            }
            catch (Exception exc)
            {
                Logger.Log.Error("加载班级学生信息发生异常", exc);
                throw exc;
            }
        }

        /// <summary>
        /// 保存学生列表到本地
        /// </summary>
        /// <param name="stuList"></param>
        /// <param name="classId"></param>
        public void SaveStudentsInfo(ObservableCollection<Student> stuList, string classId)
        {
            // Students for all classes of a user share one file, Users\<UserId>\StudentsInfo.Dat
            // beside the executable, each class under the key "<login platform code>_<classId>",
            // e.g. "P01_C9" for platform "P01" and class "C9".
            string perPath = string.Format("Users\\{0}\\StudentsInfo.Dat", App.User.UserId);
            string path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), perPath);
            DatEx.SetData("studentsInfo", App.User.PlatformData.LoginPlantFormCode + "_" + classId, stuList);
            DatEx.SaveDataInfo1("studentsInfo", path);
        }

        /// <summary>
        /// 获取本地学生
        /// </summary>
        /// <param name="classId"></param>
        /// <returns></returns>
        public ObservableCollection<Student> GetStudentsLocal(string classId)
        {
            // Returns an empty collection, not null, when the file, the key or the stored students
            // are missing; the file is reloaded on each call.
            ObservableCollection<Student> stus = new ObservableCollection<Student>();
            string perPath = string.Format("Users\\{0}\\StudentsInfo.Dat", App.User.UserId);
            string path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), perPath);
            if (File.Exists(path))
            {
                DatEx.LoadDataInfo("studentsInfo", path);
                if (DatEx.IsExist("studentsInfo", App.User.PlatformData.LoginPlantFormCode + "_" + classId))
                {
                    ObservableCollection<Student> localusers = DatEx.GetData("studentsInfo", App.User.PlatformData.LoginPlantFormCode + "_" + classId) as ObservableCollection<Student>;
                    if (localusers != null && localusers.Count > 0)
                    {
                        stus = localusers;
                    }
                }
            }
            return stus;
        }

        /// <summary>
        /// 更新班级学生
        /// </summary>
        public void UpdateStudentInfo()
        {
            try
            {
                // App.User is captured before queuing, so the worker uses the user that was
                // current when the method was called.
                User u = App.User;
                if (AppConfig.IsOnline)
                {
                    // 查询班级学生
                    ThreadPool.QueueUserWorkItem(state =>
                    {
                        try
                        {
                            if (u != null && u.TeachingInfoList != null && u.TeachingInfoList.Count > 0)
                            {
                                // 班级列表加载成功后再查询学生信息
                                foreach (TeachingInfo teachingInfo in u.TeachingInfoList)
                                {
                                    // Waits 200 ms before each class request. Only non-empty
                                    // answers are saved, so an empty answer does not overwrite
                                    // stored students. An exception ends the loop for the
                                    // remaining classes because the try wraps the whole loop.
                                    Thread.Sleep(200);
                                    MODEL.Class newClass = new MODEL.Class();
                                    newClass.ClassId = teachingInfo.ClassId;
                                    newClass.ClassName = teachingInfo.ClassName;
                                    var stus = this.QueryClassMember(newClass.ClassId, u.PlatformData.PlantFormUrl + AppConfig.queryClassStudentReq);
                                    if (stus != null && stus.Count > 0)
                                    {
                                        SaveStudentsInfo(new ObservableCollection<Student>(stus), newClass.ClassId);
                                    }
                                }
                            }
                        }
                        catch (Exception exp)
                        {
                            Logger.Log.Error(exp);
                        }
                    });
                }
            }
            catch (Exception exp)
            {
                Logger.Log.Error(exp);
            }
        }

        /// <summary>
        /// 用户反馈
        /// </summary>
        /// <param name="feedContext"></param>
        /// <returns></returns>
        public bool UserFeedback(string feedContext)
        {
            JObject reqInfo = new JObject(
                new JProperty("userId", App.User.UserId),
                new JProperty("feedContext", feedContext)
                );
            // Returns whether the post succeeded; request errors are not caught here.
            return HttpHelperEx.HttpPostAgent(userFeedbackUrl, reqInfo.ToString(), 10 * 1000, "application/json;charset=utf-8").IsSucceed;
        }

        /// <summary>
        /// 根据平台地址拿到用户头像
        /// </summary>
        /// <returns></returns>
        public byte[] GetUserImage(User user)
        {
            byte[] result = null;
            try
            {
                var url = string.Empty;
                WebDownload wc;
                // Uses the first logo whose type is "2". The domain comes from the User when
                // App.IsStartFromWeb is set and from the current interface otherwise. The chosen
                // URL is kept in LogoUrl, which Save later downloads from.
                if (user != null && user.UserLogoList != null && user.UserLogoList.Count > 0)
                {
                    //取域名地址
                    foreach (var item in user.UserLogoList)
                    {
                        if (item.UserLogoType == "2")
                        {
                            if (App.IsStartFromWeb)
                            {
                                url = user.UserLogoDomain + item.UserLogoUrl;
                            }
                            else
                            {
                                url = user.ClientCurrentInterfaceInfo.Userlogodomain + item.UserLogoUrl;
                            }
                            user.LogoUrl = url;
                            break;
                        }
                    }
                }
                wc = new WebDownload(5000);
                try
                {
                    // No download is tried while offline; with no matching logo the URL stays
                    // empty and the download failure is logged.
                    if (AppConfig.IsOnline)
                    {
                        result = wc.DownloadData(url);
                    }
                }
                catch (Exception exp)
                {
                    Logger.Log.Error(exp);
                }
                //如果没有取到头像就取本地保存的，要是没有本地保存的就取默认的
                if (result == null || result.Length == 0)
                {
                    // Fallback order: first the saved image of the LocalUser whose UserAccount
                    // equals the UserId (SaveUserInfo stores UserId there), then the packaged
                    // default from ImageToBytes.
                    if (LocalUserList != null && LocalUserList.Count > 0)
                    {
                        LocalUser luser = LocalUserList.FirstOrDefault(r => r.UserAccount == user.UserId);
                        if (luser != null)
                        {
                            result = luser.ImageByte;
                            if (luser.ImageByte == null)
                            {
                                result = ImageToBytes();
                            }
                        }
                        else
                        {
                            result = ImageToBytes();
                        }
                    }
                    else
                    {
                        result = ImageToBytes();
                    }
                }
            }
            catch (Exception exc)
            {
                Logger.Log.Error(exc);
            }
            return result;
        }

        /// <summary>
        /// 拿到图片流转为的byte数组
        /// </summary>
        /// <returns></returns>
        public byte[] ImageToBytes()
        {
            try
            {
                // Reads the packaged default avatar in one Read call sized to the stream length;
                // any failure returns null.
                var fileStream = Application.GetResourceStream(new Uri("/MireRaApp;component/Images/Login/New/登录.默认头像.png", UriKind.Relative)).Stream;
                byte[] img = new byte[fileStream.Length];
                fileStream.Read(img, 0, img.Length);
                return img;
            }
            catch (Exception exp)
            {
                Logger.Log.Error(exp);
                return null;
            }
        }

        /// <summary>
        /// 获取用户等级
        /// </summary>
        public UserLevel GetUserLevel(User user)
        {
            return null;
        }

        /// <summary>
        /// 登出
        /// </summary>
        public void LoginOut()
        {
            // Clears shared statistics and constants, then sets UserCacheData to null, which
            // publishes a null user. The offline counters reset, so the next session may fall back
            // offline once more. PlatFormList, ClientInterfaceList, IsMultiPlate, EncryptPassword
            // and AllChapterDict are not reset, so a later Login on this instance still sees them.
            // With IsMultiPlate left true, the provincial branch skips the account lookup.
            try
            {
                ModuleStatisticsManager.ClearAll();
                GlobalConstantCU.ClearAll();
                this.UserCacheData = null;
                ClassModel.CurrentClass = null;
                Instance.IsFirstLocalLogin = true;
                IsOfflineLoginAction = false;
                OffLineLoginTimes = 0;
                HasEnterMainView = false;
                GC.Collect();
            }
            catch (Exception exc)
            {
                Logger.Log.Error(exc);
            }
        }

        /// <summary>
        /// 用MD5加密密码
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private String GetEncryptPasswordMD5(string input)
        {
            // Upper-case hexadecimal MD5 of the UTF-8 bytes, 32 characters long. Login stores it
            // as EncryptPassword, which RC4CPassword encodes. A null input throws from GetBytes.
            var sHA1CryptoServiceProvider = new System.Security.Cryptography.MD5CryptoServiceProvider();
            var sourceBytes = System.Text.Encoding.UTF8.GetBytes(input);         //从字符串PasswordSource来创建的UTF8EncodingObject。
            sourceBytes = sHA1CryptoServiceProvider.ComputeHash(sourceBytes);    //计算sourceBytes的MD5哈希值,并把结果作为BYTE数组返回
            StringBuilder sb = new StringBuilder();
            foreach (byte b in sourceBytes)
            {
                sb.Append(b.ToString("x2").ToUpper());
            }
            return sb.ToString();
        }

        /// <summary>
        /// 使用MD5加密密码
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        private string GetEncryptPasswordMD5_new(string password)
        {
            // A null or empty password gives null instead of a digest; otherwise
            // FormsAuthentication returns the MD5 hex.
            if (!string.IsNullOrEmpty(password))
            {
                return FormsAuthentication.HashPasswordForStoringInConfigFile(password, "MD5");
            }
            return null;
        }

        /// <summary>
        /// 获取当前程序的运行状态
        /// </summary>
        /// <param name="processName"></param>
        /// <returns></returns>
        public bool GetRuntimeProcess(string processName)
        {
            // True when one or more running processes have this name, given without the ".exe"
            // extension.
            Process[] ps = Process.GetProcessesByName(processName);
            return ps.Count() == 0 ? false : true;
        }

        /// <summary>
        /// 检查是否为电话号码
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        public bool IsTelephone(string userName)
        {
            bool isTelePhone = false;
            // The pattern is anchored at the start only: one or more '1', then one or more
            // characters from the class [3,5,7,8], then nine digits. "13812345678" matches, with
            // "3" taking the class and "812345678" the digits. A null or empty name gives false.
            if (!string.IsNullOrEmpty(userName))
            {
                // 判断手机号格式是否正确
                isTelePhone = System.Text.RegularExpressions.Regex.IsMatch(userName, @"^[1]+[3,5,7,8]+\d{9}");
            }
            return isTelePhone;
        }

        /// <summary>
        /// 检查是否为邮箱
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        public bool IsEmail(string userName)
        {
            return !string.IsNullOrEmpty(userName) && System.Text.RegularExpressions.Regex.IsMatch(userName, @"^[\w-]+(\.[\w-]+)*@[\w-]+(\.[\w-]+)+$");
        }

        /// <summary>
        /// 用户行为采集登录
        /// </summary>
        public void UserBehaviorLogin(User user)
        {
        }

        /// <summary>
        /// 用户行为采集在线更新
        /// </summary>
        public void UserBehaviorUpdate()
        {
        }

        /// <summary>
        /// 用户行为采集在线Heartbeat
        /// </summary>
        public void UserHeartbeat()
        {
        }

        /// <summary>
        /// 刷新用户信息
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public User getNewUserInfo(User user, bool IsCountryPlantLogin)
        {
            User userInfo = null;
            // Both paths reuse the CurrentLoginUrl and the RC4CPassword digest that Login stored,
            // so they need a prior Login on this instance. The parameter hides the property of the
            // same name.
            if (IsCountryPlantLogin)
            {
                userInfo = GetPlatFormUserInfo(user.UserName, UserManager.Instance.RC4CPassword, Nation_LoginPlatformCode, UserManager.Instance.CurrentLoginUrl, user.PlatformData.PlantFormUrl);
            }
            else
            {
                // The provincial path re-encodes the User's saved plain PassWord when its current
                // interface names a SecretType. It takes the login platform code from App.User
                // rather than from the user passed in.
                var pwdparam = RC4CPassword;
                if (!string.IsNullOrWhiteSpace(user.ClientCurrentInterfaceInfo.SecretType))
                {
                    pwdparam = this.getPwdByEncryptType(user.PassWord, user.ClientCurrentInterfaceInfo.SecretType);
                }
                userInfo = this.GetPlatFormUserInfo(user.UserName, pwdparam, App.User.PlatformData.LoginPlantFormCode, UserManager.Instance.CurrentLoginUrl, user.PlatformData.PlantFormUrl);
            }
            return userInfo;
        }

        /// <summary>
        /// 获得Guid
        /// </summary>
        /// <returns></returns>
        public string GetClientGuid()
        {
            string guid = string.Empty;
            DateTime dt = DateTime.Now;
            // Formats the current time as "yyyy-MM-dd hh:mm:ss.fff", splits it at the space and
            // joins the parts, giving the pattern "yyyy-MM-ddhh:mm:ss.fff"; two calls in the same
            // millisecond give the same value.
            string[] strArr = dt.ToString("yyyy-MM-dd hh:mm:ss.fff").Trim().Split(' ');
            foreach (string it in strArr)
            {
                guid += it;
            }
            _loginGuid = guid.Trim();
            return guid.Trim();
        }

        /// <summary>
        /// 获取本地保存的用户信息
        /// </summary>
        public ObservableCollection<LocalUser> GetLocalUser()
        {
            try
            {
                // Returns null when the file is missing, the key is absent, the stored value is
                // not an ObservableCollection<LocalUser>, or loading fails.
                if (File.Exists(this.UsersPath))
                {
                    DatEx.LoadDataInfo("userInfo", this.UsersPath);
                    if (DatEx.IsExist("userInfo", LocalUserName))
                        return (DatEx.GetData("userInfo", LocalUserName) as ObservableCollection<LocalUser>);
                }
            }
            catch (Exception exc)
            {
                Logger.Log.Error(exc);
            }
            return null;
        }

        /// <summary>
        /// 保存用户信息到本地
        /// </summary>
        public void Save()
        {
            // UserCacheData must be set. With a LogoUrl, the avatar is downloaded first and
            // SaveUserInfo runs in the continuation whether or not the download worked, so this
            // method returns before the file is written. Without one, the save happens at once.
            User user = this.UserCacheData.UserInfo;
            if (user == null)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(user.LogoUrl))
            {
                SaveUserInfo(user);
            }
            else
            {
                HttpClient client = new HttpClient();
                client.GetByteArrayAsync(user.LogoUrl).ContinueWith((task) =>
                {
                    if (task.Exception == null)
                    {
                        user.ImageByte = task.Result;
                    }
                    else
                    {
                        Logger.Log.Debug("获取用户头像时发生错误：{0}", task.Exception.ToString());
                    }
                    SaveUserInfo(user);
                });
            }
        }

        /// <summary>
        /// Serialises writing the user list and reading it back in SaveUserInfo, which can run at
        /// the same time from Save's continuation and from the worker in UpdateClientInterfaceInfo.
        /// </summary>
        object saveObject = new object();
        /// <summary>
        /// 保存用户用户名（为了轨迹保存）
        /// </summary>
        /// <param name="userName"></param>
        public void SaveUserNameForTS(string userName)
        {
            try
            {
                if (!Directory.Exists(BaseUsersPath))
                {
                    Directory.CreateDirectory(BaseUsersPath);
                }
                // Loads the saved list if the in-memory list is empty, and starts an empty list
                // when nothing is saved.
                if (LocalUserList == null || LocalUserList.Count <= 0)
                {
                    LocalUserList = GetLocalUser();
                }
                if (LocalUserList == null)
                {
                    LocalUserList = new ObservableCollection<LocalUser>();
                }
                LocalUser _localUser = LocalUserList.FirstOrDefault(r => string.Equals(r.UserName, userName));
                // When the name is new and non-empty, adds a bare entry holding only the name at
                // the front, then writes the whole list; an existing entry is left unchanged.
                if (!(_localUser != null) && !string.IsNullOrEmpty(userName))
                {
                    LocalUserList.Insert(0, new LocalUser() { UserName = userName });
                    DatEx.SetData("userInfo", LocalUserName, LocalUserList);
                    DatEx.SaveDataInfo1("userInfo", UsersPath);
                }
            }
            catch (Exception e1)
            {
                Logger.Log.Error(e1.ToString());
            }
        }

        /// <summary>
        /// 保存用户信息
        /// </summary>
        /// <param name="UserEntity"></param>
        public void SaveUserInfo(User UserEntity)
        {
            try
            {
                if (!Directory.Exists(this.BaseUsersPath))
                {
                    Directory.CreateDirectory(this.BaseUsersPath);
                }
                // Nothing is saved without a plain password; the directory check above still runs
                // first.
                if (UserEntity == null || string.IsNullOrEmpty(UserEntity.PassWord))
                {
                    return;
                }
                ObservableCollection<LocalUser> tempList = new ObservableCollection<LocalUser>();

                #region 保存用户信息

                LocalUser _localUser = new LocalUser();
                // Online saves clear the offline date and count; offline saves continue the count
                // from the offCount and offDate that OffLineLogin captured.
                if (AppConfig.IsOnline)
                {
                    _localUser.OfflineLoginDate = null;
                    _localUser.OfflineLoginTimes = 0;
                }
                else
                {
                    if (offCount <= 0)
                    {
                        _localUser.OfflineLoginDate = DateTime.Now.ToString("yyyy-MM-dd");
                        _localUser.OfflineLoginTimes = 1;
                    }
                    else
                    {
                        _localUser.OfflineLoginDate = offDate;
                        _localUser.OfflineLoginTimes = offCount + 1;
                    }
                }

                // Auto login forces IsSavePassWord on the User, so an auto-login entry is always
                // saved with SavePassword set.
                if (UserEntity.IsAutoLogin)
                {
                    _localUser.IsAutoLogin = UserEntity.IsAutoLogin;
                    UserEntity.IsSavePassWord = true;
                }
                else
                {
                    _localUser.IsAutoLogin = false;
                }
                if (UserEntity.IsSavePassWord)
                {
                    _localUser.SavePassword = UserEntity.IsSavePassWord;
                }
                else
                {
                    _localUser.SavePassword = false;
                }

                // The plain password is copied in and later compared by OffLineLogin. UserId goes
                // into UserAccount, which GetUserImage and ModifyDirectory match on.
                _localUser.Password = UserEntity.PassWord;
                _localUser.IsEmailLogin = UserEntity.IsEmailLogin;
                _localUser.IsTelephoneLogin = UserEntity.IsTelephoneLogin;
                _localUser.UserAccount = UserEntity.UserId;
                _localUser.UserName = UserEntity.UserName;
                _localUser.RealName = UserEntity.RealName;
                _localUser.LogoUrl = UserEntity.LogoUrl;
                _localUser.MobilePhone = UserEntity.MobileNumber;
                _localUser.SchoolId = UserEntity.SchoolId;
                _localUser.SchoolName = UserEntity.SchoolName;
                _localUser.ClassId = UserEntity.ClassId;
                _localUser.ClassName = UserEntity.ClassName;
                _localUser.Email = UserEntity.Email;
                _localUser.Birthday = UserEntity.Birthday;
                _localUser.Address = UserEntity.Address;
                _localUser.Gender = UserEntity.Gender;
                _localUser.Status = UserEntity.Status;
                _localUser.UserType = UserEntity.UserType;
                _localUser.UserLevel = UserEntity.UserLevel;
                _localUser.OrgId = UserEntity.OrgId;
                _localUser.OrgName = UserEntity.OrgName;
                _localUser.AreaId = UserEntity.AreaId;
                _localUser.AreaName = UserEntity.AreaName;
                _localUser.ImageByte = UserEntity.ImageByte;
                _localUser.PlatformCode = UserEntity.PlatformCode;
                // The manager's platform and interface lists are saved, not the User's, so
                // OffLineLogin and GetUserInfoFromLocal later restore the lists that were current
                // at save time.
                _localUser.PlatFormList = this.PlatFormList;
                _localUser.HasAuthorization = UserEntity.HasAuthorization;
                _localUser.PlatformData = UserEntity.PlatformData;
                //保存直通车地址信息
                _localUser.ClientInterfaceList = this.ClientInterfaceList;
                _localUser.USessionId = UserEntity.USessionId;
                _localUser.TeachingInfoList = UserEntity.TeachingInfoList;
                _localUser.PlatformResTag = UserEntity.PlatformResTag;


                if (UserEntity.PlatformData != null)
                {
                    _localUser.LoginPlatformCode = UserEntity.PlatformData.LoginPlantFormCode;
                }
                #endregion

                #region 获取本地用户列表并更新
                try
                {
                    if (LocalUserList == null || LocalUserList.Count <= 0)
                    {
                        LocalUserList = this.GetLocalUser();
                    }
                }
                catch (Exception exc)
                {
                    Logger.Log.Error(exc);
                }
                // The previous entry for this user is found by email, mobile number or user name,
                // depending on how the user logged in, and removed.
                if (LocalUserList != null)
                {
                    foreach (LocalUser localUser in this.LocalUserList)
                    {
                        tempList.Add(localUser);
                    }
                    LocalUser currentUser = new LocalUser();
                    if (UserEntity.IsEmailLogin)
                    {
                        currentUser = tempList.FirstOrDefault(r => r.UserName == UserEntity.Email);
                    }
                    else if (UserEntity.IsTelephoneLogin)
                    {
                        currentUser = tempList.FirstOrDefault(r => r.UserName == UserEntity.MobileNumber);
                    }
                    else
                    {
                        currentUser = tempList.FirstOrDefault(r => r.UserName == UserEntity.UserName);
                    }
                    if (currentUser != null)
                    {
                        tempList.Remove(currentUser);
                    }
                }
                // The new entry goes first, so the most recent login is at index 0; saving B into
                // [A, B, C] gives [B', A, C].
                tempList.Insert(0, _localUser);

                // After writing, the list is read back from disk so that LocalUserList matches the
                // file.
                lock (saveObject)
                {
                    DatEx.SetData("userInfo", LocalUserName, tempList);
                    DatEx.SaveDataInfo1("userInfo", UsersPath);
                    LocalUserList = this.GetLocalUser();
                }

                #endregion
            }
            catch (Exception exc)
            {
                Logger.Log.Error(exc);
            }
        }

        public NetworkAvailabilityChangedEventHandler NetworkChanged { get; set; }
        public NetworkAddressChangedEventHandler AddressChanged { get; set; }

        /// <summary>
        ///  Ping操作
        /// </summary>
        /// <param name="hostName"></param>
        /// <returns></returns>
        public bool PingOnceTime(string hostName)
        {
            // Sends one echo with a five-second timeout and a small ASCII payload, with
            // fragmentation disallowed. Any exception, including a null or unknown host, is logged
            // and counts as failure, and the Ping object is disposed in finally.
            Ping pingSender = new Ping();

            try
            {
                PingOptions options = new PingOptions();
                options.DontFragment = true;
                string data = "beauty";
                byte[] buffer = Encoding.ASCII.GetBytes(data);
                PingReply reply = pingSender.Send(hostName, 5 * 1000, buffer, options);
                if (reply.Status == IPStatus.Success)
                {
                    return true;
                }

                return false;
            }
            catch (Exception e1)
            {
                Logger.Log.Error(e1);
                return false;
            }
            finally
            {
                pingSender.Dispose();
            }
        }

        /// <summary>
        /// 测试网络是否可用
        /// 测试方法：两次Ping 和一次 HTTP访问 均失败 则认为 网络不可用
        /// </summary>
        /// <returns></returns>
        public bool IsNetworkAvailable()
        {
            try
            {
                // Tries the PingUrl host, then the Ping3wUrl host, then an HTTP call, stopping at
                // the first success; the network counts as unavailable only when all three fail.
                string pingUrl = ConfigurationManager.AppSettings["PingUrl"];
                string ping3Url = ConfigurationManager.AppSettings["Ping3wUrl"];

                if (PingOnceTime(pingUrl))
                {
                    return true;
                }
                if (PingOnceTime(ping3Url))
                {
                    return true;
                }
                // The HTTP check passes only when the response text equals "请求成功" exactly;
                // TestHTServiceNetState returns an empty string when the request throws.
                if (TestHTServiceNetState() == "请求成功")
                {
                    return true;
                }

                return false;

            }
            catch (Exception exp)
            {
                Logger.Log.Error(exp);
                return false;
            }
        }

        /// <summary>
        /// 访问HT台某一个服务地址，测试网络是否可用
        /// </summary>
        /// <returns></returns>
        public string TestHTServiceNetState()
        {
            string returnInfo = string.Empty;

            try
            {
                returnInfo = HttpHelper.HttpPost(AppConfig.TestNetWorkUrl, "", 0, "application/json;charset=utf-8", false);
            }
            catch (Exception exp)
            {
                Logger.Log.Error(exp);
            }
            return returnInfo; ;
        }

        private void SetLoginState(bool IsAvailable)
        {
        }

        public void NetChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            try
            {
                SetLoginState(e.IsAvailable);
            }
            catch (Exception exp)
            {
                Logger.Log.Error(exp);
            }
        }

        /// <summary>
        /// 从本地获取User对象
        /// </summary>
        /// <returns></returns>
        private User GetUserInfoFromLocal(LocalUser luser)
        {
            // Builds a User from a saved LocalUser. With null input the User stays empty, and a
            // failure part-way returns a partly filled User.
            User localUserInfo;
            localUserInfo = new User();
            try
            {
                if (luser != null)
                {
                    localUserInfo.USessionId = " ";
                    localUserInfo.IsEmailLogin = luser.IsEmailLogin;
                    localUserInfo.IsTelephoneLogin = luser.IsTelephoneLogin;
                    // OrgId and OrgName get the school values first and are overwritten by the
                    // saved OrgId and OrgName below. UserAccount, which SaveUserInfo filled from
                    // UserId, goes to Personid.
                    localUserInfo.OrgId = luser.SchoolId;
                    localUserInfo.OrgName = luser.SchoolName;
                    localUserInfo.Personid = luser.UserAccount;
                    localUserInfo.UserName = luser.UserName;
                    localUserInfo.Name = luser.RealName;
                    localUserInfo.LogoUrl = luser.LogoUrl;
                    localUserInfo.MobileNumber = luser.MobilePhone;
                    localUserInfo.ClassId = luser.ClassId;
                    localUserInfo.ClassName = luser.ClassName;
                    localUserInfo.Email = luser.Email;
                    localUserInfo.Birthday = luser.Birthday;
                    localUserInfo.Address = luser.Address;
                    localUserInfo.Gender = luser.Gender;
                    localUserInfo.Status = luser.Status;
                    localUserInfo.UserType = luser.UserType;
                    localUserInfo.UserLevel = luser.UserLevel;
                    localUserInfo.OrgId = luser.OrgId;
                    localUserInfo.OrgName = luser.OrgName;
                    localUserInfo.PassWord = luser.Password;
                    localUserInfo.ImageByte = luser.ImageByte;
                    localUserInfo.PlatformCode = luser.PlatformCode;
                    // Restores the manager's platform list when the saved one is non-empty and
                    // replaces its interface list with the saved one, so OffLineLogin's checks see
                    // the saved lists.
                    if (luser.PlatFormList != null && luser.PlatFormList.Count > 0)
                    {
                        this.PlatFormList = luser.PlatFormList;
                        localUserInfo.PlatFormList = luser.PlatFormList.ToList();
                    }
                    this.ClientInterfaceList = luser.ClientInterfaceList;
                    localUserInfo.HasAuthorization = luser.HasAuthorization;
                    localUserInfo.PlatformData = luser.PlatformData;
                    localUserInfo.ClientInterfaceList = luser.ClientInterfaceList;
                    localUserInfo.TeachingInfoList = luser.TeachingInfoList;
                    localUserInfo.PlatformResTag = luser.PlatformResTag;
                }
            }
            catch (Exception exc)
            {
                Logger.Log.Error(exc);
            }
            return localUserInfo;
        }

        /// <summary>
        /// 将图片设置为灰度显示
        /// </summary>
        /// <param name="img"></param>
        public void SetGrayscale(Image img)
        {
            // Disables the Image and converts its source to Gray32Float; the source must be a
            // BitmapSource, or the cast throws. The new source is set through the Image's
            // Dispatcher at Background priority.
            img.IsEnabled = false;
            FormatConvertedBitmap bitmap = new FormatConvertedBitmap();
            bitmap.BeginInit();
            bitmap.Source = (BitmapSource)img.Source;
            bitmap.DestinationFormat = PixelFormats.Gray32Float;
            bitmap.EndInit();
            img.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                img.Source = bitmap;
            }));
        }

        /// <summary>
        /// 恢复图片为用户头像
        /// </summary>
        /// <param name="img"></param>
        public void SetDefalut(Image img)
        {
            // Re-enables the Image and shows App.User's avatar, or the default image when it has
            // none.
            img.IsEnabled = true;
            img.Source = Instance.GetUserLogo(App.User.ImageByte);
        }

        /// <summary>
        /// 是否超出次数限制
        /// </summary>
        /// <param name="times"></param>
        /// <param name="timesLimmite"></param>
        /// <returns></returns>
        public bool HasOutTimes(int times, int timesLimmite)
        {
            // Strictly greater: 3 of 3 is within the limit, 4 of 3 is over.
            return times > timesLimmite;
        }

        /// <summary>
        /// 是否超出天数限制
        /// </summary>
        /// <param name="firstTime"></param>
        /// <param name="nowTime"></param>
        /// <param name="limmiteDays"></param>
        /// <returns></returns>
        public bool HasOutDate(string firstTime, string nowTime, int limmiteDays)
        {
            try
            {
                if (!string.IsNullOrEmpty(firstTime) && !string.IsNullOrEmpty(nowTime))
                {
                    // Counts whole days: 5 days 23 hours gives 5, which is not over a limit of 5.
                    // Missing dates count as within the limit, while unparseable dates count as
                    // over.
                    DateTime firstDate = Convert.ToDateTime(firstTime);
                    DateTime nowDate = Convert.ToDateTime(nowTime);
                    TimeSpan span = nowDate - firstDate;
                    return span.Days > limmiteDays;
                }
                return false;
            }
            catch (Exception exc)
            {
                Logger.Log.Error(exc);
                return true;
            }
        }

        /// <summary>
        /// 离线登陆
        /// </summary>
        /// <param name="luser"></param>
        /// <param name="password"></param>
        /// <param name="userInfo"></param>
        /// <returns></returns>
        public User OffLineLogin(LocalUser luser, string password, User userInfo, string loginPlatFormCode)
        {
            Logger.Log.Info("离线登陆");
            // State changes come before the checks. Even a rejected attempt sets
            // IsOfflineLoginAction, calls App.SetResIsOnline(false) and raises the counter, which
            // stops Login's catch blocks from falling back again in this session.
            this.IsOfflineLoginAction = true;
            App.SetResIsOnline(false);
            OffLineLoginTimes++;
            //做否可以离线登录的验证
            if (luser == null || string.IsNullOrEmpty(luser.Password))
            {
                throw new LoginException("999999", "网络连接失败，请检查网络设置");
            }
            // The typed password is compared with the plain password saved by SaveUserInfo; a
            // mismatch throws "301003", which IsCanOfflineLogin also rejects.
            if (password != luser.Password)
            {
                throw new LoginException("301003", "密码错误，请重新输入");
            }
            // Kept for SaveUserInfo, which continues the offline count from these values.
            offCount = luser.OfflineLoginTimes;
            offDate = luser.OfflineLoginDate;
            userInfo = GetUserInfoFromLocal(luser);
            if (IsCountryPlantLogin)
            {
                return userInfo;
            }
            // A non-multi-platform account whose saved list has several platforms throws "777777",
            // which IsCanOfflineLogin lists among the messages that stop offline login.
            if (!IsMultiPlate && luser.PlatFormList.Count > 1)
            {
                throw new ApplicationException("777777");
            }
            if (PlatFormList != null && PlatFormList.Count >= 1 && ClientInterfaceList != null && ClientInterfaceList.Count > 0)
            {
                // With a platform code, the saved platform and interface with that code are
                // chosen; without one, the first saved entries are used. CurrentLoginUrl is
                // rebuilt from the chosen AAM_url and EndPath for later re-logins.
                if (!string.IsNullOrWhiteSpace(loginPlatFormCode))
                {
                    userInfo.PlatformData = luser.PlatFormList.FirstOrDefault(r => r.LoginPlantFormCode == loginPlatFormCode);
                    var clientInterfaceInfo = luser.ClientInterfaceList.FirstOrDefault(r => r.PlatformCode == loginPlatFormCode);
                    this.CurrentLoginUrl = clientInterfaceInfo.AAM_url + this.EndPath;
                    userInfo.ClientCurrentInterfaceInfo = clientInterfaceInfo;
                }
                else
                {
                    this.CurrentLoginUrl = luser.ClientInterfaceList[0].AAM_url + this.EndPath;
                    userInfo.PlatformData = luser.PlatFormList[0];
                    userInfo.ClientCurrentInterfaceInfo = luser.ClientInterfaceList[0];
                }
            }
            else
            {
                throw new LoginException("999999", "网络连接失败2，请检查网络设置");
            }
            return userInfo;
        }

        #region 修改本地数据文件目录

        /// <summary>
        /// 修改本地文件目录
        /// </summary>
        public void ModifyDirectory()
        {
            try
            {
                if (App.User == null)
                {
                    return;
                }
                string userName = App.User.UserName;
                if (LocalUserList != null)
                {
                    // For email or phone logins the folder was named after the saved user name, so
                    // that name is looked up by UserAccount equal to UserId.
                    if (App.User.IsEmailLogin || App.User.IsTelephoneLogin)
                    {
                        var tempLocalUser = LocalUserList.FirstOrDefault(r => r.UserAccount == App.User.UserId);
                        if (tempLocalUser != null)
                        {
                            userName = tempLocalUser.UserName;
                        }
                    }
                }
                // Renames the folder from Users\<name> to Users\<UserId>, e.g. Users\t01 to
                // Users\42. When both folders exist nothing moves, and when neither exists the new
                // one is created.
                string oldPath = string.Format("{0}\\Users\\{1}", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), userName);
                string newPath = string.Format("{0}\\Users\\{1}", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), App.User.UserId);
                if (Directory.Exists(oldPath))
                {
                    if (!Directory.Exists(newPath))
                    {
                        Directory.Move(oldPath, newPath);
                    }
                }
                else
                {
                    if (!Directory.Exists(newPath))
                    {
                        Directory.CreateDirectory(newPath);
                    }
                }
            }
            catch (Exception exc)
            {
                Logger.Log.Error(exc);
            }
        }

        /// <summary>
        /// 移动文件夹到
        /// </summary>
        /// <param name="sourceFileName"></param>
        /// <param name="destFileName"></param>
        public void MoveFile(string sourceFileName, string destFileName)
        {
            // Moves the files that sit directly inside the source; a name whose last '.' is at
            // index 2 or later, such as "notes.txt", is moved with File.Move. When the source
            // directory does not exist, the destination directory is created instead.
            if (Directory.Exists(sourceFileName))
            {
                DirectoryInfo dir = new DirectoryInfo(sourceFileName);
                foreach (FileInfo fi in dir.GetFiles())
                {
                    string destFile = Path.Combine(destFileName, fi.Name);
                    string sourceFile = Path.Combine(sourceFileName, fi.Name);
                    if (fi.Name.LastIndexOf(".") > 1)
                    {
                        File.Move(sourceFile, destFile);
                    }
                    else
                    {
                        MoveFile(sourceFile, destFile);
                    }
                }
            }
            else
            {
                Directory.CreateDirectory(destFileName);
            }
        }

        public void UpdateLocalCoursewareData()
        {
        }

        /// <summary>
        /// 获取自由访问地址
        /// </summary>
        /// <returns></returns>
        public string GetWorkspaceUrl(string sourceUrl, User user)
        {
            try
            {
                string returnUrl = null;
                if (!string.IsNullOrWhiteSpace(sourceUrl) && user != null)
                {
                    var sourceLength = sourceUrl.Length;
                    int sousrceLet = sourceUrl.IndexOf("&uid=");
                    returnUrl = sousrceLet < 0 ? sourceUrl : sourceUrl.Substring(0, sousrceLet);
                    returnUrl += string.Format("&uid={0}&usid={1}", user.UserId, user.USessionId);
                }
                return returnUrl;
            }
            catch (Exception exc)
            {
                Logger.Log.Error(exc);
                return null;
            }
        }

        /// <summary>
        /// 同步信息到3.0
        /// </summary>
        public void SynUserInfo(User user)
        {
            try
            {
                // Sends the profile, including the stored password and session, in one post whose
                // answer is ignored; errors, including a null PlatformData, are logged and not
                // rethrown.
                JObject reqInfo = new JObject(
                new JProperty("realName", user.RealName),
                new JProperty("password", user.PassWord),
                new JProperty("loginPlatformCode", user.PlatformData.LoginPlantFormCode),
                new JProperty("userPlatformCode", user.PlatformCode),
                new JProperty("orgaId", user.OrgId),
                new JProperty("orgaName", user.OrgName),
                new JProperty("account", user.UserName),
                new JProperty("platformCode", user.PlatformCode),
                new JProperty("email", user.Email),
                new JProperty("mobilNumber", user.MobileNumber),
                new JProperty("birthday", user.Birthday),
                new JProperty("gender", user.Gender),
                new JProperty("userType", user.UserType),
                new JProperty("idCardNumber", user.IdCardno),
                new JProperty("provinceName", user.ProvinceName),
                new JProperty("cityName", user.CityName),
                new JProperty("userSessionId", user.USessionId),
                new JProperty("userId", user.UserId)
                );

                HttpHelperEx.HttpPostAgent(AppConfig.SynUserInfoUrl, reqInfo.ToString(), 10 * 1000, "application/json;charset=utf-8");
            }
            catch (Exception exc)
            {
                Logger.Log.Error(exc);
            }
        }

        #endregion

        /// <summary>
        /// 通过错误信息来判断是否可以离线登录
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public bool IsCanOfflineLogin(Exception e)
        {
            // Exceptions of other types, such as network or timeout errors, allow offline login.
            // ApplicationExceptions with the listed messages and LoginExceptions with the listed
            // codes do not. For example, "999999" from an empty national interface answer and
            // "301003" from a wrong offline password are rethrown by Login. An
            // ApplicationException from an empty lookup body is not listed, so it leads to an
            // offline attempt.
            bool isCanLogin = true;
            if (e is ApplicationException)
            {
                if (e.Message == "当前登录用户不是教师！" || e.Message == "777777" || e.Message == "非老师帐号不能登录" || e.Message == "用户名或密码错误")
                {
                    isCanLogin = false;
                }
            }
            else if (e is LoginException)
            {
                switch ((e as LoginException).Code)
                {
                    case "999999":
                        isCanLogin = false;
                        break;
                    case "301003":
                        isCanLogin = false;
                        break;
                    case "301000":
                        isCanLogin = false;
                        break;
                    case "301001":
                        isCanLogin = false;
                        break;
                    case "000001":
                        isCanLogin = false;
                        break;
                    case "301004":
                        isCanLogin = false;
                        break;
                    case "301005":
                        isCanLogin = false;
                        break;
                    case "000005":
                        isCanLogin = false;
                        break;
                    case "000006":
                        isCanLogin = false;
                        break;
                    case "000008":
                        isCanLogin = false;
                        break;
                    case "000009":
                        isCanLogin = false;
                        break;
                    case "001001":
                        isCanLogin = false;
                        break;
                    case "001002":
                        isCanLogin = false;
                        break;
                    case "002001":
                        isCanLogin = false;
                        break;
                    case "002002":
                        isCanLogin = false;
                        break;
                    case "111111":
                        isCanLogin = false;
                        break;
                    case "cannotOffLogin":
                        isCanLogin = false;
                        break;
                    default:
                        isCanLogin = true;
                        break;
                }
            }
            return isCanLogin;
        }


        /// <summary>
        /// 授权后平台传给客户端分数跟等级
        /// </summary>
        public void PostUserScore(string userId, string userPlatformCode, string actionNum)
        {
            JObject reqInfo = new JObject(
               new JProperty("userId", userId),
               new JProperty("userPlatformCode", userPlatformCode),
               new JProperty("actionNum", actionNum)
           );

            // Sends the score request through HttpPostAgentForUserScore; its result is not used
            // and errors propagate.
            HttpHelperEx.HttpPostAgentForUserScore(AppConfig.UserScore, reqInfo.ToString(), 10 * 1000, "application/json;charset=utf-8");
        }

        /// <summary>
        /// 获取用户参数
        /// </summary>
        /// <param name="url"></param>
        /// <param name="userPlatformCode"></param>
        /// <param name="loginPlatformCode"></param>
        /// <returns></returns>
        public UserPlatformParams GetUserPlatformParams(string url, string userPlatformCode, string loginPlatformCode)
        {
            var jo = new JObject
            (
                    new JProperty("userPlatformCode", userPlatformCode),
                    new JProperty("loginPlatformCode", loginPlatformCode)
             );

            // Ten-second timeout; the answer's data is converted with GetData and returned, and
            // request errors propagate.
            var result = HttpHelperEx.HttpPostAgent(url, jo.ToString(), 10 * 1000, "application/json;charset=utf-8");

            var UserPlatformParams = result.GetData<UserPlatformParams>();

            return UserPlatformParams;
        }

        #endregion

        /// <summary>
        /// 缓存
        /// </summary>
        public class UserCache
        {
            /// <summary>
            /// Login and the scan path fill only UserInfo, and ClassDict is created by
            /// GetClassStudentsInfo. GetAllStudent and GetTeachingChapterByRootId throw while their
            /// dictionary is still null.
            /// </summary>
            public User UserInfo { get; set; }

            /// <summary>
            /// 电子课本章节 KEY 课本BookId,value 课本章节
            /// </summary>
            public Dictionary<string, TeachingChapter> ChapterDict { get; set; }

            /// <summary>
            /// 班级，班级学生 KEY 班级Id，value 班级
            /// </summary>
            public Dictionary<String, Class> ClassDict { get; set; }

            /// <summary>
            /// 小组 KEY 小组Id，value 小组
            /// </summary>
            public Dictionary<string, Group> GroupDict { get; set; }
        }
    }
}
