/*
 * Holds a signed-in user's account, organisation and class data as read from JSON, plus a
 * PlantForm with the platform's settings. Several read-only properties are aliases: UserId returns
 * Personid, RealName returns Name, and SchoolId and SchoolName return the organisation id and
 * name. AreaId and AreaName read from PlatformData. Clone builds a copy that gets its own
 * PlatformData.
 */
using System;
using System.Net.NetworkInformation;
using MireRa.CommonUtils;

namespace MireRa.TaskService.ClassroomTask
{
    [Serializable]
    public class User
    {
        public string UserId
        {
            get { return this.Personid; }
        }

        [Newtonsoft.Json.JsonProperty("account")]
        public string UserName { get; set; }

        [Newtonsoft.Json.JsonProperty("accountid")]
        public string Accountid { get; set; }

        [Newtonsoft.Json.JsonProperty("usessionid")]
        public string USessionId { get; set; }


        [Newtonsoft.Json.JsonProperty("mobilePhone")]
        public string MobilePhone { get; set; }

        [Newtonsoft.Json.JsonProperty("email")]
        public string Email { get; set; }

        public string RealName
        {
            get { return this.Name; }
        }

        [Newtonsoft.Json.JsonProperty("usertype")]
        public string UserType { get; set; }

        [Newtonsoft.Json.JsonProperty("personid")]
        public string Personid { get; set; }

        [Newtonsoft.Json.JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// 平台的唯一凭证
        /// </summary>
        [Newtonsoft.Json.JsonProperty("tgcticket")]
        public string TgcTicket { get; set; }

        public string schoolid;
        public string SchoolId
        {
            get
            {
                return OrgId;
            }
        }
        public string UserLogoDomain { get; set; }

        public string SchoolName
        {
            get
            {
                return OrgName;
            }
        }
        [Newtonsoft.Json.JsonProperty("orgaid")]
        public string OrgId { get; set; }


        [Newtonsoft.Json.JsonProperty("organame")]
        public string OrgName { get; set; }


        /// <summary>
        /// Reads PlatformData without a null check, so it throws NullReferenceException when
        /// PlatformData has not been set. LoginPlatformCode below is the guarded form.
        /// </summary>
        public string AreaId
        {
            get
            {
                return PlatformData.LoginPlantFormCode;
            }
        }

        /// <summary>
        /// Needs PlatformData to be set, as AreaId does.
        /// </summary>
        public string AreaName
        {
            get
            {
                return PlatformData.PlantFormName;
            }
        }

        [Newtonsoft.Json.JsonProperty("classId")]
        public string ClassId { get; set; }

        [Newtonsoft.Json.JsonProperty("className")]
        public string ClassName { get; set; }

        [Newtonsoft.Json.JsonProperty("gradeId")]
        public string GradeId { get; set; }


        [Newtonsoft.Json.JsonProperty("gradeName")]
        public string GradeName { get; set; }

        /// <summary>
        /// Has no JsonProperty attribute, unlike the properties around it. AreaId, AreaName and
        /// LoginPlatformCode all read from it.
        /// </summary>
        public PlantForm PlatformData { get; set; }

        [Newtonsoft.Json.JsonProperty("platformCode")]
        public string PlatformCode { get; set; }

        /// <summary>
        /// 当前服务器时间 格式为YYYY-MM-dd HH:mm:ss
        /// </summary>
        [Newtonsoft.Json.JsonProperty("nowTime")]
        public string CurrentTime { get; set; }

        [Newtonsoft.Json.JsonProperty("semesterType")]
        public string SemesterType { get; set; }

        public string EncrptionPassword { get; set; }

        [Newtonsoft.Json.JsonProperty("singature")]
        public string Singature { get; set; }

        /// <summary>
        /// Returns an empty string rather than null when PlatformData is missing, so callers can
        /// compare or concatenate without checking for null.
        /// </summary>
        public string LoginPlatformCode
        {
            get
            {
                if (PlatformData == null) return "";
                return PlatformData.LoginPlantFormCode;
            }
        }

        /// <summary>
        /// Copies the account, person, organisation, class and grade fields and PlatformCode.
        /// TgcTicket, UserLogoDomain, CurrentTime, SemesterType, EncrptionPassword, Singature and
        /// the schoolid field are not copied, so they keep their defaults in the copy.
        /// </summary>
        public User Clone()
        {
            User user = new User();
            user.UserName = this.UserName;
            user.Accountid = this.Accountid;
            user.USessionId = this.USessionId;
            user.Email = this.Email;
            user.MobilePhone = this.MobilePhone;
            user.UserType = UserType;
            user.Personid = this.Personid;
            user.Name = this.Name;
            user.OrgId = this.OrgId;
            user.OrgName = this.OrgName;
            user.ClassId = this.ClassId;
            user.ClassName = this.ClassName;
            user.GradeId = this.GradeId;
            user.GradeName = this.GradeName;
            user.PlatformCode = this.PlatformCode;
            // PlatformData gets its own copy through PlantForm.Clone, so changing the clone's
            // platform settings does not affect this user. When it is null here, the clone's stays
            // null too.
            if (this.PlatformData != null)
            {
                user.PlatformData = this.PlatformData.Clone();
            }
            return user;
        }
    }
}
