/*
 * Sends synchronous HTTP POST requests and returns the response body as text; HttpPostEx also
 * parses that text into a JObject. HttpPost sends the body as raw UTF-8 or, when isGzip is set,
 * gzip-compressed with a key= prefix. It decompresses any response whose Content-Encoding mentions
 * gzip. HttpHelper.HttpPost in MireRa.CommonUtils passes its arguments straight through to
 * HttpPost. HttpPostEx logs its failures to the IPC channel before rethrowing them.
 */
using MireRa.Logger;

using Newtonsoft.Json.Linq;

using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;

namespace MireRa.Ipc
{
    public class HttpHelperForIpc
    {
        /// <summary>
        /// Milliseconds. HttpPostEx uses it when no timeout is given, while HttpPost defaults to 0
        /// and so keeps the request's own timeouts.
        /// </summary>
        public const int DEFAULT_TIMEOUT = 10000;

        /// <summary>
        /// Returns the parsed JSON object. An empty body becomes an ApplicationException, and that
        /// error, like any request or parse failure, is logged with the URL and then rethrown to
        /// the caller.
        /// </summary>
        public static JObject HttpPostEx(string Url, string postDataStr, int timeout = DEFAULT_TIMEOUT, string contentType = "application/json;charset=utf-8")
        {
            string response = string.Empty;
            try
            {
                response = HttpHelperForIpc.HttpPost(Url, postDataStr, timeout, contentType);
                if (!string.IsNullOrEmpty(response))
                {
                    return JObject.Parse(response);
                }
                else
                {
                    Log<IPC>.Error("接口返回失败! " + Url + response);
                }
                throw new ApplicationException("接口返回失败! " + Url + response);
            }
            catch (Exception ex)
            {
                Log<IPC>.Error("接口返回失败! " + Url + response);
                throw ex;
            }
        }

        public static string HttpPost(string url, string postStr, int timeout = 0, string contentType = "application/json;charset=utf-8", bool isGzip = false)
        {
            string result = string.Empty;

            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.Method = "POST";
            httpWebRequest.ContentType = contentType;
            // With isGzip both headers are added, telling the server that the body is compressed
            // and that a compressed reply is accepted.
            if (isGzip)
            {
                httpWebRequest.Headers.Add("Accept-Encoding", "gzip");
                httpWebRequest.Headers.Add("Content-Encoding", "gzip");
            }
            httpWebRequest.KeepAlive = false;
            // ContentLength is set only for the plain body, because the compressed size is not
            // known before writing. It counts exactly the UTF-8 bytes the else branch below sends,
            // so the two must change together.
            if (!isGzip)
            {
                httpWebRequest.ContentLength = Encoding.UTF8.GetByteCount(postStr);
            }
            // A timeout of 0 or less leaves every default in place.
            if (timeout > 0)
            {
                httpWebRequest.Timeout = timeout;
                httpWebRequest.ReadWriteTimeout = timeout;
                // ServicePoint is shared by requests to the same host, so these two settings also
                // carry over to later requests there.
                httpWebRequest.ServicePoint.ConnectionLeaseTimeout = timeout;
                httpWebRequest.ServicePoint.MaxIdleTime = timeout;
            }

            if (isGzip)
            {
                using (Stream requestStream = httpWebRequest.GetRequestStream())
                {
                    using (GZipStream gZipStream = new GZipStream(requestStream, CompressionMode.Compress, false))
                    {
                        using (StreamWriter streamWriter = new StreamWriter(gZipStream, Encoding.UTF8))
                        {
                            // The server receives key= followed by the text, compressed, not the
                            // text alone. For example, {"a":1} goes out as key={"a":1}.
                            streamWriter.Write("key=" + postStr);
                            streamWriter.Flush();
                            streamWriter.Close();
                        }
                        gZipStream.Close();
                    }
                }
            }
            else
            {
                using (Stream requestStream = httpWebRequest.GetRequestStream())
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(postStr);
                    requestStream.Write(bytes, 0, bytes.Length);
                    requestStream.Close();
                }
            }

            // Non-success status codes, timeouts and connection errors surface as WebException
            // from GetResponse; nothing here catches them.
            using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
            {
                // Decompresses whenever the server reports gzip, even for a request sent without
                // isGzip. Either way the text is decoded as UTF-8.
                if (httpWebResponse.ContentEncoding.Contains("gzip"))
                {
                    using (GZipStream gZipStream = new GZipStream(httpWebResponse.GetResponseStream(), CompressionMode.Decompress))
                    {
                        using (StreamReader streamReader = new StreamReader(gZipStream, Encoding.GetEncoding("UTF-8")))
                        {
                            result = streamReader.ReadToEnd();
                            streamReader.Close();
                        }
                        gZipStream.Close();
                    }
                }
                else
                {
                    using (Stream responseStream = httpWebResponse.GetResponseStream())
                    {
                        using (StreamReader streamReader = new StreamReader(responseStream, Encoding.GetEncoding("UTF-8")))
                        {
                            result = streamReader.ReadToEnd();
                            streamReader.Close();
                        }
                        responseStream.Close();
                    }
                }
                httpWebResponse.Close();
            }
            return result;
        }
    }
}
