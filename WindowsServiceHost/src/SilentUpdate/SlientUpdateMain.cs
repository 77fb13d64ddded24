using MireRa.TaskService.Common;
using System;
using System.Diagnostics;
using System.Threading;
using Update;

namespace WindowsServiceHost.SilentUpdate
{
    /// <summary>
    /// Timer of the silent self-update: once a minute it compares the time of day with the main
    /// program's SlientUpdateTime ("HH:mm", which the program keeps in MireRaApp.exe.config from its
    /// server). At that minute, while MireRaApp.exe isn't running, the updater (MireRa.Update's UpdateService)
    /// checks the update server that MireRaApp.exe.config names and downloads the package, and
    /// Updater.exe beside the program installs it.
    /// </summary>
    public class SlientUpdateMain : IUpdateApp
    {
        /// <summary>
        /// Static so that the timer lives on after OnStart drops this instance.
        /// </summary>
        private static Timer timer;

        public void StartTimer()
        {
            UpdateService.RegisterApp(this);
            UpdateService.CheckStateChangedEvent += UpdateService_CheckStateChangedEvent;
            timer = new Timer(OnTimer, null, 0, 60 * 1000);
        }

        private void OnTimer(object state)
        {
            try
            {
                var settings = ConfigHelper.MireRaConfiguration.AppSettings.Settings;
                var time = Get(settings, "SlientUpdateTime");
                if (time == DateTime.Now.ToString("HH:mm"))
                {
                    ServiceLog.Info("静默更新时间到：" + time);
                    if (IsAppRunning())
                    {
                        ServiceLog.Info("互动课堂正在运行，不静默更新");
                        return;
                    }
                    // Checked anew each time, for the program's version (not the service's).
                    UpdateService.CleanVersion();
                    UpdateService.CurrentVersion = Get(settings, "Version");
                    UpdateService.CheckAndDownload();
                }
            }
            catch (Exception ex)
            {
                ServiceLog.Error(ex, "静默更新检查出错");
            }
        }

        private void UpdateService_CheckStateChangedEvent(UpdateService.CheckStateType state)
        {
            ServiceLog.Info("静默更新：" + state);
            // The package is downloaded and unpacked; the installer runs unless the program was started meanwhile.
            if (state != UpdateService.CheckStateType.Downloaded || IsAppRunning()) return;
            try
            {
                UpdateService.StartUpdater();
                ServiceLog.Info("静默更新：已启动 Updater.exe");
            }
            catch (Exception ex)
            {
                ServiceLog.Error(ex, "启动更新程序出错");
            }
        }

        private static bool IsAppRunning()
        {
            return Process.GetProcessesByName("MireRaApp").Length > 0;
        }

        private static string Get(System.Configuration.KeyValueConfigurationCollection settings, string key)
        {
            var setting = settings[key];
            return setting == null ? null : setting.Value;
        }

        /// <summary>
        /// The service has no user: it asks as the program does before anyone has logged in.
        /// </summary>
        public string UserId
        {
            get { return "undefined"; }
        }

        public string PlatformCode
        {
            get { return "undefined"; }
        }

        /// <summary>
        /// The update server's addresses, built from MireRaApp.exe.config as App builds them from its config.
        /// </summary>
        public UpdateCfg UpdateCfg
        {
            get
            {
                var settings = ConfigHelper.MireRaConfiguration.AppSettings.Settings;
                string domain = Get(settings, "HDDomain");
                return new UpdateCfg
                {
                    SoftType = Get(settings, "SoftType"),
                    NewVersionUrl = domain + Get(settings, "GetCheckNewUrl"),
                    GetSoftUpdateInfoUrl = domain + Get(settings, "GetNewVersionFilesUrl"),
                    UpgradeFlag = Get(settings, "UpgradeFlag"),
                    UpgradeZipFileUrl = domain + Get(settings, "GetUpgradeZipFileUrl")
                };
            }
        }
    }
}
