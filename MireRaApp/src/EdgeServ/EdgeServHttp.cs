/*
 * Posts a request string to a local edge service with a fixed 3-second timeout and, if that call
 * throws, sends the same payload to the cloud address with the caller's timeout; when no local
 * service is flagged, only the cloud address is used. HttpPostEdgeServ turns the reply into the
 * caller's template type through HttpHelper.DeserializResultJson, while HttpPostAgent parses it as
 * a JObject and wraps it with the URL and payload. Failures are logged with the last URL tried,
 * the payload and any reply text before being thrown.
 */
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
            // resultJson and url live outside the try blocks so the error logs can report the last
            // address attempted and whatever reply text was received.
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
                    Logger.Log.Error("接口网络请求失败:" + url + postDataStr + "\r\n" + resultJson);
                    // A failed cloud call is rethrown wrapped in NetException, so callers of this
                    // method catch that type for transport failures.
                    throw new NetException(e);
                }
            }
            else
            {
                try
                {
                    url = EdgeServUrl;
                    //本地服务访问快 用3秒timeout , 如果timeout 则用Teacher服务器
                    resultJson = HttpHelper.HttpPost(url, postDataStr, 3000, contentType);
                }
                catch
                {
                    // Any exception from the local call, not only a timeout, moves on to the cloud
                    // address; url is overwritten so later logs name the cloud endpoint.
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

            // Deserialization errors are logged and rethrown unchanged, unlike transport errors
            // above, which become NetException.
            try
            {
                return HttpHelper.DeserializResultJson(resultJson, anonymousTypeObject);
            }
            catch (Exception)
            {
                Logger.Log.Error("接口返回失败:" + url + postDataStr + "\r\n" + resultJson);
                throw;
            }
        }


        /// <summary>
        /// Returns the parsed reply wrapped with url and postDataStr; an empty or null reply ends
        /// in NetResultException instead of a null result, and transport errors are rethrown as
        /// they are, not wrapped.
        /// </summary>
        public static JsonResultAgent HttpPostAgent(bool isExistEdgeServ, string EdgeServUrl, string TeacherAssistantUrl, string postDataStr, int timeout = 10000, string httpContentType = "application/json;charset=utf-8")
        {
            string resultJson = string.Empty;
            string url = string.Empty;

            if (isExistEdgeServ == true)
            {
                try
                {
                    url = EdgeServUrl;
                    //本地服务访问快 用3秒timeout , 如果timeout 则用Teacher服务器
                    resultJson = HttpHelper.HttpPost(url, postDataStr, 3000, httpContentType);
                }
                catch
                {
                    try
                    {
                        url = TeacherAssistantUrl;
                        resultJson = HttpHelper.HttpPost(url, postDataStr, timeout, httpContentType);
                    }
                    catch
                    {
                        Logger.Log.Error("接口调用失败:" + url + postDataStr + "\r\n" + resultJson);
                        throw;
                    }
                }

                if (!string.IsNullOrEmpty(resultJson))
                {
                    // In this branch a reply that is not a JSON object makes JObject.Parse throw,
                    // and that exception leaves the method without a log entry.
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
                    resultJson = HttpHelper.HttpPost(url, postDataStr, timeout, httpContentType);

                    if (!string.IsNullOrEmpty(resultJson))
                    {
                        var jResult = JObject.Parse(resultJson);
                        if (jResult != null)
                            return new JsonResultAgent(jResult, url, postDataStr);
                    }
                    throw new NetResultException("接口返回失败!" + "\r\n" + resultJson);
                }
                catch
                {
                    // This catch also receives the NetResultException thrown above and any parse
                    // error, so every failure in the cloud-only branch is logged before being
                    // rethrown.
                    Logger.Log.Error("接口调用失败:" + url + postDataStr + "\r\n" + resultJson);

                    throw;
                }
            }
        }

    }
}
