/*
 * Holds a reply's return code, description and payload. The Create helpers build the same shape
 * locally, as HomeworkService does for request failures; Create(result, message) fixes the payload
 * type to object and leaves it null.
 */
using Newtonsoft.Json;

namespace MireRa.Services
{
    public static class RequestResult
    {
        public static RequestResult<object> Create(string result, string message)
        {
            return new RequestResult<object>(result, message, null);
        }

        public static RequestResult<T> Create<T>(string result, string message, T data)
        {
            return new RequestResult<T>(result, message, data);
        }
    }

    public sealed class RequestResult<T> : IRequestResult<T>
    {
        /// <summary>
        /// Any other code, including the locally made "Failed", reads as failure.
        /// </summary>
        public bool Success
        {
            // 服务器端返回有意义的应答且返回码result="000000"才表示成功
            get { return this.Result == "000000"; }
        }

        /// <summary>
        /// 服务器端的应用处理结果返回码
        /// </summary>
        [JsonProperty("result")]
        public string Result { get; private set; }

        /// <summary>
        /// 服务器端的应用描述信息
        /// </summary>
        [JsonProperty("desc")]
        public string Description { get; private set; }

        /// <summary>
        /// 当result="000000"时data不为空
        /// </summary>
        [JsonProperty("data")]
        public T Data { get; private set; }
        
        /// <summary>
        /// Json.NET can fill the private setters through the JsonProperty names result, desc and
        /// data.
        /// </summary>
        public RequestResult(string result, string description, T data)
        {
            this.Result = result;
            this.Description = description;
            this.Data = data;
        }
    }
}
