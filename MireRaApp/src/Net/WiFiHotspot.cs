using System;
using System.Diagnostics;

namespace MireRa.Net
{
    /// <summary>
    /// 本机 WiFi 热点（Windows 承载网络）
    /// </summary>
    public static class WiFiHotspot
    {
        public static bool IsOpenWifiHotspot { get; set; }

        /// <summary>
        /// 关闭热点：netsh wlan stop hostednetwork
        /// </summary>
        public static void CloseWiFiHotspot()
        {
            try
            {
                using (var process = Process.Start(new ProcessStartInfo("netsh", "wlan stop hostednetwork")
                {
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    WindowStyle = ProcessWindowStyle.Hidden
                }))
                {
                    process.WaitForExit(5000);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error("关闭WIFI热点失败", ex);
            }
        }
    }

    // The clients below are released by ClassManager.Dispose; nothing else of them is in the project, so their
    // Dispose has no session to end.
    public static class ExamClient
    {
        public static void Dispose()
        {
        }
    }

    public static class ClassAnswerUniqueVoteClient
    {
        public static void Dispose()
        {
        }
    }

    public static class StudentScreenMonitor
    {
        public static void Dispose()
        {
        }
    }

    public static class NewStudentShower
    {
        public static void Dispose()
        {
        }
    }
}
