/*
 * Adds HttpClient extension methods that send requests and turn responses into typed results, plus
 * helpers that build JSON or form bodies from objects. The typed GET, POST and DELETE methods send
 * the request and read the body text through the private ReadAsStringAsync. That helper checks the
 * status and disposes the response. The text then goes to a caller's callback or to Json.NET.
 * String-URI overloads funnel into Uri-based ones through ToUri. RequestAsync and the core
 * PostAsync also time each call and, on failure, pass a MireRa.ReportInterface record to
 * ReportInterface before rethrowing.
 */
namespace System.Net.Http
{
    using MireRa.CommonUtils.Logger;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using MireRa.Threading.Tasks;
    using static MireRa.ErrorReport;

    public static class HttpClientExtensions
    {
        /// <summary>
        /// Builds the request by hand because HttpClient's own DeleteAsync takes no body. It uses
        /// the default completion option and no cancellation. A non-success status makes
        /// ReadAsStringAsync throw HttpRequestException before deserialization, and the response is
        /// disposed in both cases.
        /// </summary>
        public static async Task<TResult> DeleteAsync<TResult>(this HttpClient httpClient, string requestUri, HttpContent content, Func<string, TResult> deserializeCallback = null)
        {
            return await Task.Factory.StartNew(deserializeCallback ?? JsonConvert.DeserializeObject<TResult>, await (await httpClient.SendAsync(new HttpRequestMessage(HttpMethod.Delete, requestUri) { Content = content })).ReadAsStringAsync());
        }

        /// <summary>
        /// Each GetAsync&lt;TResult&gt; overload fills in ResponseContentRead and
        /// CancellationToken.None where they are not given. All of them end in the Uri overload
        /// that takes both a completion option and a token.
        /// </summary>
        public static Task<TResult> GetAsync<TResult>(this HttpClient httpClient, string requestUri, Func<string, TResult> deserializeCallback = null)
        {
            return httpClient.GetAsync<TResult>(requestUri, HttpCompletionOption.ResponseContentRead, CancellationToken.None, deserializeCallback);
        }

        public static Task<TResult> GetAsync<TResult>(this HttpClient httpClient, Uri requestUri, Func<string, TResult> deserializeCallback = null)
        {
            return httpClient.GetAsync<TResult>(requestUri, HttpCompletionOption.ResponseContentRead, CancellationToken.None, deserializeCallback);
        }

        public static Task<TResult> GetAsync<TResult>(this HttpClient httpClient, string requestUri, HttpCompletionOption completionOption, Func<string, TResult> deserializeCallback = null)
        {
            return httpClient.GetAsync<TResult>(requestUri, completionOption, CancellationToken.None, deserializeCallback);
        }

        public static Task<TResult> GetAsync<TResult>(this HttpClient httpClient, Uri requestUri, HttpCompletionOption completionOption, Func<string, TResult> deserializeCallback = null)
        {
            return httpClient.GetAsync<TResult>(requestUri, completionOption, CancellationToken.None, deserializeCallback);
        }

        public static Task<TResult> GetAsync<TResult>(this HttpClient httpClient, string requestUri, CancellationToken cancellationToken, Func<string, TResult> deserializeCallback = null)
        {
            return httpClient.GetAsync<TResult>(requestUri, HttpCompletionOption.ResponseContentRead, cancellationToken, deserializeCallback);
        }

        public static Task<TResult> GetAsync<TResult>(this HttpClient httpClient, Uri requestUri, CancellationToken cancellationToken, Func<string, TResult> deserializeCallback = null)
        {
            return httpClient.GetAsync<TResult>(requestUri, HttpCompletionOption.ResponseContentRead, cancellationToken, deserializeCallback);
        }

        /// <summary>
        /// Core GET. It reads the body text through the private ReadAsStringAsync, which throws on
        /// a non-2xx status and disposes the response. The text then goes to deserializeCallback,
        /// or to JsonConvert.DeserializeObject&lt;TResult&gt; when that is null, through
        /// Task.Factory.StartNew.
        /// </summary>
        public static async Task<TResult> GetAsync<TResult>(this HttpClient httpClient, Uri requestUri, HttpCompletionOption completionOption, CancellationToken cancellationToken, Func<string, TResult> deserializeCallback = null)
        {
            return await Task.Factory.StartNew(deserializeCallback ?? JsonConvert.DeserializeObject<TResult>, await (await httpClient.GetAsync(requestUri, completionOption, cancellationToken)).ReadAsStringAsync());
        }

        public static Task<TResult> GetAsync<TResult>(this HttpClient httpClient, string requestUri, HttpCompletionOption completionOption, CancellationToken cancellationToken, Func<string, TResult> deserializeCallback = null)
        {
            // ToUri turns a null or empty string into a null Uri, so the request falls back on the
            // client's BaseAddress.
            return httpClient.GetAsync<TResult>(requestUri.ToUri(), completionOption, cancellationToken, deserializeCallback);
        }

        /// <summary>
        /// Each string-URI PostAsync&lt;TResult&gt; overload ends in the Uri overload below, with
        /// CancellationToken.None unless a token is passed.
        /// </summary>
        public static Task<TResult> PostAsync<TResult>(this HttpClient httpClient, string requestUri, HttpContent content, Func<string, TResult> deserializeCallback = null)
        {
            return httpClient.PostAsync<TResult>(requestUri, content, CancellationToken.None, deserializeCallback);
        }

        public static Task<TResult> PostAsync<TResult>(this HttpClient httpClient, Uri requestUri, HttpContent content, Func<string, TResult> deserializeCallback = null)
        {
            return httpClient.PostAsync<TResult>(requestUri, content, CancellationToken.None, deserializeCallback);
        }

        public static Task<TResult> PostAsync<TResult>(this HttpClient httpClient, string requestUri, HttpContent content, CancellationToken cancellationToken, Func<string, TResult> deserializeCallback = null)
        {
            return httpClient.PostAsync<TResult>(requestUri.ToUri(), content, cancellationToken, deserializeCallback);
        }
        /// <summary>
        /// Unlike the GET and DELETE paths, this one reports a failed call before rethrowing.
        /// </summary>
        public static async Task<TResult> PostAsync<TResult>(this HttpClient httpClient, Uri requestUri, HttpContent content, CancellationToken cancellationToken, Func<string, TResult> deserializeCallback = null)
        {
            DateTime now = DateTime.Now;
            // Start time in 100-nanosecond ticks, used later for ResponseCost.
            var nowTick = now.Ticks;
            HttpResponseMessage resp = null;
            // The request text is read before sending so that it can go into the report. Only
            // string and form bodies are captured; others give an empty string.
            string src = await content.ReadContentStringAsync();
            string route = requestUri?.OriginalString;
            try
            {
                var response = await httpClient.PostAsync(requestUri, content, cancellationToken);
                // EnsureSuccessStatusCode throws before resp is assigned. A non-2xx reply is
                // therefore reported with an empty ResponseCode.
                resp = response.EnsureSuccessStatusCode();

                // ReadAsStringAsync checks the status again and disposes resp; the finally block
                // then disposes it once more.
                return await Task.Factory.StartNew(deserializeCallback ?? JsonConvert.DeserializeObject<TResult>, await (resp).ReadAsStringAsync());
            }
            catch (Exception ex)
            {
                try
                {
                    // ResponseCost divides the elapsed ticks by 10000 to get milliseconds:
                    // 25,000,000 ticks become 2500 ms.
                    ReportInterface(new MireRa.ReportInterface()
                    {
                        Method = HttpMethod.Post,
                        ExceptionDetail = ex?.ToString(),
                        Url = route,
                        ResponseCode = resp?.StatusCode.ToString() ?? string.Empty,
                        ResponseCost = (int)((DateTime.Now.Ticks - nowTick) / 10000),
                        ReqStr = src
                    });
                }
                catch { }
                // The catch around the report swallows any error from reporting itself. This bare
                // throw then rethrows the original exception with its stack.
                throw;
            }
            finally
            {
                resp?.Dispose();
            }

        }

        /// <summary>
        /// Uses reflection to set a non-public instance field named invalidHeaders to null on the
        /// client's DefaultRequestHeaders.
        /// </summary>
        public static void RemoveRequestHeadersLimit(this HttpClient httpClient)
        {
            // The field is looked up on the base type of the runtime header collection, not on the
            // collection's own type.
            var field = httpClient.DefaultRequestHeaders.GetType().BaseType
                           .GetField("invalidHeaders", BindingFlags.NonPublic | BindingFlags.SetField | BindingFlags.Instance);
            // If the runtime has no such field, GetField returns null and this line throws
            // NullReferenceException.
            field.SetValue(httpClient.DefaultRequestHeaders, null);
        }

        public static StringContent ToStringContent<T>(this T obj)
        {
            // JToken.ToString() writes indented JSON, so the body carries line breaks and spaces.
            string json = JToken.FromObject(obj).ToString();
            return new StringContent(json, Encoding.UTF8, "application/json");
        }
        public static StringContent ToStringContent(this JObject obj)
        {
            string json = obj.ToString();
            return new StringContent(json, Encoding.UTF8, "application/json");
        }
        /// <summary>
        /// Only a value that serializes to a JSON object is accepted. Each top-level property
        /// becomes one form field.
        /// </summary>
        public static FormUrlEncodedContent ToFormUrlEncodedContent<T>(this T obj)
        {
            JToken token = JToken.FromObject(obj);
            if (token.Type != JTokenType.Object)
            {
                throw new InvalidOperationException("无法从基础类型创建 " + typeof(FormUrlEncodedContent).FullName + " 对象。");
            }
            // Cast works because the token is a JObject, which enumerates as key/value pairs. Each
            // value uses JToken.ToString(): {Name="a", Age=3} gives Name=a&Age=3, and a nested
            // object is sent as its JSON text.
            IEnumerable<KeyValuePair<string, string>> nameValueCollection = token.Cast<KeyValuePair<string, JToken>>().Select(property => new KeyValuePair<string, string>(property.Key, property.Value.ToString()));
            return new FormUrlEncodedContent(nameValueCollection);
        }
        /// <summary>
        /// A null content is matched by neither type check, so it yields an empty string as well.
        /// This lets RequestAsync handle a GET with no body.
        /// </summary>
        public static async Task<string> ReadContentStringAsync(this HttpContent httpContent)
        {
            if (httpContent is StringContent || httpContent is FormUrlEncodedContent)
            {
                return await httpContent.ReadAsStringAsync();
            }
            else
                return string.Empty;
        }



        /// <summary>
        /// General sender used by the string-URL PostAsync&lt;T&gt; and GetAsync&lt;T&gt;. Only
        /// string and byte[] results are read from the body; for any other T the body is not read
        /// and default(T) is returned.
        /// </summary>
        public static async Task<T> RequestAsync<T>(this HttpClient httpClient,
            HttpRequestMessage requestMessage,
            CancellationToken token = default)
        {

            DateTime now = DateTime.Now;
            var nowTick = now.Ticks;
            string route = requestMessage?.RequestUri?.OriginalString;
            HttpMethod method = requestMessage?.Method;
            HttpResponseMessage response = null;
            T res = default;
            // This runs before the try, so a failure here is neither reported nor logged.
            string src = await requestMessage.Content.ReadContentStringAsync();
            try
            {
                // ResponseHeadersRead returns once headers arrive; the body is read below, before
                // the finally disposes the response.
                response = await httpClient.SendAsync(requestMessage, HttpCompletionOption.ResponseHeadersRead, token);
                // If this throws, response still holds the reply, so the catch can report its
                // status code.
                response = response.EnsureSuccessStatusCode();
                if (typeof(T) == typeof(string))
                {
                    res = (T)((object)await response?.Content.ReadAsStringAsync());
                }
                else if (typeof(T) == typeof(byte[]))
                {
                    res = (T)((object)await response?.Content.ReadAsByteArrayAsync());
                }
                // For string results with a JSON content type, the body is checked for an error
                // code from the service. A non-object or malformed body is ignored by the empty
                // catch.
                if (typeof(T) == typeof(string) && response.Content.Headers.TryGetValues("Content-Type", out var contentTypes) && contentTypes.Any(contentType => contentType.StartsWith("application/json")))
                {
                    try
                    {
                        JObject resJson = JObject.Parse(res as string);
                        // Either a result or a code field not equal to "000000" counts as failure:
                        // {"code":"100200"} is reported, {"code":"000000"} is not. The method
                        // still returns the body without throwing.
                        if ((resJson.TryGetValue("result", out JToken resultCode) && resultCode.ToString() != "000000") || (resJson.TryGetValue("code", out JToken code) && code.ToString() != "000000"))
                        {

                            ReportInterface(new MireRa.ReportInterface()
                            {
                                Method = method,
                                ExceptionDetail = res as string,
                                Url = route,
                                ResponseCode = response?.StatusCode.ToString() ?? string.Empty,
                                ResponseCost = (int)((DateTime.Now.Ticks - nowTick) / 10000),
                                ReqStr = src
                            });
                            Log.Error($"{requestMessage.Method.Method.ToUpper()} {requestMessage.RequestUri}  {src}\r\n Response:{resJson?.ToString()}\r\n");
                        }
                    }
                    catch { }
                }
            }
            catch (TaskCanceledException tce)
            {
                Log.Info($"[请求已取消] {requestMessage.RequestUri}");
                // A token that was not cancelled means the cancellation came from elsewhere, such
                // as the client's timeout. Only then is the call reported; a cancellation the
                // caller asked for is just logged as info.
                if (!token.IsCancellationRequested)
                {
                    try
                    {
                        if (!token.IsCancellationRequested)
                            ReportInterface(new MireRa.ReportInterface()
                            {
                                Method = method,
                                ExceptionDetail = tce.ToString(),
                                Url = route,
                                ResponseCode = response?.StatusCode.ToString() ?? string.Empty,
                                ResponseCost = (int)((DateTime.Now.Ticks - nowTick) / 10000),
                                ReqStr = src

                            });
                    }
                    catch { }
                }
                throw;
            }
            catch (Exception ex)
            {
                // A byte[] result is decoded as UTF-8 so that it can appear in the log line.
                var resStr = res is string resStr1 ? resStr1 : res is byte[] resBytes ? Encoding.UTF8.GetString(resBytes) : null;
                try
                {

                    ReportInterface(new MireRa.ReportInterface()
                    {
                        Method = method,
                        ExceptionDetail = ex?.ToString(),
                        Url = route,
                        ResponseCode = response?.StatusCode.ToString() ?? string.Empty,
                        ResponseCost = (int)((DateTime.Now.Ticks - nowTick) / 10000),
                        ReqStr = src
                    });
                }
                catch { }
                Log.Error($"{requestMessage.Method.Method.ToUpper()} {requestMessage.RequestUri}  {src}\r\n Response:{resStr}\r\n{ex}");
                throw;

            }
            finally
            {
                response?.Dispose();
            }
            // Reached only when no exception escaped, so res holds the string or bytes read above,
            // or default(T).
            return res;
        }


        /// <summary>
        /// Sends content as a UTF-8 application/json body through RequestAsync, so the typed result
        /// follows the string/byte[] rules there.
        /// </summary>
        public static async Task<T> PostAsync<T>(this HttpClient httpClient,
            string url,
            string content,
            CancellationToken token = default)
                 => await httpClient.RequestAsync<T>(new HttpRequestMessage(HttpMethod.Post, url) { Content = new StringContent(content, Encoding.UTF8, "application/json") }, token);
        public static async Task<T> GetAsync<T>(this HttpClient httpClient,
            string url,
            CancellationToken token = default)
             => await httpClient.RequestAsync<T>(new HttpRequestMessage(HttpMethod.Get, url), token);

        /// <summary>
        /// RelativeOrAbsolute keeps a relative path such as "api/x" relative so the client can
        /// resolve it against BaseAddress. An invalid string throws UriFormatException.
        /// </summary>
        private static Uri ToUri(this string requestUri)
            => string.IsNullOrEmpty(requestUri) ? null : new Uri(requestUri, UriKind.RelativeOrAbsolute);
        /// <summary>
        /// A non-object value, such as 5 or a plain string, becomes a StringContent of its text. An
        /// object becomes form fields as in ToFormUrlEncodedContent.
        /// </summary>
        private static HttpContent ToHttpContent<T>(this T obj)
        {
            JToken token = JToken.FromObject(obj);
            if (token.Type != JTokenType.Object)
            {
                return new StringContent(token.ToString());
            }
            return new FormUrlEncodedContent(token.Cast<KeyValuePair<string, JToken>>().Select(property => new KeyValuePair<string, string>(property.Key, property.Value.ToString())));
        }

        /// <summary>
        /// Disposes both the response and its content. Callers must not use the response after this
        /// returns.
        /// </summary>
        private static async Task<string> ReadAsStringAsync(this HttpResponseMessage response)
        {
            using (response)
            {
                using (var content = response.EnsureSuccessStatusCode().Content)
                {
                    return await content.ReadAsStringAsync();
                }
            }
        }
    }
}
