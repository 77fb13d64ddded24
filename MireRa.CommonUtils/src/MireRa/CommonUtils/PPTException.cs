using System;

namespace MireRa.CommonUtils
{
    /// <summary>
    /// 管理PPT异常
    /// </summary>
    public class PPTException : Exception
    {
        /// <summary>
        /// 实例化PPT异常
        /// </summary>
        /// <param name="message">异常消息</param>
        /// <param name="innerException">原始异常</param>
        public PPTException(string message, Exception innerException) : base(message, innerException) { }
    }
}
