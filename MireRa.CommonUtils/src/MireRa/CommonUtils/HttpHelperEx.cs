using MireRa.CommonUtils.Logger;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;

namespace MireRa.CommonUtils
{
    public partial class HttpHelper
    {
        /// <summary>
        /// POST and wrap the JSON object reply; see HttpHelperEx.HttpPostAgent.
        /// </summary>
        public static JsonResultAgent HttpPostAgent(string url, string postStr, int timeout = 10000, string contentType = "application/json;charset=utf-8")
        {
            return HttpHelperEx.HttpPostAgent(url, postStr, timeout, contentType);
        }

        /// <summary>
        /// GET (getStr is the query string) and wrap the JSON object reply.
        /// </summary>
        public static JsonResultAgent HttpGetAgent(string url, string getStr, int timeout = 0)
        {
            string resultJson = string.Empty;
            try
            {
                resultJson = HttpGet(url, getStr, timeout);
                return HttpHelperEx.ToAgent(resultJson, url, getStr);
            }
            catch
            {
                Log.Error("接口调用失败:" + url + getStr + "\r\n" + resultJson);
                throw;
            }
        }

        /// <summary>
        /// Uploads one file as multipart/form-data with the given form fields and returns the reply
        /// text. fileKey names the file field ("file" when empty).
        /// </summary>
        public static string HttpUploadFile(string url, string filePath, NameValueCollection data, string fileKey)
        {
            string boundary = "----------" + DateTime.Now.Ticks.ToString("x");
            byte[] boundaryBytes = Encoding.UTF8.GetBytes("\r\n--" + boundary + "\r\n");
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            request.KeepAlive = false;
            using (Stream requestStream = request.GetRequestStream())
            {
                if (data != null)
                {
                    foreach (string key in data.Keys)
                    {
                        requestStream.Write(boundaryBytes, 0, boundaryBytes.Length);
                        byte[] field = Encoding.UTF8.GetBytes(string.Format("Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}", key, data[key]));
                        requestStream.Write(field, 0, field.Length);
                    }
                }
                requestStream.Write(boundaryBytes, 0, boundaryBytes.Length);
                byte[] header = Encoding.UTF8.GetBytes(string.Format("Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: application/octet-stream\r\n\r\n",
                    string.IsNullOrEmpty(fileKey) ? "file" : fileKey, Path.GetFileName(filePath)));
                requestStream.Write(header, 0, header.Length);
                using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    fileStream.CopyTo(requestStream);
                }
                byte[] trailer = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");
                requestStream.Write(trailer, 0, trailer.Length);
            }
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }

    /// <summary>
    /// POSTs whose JSON reply ({"result":"000000", ...}) is handed back as a JsonResultAgent (or,
    /// for the typed forms, as its "data" read into the caller's type). A failed call is logged
    /// with its URL and body and rethrown; an empty reply throws NetResultException.
    /// </summary>
    public static class HttpHelperEx
    {
        public static JsonResultAgent HttpPostAgent(string url, string postDataStr, int timeout = 10000, string contentType = "application/json;charset=utf-8")
        {
            return Post(url, postDataStr, timeout, contentType, false);
        }

        public static JsonResultAgent HttpPost(string url, string postDataStr, int timeout = 10000, string contentType = "application/json;charset=utf-8")
        {
            return Post(url, postDataStr, timeout, contentType, false);
        }

        public static JsonResultAgent HttpPostAgentForUserScore(string url, string postDataStr, int timeout = 10000, string contentType = "application/json;charset=utf-8")
        {
            return Post(url, postDataStr, timeout, contentType, false);
        }

        public static JsonResultAgent HttpPostGzipAgent(string url, string postDataStr, int timeout = 10000, string contentType = "application/json;charset=utf-8")
        {
            return Post(url, postDataStr, timeout, contentType, true);
        }

        /// <summary>
        /// The reply's "data" read into the shape of anonymousTypeObject (HttpHelper.DeserializResultJson).
        /// </summary>
        public static T HttpPost<T>(string url, string postDataStr, T anonymousTypeObject, int timeout = 10000, string contentType = "application/json;charset=utf-8")
        {
            return Typed(url, postDataStr, anonymousTypeObject, timeout, contentType, false);
        }

        public static T HttpPostGzip<T>(string url, string postDataStr, T anonymousTypeObject, int timeout = 10000, string contentType = "application/json;charset=utf-8")
        {
            return Typed(url, postDataStr, anonymousTypeObject, timeout, contentType, true);
        }

        private static T Typed<T>(string url, string postDataStr, T anonymousTypeObject, int timeout, string contentType, bool isGzip)
        {
            string resultJson = string.Empty;
            try
            {
                resultJson = HttpHelper.HttpPost(url, postDataStr, timeout, contentType, isGzip);
            }
            catch (Exception e)
            {
                Log.Error("接口网络请求失败:" + url + postDataStr + "\r\n" + resultJson);
                throw new NetException(e);
            }
            try
            {
                return HttpHelper.DeserializResultJson(resultJson, anonymousTypeObject);
            }
            catch (Exception)
            {
                Log.Error("接口返回失败:" + url + postDataStr + "\r\n" + resultJson);
                throw;
            }
        }

        private static JsonResultAgent Post(string url, string postDataStr, int timeout, string contentType, bool isGzip)
        {
            string resultJson = string.Empty;
            try
            {
                resultJson = HttpHelper.HttpPost(url, postDataStr, timeout, contentType, isGzip);
                return ToAgent(resultJson, url, postDataStr);
            }
            catch
            {
                Log.Error("接口调用失败:" + url + postDataStr + "\r\n" + resultJson);
                throw;
            }
        }

        internal static JsonResultAgent ToAgent(string resultJson, string url, string postDataStr)
        {
            if (!string.IsNullOrEmpty(resultJson))
            {
                return new JsonResultAgent(JObject.Parse(resultJson), url, postDataStr);
            }
            throw new NetResultException("接口返回失败!" + "\r\n" + resultJson);
        }
    }

    /// <summary>
    /// A JSON reply of the servers: "result" is "000000" on success, "data" holds the payload.
    /// </summary>
    public class JsonResultAgent
    {
        public const string SucceedCode = "000000";

        public JsonResultAgent(JObject jObject, string url, string postData)
        {
            JObject = jObject;
            Url = url;
            PostData = postData;
        }

        public JObject JObject { get; private set; }

        public string Url { get; private set; }

        public string PostData { get; private set; }

        public string JsonString
        {
            get { return JObject == null ? string.Empty : JObject.ToString(); }
        }

        /// <summary>
        /// "resultDesc": the servers' message for the reply (why it failed).
        /// </summary>
        public string ResultMsg
        {
            get { return JObject == null ? string.Empty : JObject.Value<string>("resultDesc"); }
        }

        public bool IsSucceed
        {
            get { return JObject != null && JObject.Value<string>("result") == SucceedCode; }
        }

        /// <summary>
        /// True on success; otherwise throws NetResultException with the reply.
        /// </summary>
        public bool CheckIsSucceed
        {
            get
            {
                if (IsSucceed)
                {
                    return true;
                }
                throw new NetResultException(JsonString);
            }
        }

        /// <summary>
        /// "data" read as T; a failed reply, or one without data, throws NetResultException.
        /// </summary>
        public T GetData<T>()
        {
            JToken data = JObject?["data"];
            if (!IsSucceed || data == null || data.Type == JTokenType.Null)
            {
                throw new NetResultException(JsonString);
            }
            return data.ToObject<T>();
        }

        /// <summary>
        /// A page of a list: "data" holds "list" and "pageInfo".
        /// </summary>
        public PageListAgent<T> GetPageData<T>()
        {
            return GetData<PageListAgent<T>>();
        }

        public override string ToString()
        {
            return Url + PostData + "\r\n" + JsonString;
        }
    }

    /// <summary>
    /// One page of a list reply.
    /// </summary>
    public class PageListAgent<T>
    {
        [Newtonsoft.Json.JsonProperty("list")]
        public List<T> DataList { get; set; } = new List<T>();

        [Newtonsoft.Json.JsonProperty("pageInfo")]
        public PageInfoAgent PageInfo { get; set; }
    }

    /// <summary>
    /// Paging of a list reply.
    /// </summary>
    public class PageInfoAgent
    {
        public int CurrPage { get; set; }

        public int PageSize { get; set; }

        public int RecordCount { get; set; }

        public int TotalPage { get; set; }
    }
}
