/*
 * Holds one user's profile as a bindable model. It derives from NotifyBase and implements IUser.
 * Each writable property compares the incoming value with its backing field and raises a change
 * notification only when they differ: strings are compared ordinally, the rest with == or Equals.
 * JsonProperty attributes map properties to the payload's field names for Newtonsoft.Json.
 * Read-only aliases such as UserId, RealName, SchoolId, SchoolName, AreaId, AreaName and
 * LoginPlatformCode read other members, so the setters behind them also raise the alias names.
 * Clone copies part of the profile and gives the copy its own PlantForm.
 */
using Newtonsoft.Json;
using MireRa.CommonUtils;
using MireRa.Interface;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace MireRa.Model
{
    /// <summary>
    /// Marked [Serializable], so runtime serialization walks the backing fields declared near the
    /// end of the class, including the session, ticket and both password fields, rather than the
    /// properties.
    /// </summary>
    [Serializable]
    public class User : NotifyBase, IUser
    {
        /// <summary>
        /// Has no field of its own and returns whatever Personid holds, null included; the Personid
        /// setter raises "UserId" so views bound here refresh when the person code changes.
        /// </summary>
        public String UserId { get { return Personid; } }
        /// <summary>
        /// 获取或设置用户名
        /// </summary>
        [JsonProperty(PropertyName = "account")]
        public String UserName
        {
            get { return m_userName; }
            set
            {
                // The ordinal comparison treats "Abc" and "abc" as different, so changing only
                // letter case stores the value and notifies. Assigning null over null returns
                // early without an event; assigning null over a value raises one.
                if (string.Equals(m_userName, value, StringComparison.Ordinal))
                    return;
                m_userName = value;
                // The field is assigned before notifying, so handlers that read UserName during
                // the event already see the new value.
                RaisePropertyChanged("UserName");
            }
        }

        /// <summary>
        /// 获取或设置用户账号
        /// </summary>
        [JsonProperty(PropertyName = "accountid")]
        public String Accountid
        {
            get { return m_accountid; }
            set
            {
                // Same early-return rule as the other string setters; deserialization goes through
                // this setter, so filling a new User from JSON raises one notification per
                // non-null field.
                if (string.Equals(m_accountid, value, StringComparison.Ordinal))
                    return;
                m_accountid = value;
                RaisePropertyChanged("Accountid");
            }
        }

        /// <summary>
        /// 获取或设置用户会话ID
        /// </summary>
        [JsonProperty(PropertyName = "usessionid")]
        public String USessionId
        {
            get { return m_uSessionId; }
            set
            {
                // Clone copies this value, so a cloned user carries the same session identifier as
                // its source.
                if (string.Equals(m_uSessionId, value, StringComparison.Ordinal))
                    return;
                m_uSessionId = value;
                RaisePropertyChanged("USessionId");
            }
        }

        /// <summary>
        /// 获取或设置AI平台基本数据的编码
        /// </summary>
        [JsonProperty(PropertyName = "baseDataPlatformCode")]
        public String BaseDataPlatformCode
        {
            get { return m_baseDataPlatformCode; }
            set
            {
                // IsLeader and IsfamousTeacher are documented as meaningful only for one value of
                // this code, but nothing here enforces that; both flags are stored and notified
                // whatever this code holds.
                if (string.Equals(m_baseDataPlatformCode, value, StringComparison.Ordinal))
                    return;
                m_baseDataPlatformCode = value;
                RaisePropertyChanged("BaseDataPlatformCode");
            }
        }

        /// <summary>
        /// 获取或设置平台资源编码
        /// </summary>
        [JsonProperty(PropertyName = "platformResTag")]
        public String PlatformResTag
        {
            get { return m_platformResTag; }
            set
            {
                // Kept as the raw text from the "platformResTag" field with no checking or parsing
                // in this class.
                if (string.Equals(m_platformResTag, value, StringComparison.Ordinal))
                    return;
                m_platformResTag = value;
                RaisePropertyChanged("PlatformResTag");
            }
        }
        /// <summary>
        /// 获取或设置收藏资源数
        /// </summary>
        [JsonProperty(PropertyName = "fnascount")]
        public String FnasCount
        {
            get { return m_fnasCount; }
            set
            {
                // The count is held as text and compared as text, so "05" replacing "5" counts as
                // a change and raises a notification even though the numbers are equal. Callers
                // must parse it before doing arithmetic.
                if (string.Equals(m_fnasCount, value, StringComparison.Ordinal))
                    return;
                m_fnasCount = value;
                RaisePropertyChanged("FnasCount");
            }
        }

        /// <summary>
        /// 获取或设置1-特级教师 0-非特级教师(仅当平台基础数据编码为“ZJ”时有有效值)
        /// </summary>
        [JsonProperty(PropertyName = "isleader")]
        public String IsLeader
        {
            get { return m_isleader; }
            set
            {
                // The flag is a string, not a bool, so "1", " 1" and "true" are all distinct
                // stored values; only the exact text the payload sends should be tested against.
                if (string.Equals(m_isleader, value, StringComparison.Ordinal))
                    return;
                m_isleader = value;
                RaisePropertyChanged("IsLeader");
            }
        }

        /// <summary>
        /// 获取或设置(仅当平台基础数据编码为“ZJ”时特级教师编码有有效值)
        /// </summary>
        [JsonProperty(PropertyName = "isfamousteacher")]
        public String IsfamousTeacher
        {
            get { return m_isfamousTeacher; }
            set
            {
                // Stored as given, with no link to IsLeader; setting one flag never updates or
                // notifies the other.
                if (string.Equals(m_isfamousTeacher, value, StringComparison.Ordinal))
                    return;
                m_isfamousTeacher = value;
                RaisePropertyChanged("IsfamousTeacher");
            }
        }

        /// <summary>
        /// 获取或设置手机号码
        /// </summary>
        [JsonProperty(PropertyName = "mobilePhone")]
        public String MobilePhone
        {
            get { return m_mobilePhone; }
            set
            {
                // Maps to "mobilePhone", a different payload field from MobileNumber ("mobnum");
                // the two are stored and notified independently and nothing keeps them in step.
                if (string.Equals(m_mobilePhone, value, StringComparison.Ordinal))
                    return;
                m_mobilePhone = value;
                RaisePropertyChanged("MobilePhone");
            }
        }

        /// <summary>
        /// 获取或设置电子邮箱
        /// </summary>
        [JsonProperty(PropertyName = "email")]
        public String Email
        {
            get { return m_email; }
            set
            {
                if (string.Equals(m_email, value, StringComparison.Ordinal))
                    return;
                m_email = value;
                RaisePropertyChanged("Email");
            }
        }

        /// <summary>
        /// Alias of Name with no backing field; the Name setter raises "RealName" before "Name" so
        /// bindings to either update.
        /// </summary>
        public string RealName { get { return Name; } }

        public bool IsAutoLogin
        {
            get { return _isAutoLogin; }
            set
            {
                // Boolean setters compare with == and return early on no change. This property has
                // no JsonProperty, so Newtonsoft uses the C# property name for it.
                if (_isAutoLogin == value) return;
                _isAutoLogin = value;
                RaisePropertyChanged("IsAutoLogin");
            }
        }

        public bool IsSavePassWord
        {
            get { return _isSavePassWord; }
            set
            {
                // Like IsAutoLogin, this flag is absent from Clone, so a cloned user starts with
                // false here.
                if (_isSavePassWord == value) return;
                _isSavePassWord = value;
                RaisePropertyChanged("IsSavePassWord");
            }
        }

        public bool IsEmailLogin
        {
            get { return _isEmailLogin; }
            set
            {
                // IsEmailLogin and IsTelephoneLogin are separate flags; nothing in this class
                // makes them mutually exclusive, so both can be true at once.
                if (_isEmailLogin == value) return;
                _isEmailLogin = value;
                RaisePropertyChanged("IsEmailLogin");
            }
        }

        public bool IsTelephoneLogin
        {
            get { return _isTelephoneLogin; }
            set
            {
                if (_isTelephoneLogin == value) return;
                _isTelephoneLogin = value;
                RaisePropertyChanged("IsTelephoneLogin");
            }
        }

        public string PassWord
        {
            get { return mPassWord; }
            set
            {
                // The password is kept as the plain string that was assigned. It has no
                // JsonProperty and is not copied by Clone, so a clone's PassWord is null.
                if (string.Equals(mPassWord, value, StringComparison.Ordinal))
                    return;
                mPassWord = value;
                RaisePropertyChanged("PassWord");
            }
        }

        public bool HasAuthorization
        {
            get { return m_has_authorization; }
            set
            {
                // Defaults to false on a new instance and is not carried over by Clone.
                if (m_has_authorization == value)
                    return;
                m_has_authorization = value;
                RaisePropertyChanged("HasAuthorization");
            }
        }

        /// <summary>
        /// 获取或设置省份名称
        /// </summary>
        [JsonProperty(PropertyName = "provincename")]
        public String ProvinceName
        {
            get { return m_provinceName; }
            set
            {
                // Province and city name/code pairs are four independent properties; setting a
                // code does not update or notify its name.
                if (string.Equals(m_provinceName, value, StringComparison.Ordinal))
                    return;
                m_provinceName = value;
                RaisePropertyChanged("ProvinceName");
            }
        }

        /// <summary>
        /// 获取或设置省份编码
        /// </summary>
        [JsonProperty(PropertyName = "provincecode")]
        public String ProvinceCode
        {
            get { return m_provinceCode; }
            set
            {
                if (string.Equals(m_provinceCode, value, StringComparison.Ordinal))
                    return;
                m_provinceCode = value;
                RaisePropertyChanged("ProvinceCode");
            }
        }

        /// <summary>
        /// 获取或设置城市名称
        /// </summary>
        [JsonProperty(PropertyName = "cityname")]
        public String CityName
        {
            get { return m_cityName; }
            set
            {
                if (string.Equals(m_cityName, value, StringComparison.Ordinal))
                    return;
                m_cityName = value;
                RaisePropertyChanged("CityName");
            }
        }

        /// <summary>
        /// 获取或设置城市编码
        /// </summary>
        [JsonProperty(PropertyName = "citycode")]
        public String CityCode
        {
            get { return m_cityCode; }
            set
            {
                if (string.Equals(m_cityCode, value, StringComparison.Ordinal))
                    return;
                m_cityCode = value;
                RaisePropertyChanged("CityCode");
            }
        }

        /// <summary>
        /// 获取或设置枚举-> UserType{IGJ:'IGJ'管理员,YHJSY:'YHJSY'系统用户JSY,JSY:'JSY'教师,XSY:'XSY'学生,JZY:'JZY'家长}(枚举中的code)
        /// </summary>
        [JsonProperty(PropertyName = "usertype")]
        public String UserType
        {
            // Compared ordinally, so "jsy" and "JSY" are different codes here; the value is stored
            // exactly as received and is not validated against the codes listed in the summary.
            get { return m_userType; }
            set
            {
                if (string.Equals(m_userType, value, StringComparison.Ordinal))
                    return;
                m_userType = value;
                RaisePropertyChanged("UserType");
            }
        }

        /// <summary>
        /// 获取或设置用户来源
        /// </summary>
        [JsonProperty(PropertyName = "userSource")]
        public String UserSource
        {
            get { return m_userSource; }
            set
            {
                if (string.Equals(m_userSource, value, StringComparison.Ordinal))
                    return;
                m_userSource = value;
                RaisePropertyChanged("UserSource");
            }
        }

        /// <summary>
        /// 获取或设置证件号码
        /// </summary>
        [JsonProperty(PropertyName = "idCardno")]
        public String IdCardno
        {
            get { return m_idCardno; }
            set
            {
                // Stored as raw text; this class applies no format or length checks.
                if (string.Equals(m_idCardno, value, StringComparison.Ordinal))
                    return;
                m_idCardno = value;
                RaisePropertyChanged("IdCardno");
            }
        }

        /// <summary>
        /// 获取或设置性别：男-male女-female
        /// </summary>
        [JsonProperty(PropertyName = "gender")]
        public String Gender
        {
            get { return m_gender; }
            set
            {
                // Kept as the payload's text; "Male" over "male" counts as a change because the
                // comparison is case-sensitive.
                if (string.Equals(m_gender, value, StringComparison.Ordinal))
                    return;
                m_gender = value;
                RaisePropertyChanged("Gender");
            }
        }

        /// <summary>
        /// 获取或设置生日
        /// </summary>
        [JsonProperty(PropertyName = "birthday")]
        public String Birthday
        {
            get { return m_birthday; }
            set
            {
                // Held as an unparsed string, so two different text forms of the same day compare
                // as different values and each assignment notifies.
                if (string.Equals(m_birthday, value, StringComparison.Ordinal))
                    return;
                m_birthday = value;
                RaisePropertyChanged("Birthday");
            }
        }

        /// <summary>
        /// 获取或设置联系地址
        /// </summary>
        [JsonProperty(PropertyName = "address")]
        public String Address
        {
            get { return m_address; }
            set
            {
                if (string.Equals(m_address, value, StringComparison.Ordinal))
                    return;
                m_address = value;
                RaisePropertyChanged("Address");
            }
        }

        /// <summary>
        /// 获取或设置个人空间的Url --用于查看个人资料
        /// </summary>
        [JsonProperty(PropertyName = "workspaceUrl")]
        public String WorkspaceUrl
        {
            get { return m_workspaceUrl; }
            set
            {
                // Stored as a string and never turned into a Uri here, so a malformed value is
                // accepted without error.
                if (string.Equals(m_workspaceUrl, value, StringComparison.Ordinal))
                    return;
                m_workspaceUrl = value;
                RaisePropertyChanged("WorkspaceUrl");
            }
        }

        /// <summary>
        /// 获取或设置用户状态
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public String Status
        {
            get { return m_status; }
            set
            {
                // The same property name exists on PlantForm; the two are unrelated and have no
                // change notification link.
                if (string.Equals(m_status, value, StringComparison.Ordinal))
                    return;
                m_status = value;
                RaisePropertyChanged("Status");
            }
        }

        /// <summary>
        /// 获取或设置人员编码
        /// </summary>
        [JsonProperty(PropertyName = "personid")]
        public String Personid
        {
            get { return m_personid; }
            set
            {
                // UserId is raised before Personid; both return this same field, so handlers for
                // either name read the updated value.
                if (string.Equals(m_personid, value, StringComparison.Ordinal))
                    return;
                m_personid = value;
                RaisePropertyChanged("UserId");
                RaisePropertyChanged("Personid");
            }
        }

        /// <summary>
        /// 获取或设置手机号
        /// </summary>
        [JsonProperty(PropertyName = "mobnum")]
        public String MobileNumber
        {
            get { return m_mobnum; }
            set
            {
                // Maps to "mobnum"; see MobilePhone for the separate "mobilePhone" field.
                if (string.Equals(m_mobnum, value, StringComparison.Ordinal))
                    return;
                m_mobnum = value;
                RaisePropertyChanged("MobileNumber");
            }
        }

        /// <summary>
        /// 获取或设置姓名;
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public String Name
        {
            get { return mName; }
            set
            {
                // RealName reads this property, so its notification is raised here as well.
                if (string.Equals(mName, value, StringComparison.Ordinal))
                    return;
                mName = value;
                RaisePropertyChanged("RealName");
                RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// 返回值tgc 网站通行证学科网后台登入凭证
        /// </summary>
        [JsonProperty(PropertyName = "tgcticket")]
        public String TgcTicket
        {
            get { return m_tgcTicket; }
            set
            {
                // Maps to "tgcticket". Clone does not copy it, so a cloned user has a null ticket.
                if (string.Equals(m_tgcTicket, value, StringComparison.Ordinal))
                    return;
                m_tgcTicket = value;
                RaisePropertyChanged("TgcTicket");
            }
        }

        /// <summary>
        /// Returns OrgId; the OrgId setter raises "SchoolId" so bindings here stay current. The
        /// public schoolid field further down is a separate value and is not read by this property.
        /// </summary>
        public string SchoolId { get { return OrgId; } }

        public string UserLogoDomain
        {
            get { return _userLogoDomain; }
            set
            {
                // Has no JsonProperty, so it serializes under its C# name and is left null by
                // Clone.
                if (string.Equals(_userLogoDomain, value, StringComparison.Ordinal))
                    return;
                _userLogoDomain = value;
                RaisePropertyChanged("UserLogoDomain");
            }
        }

        /// <summary>
        /// Returns OrgName; the OrgName setter raises "SchoolName" before "OrgName".
        /// </summary>
        public string SchoolName { get { return OrgName; } }
        /**
        * 机构ID
        */
        [JsonProperty(PropertyName = "orgaid")]
        public String OrgId
        {
            get { return m_orgId; }
            set
            {
                // Maps to the payload field "orgaid". Assigning a new id does not change OrgName.
                if (string.Equals(m_orgId, value, StringComparison.Ordinal))
                    return;
                m_orgId = value;
                RaisePropertyChanged("SchoolId");
                RaisePropertyChanged("OrgId");
            }
        }

        /**
        * 机构名称
        */
        [JsonProperty(PropertyName = "organame")]
        public String OrgName
        {
            get { return m_orgName; }
            set
            {
                if (string.Equals(m_orgName, value, StringComparison.Ordinal))
                    return;
                m_orgName = value;
                RaisePropertyChanged("SchoolName");
                RaisePropertyChanged("OrgName");
            }
        }
        /// <summary>
        /// When PlatformData is null, AreaId and AreaName return null, while LoginPlatformCode
        /// returns "" for the same case, so callers testing these must handle both forms of empty.
        /// The PlatformData setter raises AreaId and AreaName.
        /// </summary>
        public string AreaId { get { return PlatformData == null ? null : PlatformData.LoginPlantFormCode; } }
        public string AreaName { get { return PlatformData == null ? null : PlatformData.PlantFormName; } }

        /// <summary>
        /// 班级ID 
        /// </summary>
        [JsonProperty(PropertyName = "classId")]
        public String ClassId
        {
            get { return m_classId; }
            set
            {
                // Class and grade id/name pairs are four independent fields, all copied by Clone.
                if (string.Equals(m_classId, value, StringComparison.Ordinal))
                    return;
                m_classId = value;
                RaisePropertyChanged("ClassId");
            }
        }

        /// <summary>
        /// 班级名称
        /// </summary>
        [JsonProperty(PropertyName = "className")]
        public String ClassName
        {
            get { return m_className; }
            set
            {
                if (string.Equals(m_className, value, StringComparison.Ordinal))
                    return;
                m_className = value;
                RaisePropertyChanged("ClassName");
            }
        }

        /// <summary>
        /// 年级ID
        /// </summary>
        [JsonProperty(PropertyName = "gradeId")]
        public String GradeId
        {
            get { return m_gradeId; }
            set
            {
                if (string.Equals(m_gradeId, value, StringComparison.Ordinal))
                    return;
                m_gradeId = value;
                RaisePropertyChanged("GradeId");
            }
        }

        /// <summary>
        /// 年级名称
        /// </summary>
        [JsonProperty(PropertyName = "gradeName")]
        public String GradeName
        {
            get { return m_gradeName; }
            set
            {
                if (string.Equals(m_gradeName, value, StringComparison.Ordinal))
                    return;
                m_gradeName = value;
                RaisePropertyChanged("GradeName");
            }
        }

        /// <summary>
        /// 获取或设置人员的 LOGO列表
        /// </summary>
        [JsonProperty(PropertyName = "userlogolist")]
        public ObservableCollection<UserLogo> UserLogoList
        {
            get { return m_userLogoList; }
            set
            {
                // ObservableCollection does not override Equals, so this is a reference
                // comparison: assigning a new collection with identical items still notifies.
                // Adding or removing items in the existing collection does not raise
                // "UserLogoList"; only the collection's own CollectionChanged reports that.
                if (Equals(m_userLogoList, value))
                    return;
                m_userLogoList = value;
                RaisePropertyChanged("UserLogoList");
            }
        }

        /// <summary>
        /// 获取或设置用户信息的平台
        /// </summary>
        public PlantForm PlatformData
        {
            get { return m_PlatformData; }
            set
            {
                // PlantForm does not override Equals, so assigning a clone or any new instance
                // notifies even when every field matches. The aliases AreaId, AreaName and
                // LoginPlatformCode are raised before PlatformData itself. Changing a property
                // inside the assigned PlantForm raises nothing, because PlantForm has no
                // notification.
                if (Equals(m_PlatformData, value))
                    return;
                m_PlatformData = value;
                RaisePropertyChanged("AreaId");
                RaisePropertyChanged("AreaName");
                RaisePropertyChanged("LoginPlatformCode");
                RaisePropertyChanged("PlatformData");
            }
        }

        /// <summary>
        /// 获取或设置备课资源当前平台标识
        /// </summary>
        [JsonProperty(PropertyName = "platformCode")]
        public String PlatformCode
        {
            get { return m_platformCode; }
            set
            {
                // This stored code maps to "platformCode" and is independent of LoginPlatformCode,
                // which reads PlatformData.LoginPlantFormCode; PlantForm maps that property from a
                // field of the same JSON name. Setting one never updates the other.
                if (string.Equals(m_platformCode, value, StringComparison.Ordinal))
                    return;
                m_platformCode = value;
                RaisePropertyChanged("PlatformCode");
            }
        }


        [JsonProperty(PropertyName = "userLogoUrl")]
        public String LogoUrl
        {
            get { return m_logoUrl; }
            // Unlike most setters, this one hands the comparison and notification to the Set
            // helper, passing an expression that names LogoUrl.
            set { this.Set(ref m_logoUrl, value, p => p.LogoUrl); ; } 
        }

        /// <summary>
            /// 当前时间
        /// </summary>
        [JsonProperty(PropertyName = "nowTime")]
        public string CurrentTime
        {
            get { return currentTime; }
            set
            {
                // The server time arrives as text in "nowTime" and is kept unparsed; it is not
                // copied by Clone.
                if (string.Equals(currentTime, value, StringComparison.Ordinal))
                    return;
                currentTime = value;
                RaisePropertyChanged("CurrentTime");
            }
        }

        /// <summary>
        /// 学期类型
        /// </summary>
        [JsonProperty(PropertyName = "semesterType")]
        public string SemesterType
        {
            get { return semesterType; }
            set
            {
                // Stored as the payload's string with no mapping to any enum in this class.
                if (string.Equals(semesterType, value, StringComparison.Ordinal))
                    return;
                semesterType = value;
                RaisePropertyChanged("SemesterType");
            }
        }


        /// <summary>
        /// 用户等级
        /// </summary>
        public int UserLevel
        {
            get
            {
                return this._userLevel;
            }
            set
            {
                // The field only changes when the value differs, so assigning the same level
                // raises nothing.
                if (value != this._userLevel)
                {
                    this._userLevel = value;
                    this.RaisePropertyChanged("UserLevel");
                    this.RaisePropertyChanged(r => r.UserLevel);
                }
            }
        }

        public string EncrptionPassword
        {
            get { return _encrptionPassword; }
            set { 

                // Has no JsonProperty and is not copied by Clone; it is held separately from
                // PassWord, and setting one does not touch the other.
                if (string.Equals(_encrptionPassword, value, StringComparison.Ordinal))
                    return;

                _encrptionPassword = value;
                RaisePropertyChanged("EncrptionPassword");
            }
        }

        /// <summary>
        /// 签名
        /// </summary>
        [JsonProperty(PropertyName = "singature")]
        public string Singature
        {
            get { return singature; }
            set
            {
                // The JSON name "singature" must keep this exact spelling to match the payload
                // field; the C# name can change without affecting deserialization.
                if (string.Equals(singature, value, StringComparison.Ordinal))
                    return;
                singature = value;
                RaisePropertyChanged("Singature");
            }
        }

        /// <summary>
        /// 用户头像
        /// </summary>
        public byte[] ImageByte
        {
            get { return _imageByte; }
            set
            {
                // Arrays compare by reference here, so a new array with the same bytes is treated
                // as a change, while changing bytes inside the current array is not detected at
                // all.
                if (Equals(_imageByte, value)) { return; }
                this.Set(ref _imageByte, value, p => p.ImageByte);
                RaisePropertyChanged("ImageByte");
            }
        }

        /// <summary>
        /// 用户平台列表
        /// </summary>
        public List<PlantForm> PlatFormList
        {
            get { return m_platFormList; }
            set
            {
                // List<T> raises no events for Add or Remove, so bound views see changes only when
                // a different list instance is assigned here.
                if (Equals(m_platFormList, value))
                    return;
                m_platFormList = value;
                RaisePropertyChanged("PlatFormList");
            }
        }

        /// <summary>
        /// 用户的教学信息列表
        /// </summary>
        [JsonProperty(PropertyName = "teachesubjectlist")]
        public ObservableCollection<TeachingInfo> TeachingInfoList
        {
            get
            {
                // The getter never returns null: on first read, or after null was assigned, it
                // creates and stores an empty collection. That creation raises no notification.
                // For example, setting null raises "TeachingInfoList", and the next get silently
                // returns a fresh empty collection.
                return _teachingInfoList ?? (_teachingInfoList = new ObservableCollection<TeachingInfo>());
            }
            set
            {
                // This is a reference comparison, so reassigning the same instance returns early
                // while any other instance, even an equal one, notifies.
                if (value != _teachingInfoList)
                {
                    _teachingInfoList = value;
                    this.RaisePropertyChanged("TeachingInfoList");
                }
            }
        }


        public ObservableCollection<ClientInterfaceInfo> ClientInterfaceList
        {
            get{ return m_ClientInterfaceList;}
            set{ 
                // Reference comparison like the other collection setters; no JsonProperty is
                // applied, so the list serializes under its C# name.
                if (Equals(m_ClientInterfaceList, value))
                    return;
                m_ClientInterfaceList = value;
                RaisePropertyChanged("ClientInterfaceList");
            }
        }


        public ClientInterfaceInfo ClientCurrentInterfaceInfo
        {
            get { return m_ClientCurrentInterfaceInfo; }
            set{
                // Nothing checks that this item belongs to ClientInterfaceList; the two are set
                // and notified independently.
                if (Equals(m_ClientCurrentInterfaceInfo, value))
                    return;
                m_ClientCurrentInterfaceInfo = value;
                RaisePropertyChanged("ClientCurrentInterfaceInfo");
            }

        }

        /// <summary>
        /// 登录 平台CODE
        /// </summary>
        public String LoginPlatformCode
        {
            get
            {
                // Returns "" rather than null when no platform is set, so callers can call string
                // methods on the result without a null check. AreaId returns null for the same
                // state.
                if (PlatformData==null)
                {
                    return "";
                }
                return PlatformData.LoginPlantFormCode;
            }
        }



        /// <summary>
        /// Backing fields for the properties above. Runtime serialization writes these directly, so
        /// renaming a field changes the serialized shape even when the property names stay the
        /// same.
        /// </summary>
        private string m_userName;
        private string m_accountid;
        private string m_uSessionId;
        private string m_baseDataPlatformCode;
        private string m_platformResTag;
        private string m_fnasCount;
        private string m_isleader;
        private string m_isfamousTeacher;
        private string m_mobilePhone;
        private string m_email;
        private bool _isAutoLogin;
        private bool _isSavePassWord;
        private bool _isEmailLogin;
        private bool _isTelephoneLogin;
        private string mPassWord;
        private bool m_has_authorization;
        private string m_provinceName;
        private string m_provinceCode;
        private string m_cityName;
        private string m_cityCode;
        private string m_userType;
        private string m_userSource;
        private string m_idCardno;
        private string m_gender;
        private string m_birthday;
        private string m_address;
        private string m_workspaceUrl;
        private string m_status;
        private string m_personid;
        public string schoolid;
        private string m_mobnum;
        private string mName;
        private string m_tgcTicket;
        private string _userLogoDomain;
        private string m_orgId;
        private string m_orgName;
        private string m_classId;
        private string m_className;
        private string m_gradeId;
        private string m_gradeName;
        private ObservableCollection<UserLogo> m_userLogoList;
        private PlantForm m_PlatformData;
        private string m_platformCode;
        private string m_logoUrl;
        private string currentTime;
        private string semesterType;
        private int _userLevel;
        private string _encrptionPassword;
        private string singature;
        private byte[] _imageByte;
        private List<PlantForm> m_platFormList;
        private ObservableCollection<TeachingInfo> _teachingInfoList;
        private ObservableCollection<ClientInterfaceInfo> m_ClientInterfaceList;
        private ClientInterfaceInfo m_ClientCurrentInterfaceInfo;

        /// <summary>
        /// The copy is built through the public setters, so each listed assignment runs the
        /// compare-and-notify logic on the new instance. Only the listed properties are copied.
        /// Login flags, both passwords, HasAuthorization, TgcTicket, the logo members, ImageByte,
        /// UserLevel and the list properties keep their defaults, so TeachingInfoList on the clone
        /// lazily yields an empty collection. A new property must be added here if clones are meant
        /// to carry it.
        /// </summary>
        public User Clone()
        {
            var aUser = new User
            {
                UserName = UserName,
                Accountid = Accountid,
                USessionId = USessionId,
                Email = Email,
                MobilePhone = MobilePhone,
                ProvinceName = ProvinceName,
                ProvinceCode = ProvinceCode,
                CityName = CityName,
                CityCode = CityCode,
                UserType = UserType,
                UserSource = UserSource,
                IdCardno = IdCardno,
                Gender = Gender,
                Birthday = Birthday,
                Address = Address,
                Status = Status,
                Personid = Personid,
                MobileNumber = MobileNumber,
                Name = Name,
                OrgId = OrgId,
                OrgName = OrgName,
                ClassId = ClassId,
                ClassName = ClassName,
                GradeId = GradeId,
                GradeName = GradeName,
                PlatformCode = PlatformCode
            };
            // PlatformData gets its own PlantForm copy, so reassigning members on the clone's
            // platform leaves the source untouched. When the source has none, the clone's
            // PlatformData stays null and its AreaId is null.
            if (PlatformData != null)
            {
                aUser.PlatformData = PlatformData.Clone();
            }
            return aUser;
        }
    }

    /// <summary>
    /// One entry of User.UserLogoList, pairing a logo type with its URL; both are plain
    /// auto-properties with no change notification.
    /// </summary>
    [Serializable]
    public class UserLogo
    {
        [JsonProperty(PropertyName = "logotype")]
        public String UserLogoType { get; set; }
        [JsonProperty(PropertyName = "logourl")]
        public String UserLogoUrl { get; set; }
    }
    /// <summary>
    /// A platform record nested in User.PlatformData. Its properties are auto-properties without
    /// notification, so edits made after assignment do not refresh User's AreaId, AreaName or
    /// LoginPlatformCode bindings.
    /// </summary>
    [Serializable]
    public class PlantForm    //平台数据实体
    {
        /// <summary>
        /// 平台配置dm记录ID
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public String PlantFormId { get; set; }

        /// <summary>
        /// 平台编码
        /// </summary>
        [JsonProperty(PropertyName = "platformCode")]
        public String LoginPlantFormCode { get; set; }

        /// <summary>
        /// 平台名称
        /// </summary>
        [JsonProperty(PropertyName = "platformName")]
        public String PlantFormName { get; set; }

        /// <summary>
        /// 是否启用
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public String Status { get; set; }
        /// <summary>
        /// 域名地址
        /// </summary>
        [JsonProperty(PropertyName = "platformUrl")]
        public String PlantFormUrl { get; set; }

        /// <summary>
        /// 登录URL
        /// </summary>
        [JsonProperty(PropertyName = "loginUrl")]
        public String LoginUrl { get; set; }

        /// <summary>
        /// 密码传输加密
        /// </summary>
        [JsonProperty(PropertyName = "encryption")]
        public String Encryption { get; set; }

        /// <summary>
        /// 数据同步时间
        /// </summary>
        [JsonProperty(PropertyName = "syncTime")]
        public String SyncTime { get; set; }

        /// <summary>
        /// Every member is a string, so this member-wise copy yields an object whose properties can
        /// be reassigned independently of the source. A property added to PlantForm must also be
        /// added here, or clones will leave it null.
        /// </summary>
        public PlantForm Clone()
        {
            return new PlantForm
            {
                PlantFormId = PlantFormId,
                LoginPlantFormCode = LoginPlantFormCode,
                PlantFormName = PlantFormName,
                Status = Status,
                PlantFormUrl = PlantFormUrl,
                LoginUrl = LoginUrl,
                Encryption = Encryption,
                SyncTime = SyncTime
            };
        }
    }

    /// <summary>
    /// Shares its name with User's int UserLevel property, but User never reads or writes this
    /// class. It is not marked [Serializable], unlike the other types here. Start and End are
    /// strings while Experience is an int, so comparing experience against the level bounds
    /// requires parsing them first.
    /// </summary>
    public class UserLevel
    {
        /// <summary>
        /// 经验值
        /// </summary>
        [JsonProperty(PropertyName = "experience")]
        public int Experience { get; set; }

        /// <summary>
        /// 用户等级
        /// </summary>
        [JsonProperty(PropertyName = "level")]
        public int Level { get; set; }

        /// <summary>
        /// 等级名称
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// 等级开始经验
        /// </summary>
        [JsonProperty(PropertyName = "start")]
        public string Start { get; set; }

        /// <summary>
        /// 等级结束经验
        /// </summary>
        [JsonProperty(PropertyName = "end")]
        public string End { get; set; }
    }
}
