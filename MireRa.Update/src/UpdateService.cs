/*
 * Checks the server for a newer version, downloads its package in the background and hands
 * installation to Updater.exe. GetNewVersion makes two JSON POSTs: one asks whether a new version
 * exists, the other fetches its package info, which is kept in NewVersion and Config.
 * CheckAndDownload moves CheckState from Checking to PreDownload on a pool task, and the
 * DownloadManager events wired in the static constructor move it to Downloaded or Error. In forced
 * mode, _installWhenDownloaded makes a completed download call Install, and an extra Error handler
 * shuts the program down. RegisterApp must run before any check, because the checks read _app.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Update
{
    /// <summary>
    /// 程序更新：检查新版本（强制/可选），后台断点下载更新包（md5 校验后解压到 download\update），
    /// 下载完成后由 Updater.exe 安装
    /// </summary>
    public static class UpdateService
    {
        /// <summary>
        /// 检查状态；没有可下载的新版本（无新版本、请求失败、下载出错）都为 Error
        /// </summary>
        public enum CheckStateType
        {
            /// <summary>
            /// Set on the caller's thread at the start of CheckAndDownload, before the background
            /// task runs.
            /// </summary>
            Checking,
            /// <summary>
            /// Set once Config is known, just before the download manager is initialised.
            /// </summary>
            PreDownload,
            Downloaded,
            Error
        }

        /// <summary>
        /// Result code that both server responses must carry; any other value is treated as no new
        /// version.
        /// </summary>
        private const string SuccessCode = "000000";

        /// <summary>
        /// Supplies the user id, platform code and URLs that GetNewVersion and CheckAndDownload
        /// read.
        /// </summary>
        private static IUpdateApp _app;

        /// <summary>
        /// 强制更新时，下载完成即安装
        /// </summary>
        private static bool _installWhenDownloaded;

        private static CheckStateType _checkState;

        /// <summary>
        /// 更新包存放目录（解压到其下的 update 目录）
        /// </summary>
        private static readonly string DownloadFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "download");

        /// <summary>
        /// Raised on whichever thread sets CheckState, which is often a pool thread, so UI
        /// subscribers must marshal their own work.
        /// </summary>
        public static event Action<CheckStateType> CheckStateChangedEvent;

        /// <summary>
        /// 更新包下载器（始终存在，界面可先订阅进度）
        /// </summary>
        public static BreakDownloadManager DownloadManager { get; private set; }

        /// <summary>
        /// 服务器返回的新版本
        /// </summary>
        public static NewVersionJson NewVersion { get; private set; }

        /// <summary>
        /// 新版本的更新信息（更新包 id、md5、文件列表，及版本号、更新内容）
        /// </summary>
        public static UpdateConfig Config { get; private set; }

        public static CheckStateType CheckState
        {
            get { return _checkState; }
            private set
            {
                _checkState = value;
                // Every assignment raises the event, even when the state is unchanged, and
                // handlers finish before the setter returns.
                if (CheckStateChangedEvent != null)
                {
                    CheckStateChangedEvent(value);
                }
            }
        }

        private static string _currentVersion;

        /// <summary>
        /// 当前版本号（app.config 的 Version；服务静默更新时设为主程序配置的 Version）
        /// </summary>
        public static string CurrentVersion
        {
            // An explicitly set version wins, then the Version app setting; with neither, requests
            // send an empty versionCode.
            get { return _currentVersion ?? ConfigurationManager.AppSettings["Version"] ?? string.Empty; }
            set { _currentVersion = value; }
        }

        /// <summary>
        /// 当前版本的显示文本，如 3.2.1
        /// </summary>
        public static string VersionText
        {
            // For a CurrentVersion of 3.2.1.1234 this yields 3.2.1.
            get { return GetVersionText(CurrentVersion); }
        }

        /// <summary>
        /// 当前完整版本号，如 3.2.1.1234
        /// </summary>
        public static string VersionMiniText
        {
            get { return CurrentVersion; }
        }

        static UpdateService()
        {
            DownloadManager = new BreakDownloadManager();
            // Downloaded is raised before Install runs, so subscribers see the state even when the
            // program then shuts down.
            DownloadManager.DownloadCompleted += () =>
            {
                Log.Info("更新包已下载");
                CheckState = CheckStateType.Downloaded;
                if (_installWhenDownloaded)
                {
                    Install();
                }
            };
            // In forced mode, this Error state reaches the ShutdownApp handler added by
            // CheckForceUpdate.
            DownloadManager.DownloadErroCompleted += () => CheckState = CheckStateType.Error;
        }

        /// <summary>
        /// 版本号的显示文本：取前三段，如 3.2.1.1234 显示为 3.2.1
        /// </summary>
        public static string GetVersionText(string versionCode)
        {
            // Keeps at most three segments: 3.2 stays 3.2, and null becomes an empty string
            // because it splits into one empty segment.
            return string.Join(".", (versionCode ?? string.Empty).Split('.').Take(3));
        }

        public static void RegisterApp(IUpdateApp app)
        {
            _app = app;
        }

        /// <summary>
        /// 检查强制更新：服务器要求强制更新时提示用户（不可跳过），关闭提示程序也不退出，下载完成后自动安装并退出程序，
        /// 下载或安装出错也退出程序（下次启动再次强制更新）；返回 true 表示程序不再继续启动
        /// </summary>
        public static bool CheckForceUpdate()
        {
            // Runs both HTTP requests synchronously on the caller's thread; a non-null result
            // means NewVersion and Config are both set.
            if (GetNewVersion() == null || NewVersion.forceUpdate != "1")
            {
                return false;
            }
            Log.Info("强制更新到版本：" + Config.versionCode);
            // Must be set before the download starts, so that the completion handler installs at
            // once.
            _installWhenDownloaded = true;
            // Subscribed before CheckAndDownload, so an Error raised by its task already closes
            // the program.
            CheckStateChangedEvent += state => { if (state == CheckStateType.Error) ShutdownApp(); };
            // A failure to show the notice is only logged; the download still starts.
            try
            {
                ShowForceUpdateMessage();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "显示强制更新提示出错");
            }
            // Config is already filled, so the task skips the check and goes straight to the
            // download.
            CheckAndDownload();
            return true;
        }

        private static void ShowForceUpdateMessage()
        {
            // 提示是程序唯一的窗口：关闭它不结束程序，由安装或出错时的 ShutdownApp 结束
            Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            LocalMessageBoxShow.ShowWithoutWaiting("更新提示", "发现新版本 " + GetVersionText(Config.versionCode) + "，需要更新后才能使用。正在下载更新，完成后将自动安装。\n" + Config.updateContent);
        }

        /// <summary>
        /// 后台检查新版本（已有则沿用）并下载更新包
        /// </summary>
        public static void CheckAndDownload()
        {
            // Raised synchronously, before the task is scheduled.
            CheckState = CheckStateType.Checking;
            Task.Factory.StartNew(() =>
            {
                // Reuses the info from an earlier check; CleanVersion clears it to force a fresh
                // request.
                if (Config == null)
                {
                    GetNewVersion();
                }
                // Still null after GetNewVersion means there is no new version or the request
                // failed.
                if (Config == null)
                {
                    CheckState = CheckStateType.Error;
                    return;
                }
                CheckState = CheckStateType.PreDownload;
                // The package id is appended as a query string to the configured zip URL, and the
                // md5 is passed along for the manager's check.
                DownloadManager.Init(_app.UpdateCfg.UpgradeZipFileUrl + "?packageId=" + Config.packageId, DownloadFolder, Config.packageMd5);
                DownloadManager.StartDownload();
            }).ContinueWith(t => { Log.Error(t.Exception, "下载更新包出错"); CheckState = CheckStateType.Error; }, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// 向服务器检查新版本并获取其更新信息，成功时存入 Config；没有新版本或出错返回 null
        /// </summary>
        public static UpdateConfig GetNewVersion()
        {
            try
            {
                // Any exception in this block, including network and JSON errors, is logged below
                // and turns into a null result.
                var cfg = _app.UpdateCfg;
                var check = Post<CheckNewJson>(cfg.NewVersionUrl, new JObject
                {
                    { "softType", cfg.SoftType },
                    { "versionCode", CurrentVersion },
                    { "userId", _app.UserId },
                    { "platformCode", _app.PlatformCode },
                    { "upgradeFlag", cfg.UpgradeFlag }
                });
                // All four conditions must pass; a missing response, a non-success code, isNew
                // other than "1" or empty data all count as no new version.
                if (check == null || check.result != SuccessCode || check.isNew != "1" || check.data == null)
                {
                    Log.Info("没有新版本");
                    return null;
                }
                // Set before the second request, so if that request fails NewVersion is updated
                // while Config keeps its previous value.
                NewVersion = check.data;

                var info = Post<UpdateConfigJson>(cfg.GetSoftUpdateInfoUrl, new JObject
                {
                    { "id", NewVersion.id },
                    { "softType", cfg.SoftType },
                    { "versionCode", CurrentVersion }
                });
                if (info == null || info.result != SuccessCode || info.data == null)
                {
                    Log.Info("获取新版本更新信息失败：" + (info == null ? "" : info.resultDesc));
                    return null;
                }
                // Copies the display fields from the version check into the package info, because
                // the force notice and the update window read them from Config.
                info.data.versionCode = NewVersion.versionCode;
                info.data.updateContent = NewVersion.updateContent;
                info.data.softName = NewVersion.softName;
                info.data.loginPlatformFlag = _app.PlatformCode;
                return Config = info.data;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "检查更新出错");
                return null;
            }
        }

        /// <summary>
        /// 清除已获取的新版本，停止下载，之后 CheckAndDownload 重新检查
        /// </summary>
        public static void CleanVersion()
        {
            // Leaves CheckState unchanged; only the cached version data and the download are
            // reset.
            DownloadManager.StopDownload();
            NewVersion = null;
            Config = null;
        }

        /// <summary>
        /// 启动 Updater.exe 安装已下载的更新，并退出程序
        /// </summary>
        public static void Install()
        {
            try
            {
                // ShutdownApp runs only once the updater process has started; if starting it
                // throws, the program keeps running unless the update is forced.
                StartUpdater();
                ShutdownApp();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "启动更新程序出错");
                if (_installWhenDownloaded) ShutdownApp();
            }
        }

        /// <summary>
        /// 启动程序目录下的 Updater.exe 安装已下载的更新（服务静默更新时只启动它）
        /// </summary>
        public static void StartUpdater()
        {
            // Starts the updater without waiting for it, with the program directory as its working
            // directory.
            Process.Start(new ProcessStartInfo
            {
                UseShellExecute = false,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Updater.exe")
            });
        }

        private static void ShutdownApp()
        {
            // Marshals to the UI thread because callers include download and pool threads; Invoke
            // blocks until Shutdown has been called.
            Application.Current.Dispatcher.Invoke(new Action(() => Application.Current.Shutdown()));
        }

        private static T Post<T>(string url, JObject data)
        {
            // UploadString sends the JSON as a POST body and returns the reply; errors propagate
            // to GetNewVersion's catch.
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json;charset=utf-8";
                return JsonConvert.DeserializeObject<T>(client.UploadString(url, data.ToString()));
            }
        }
    }
}
