/*
 * A WebClient that gives every request it creates the Timeout, in milliseconds.
 */
using System;
using System.Net;

namespace MireRa.CommonUtils
{
    /// <summary>
    /// 带超时（毫秒）的 WebClient
    /// </summary>
    public class WebDownload : WebClient
    {
        public WebDownload(int timeout)
        {
            Timeout = timeout;
        }

        public int Timeout { get; set; }

        protected override WebRequest GetWebRequest(Uri address)
        {
            var request = base.GetWebRequest(address);
            if (request != null)
            {
                // Timeout is read per request, so a change affects only later downloads, not one
                // already running.
                request.Timeout = Timeout;
            }
            return request;
        }
    }
}
