using System.Net;

namespace MireRa.CommonUtils
{
    /// <summary>
    /// A request and the key its answer is handed back with.
    /// </summary>
    public class CommonHttpWebRequest
    {
        public HttpWebRequest request;

        public object resultkey;
    }
}
