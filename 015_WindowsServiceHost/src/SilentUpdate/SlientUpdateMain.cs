using MireRa.TaskService.Common;
using System;
using System.Threading;

namespace WindowsServiceHost.SilentUpdate
{
    /// <summary>
    /// Timer of the silent self-update: once a minute it compares the time of day with the main
    /// program's SlientUpdateTime ("HH:mm", which the program keeps in MireRaApp.exe.config from its
    /// server) and at that minute the update is due. The update itself is the updater's (028's
    /// UpdateService, written elsewhere); here the due time is logged.
    /// </summary>
    public class SlientUpdateMain
    {
        /// <summary>
        /// Static so that the timer lives on after OnStart drops this instance.
        /// </summary>
        private static Timer timer;

        public void StartTimer()
        {
            timer = new Timer(OnTimer, null, 0, 60 * 1000);
        }

        private void OnTimer(object state)
        {
            try
            {
                var setting = ConfigHelper.MireRaConfiguration.AppSettings.Settings["SlientUpdateTime"];
                if (setting != null && setting.Value == DateTime.Now.ToString("HH:mm"))
                {
                    Log1.Info("静默更新时间到：" + setting.Value);
                }
            }
            catch (Exception ex)
            {
                Log1.Error(ex, "静默更新检查出错");
            }
        }
    }
}
