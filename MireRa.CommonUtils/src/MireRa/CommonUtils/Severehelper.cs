/*
 * Posts form-encoded data to a URL chosen from an AdressEnum value, either blocking and returning
 * the UTF-8 response text or asynchronously reporting it through a callback. Both request methods
 * build the body with GetData, set the same headers, and create a new WebClient per call, so no
 * state is shared between calls. The class is marked obsolete as an error, so any code referencing
 * it fails to compile.
 */
using System;
using System.Text;

namespace MireRa.CommonUtils
{
    /// <summary>
    /// 请求
    /// </summary>
    [Obsolete("已经作废此类，请使用HttpHelper类", true)]
    public class Severehelper : IDisposable
    {
        public void Dispose()
        {
        }

        /// <summary>
        /// 将参数值组合
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private string GetData(object data)
        {
            var Result = string.Empty;
            // Each public property of data becomes Name=Value, joined by "&"; for an object with
            // A=1 and B=2 the result is "A=1&B=2".
            foreach (var itemp in data.GetType().GetProperties())
                Result += string.Format("{0}{1}={2}", string.IsNullOrWhiteSpace(Result) ? "" : "&", itemp.Name, itemp.GetValue(data, null));

            return Result;
        }

        /// <summary>
        /// 异步获取
        /// </summary>
        /// <param name="type">请求类型</param>
        /// <param name="data">请求数据</param>
        /// <param name="action">获取后事件</param>
        public void GetReposeAsync(AdressEnum type, object data, Action<string, Exception> action)
        {
            using (var httpClient = new System.Net.WebClient())
            {
                httpClient.UploadDataCompleted += (s, e) =>
                {
                    // On success the callback gets the UTF-8 decoded body and a null exception; on
                    // failure it gets the error message and the exception itself.
                    if (e.Error == null)
                        action.Invoke(Encoding.UTF8.GetString(e.Result), null);
                    else
                        action.Invoke(e.Error.Message, e.Error);
                };

                byte[] postBytes = Encoding.UTF8.GetBytes(GetData(data));

                httpClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                httpClient.Headers.Add("ContentLength", postBytes.Length.ToString());


                httpClient.UploadDataAsync(new Uri(Address.GetUrl(type)), "POST", postBytes);
            }
        }

        /// <summary>
        /// 同步调用
        /// </summary>
        /// <param name="type">请求类型</param>
        /// <param name="data">请求数据</param>
        public string GetRepose(AdressEnum type, object data)
        {
            string Result = "";
            using (var httpClient = new System.Net.WebClient())
            {
                byte[] postBytes = Encoding.UTF8.GetBytes(GetData(data));

                httpClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                httpClient.Headers.Add("ContentLength", postBytes.Length.ToString());

                // Setting Proxy to null sends the request directly, without any configured or
                // default proxy.
                httpClient.Proxy = null;
                var response = httpClient.UploadData(new Uri(Address.GetUrl(type)), "POST", postBytes);

                Result = Encoding.UTF8.GetString(response);
            }

            return Result;
        }

        ~Severehelper()
        {
        }
    }
}
