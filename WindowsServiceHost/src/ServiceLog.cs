using System;

namespace WindowsServiceHost
{
    /// <summary>
    /// The service's log: the program's logger MireRa.Logger.Log (Logs\ beside the service).
    /// </summary>
    static class ServiceLog
    {
        public static void Info(string message) => MireRa.Logger.Log.Info(message);

        public static void Error(Exception ex, string message = null) => MireRa.Logger.Log.Error(message, ex);
    }
}
