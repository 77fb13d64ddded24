/*
 * Record of a user's account, contact, school and class fields, login choices, package times and
 * offline-login limits. Many properties carry JsonProperty names so a JSON payload can be read
 * into the object, and several of those names differ from the member names. The backing-field
 * setters only skip assigning an equal value; none raises a notification or validates input, so
 * any value, including null, is stored. The collection properties start as null, while BookIds is
 * created on first read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using System.Windows;
using MireRa.CommonUtils;

namespace MireRa.Model
{
    /// <summary>
    /// Runtime serialization under this attribute captures the fields, including the private
    /// backing fields. Json.NET works through the properties and their attributes instead.
    /// </summary>
    [Serializable]
    public class LocalUser
    {
        /// <summary>
        /// 用户账号,String类型
        /// </summary>
        private String _userAccount;
        /// <summary>
        /// The JSON name userId maps onto UserAccount, not onto a member named UserId.
        /// </summary>
        [JsonProperty("userId")]
        public String UserAccount
        {
            get { return _userAccount; }
            // The != check is a string value comparison, so the guard only avoids rewriting an
            // equal string and ends the same as a plain assignment. The same pattern repeats in
            // every backing-field setter below.
            set
            {
                if (value != _userAccount)
                {
                    _userAccount = value;
                }
            }
        }

        /// <summary>
        /// 用户账号名称,String类型
        /// </summary>
        private String _userName;
        [JsonProperty("userName")]
        public String UserName
        {
            get { return _userName; }
            set
            {
                if (value != _userName)
                {
                    _userName = value;
                }
            }
        }

        /// <summary>
        /// 平台标示
        /// </summary>
        public string PlatformResTag { get; set; }

        /// <summary>
        /// 平台编号
        /// </summary>
        public string PlatformCode { get; set; }

        /// <summary>
        /// With no summary and no attribute, Json.NET uses the member name LoginPlatformCode, which
        /// is separate from PlatformCode.
        /// </summary>
        public string LoginPlatformCode { get; set; }

        /// <summary>
        /// 机构id
        /// </summary>
        public string OrgId { get; set; }

        /// <summary>
        /// 机构名称
        /// </summary>
        public string OrgName { get; set; }

        /// <summary>
        /// 区域id
        /// </summary>
        public string AreaId { get; set; }

        /// <summary>
        /// 区域名称
        /// </summary>
        public string AreaName { get; set; }

        /// <summary>
        /// 是否已授权
        /// </summary>
        public Boolean HasAuthorization { get; set; }

        /// <summary>
        /// 是否邮箱登录
        /// </summary>
        public Boolean IsEmailLogin { get; set; }

        /// <summary>
        /// 是否手机登录
        /// </summary>
        public Boolean IsTelephoneLogin { get; set; }
        /// <summary>
        /// 平台集合
        /// </summary>
        public ObservableCollection<PlantForm> PlatFormList { get; set; }
        /// <summary>
        /// 平台选中项
        /// </summary>
        public PlantForm PlatformData { get; set; }

        /// <summary>
        /// 教材信息
        /// </summary>
        public ObservableCollection<TeachingInfo> TeachingInfoList { get; set; }

        /// <summary>
        /// 用户手机,String类型
        /// </summary>
        private String _mobilePhone;
        [JsonProperty("mobilePhone")]
        public String MobilePhone
        {
            get { return _mobilePhone; }
            set
            {
                if (value != _mobilePhone)
                {
                    _mobilePhone = value;
                }
            }
        }

        /// <summary>
        /// 用户电子邮件,String类型
        /// </summary>
        private String _email;
        /// <summary>
        /// Email and MobilePhone are stored as given; the IsEmailLogin and IsTelephoneLogin flags
        /// above are set separately and are not derived from them.
        /// </summary>
        [JsonProperty("email")]
        public String Email
        {
            get { return _email; }
            set
            {
                if (value != _email)
                {
                    _email = value;
                }
            }
        }

        /// <summary>
        /// 用户真实姓名,String类型
        /// </summary>
        private String _realName;
        [JsonProperty("realName")]
        public String RealName
        {
            get { return _realName; }
            set
            {
                if (value != _realName)
                {
                    _realName = value;
                }
            }
        }

        /// <summary>
        /// 用户类型,String类型
        /// </summary>
        private String _userType;
        /// <summary>
        /// UserType is a free string, and nothing here checks it against UserLevel, an int that is
        /// set separately.
        /// </summary>
        [JsonProperty("userType")]
        public String UserType
        {
            get { return _userType; }
            set
            {
                if (value != _userType)
                {
                    _userType = value;
                }
            }
        }

        /// <summary>
        /// 学校名字,String类型
        /// </summary>
        private String _schoolName;
        [JsonProperty("schoolName")]
        public String SchoolName
        {
            get { return _schoolName; }
            set
            {
                if (value != _schoolName)
                {
                    _schoolName = value;
                }
            }
        }

        /// <summary>
        /// 学校Id,String类型
        /// </summary>
        private String _schoolId;
        /// <summary>
        /// SchoolId and SchoolName, like the class pair below, are independent strings; setting one
        /// does not update the other.
        /// </summary>
        [JsonProperty("schoolId")]
        public String SchoolId
        {
            get { return _schoolId; }
            set
            {
                if (value != _schoolId)
                {
                    _schoolId = value;
                }
            }
        }

        /// <summary>
        /// 班级名称,String类型
        /// </summary>
        private String _className;
        [JsonProperty("className")]
        public String ClassName
        {
            get { return _className; }
            set
            {
                if (value != _className)
                {
                    _className = value;
                }
            }
        }

        /// <summary>
        /// 班级Id,String类型
        /// </summary>
        private String _classId;
        [JsonProperty("classId")]
        public String ClassId
        {
            get { return _classId; }
            set
            {
                if (value != _classId)
                {
                    _classId = value;
                }
            }
        }

        /// <summary>
        /// 性别,String类型
        /// </summary>
        private String _gender;
        [JsonProperty("gender")]
        public String Gender
        {
            get { return _gender; }
            set
            {
                if (value != _gender)
                {
                    _gender = value;
                }
            }
        }

        /// <summary>
        /// 生日,String类型
        /// </summary>
        private String _birthday;
        /// <summary>
        /// Stored as a string exactly as received; nothing here parses or checks its format.
        /// </summary>
        [JsonProperty("birthday")]
        public String Birthday
        {
            get { return _birthday; }
            set
            {
                if (value != _birthday)
                {
                    _birthday = value;
                }
            }
        }

        /// <summary>
        /// 地址,String类型
        /// </summary>
        private String _address;
        [JsonProperty("address")]
        public String Address
        {
            get { return _address; }
            set
            {
                if (value != _address)
                {
                    _address = value;
                }
            }
        }

        /// <summary>
        /// 状态,String类型
        /// </summary>
        private String _status;
        [JsonProperty("status")]
        public String Status
        {
            get { return _status; }
            set
            {
                if (value != _status)
                {
                    _status = value;
                }
            }
        }

        /// <summary>
        /// 登录口令,String类型
        /// </summary>
        private String _password;
        public String Password
        {
            get { return _password; }
            set
            {
                if (value != _password)
                {
                    _password = value;
                }
            }
        }

        /// <summary>
        /// 头像Url,String类型
        /// </summary>
        private String _logoUrl;
        /// <summary>
        /// From here through IsAutoLogin there is no JsonProperty, so Json.NET matches these
        /// members by name, case-insensitively when reading.
        /// </summary>
        public String LogoUrl
        {
            get { return _logoUrl; }
            set
            {
                if (value != _logoUrl)
                {
                    _logoUrl = value;
                }
            }
        }

        /// <summary>
        /// 是否保存密码,Boolean类型
        /// </summary>
        private bool _savePassword;
        /// <summary>
        /// Assigning the current value does nothing, and the flag stays false until set.
        /// </summary>
        public bool SavePassword
        {
            get { return _savePassword; }
            set
            {
                if (value != _savePassword)
                {
                    _savePassword = value;
                }
            }
        }

        /// <summary>
        /// 是否自动登陆,Boolean类型
        /// </summary>
        private bool _isAutoLogin;
        /// <summary>
        /// IsAutoLogin and SavePassword are separate flags; setting one does not change the other.
        /// </summary>
        public bool IsAutoLogin
        {
            get { return _isAutoLogin; }
            set
            {
                if (value != _isAutoLogin)
                {
                    _isAutoLogin = value;
                }
            }
        }

        /// <summary>
        /// 离线登录开始时间,String类型
        /// </summary>
        public String OfflineLoginDate { get; set; }

        /// <summary>
        /// 离线登录次数,Int32类型
        /// </summary>
        public Int32 OfflineLoginTimes { get; set; }

        /// <summary>
        /// 离线状态下天数，String类型
        /// </summary>
        public String LimmitDays { get; set; }

        /// <summary>
        /// 离线状态下次数，String类型
        /// </summary>
        public String LimmitCountTimes { get; set; }

        /// <summary>
        /// 套餐开始时间，String类型
        /// </summary>
        private String _registerTime;
        /// <summary>
        /// The JSON name startTime fills RegisterTime, not the StartTime property below. StartTime
        /// is marked JsonIgnore, so a payload's startTime never reaches it.
        /// </summary>
        [JsonProperty("startTime")]
        public String RegisterTime
        {
            get { return _registerTime; }
            set
            {
                if (value != _registerTime)
                {
                    _registerTime = value;
                }
            }
        }

        /// <summary>
        /// 套餐结束时间，String类型
        /// </summary>
        private String _endTime;
        /// <summary>
        /// Like RegisterTime, this stays a string, and this class does no parsing or comparison
        /// between the two.
        /// </summary>
        [JsonProperty("endTime")]
        public String EndTime
        {
            get { return _endTime; }
            set
            {
                if (value != _endTime)
                {
                    _endTime = value;
                }
            }
        }

        /// <summary>
        /// 上课开始时间，String类型
        /// </summary>
        private String _startTime;
        /// <summary>
        /// Excluded from JSON in both directions, so it only holds whatever code assigns at
        /// runtime.
        /// </summary>
        [JsonIgnore]
        public String StartTime
        {
            get { return _startTime; }
            set
            {
                if (value != _startTime)
                {
                    _startTime = value;
                }
            }
        }

        /// <summary>
        /// 当前时间，String类型
        /// </summary>
        private String _currentTime;
        /// <summary>
        /// The JSON field nowTime lands here, while ServerTime below is ignored by Json.NET, so the
        /// two are filled by separate paths.
        /// </summary>
        [JsonProperty("nowTime")]
        public String CurrentTime
        {
            get { return _currentTime; }
            set
            {
                if (value != _currentTime)
                {
                    _currentTime = value;
                }
            }
        }

        /// <summary>
        /// 服务器时间，String类型
        /// </summary>
        private String _serverTime;
        [JsonIgnore]
        public String ServerTime
        {
            get { return _serverTime; }
            set
            {
                if (value != _serverTime)
                {
                    _serverTime = value;
                }
            }
        }

        /// <summary>
        /// 本学期类型，String类型
        /// </summary>
        private String _semesterType;
        /// <summary>
        /// Stored as received from the JSON field semesterType; no set of allowed values is
        /// enforced.
        /// </summary>
        [JsonProperty("semesterType")]
        public String SemesterType
        {
            get { return _semesterType; }
            set
            {
                if (value != _semesterType)
                {
                    _semesterType = value;
                }
            }
        }

        /// <summary>
        /// 图片数据,byte[]类型
        /// </summary>
        public byte[] ImageByte { get; set; }

        /// <summary>
        /// 教材Id合集,List<String>类型
        /// </summary>
        private List<string> _bookIds;
        /// <summary>
        /// Created lazily, so the getter never returns null, even after BookIds is set to null. For
        /// example, BookIds = null followed by BookIds.Count yields 0 with a new empty list.
        /// Because the getter supplies a list, Json.NET under default settings adds deserialized
        /// ids into it rather than replacing it, and it writes an empty array when nothing was
        /// added.
        /// </summary>
        public List<string> BookIds
        {
            get { return _bookIds ?? (_bookIds = new List<string>()); }
            set { _bookIds = value; }
        }

        /// <summary>
        /// 无网络登录时可登陆此账号的小板数量,int类型
        /// </summary>
        private int _offCount;
        /// <summary>
        /// OfflineLoginTimes above is a plain auto-property, while this one has a guarded setter;
        /// both store zero and negative values unchanged.
        /// </summary>
        public int OffCount
        {
            get { return _offCount; }
            set
            {
                if (value != _offCount)
                {
                    _offCount = value;
                }
            }
        }

        /// <summary>
        /// 用户身份角色
        /// </summary>
        public int UserLevel { get; set; }

        /// <summary>
        /// 客户端界面配置
        /// </summary>
        public ObservableCollection<ClientInterfaceInfo> ClientInterfaceList { get; set; }

        /// <summary>
        /// 标识登录状态
        /// </summary>
        public string USessionId { get; set; }
    }
}
