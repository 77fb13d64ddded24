using System;

namespace MireRa.Core
{
    /// <summary>
    /// 登录失败：服务器返回码与说明
    /// </summary>
    public class LoginException : Exception
    {
        /// <summary>
        /// Code holds the server's return code; message becomes Exception.Message.
        /// </summary>
        public LoginException(string code, string message)
            : base(message)
        {
            Code = code;
        }

        public string Code { get; private set; }
    }
}
