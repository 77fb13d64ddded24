using System.Configuration;

namespace MireRa.CommonUtils
{
    /// <summary>
    /// Address of the course-resource server, from the appSettings key "IPEndPoint" (host:port).
    /// </summary>
    public static class IPConfig
    {
        public static string IPEndPoint
        {
            get { return ConfigurationManager.AppSettings["IPEndPoint"] ?? "127.0.0.1"; }
        }

        public static string ProtocolIPEndPoint
        {
            get { return "http://" + IPEndPoint; }
        }
    }
}
