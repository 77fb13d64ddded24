using MireRa.CommonUtils.Logger;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Threading;

namespace MireRa.CommonUtils
{
    /// <summary>
    /// HTTP calls of the program. Moved here from MireRaApp (MireRa.EdgeServ.HttpHelper); its POST is the
    /// 5-argument one of MireRa.Ipc's HttpHelperForIpc (isGzip: gzip the body as "key=..." and accept gzip).
    /// The *Agent methods and HttpUploadFile are added for the callers in MireRaApp and MireRa.TaskService.
    /// </summary>
    public partial class HttpHelper
    {
        /// <summary>
        /// The constructor is private, so the type is used only through its static members.
        /// </summary>
        private HttpHelper() { }
        /// <summary>
        /// POST方式请求接口
        /// </summary>
        /// <param name="url">接口地址</param>
        /// <param name="postStr">参数</param>
        /// <returns></returns>
        public static string HttpPost(string url, string postStr, int timeout = 0, string contentType = "application/json;charset=utf-8", bool isGzip = false)
            => MireRa.Ipc.HttpHelperForIpc.HttpPost(url, postStr, timeout, contentType, isGzip);
        /// <summary>
        /// GET方式请求接口
        /// </summary>
        /// <param name="url">接口地址</param>
        /// <param name="getStr">参数</param>
        /// <returns></returns>
        public static string HttpGet(string url, string getStr, int timeout = 0)
        {
            return HttpGet(url, getStr, Encoding.GetEncoding("UTF-8"), timeout);
        }
        /// <summary>
        /// GET方式请求接口
        /// </summary>
        /// <param name="url">接口地址</param>
        /// <param name="getStr">参数</param>
        /// <returns></returns>
        public static string HttpGet(string url, string getStr, Encoding encoding, int timeout = 0)
        {
            string resultJson = string.Empty;
            // getStr is appended unescaped. An empty string adds no '?', while null still adds a
            // trailing '?'.
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url + (getStr == "" ? "" : "?") + getStr);
            request.Method = "GET";
            request.ContentType = "text/html;charset=UTF-8";
            request.KeepAlive = false;
            if (timeout > 0)
            {
                request.Timeout = timeout;
            }
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                using (Stream receiveStream = response.GetResponseStream())
                {
                    using (StreamReader responseReader = new StreamReader(receiveStream, encoding))
                    {
                        resultJson = responseReader.ReadToEnd();
                        responseReader.Close();
                    }
                    receiveStream.Close();
                }
                response.Close();
            }
            return resultJson;
        }

        /// <summary>
        /// POST方式异步请求接口
        /// </summary>
        /// <param name="url">接口地址</param>
        /// <param name="postStr">参数</param>
        /// <returns></returns>
        public static void HttpPostAsy(string url, string postStr, Action<string, Exception> func, int timeout = 0)
        {
            // func may be null (fire and forget).
            // func gets (body, null) on success or (ex.Message, ex) on failure, so callers must
            // test the Exception, not the string. It can run on a thread-pool thread, so Windows
            // Forms callers must marshal back to the UI thread before touching controls.
            string resultJson = string.Empty;
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/json;charset=utf-8";
            request.KeepAlive = false;
            if (timeout > 0)
            {
                request.Timeout = timeout;   //加入超时设置
            }
            request.ContentLength = Encoding.UTF8.GetByteCount(postStr);
            try
            {
                // The Timeout set above governs synchronous calls only, so the wait for the
                // response is bounded below by aborting the request.
                request.BeginGetRequestStream(ar1 =>
                {
                    try
                    {
                        using (Stream myRequestStream = request.EndGetRequestStream(ar1))
                        {
                            byte[] requestBytes = Encoding.UTF8.GetBytes(postStr);
                            myRequestStream.Write(requestBytes, 0, requestBytes.Length);
                            myRequestStream.Close();
                        }
                        IAsyncResult responseResult = request.BeginGetResponse(ar2 =>
                        {
                            try
                            {
                                using (HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(ar2))
                                {
                                    using (Stream receiveStream = response.GetResponseStream())
                                    {
                                        using (StreamReader responseReader = new StreamReader(receiveStream, Encoding.GetEncoding("UTF-8")))
                                        {
                                            resultJson = responseReader.ReadToEnd();
                                            responseReader.Close();
                                        }
                                        receiveStream.Close();
                                    }
                                    response.Close();
                                }
                                // If func throws here, the catch below calls it again with that
                                // exception.
                                func?.Invoke(resultJson, null);
                            }
                            catch (Exception ex)
                            {
                                func?.Invoke(ex.Message, ex);
                            }
                        },
                        request);
                        if (timeout > 0)
                        {
                            // Aborting makes EndGetResponse throw, so func gets that failure.
                            ThreadPool.RegisterWaitForSingleObject(responseResult.AsyncWaitHandle, (state, timedOut) => { if (timedOut) request.Abort(); }, null, timeout, true);
                        }
                    }
                    catch (Exception ex)
                    {
                        func?.Invoke(ex.Message, ex);
                    }
                }, request);
            }
            catch (Exception ex)
            {
                // This is reached only when BeginGetRequestStream itself throws, and then func
                // runs synchronously on the calling thread.
                func?.Invoke(ex.Message, ex);
            }
        }

        /// <summary>
        /// GET方式异步请求接口
        /// </summary>
        /// <param name="url">接口地址</param>
        /// <param name="getStr">参数</param>
        /// <returns></returns>
        public static void HttpGetAsy(string url, string getStr, Action<string, Exception> func, int timeout = 0)
        {
            string resultJson = string.Empty;
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url + (getStr == "" ? "" : "?") + getStr);
            request.Method = "GET";
            request.ContentType = "text/html;charset=utf-8";
            request.KeepAlive = false;
            if (timeout > 0)
            {
                request.Timeout = timeout;   //加入超时设置
            }
            // This call is outside any try, so an exception raised while starting the request
            // reaches the caller instead of func.
            IAsyncResult responseResult = request.BeginGetResponse(ar =>
            {
                try
                {
                    using (HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(ar))
                    {
                        using (Stream receiveStream = response.GetResponseStream())
                        {
                            using (StreamReader responseReader = new StreamReader(receiveStream, Encoding.GetEncoding("UTF-8")))
                            {
                                resultJson = responseReader.ReadToEnd();
                                responseReader.Close();
                            }
                            receiveStream.Close();
                        }
                        response.Close();
                        // func runs inside the try, so if func itself throws, the catch below
                        // calls func a second time with that exception.
                        func(resultJson, null);
                    }
                }
                catch (Exception ex)
                {
                    func(ex.Message, ex);
                }
            },
            request);
            if (timeout > 0)
            {
                // Timeout does not stop BeginGetResponse; aborting makes EndGetResponse throw, so
                // func gets that failure.
                ThreadPool.RegisterWaitForSingleObject(responseResult.AsyncWaitHandle, (state, timedOut) => { if (timedOut) request.Abort(); }, null, timeout, true);
            }
        }

        /// <summary>
        /// 解析返回码调用接口返回data值
        /// </summary>
        /// <param name="resultJson">json字符串</param>
        /// <returns></returns>
        public static T DeserializResultJson<T>(string resultJson, T anonymousTypeObject)
        {
            if (!string.IsNullOrEmpty(resultJson))
            {
                string result = string.Empty;
                T data = anonymousTypeObject;
                try
                {
                    // The anonymous object only tells Json.NET the shape and the type of data to
                    // build. The returned value is read from the JSON, not taken from
                    // anonymousTypeObject.
                    var AnonymousTypeObject = new { result = result, data = data };
                    var model = JsonConvert.DeserializeAnonymousType(resultJson, AnonymousTypeObject);
                    if (model != null)
                    {
                        // Only result "000000" with non-null data counts as success. Any other
                        // code, a missing result or null data falls through to the throw below,
                        // with the raw JSON as the message.
                        if (model.result == JsonResultAgent.SucceedCode && model.data != null)
                        {
                            return model.data;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Malformed JSON, or data that cannot convert to T, is wrapped with the raw
                    // reply as the message and the parse error as the inner exception.
                    throw new NetResultException(resultJson, ex);
                }


                throw new NetResultException(resultJson);
            }
            else
            {
                // Null and empty replies both end here.
                throw new NetResultException("ResultEmpty");
            }
        }
    }
}
