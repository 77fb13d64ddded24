using MireRa.CommonUtils;
using MireRa.CommonUtils.Logger;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Text;


namespace MireRa.EdgeServ
{
    public  class EdgeServHttp
    {
        /// <summary>
        /// 向本地服务发送post请求.如果没有再向云端发送请求
        /// </summary>
        /// <param name="isExistEdgeServ">是否有本地服务</param>
        /// <param name="EdgeServUrl">本地服务的地址</param>
        /// <param name="TeacherAssistantUrl">云端服务的地址</param>
        /// <param name="postDataStr">post参数</param>
        /// <param name="anonymousTypeObject">指定的对象类型</param>
        /// <param name="timeout"></param>
        /// <param name="contentType">默认发送HTTP 报文头里packet的编码格式</param>
        /// <returns></returns>
        public static T HttpPostEdgeServ<T>(bool isExistEdgeServ, string EdgeServUrl, string TeacherAssistantUrl, string postDataStr, T anonymousTypeObject, int timeout = 10000, string contentType = "application/json;charset=utf-8")
        {
            string resultJson = string.Empty;
            string url = string.Empty;

            if (isExistEdgeServ == false)
            {
                try
                {
                    url = TeacherAssistantUrl;
                    resultJson = HttpHelper.HttpPost(url, postDataStr, timeout, contentType);
                }
                catch (Exception e)
                {
                    // resultJson is still empty here, because the failing call is the one that
                    // would have filled it.
                    Logger.Log.Error("接口网络请求失败:" + url + postDataStr + "\r\n" + resultJson);
                    throw new NetException(e);
                }
            }
            else
            {
                try
                {
                    // Any exception from the local server, not only a timeout, sends the request
                    // on to the cloud server. The local error is neither logged nor rethrown. The
                    // local attempt always uses 3000 ms, whatever timeout the caller passes.
                    url = EdgeServUrl;
                    //本地服务访问快 用3秒timeout , 如果timeout 则用Teacher服务器
                    resultJson = HttpHelper.HttpPost(url, postDataStr, 3000, contentType);
                }
                catch
                {
                    try
                    {
                        url = TeacherAssistantUrl;
                        resultJson = HttpHelper.HttpPost(url, postDataStr, timeout, contentType);
                    }
                    catch (Exception e)
                    {
                        Logger.Log.Error("接口网络请求失败:" + url + postDataStr + "\r\n" + resultJson);
                        throw new NetException(e);
                    }
                }
            }

            try
            {
                // Network failures surface as NetException. A reply that arrives with a bad or
                // missing result code surfaces as NetResultException, logged first.
                return HttpHelper.DeserializResultJson(resultJson, anonymousTypeObject);
            }
            catch (Exception)
            {
                Logger.Log.Error("接口返回失败:" + url + postDataStr + "\r\n" + resultJson);
                throw;
            }
        }


        /// <summary>
        /// This returns a JsonResultAgent for any JSON object reply and does not check the result
        /// code here, unlike HttpPostEdgeServ.
        /// </summary>
        public static JsonResultAgent HttpPostAgent(bool isExistEdgeServ, string EdgeServUrl, string TeacherAssistantUrl, string postDataStr, int timeout = 10000, string contentType = "application/json;charset=utf-8")
        {
            string resultJson = string.Empty;
            string url = string.Empty;

            if (isExistEdgeServ == true)
            {
                try
                {
                    url = EdgeServUrl;
                    //本地服务访问快 用3秒timeout , 如果timeout 则用Teacher服务器
                    resultJson = HttpHelper.HttpPost(url, postDataStr, 3000, contentType);
                }
                catch
                {
                    try
                    {
                        url = TeacherAssistantUrl;
                        resultJson = HttpHelper.HttpPost(url, postDataStr, timeout, contentType);
                    }
                    catch
                    {
                        // url here is the cloud address, because the local failure before it is
                        // not logged.
                        Logger.Log.Error("接口调用失败:" + url + postDataStr + "\r\n" + resultJson);
                        throw;
                    }
                }

                if (!string.IsNullOrEmpty(resultJson))
                {
                    // JObject.Parse is outside any try here, so malformed JSON or a top-level
                    // array escapes as a Json.NET exception, unlogged, rather than as
                    // NetResultException.
                    var jResult = JObject.Parse(resultJson);
                    if (jResult != null)
                        return new JsonResultAgent(jResult, url, postDataStr);
                }

                throw new NetResultException("接口返回失败!" + "\r\n" + resultJson);
            }
            else
            {
                try
                {
                    url = TeacherAssistantUrl;
                    resultJson = HttpHelper.HttpPost(url, postDataStr, timeout, contentType);

                    if (!string.IsNullOrEmpty(resultJson))
                    {
                        var jResult = JObject.Parse(resultJson);
                        if (jResult != null)
                            return new JsonResultAgent(jResult, url, postDataStr);
                    }
                    // The catch below also catches this exception, so it is logged before being
                    // rethrown.
                    throw new NetResultException("接口返回失败!" + "\r\n" + resultJson);
                }
                catch
                {
                    Logger.Log.Error("接口调用失败:" + url + postDataStr + "\r\n" + resultJson);

                    throw;
                }
            }
        }

    }
    public class HttpHelper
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
        public static string HttpPost(string url, string postStr, int timeout = 0, string contentType = "application/json;charset=utf-8")
        {
            string resultJson = string.Empty;
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = contentType;
            // Each call opens a new connection and closes it afterwards.
            request.KeepAlive = false;
            // ContentLength must equal the bytes written below, so both use UTF-8. For example,
            // "中a" counts 3 + 1 = 4 bytes, not 2 characters.
            request.ContentLength = Encoding.UTF8.GetByteCount(postStr);
            // With a timeout of 0 or less, the HttpWebRequest defaults stay in place, which is 100
            // seconds for Timeout.
            if (timeout > 0)
            {
                request.Timeout = timeout;
                request.ReadWriteTimeout = timeout;
                // ServicePoint is shared by all requests to the same host and port, so these two
                // values also affect later connections there.
                request.ServicePoint.ConnectionLeaseTimeout = timeout;
                request.ServicePoint.MaxIdleTime = timeout;
            }
            using (Stream myRequestStream = request.GetRequestStream())
            {
                byte[] requestBytes = Encoding.UTF8.GetBytes(postStr);
                myRequestStream.Write(requestBytes, 0, requestBytes.Length);
                myRequestStream.Close();
            }
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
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
            return resultJson;
        }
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
                // The Timeout set above governs synchronous calls; it does not stop these
                // Begin/End calls.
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
                        request.BeginGetResponse(ar2 =>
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
                                func(resultJson, null);
                            }
                            catch (Exception ex)
                            {
                                func(ex.Message, ex);
                            }
                        },
                        request);
                    }
                    catch (Exception ex)
                    {
                        func(ex.Message, ex);
                    }
                }, request);
            }
            catch (Exception ex)
            {
                // This is reached only when BeginGetRequestStream itself throws, and then func
                // runs synchronously on the calling thread.
                func(ex.Message, ex);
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
            request.BeginGetResponse(ar =>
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
                        if (model.result == "000000" && model.data != null)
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
