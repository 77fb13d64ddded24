using System.Net.Http;
using MireRa.CommonUtils.Logger;
using Newtonsoft.Json;

namespace MireRa
{
    /// <summary>
    /// One failed HTTP call: address, method, status, time taken and request text.
    /// </summary>
    public class ReportInterface
    {
        public string Url { get; set; }

        [JsonIgnore]
        public HttpMethod Method { get; set; }

        [JsonProperty("Method")]
        public string MethodName => Method?.Method;

        public string ResponseCode { get; set; }

        /// <summary>Milliseconds from sending to failure.</summary>
        public int ResponseCost { get; set; }

        public string ReqStr { get; set; }

        public string ExceptionDetail { get; set; }
    }

    /// <summary>
    /// Reports failed interface calls; the report goes to the error log as one JSON line.
    /// </summary>
    public static class ErrorReport
    {
        public static void ReportInterface(ReportInterface report)
        {
            Log.Error("接口调用失败:" + JsonConvert.SerializeObject(report));
        }
    }
}
