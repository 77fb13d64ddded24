/*
 * Logs a user in through two HTTP calls: the plain password is first sent to the encryptPassword
 * endpoint, and the returned string is then sent with the user name and type to queryLoginUser.
 * The sessionUser object of that reply is deserialized into the private User class and returned as
 * IUser.
 */
using System;
using MireRa.CommonUtils;
using Newtonsoft.Json;
using MireRa.ClassManager.CommonUtils;
using Newtonsoft.Json.Linq;
using MireRa.Interface;

namespace MireRa.ClassManager.Services
{
    public class UserServiceAgent:IUserServiceAgent
    {
        /// <summary>
        /// JsonProperty names map the server's camelCase fields, plus usessionid for USessionId.
        /// The members without an attribute are bound by their own names.
        /// </summary>
        class User : IUser
        {
            [JsonProperty(PropertyName="userId")]
            public string UserId { get; set; }

            [JsonProperty(PropertyName="userName")]
            public string UserName { get; set; }

            [JsonProperty(PropertyName="usessionid")]
            public string USessionId { get; set; }

            [JsonProperty(PropertyName="limitCount")]
            public int? LimitCount { get; set; }

            [JsonProperty(PropertyName="mobilePhone")]
            public string MobilePhone { get; set; }

            [JsonProperty(PropertyName="email")]
            public string Email { get; set; }

            [JsonProperty(PropertyName="realName")]
            public string RealName { get; set; }

            [JsonProperty(PropertyName="userType")]
            public string UserType { get; set; }

            [JsonProperty(PropertyName="gender")]
            public string Gender { get; set; }

            [JsonProperty(PropertyName="birthday")]
            public string Birthday { get; set; }

            [JsonProperty(PropertyName="address")]
            public string Address { get; set; }

            [JsonProperty(PropertyName="status")]
            public string Status { get; set; }

            [JsonProperty(PropertyName="schoolId")]
            public string SchoolId { get; set; }

            [JsonProperty(PropertyName = "schoolName")]
            public string SchoolName { get; set; }

            [JsonProperty(PropertyName="classId")]
            public string ClassId { get; set; }

            [JsonProperty(PropertyName="className")]
            public string ClassName { get; set; }

            public byte[] ImageByte { get; private set; }

            public string PlatformCode { get; set; }

            public string LoginPlatformCode { get; set; }
        }

        /// <summary>
        /// The server's reply is returned as the encrypted password with no local processing, so
        /// Login needs this call to succeed before it can query the user.
        /// </summary>
        private string GetEncryptPassword(string password)
        {
            JObject data = new JObject(new JProperty("password", password));

            string GetUserInfoUrl = "http://203.0.113.10:21214/coursecenter_api/out/encryptPassword";
            // The empty string is the result template handed to HttpPost<string>.
            string result = HttpHelperEx.HttpPost<string>(GetUserInfoUrl, data.ToString(), string.Empty, contentType: "application/json;charset=utf-8");
            return result;
        }

        public IUser Login(string userName, string password, string userType)
        {
            string encryptedPassword = GetEncryptPassword(password);

            // The encrypted value, not the plain password, is what queryLoginUser receives.
            IUser user = GetUserInfo(userName, encryptedPassword, userType);

            return user;
        }

        /// <summary>
        /// 根据用户登录账户和密码，查询用户信息
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="userType"></param>
        /// <returns></returns>
        private IUser GetUserInfo(string userName,string password,string userType)
        {
            string GetUserInfoUrl = "http://203.0.113.10:21214/coursecenter_api/out/queryLoginUser";

            // userType is sent under the key userSource.
            JObject data = new JObject(
                new JProperty("userName", userName),
                new JProperty("userSource", userType),
                new JProperty("password", password));

            User user = new User();
            try
            {
                // The anonymous template tells HttpPost to read the reply's sessionUser object as
                // a User, so only that part of the response is used.
                var result = HttpHelperEx.HttpPost(GetUserInfoUrl, data.ToString(), new
                {
                    sessionUser = user
                }, contentType: "application/json;charset=utf-8");
                return result.sessionUser;
            }
            catch (Exception ex)
            {
                // Any request or parse failure is rethrown to Login's caller without a fallback
                // user.
                throw ex;
            }
        }
    }
}
