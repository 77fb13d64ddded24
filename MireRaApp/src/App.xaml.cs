/*
 * Hosts the WPF application: the constructor installs the application-wide host and exception
 * logging, and OnStartup checks prerequisites and updates before showing the minimized window.
 * Slower service setup then runs on a background task in BeginInitializeServices. That setup
 * covers the pen, the config refresh from the server, network state, the pipes, the answer-card
 * server and an initial H5 window, and OnExit stops those services. The class also holds shared
 * state for the rest of the program. That state includes change-notifying flags, a static online
 * switch with before and after events, and the edition type persisted in the current user's
 * registry, which rises from Basic to Professional on the first lesson start. Static helpers find
 * the open board window, its view model and the current user.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using MireRa.Controls;
using MireRa.Core;
using MireRa.Core.Pipe;
using MireRa.Model;
using MireRa.ClassManager.Model;
using BelraTro.MireRa.Communication.Toolkit;
using MireRa.Common;
using MireRa.CommonUtils;
using MireRa.CommonUtils.Logger;
using MireRa.Interface;
using MireRa.Model.OnlineTest;
using MireRa.Device.AnswerCard;
using MireRa.Device.BluePen.DAL;
using MireRa.Modules.Authorization;
using MireRa.Modules.GuidePages;
using MireRa.Modules.Login;
using MireRa.Modules.Minimize;
using MireRa.Plugins;
using MireRa.Services;
using MireRa.Transports;
using MireRa.TaskService;
using MireRa.Framework;
using MireRa.Modules.Main;
using NamedPipeWrapper;
using Newtonsoft.Json.Linq;
using Update;
using UserManager = MireRa.Services.UserManager;
using ELBEBEX.Device.Pen;
using ELBEBEX.Device.Pen.DAL;

namespace MireRa
{
    public sealed partial class App : System.Windows.Application, IUpdateApp, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Casts the running Application to App, so it throws an InvalidCastException if another
        /// Application type is current; the Current property below returns null instead.
        /// </summary>
        public static App Default
        {
            get { return (App)System.Windows.Application.Current; }
        }

        public static bool IsStartFromWeb = false;

        private static bool autoRotation = false;
        public static bool _isOnline = true;

        public TaskScheduler Scheduler { get; private set; }

        /// <summary>
        /// Each notifying setter below returns early when the value is unchanged, so
        /// PropertyChanged fires only on a real change.
        /// </summary>
        private bool _isInitialized;
        public bool IsInitialized
        {
            get { return _isInitialized; }
            private set
            {
                if (_isInitialized == value) return;
                _isInitialized = value;
                OnPropertyChanged("IsInitialized");
            }
        }

        private bool _isSendingBoard;
        public bool IsSendingBoard
        {
            get { return _isSendingBoard; }
            set
            {
                if (_isSendingBoard == value) return;
                _isSendingBoard = value;
                OnPropertyChanged("IsSendingBoard");
            }
        }

        private bool _isSendingHomework;
        public bool IsSendingHomework
        {
            get { return _isSendingHomework; }
            set
            {
                if (_isSendingHomework == value) return;
                _isSendingHomework = value;
                OnPropertyChanged("IsSendingHomework");
            }
        }

        private int _resourceDownloadingCount;
        public int ResourceDownloadingCount
        {
            get { return _resourceDownloadingCount; }
            set
            {
                if (_resourceDownloadingCount == value) return;
                _resourceDownloadingCount = value;
                OnPropertyChanged("ResourceDownloadingCount");
            }
        }

        private DateTime? _lessonTime;
        public DateTime? LessonTime
        {
            get { return _lessonTime; }
            set
            {
                // Nullable.Equals treats two nulls as equal and compares values otherwise, so
                // going from null to a date notifies but null to null does not.
                if (System.Nullable.Equals(_lessonTime, value)) return;
                _lessonTime = value;
                OnPropertyChanged("LessonTime");
            }
        }

        private bool _hasRemind;
        public bool HasRemind
        {
            get { return _hasRemind; }
            set
            {
                if (_hasRemind == value) return;
                _hasRemind = value;
                OnPropertyChanged("HasRemind");
            }
        }

        private bool _isBarrageFirstStart;
        public bool IsBarrageFirstStart
        {
            get { return _isBarrageFirstStart; }
            set
            {
                if (_isBarrageFirstStart == value) return;
                _isBarrageFirstStart = value;
                OnPropertyChanged("IsBarrageFirstStart");
            }
        }

        private bool _IsFirstLoginRemindUpdate;
        public bool IsFirstLoginRemindUpdate
        {
            get { return _IsFirstLoginRemindUpdate; }
            set
            {
                if (_IsFirstLoginRemindUpdate == value) return;
                _IsFirstLoginRemindUpdate = value;
                OnPropertyChanged("IsFirstLoginRemindUpdate");
            }
        }

        private List<AnswerSheetSendModel> _answerSheetList;
        public List<AnswerSheetSendModel> AnswerSheetList
        {
            get { return _answerSheetList; }
            set
            {
                // For a List this is a reference comparison, so adding items to the same list
                // raises no notification; only assigning a different list does.
                if (object.Equals(_answerSheetList, value)) return;
                _answerSheetList = value;
                OnPropertyChanged("AnswerSheetList");
            }
        }

        private EditionType _editionType;
        public EditionType EditionType
        {
            get { return _editionType; }
            private set
            {
                if (_editionType == value) return;
                _editionType = value;
                OnPropertyChanged("EditionType");
            }
        }

        #region 注册表
        /// <summary>
        /// Registry location of the persisted edition type, read by GetEditionType and written by
        /// SetEditionType under the current user hive.
        /// </summary>
        const string HKEY_ROOT = @"HKEY_CURRENT_USER\SOFTWARE\天喻教育\互动课堂";
        const string HVALUE_EDITION_TYPE = "EditionType";
        #endregion

        public App()
        {
            // The host of the application-wide events and services; the login window it builds is the
            // one with the courseware selection (LauncherWindowEx).
            var host = new AppHost();
            host.Register<LauncherWindow, LauncherWindowEx>();
            // Must be set before anything reads AppContext.EventFacade, for example
            // InitializeEditionTypeBehavior and the Statistics property during OnStartup.
            MireRa.Framework.AppContext.Current = host;
            // MireRa.Transports' uploads read their settings (IsExistEdgeServ) through the host's "ConfigParam".
            host.EventFacade.AddFuncT<string, string>("ConfigParam", AppConfig.GetConfigParam);
            Logger.Log.Info("{0}{0}{1} 程序启动，当前版本: {2} {1}{0}{0}", Environment.NewLine, string.Empty.PadLeft(32, '*'), AppConfig.Get("Version"));
            // The three handlers are attached here rather than in OnStartup, so exceptions raised
            // anywhere during startup are already logged.
            this.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
            IsBarrageFirstStart = true;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // OnStartup runs on the UI thread, so this captures a scheduler bound to the UI
            // synchronization context that later task continuations can use to reach the UI.
            Scheduler = (TaskScheduler)Dispatcher.Invoke(new Func<TaskScheduler>(TaskScheduler.FromCurrentSynchronizationContext));
            // A false result means an installer was launched and Shutdown was requested, so no
            // further startup work runs.
            if (!CheckAndInstallVC2013()) return;
            // True means a forced update was found; startup stops before any services or windows
            // are created.
            if (InitializeUpdate()) return;
            CefSharpLoader.InitCefSharpRuntime();
            // Service initialization is moved off the UI thread so the minimized window can appear
            // without waiting for network calls and process launches.
            TaskEx.Run(new Action(BeginInitializeServices));
            // Shows an extra logging window only when the "log" setting is true; the default is
            // false.
            if (Core.AppConfig.Get<bool>("log", false)) { (new Quanevel.Common.Utility.Logger.LoggingForm()).Show(); }
            SetFontFamily();
            Core.BusinessEventManager.Register();
            Core.KeyboardMonitor.Instance.Register();
            GlobalConstantCU.InvalidateMeasure();
            InitializeEditionTypeBehavior();
            Log.Info("开始显示最小化窗口");
            // First visible window; BeginInitializeServices may still be running in the background
            // at this point.
            MinWindow.Default.Show();
            App.Statistics.Behavior(ICModuleEnum.Minimize_Show);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Services are stopped in this order, with pending network tasks saved before the pipe
            // and pen services shut down and the user logged out.
            base.OnExit(e);
            TrayIt.Hide();
            NetTaskStore.SaveAll();
            ICPipeService.Stop();
            ICPenServiceController.Current.Stop();
            PluginPipeServer.Instance.Stop();
            // The board's session (LAN classroom, phone remote and its live server) opened by MinWindow.OnMaximize.
            GlobalMethod.Exit();
            UserManager.Instance.LoginOut();
            CefSharpLoader.Shutdown();
            MireRa.Core.KeyboardMonitor.Instance.UnRegister();
            PreventScreenSleep.Stop();
            AnswerCardServer.GetInstance().StopCKServer();
            PenManager.Instance.Close();
        }

        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            Logger.Log.Error("任务调度器中发生未处理的异常:", e.Exception);
            // Marking the exception observed keeps the finalizer thread from escalating it, which
            // under .NET 4 process policy would terminate the process.
            if (!e.Observed) e.SetObserved();
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject need not be an Exception; in that case null is logged.
            Logger.Log.Error("应用程序域中发生未处理的异常：", e.ExceptionObject as Exception);
        }

        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            Exception err = e.Exception;
            // Setting Handled keeps the application running after any dispatcher exception; the
            // user is only told through a message box.
            e.Handled = true;
            Logger.Log.Error("应用程序中发生未处理的异常：", err);
            try
            {
                if (err is OutOfMemoryException)
                {
                    Msg.ShowError("内存不足，请稍后重试！");
                }
                else if (err is System.IO.FileLoadException)
                {
                    // Only a load failure of System.Core triggers the KB2468871 path. If that
                    // installer is launched (method returns false), the process exits with code 5;
                    // if the installers are missing, the app keeps running.
                    if ((err as System.IO.FileLoadException).FileName.Contains("System.Core"))
                    {
                        if (!CheckAndInstallKB2468871v2())
                            Environment.Exit(5);
                    }
                }
                else
                {
                    Msg.ShowError("程序遇到异常，请重新启动应用程序！", err);
                }
            }
            catch (Exception) { }
        }
        private void Network_StateChanged(object sender, NetworkStateChangedEventArgs e)
        {
            Logger.Log.Info(e.ToString());
            // Copies the two connectivity flags into AppConfig on each network state change.
            AppConfig.IsOnline = e.IsConnectedToInternet;
            AppConfig.IsExistEdgeServ = e.IsConnectedToEdgeServer;
        }

        /// <summary>
        /// Returns true when startup may continue. If the bundled vcredist_x86.exe is absent, no
        /// check is made. Otherwise the runtime counts as present when the VisualStudio 12.0 x86
        /// key exists or the DevDiv RuntimeMinimum "Install" value is "1". If neither holds, the
        /// Updater is launched and the app shuts down.
        /// </summary>
        private bool CheckAndInstallVC2013()
        {
            if (!File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"vcredist_x86.exe")))
            {
                return true;
            }

            // Only key existence matters here; its values are not read.
            Microsoft.Win32.RegistryKey VS2013 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\VisualStudio\12.0\VC\Runtimes\x86");
            if (VS2013 != null)
            {
                VS2013.Close();
                return true;
            }

            var RTM = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\DevDiv\VC\Servicing\12.0\RuntimeMinimum");
            if (RTM != null)
            {
                var rtmValue = RTM.GetValue("Install");
                RTM.Close();
                if (rtmValue != null && rtmValue.ToString().Equals("1"))
                    return true;
            }

            Process.Start(new ProcessStartInfo
            {
                UseShellExecute = false,
                CreateNoWindow = false,
                WorkingDirectory = Environment.CurrentDirectory,
                FileName = "Updater.exe",
                Arguments = "-installVC2013 1"
            });
            Shutdown();
            return false;
        }

        /// <summary>
        /// Same contract as CheckAndInstallVC2013: true means continue. Both the x86 and x64
        /// installers must be present in the base directory for Updater to be launched, and if
        /// either is missing nothing is installed.
        /// </summary>
        private bool CheckAndInstallKB2468871v2()
        {
            string exe32 = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"NDP40-KB2468871-v2-x86.exe");
            string exe64 = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"NDP40-KB2468871-v2-x64.exe");
            if (!File.Exists(exe32) || !File.Exists(exe64))
            {
                return true;
            }

            Process.Start(new ProcessStartInfo
            {
                UseShellExecute = false,
                CreateNoWindow = false,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                FileName = "Updater.exe",
                Arguments = "-installKB2468871v2 1"
            });
            Shutdown();
            return false;
        }

        private void SetFontFamily()
        {
            // Applies only when the OS major version is 6 or higher.
            if (Environment.OSVersion.Version.Major >= 6)
            {
                System.Windows.Media.FontFamily ff = new System.Windows.Media.FontFamily("Microsoft YaHei");
                // OverrideMetadata throws if applied twice for the same type, so this must run
                // only once, as it does from OnStartup.
                System.Windows.Documents.TextElement.FontFamilyProperty.OverrideMetadata(typeof(System.Windows.Documents.TextElement), new FrameworkPropertyMetadata(ff));
                System.Windows.Controls.TextBlock.FontFamilyProperty.OverrideMetadata(typeof(System.Windows.Controls.TextBlock), new FrameworkPropertyMetadata(ff));
            }
        }

        /// <summary>
        /// Registers this object as the IUpdateApp, so the update service can read UpdateCfg,
        /// UserId and PlatformCode. A true result means a forced update took over; otherwise a
        /// background download check is started and startup continues.
        /// </summary>
        private bool InitializeUpdate()
        {
            UpdateService.RegisterApp(this);
            if (UpdateService.CheckForceUpdate())
                return true;
            UpdateService.CheckAndDownload();
            return false;
        }

        // 把旧笔迹方案的笔迹移动到新方案中
        private void MoveOldPenTracksIfNeed()
        {
            // The migration runs only if the old database file exists, and after a run that file
            // is deleted, so later startups skip it.
            string oldPenDBPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"DB\PenNote.db");
            if (!File.Exists(oldPenDBPath)) return;
            TaskEx.Run(() =>
            {
                try
                {
                    // 创建新的路径进行数据存储
                    using (var reader = BlueNoteDAL.ReadAllCoordinate())
                    {
                        while (reader.Read())
                        {
                            // Column 1 is the class ID, column 2 a hexadecimal control ID, and
                            // column 3 the stored track text. For example "1A" becomes the file
                            // name "26" inside the class folder.
                            string classID = reader.GetString(1);
                            ulong controlID = Convert.ToUInt64(reader.GetString(2), 16);
                            string classPath = Path.Combine(PenDAL.RootFolder, classID);
                            if (!Directory.Exists(classPath))
                            {
                                Directory.CreateDirectory(classPath);
                            }

                            File.WriteAllText(Path.Combine(classPath, controlID.ToString()), reader.GetString(3));
                        }
                    }

                    // Reached only when reading succeeds; on an exception the catch logs it and
                    // the finally block still tries to delete the old database.
                    BlueNoteDAL.CloseConnection();
                }
                catch (Exception ex)
                {
                    Logger.Log.Error("旧笔迹方案移动到新方案解析出错：" + ex.ToString());
                }
                finally
                {
                    // Retries deletion up to 20 times with 3 seconds between tries, about one
                    // minute in all. This tolerates the file still being held open, and any delete
                    // error is ignored until the next attempt.
                    int handleTimes = 0;
                    while (File.Exists(oldPenDBPath) && handleTimes < 20)
                    {
                        handleTimes++;
                        try
                        {
                            File.Delete(oldPenDBPath);
                        }
                        catch { }
                        Thread.Sleep(3 * 1000);
                    }
                }
            });
        }

        private void BeginInitializeServices()
        {
            try
            {
                Logger.Log.Debug("开始初始化...");
                // Later steps launch helper programs by relative name with
                // Environment.CurrentDirectory as working directory, so the base directory is made
                // current first.
                Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

                //蓝牙笔初始化
                PenManager.Instance.Init(true);
                //密码事件处理
                PenRemindWindow msgWindow = null;
                // Answers each password request with a fixed value. It then shows a single
                // reminder window on the UI thread, reusing the same window while it stays open.
                PenManager.Instance.PasswordRequired += () =>
                {
                    PenManager.Instance.VerifyPassword("0000");
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        if (msgWindow == null)
                        {
                            msgWindow = new PenRemindWindow();
                            // Clearing the captured variable on close makes the next request
                            // create a fresh window instead of showing a closed one.
                            msgWindow.Closed += (o, ev) => { msgWindow = null; };
                        }
                        msgWindow.Show();
                    }));
                };
                MoveOldPenTracksIfNeed();
                Logger.Log.Info("BeginInitializeServices中蓝牙笔初始化完成...");

                // Refreshes server-supplied settings before the services that read domains and
                // settings are started.
                UpdateConfig();
                SudoProcess("-startService ICService");
                // The handler is attached before InvalidateState, so any StateChanged raised by
                // that call is not missed.
                Network.StateChanged += Network_StateChanged;
                Network.InvalidateState();
                SetDisplayAutoRotation();
                ModuleStatisticsManager.Instance.StartMonitor();
                Authority3DES.Instance.RemoteSync();
                NetTaskStore.Start();
                ICPipeService.Start();
                MireRa.Core.ICPenServiceController.Current.SilentStart();
                PluginPipeServer.Instance.Start();
                FFmpegTool.Init();
                PreventScreenSleep.Start();
                WpfHelperHacks.FixPopupBug();
                // Called with false, this removes the autorun entry from the current user's Run
                // key on every start.
                checkBox1_CheckedChanged(false);
                Logger.Log.Info("StartCKServer...");
                AnswerCardServer.GetInstance().StartCKServer();
                TirManager.Instance.CreateTir();
                Logger.Log.Info("H5TestWindow.Show...");
                // This method runs on a background task, so the window is created through the
                // dispatcher on the UI thread.
                Current.Dispatcher.BeginInvoke(new Action(() => { new H5TestWindow().Show(); }), null);
            }
            catch (Exception ex)
            {
                // Any exception stops the remaining initialization steps; it is only logged, and
                // the app keeps running.
                Logger.Log.Error(ex);
            }
        }

        private void InitializeEditionTypeBehavior()
        {
            // Stores the registry edition in the EditionType property. Only the Basic edition
            // listens for lesson starts.
            if ((EditionType = GetEditionType()) == EditionType.Basic)
            {
                MireRa.Framework.AppContext.EventFacade.GetEvent<StartLessonEvent>().Subscribe(this.App_StartLesson);
            }
        }
        /// <summary>
        /// On the first lesson start, this sets the edition to Professional in memory and in the
        /// registry. It then unsubscribes, so the upgrade happens once; a false argument is ignored
        /// and the handler stays subscribed.
        /// </summary>
        private void App_StartLesson(bool isLessoning)
        {
            if (isLessoning)
            {
                EditionType editionType = EditionType = EditionType.Professional;
                SetEditionType(editionType);
                MireRa.Framework.AppContext.EventFacade.GetEvent<StartLessonEvent>().Unsubscribe(this.App_StartLesson);
            }
        }

        /// <summary>
        /// True writes the current executable path under the "互动课堂" value in the current user's Run
        /// key; false deletes that value. Deleting a value that does not exist is not an error, and
        /// any registry failure is only logged.
        /// </summary>
        private void checkBox1_CheckedChanged(bool autorun)
        {
            try
            {
                if (autorun)
                {
                    string fileName = Process.GetCurrentProcess().MainModule.FileName;
                    Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.CurrentUser;
                    Microsoft.Win32.RegistryKey rk2 = rk.CreateSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run");
                    rk2.SetValue("互动课堂", fileName);
                    rk2.Close();
                    rk.Close();
                }
                else
                {
                    string fileName = Process.GetCurrentProcess().MainModule.FileName;
                    Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.CurrentUser;
                    Microsoft.Win32.RegistryKey rk2 = rk.CreateSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run");
                    rk2.DeleteValue("互动课堂", false);
                    rk2.Close();
                    rk.Close();
                }
            }
            catch (Exception exc)
            {
                Logger.Log.Error(exc);
            }
        }

        /// <summary>
        /// Posts to the help URL with a 10-second timeout and copies the server's client parameters
        /// and domains into the exe's config file. A failed request leaves everything unchanged. A
        /// missing JSON section or missing appSettings key throws, which is logged and skips the
        /// remaining steps, including FindPasswordUrl.
        /// </summary>
        private void UpdateConfig()
        {
            try
            {
                var state = HttpHelperEx.HttpPost(Core.AppConfig.GetHelpUrl,
                    Core.AppConfig.GetHelpUrl_Param, 10000, "application/json;charset=utf-8");
                if (!state.IsSucceed) return;

                // The silent-update time is rewritten only when the server's value differs from
                // the stored one. An empty server value keeps the old setting, but the file is
                // still saved.
                if (System.Configuration.ConfigurationManager.AppSettings["SlientUpdateTime"] !=
                    state.JObject["clientParam"].Value<string>("slientUpdateTime"))
                {
                    // The file is opened, saved and the section refreshed, so later
                    // ConfigurationManager.AppSettings reads see the new values in this process.
                    var config = System.Configuration.ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                    string slientTime = state.JObject["clientParam"].Value<string>("slientUpdateTime");
                    if (!string.IsNullOrEmpty(slientTime))
                    {
                        config.AppSettings.Settings["SlientUpdateTime"].Value = slientTime;
                    }
                    config.Save();
                    System.Configuration.ConfigurationManager.RefreshSection("appSettings");
                }
                // Domains are refreshed only when the server's updateTime differs from the stored
                // DNSUpdatetime; each domain is overwritten only if the server sent a non-empty
                // value.
                if (System.Configuration.ConfigurationManager.AppSettings["DNSUpdatetime"] !=
                    state.JObject["urlDomain"].Value<string>("updateTime"))
                {
                    var config = System.Configuration.ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                    string htDomain = state.JObject["urlDomain"].Value<string>("htDomain");
                    if (!string.IsNullOrEmpty(htDomain))
                        config.AppSettings.Settings["HTDomain"].Value = htDomain;
                    string webapiDomain = state.JObject["urlDomain"].Value<string>("webApiDomain");
                    if (!string.IsNullOrEmpty(webapiDomain))
                        config.AppSettings.Settings["WebAPIDomain"].Value = webapiDomain;
                    string cmsDomain = state.JObject["urlDomain"].Value<string>("cmsDomain");
                    if (!string.IsNullOrEmpty(cmsDomain))
                        config.AppSettings.Settings["CMSDomain"].Value = cmsDomain;
                    string hdcourseDomain = state.JObject["urlDomain"].Value<string>("hdcourseDomain");
                    if (!string.IsNullOrEmpty(hdcourseDomain))
                        config.AppSettings.Settings["HDDomain"].Value = hdcourseDomain;
                    string classDomain = state.JObject["urlDomain"].Value<string>("zhktapiDomain");
                    if (!string.IsNullOrEmpty(classDomain))
                        config.AppSettings.Settings["ClassDomain"].Value = classDomain;
                    string edgecenterDomain = state.JObject["urlDomain"].Value<string>("tycsDomain");
                    if (!string.IsNullOrEmpty(edgecenterDomain))
                        config.AppSettings.Settings["EdgeCenterDomain"].Value = edgecenterDomain;

                    // Recording the server's updateTime means the same domain set is not applied
                    // again on the next start.
                    config.AppSettings.Settings["DNSUpdatetime"].Value =
                        state.JObject["urlDomain"].Value<string>("updateTime");
                    config.Save();
                    System.Configuration.ConfigurationManager.RefreshSection("appSettings");
                }
                // The token is converted with ToString; if "findPasswordUrl" is absent, this
                // throws and is caught and logged below.
                Core.AppConfig.FindPasswordUrl = (state.JObject["findPasswordUrl"]).ToString();
            }
            catch (Exception ex)
            {
                Logger.Log.Error("更新配置文件时发生错误：{0}", ex.ToString());
            }
        }

        /// <summary>
        /// Starts the system manager helper with the given arguments and waits up to 10 seconds for
        /// it. A launch failure or timeout does not stop initialization.
        /// </summary>
        private void SudoProcess(string param)
        {
            try
            {
                Process.Start(new ProcessStartInfo
                {
                    UseShellExecute = true,
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    WorkingDirectory = Environment.CurrentDirectory,
                    FileName = "MireRa.SystemManager.exe",
                    Arguments = param
                }).WaitForExit(10 * 1000);
            }
            catch { /*防止启动服务失败，引起程序出错*/ }
        }

        static class NativeMethods
        {
            [DllImport("user32.dll", EntryPoint = "#2507")]
            internal static extern bool SetAutoRotation(bool bEnable);

            [DllImport("user32.dll", EntryPoint = "#2507")]
            internal static extern bool GetAutoRotation();

            [DllImport("user32.dll", EntryPoint = "SetDisplayAutoRotationPreferences")]
            internal static extern bool SetDisplayAutoRotationPreferences(uint input);
        }

        /// <summary>
        /// Runs only for OS versions from 6.2 up to, but not including, 10.0. There it sets the
        /// display orientation preference to landscape (value 1), keeps the previous auto-rotation
        /// state in autoRotation, and then turns auto-rotation off.
        /// </summary>
        public static void SetDisplayAutoRotation()
        {
            Version winp = Environment.OSVersion.Version;
            Version win7 = new Version("6.2");
            Version win10 = new Version("10.0");
            if (winp.CompareTo(win7) >= 0 && winp.CompareTo(win10) < 0)
            {
                NativeMethods.SetDisplayAutoRotationPreferences(1);
                autoRotation = NativeMethods.GetAutoRotation();
                NativeMethods.SetAutoRotation(false);
            }
        }

        /// <summary>
        /// Hides Application.Current and returns null rather than throwing when the current
        /// application is not an App.
        /// </summary>
        public static new App Current
        {
            get { return System.Windows.Application.Current as App; }
        }

        /// <summary>
        /// Returns null when the main window is not a TWindow. The setter assigns the base
        /// MainWindow and notifies only when the window actually changes.
        /// </summary>
        public new TWindow MainWindow
        {
            get
            {
                return System.Windows.Application.Current.MainWindow as TWindow;
            }
            set
            {
                if (object.Equals(this.MainWindow, value)) return;
                base.MainWindow = value;
                OnPropertyChanged("MainWindow");
            }
        }

        public static void SetResIsOnline(bool isOnline)
        {
            // Bindings that read the "IsOnline1" resource see the new value; this is separate from
            // the static IsOnline property and its events.
            App.Current.Resources["IsOnline1"] = isOnline;
        }
        private EditionType GetEditionType()
        {
            // Registry.GetValue returns the supplied default (Basic) when the value is absent and
            // null when the key itself is missing. Both cases, blank text and unparsable text, all
            // yield Basic.
            object val = Microsoft.Win32.Registry.GetValue(HKEY_ROOT, HVALUE_EDITION_TYPE, EditionType.Basic);
            if (val == null) return EditionType.Basic;
            string str = val.ToString();
            if (string.IsNullOrWhiteSpace(str)) return EditionType.Basic;
            EditionType editionType;
            // Parsing ignores case, so "professional" yields Professional; a numeric string also
            // parses, as Enum.TryParse accepts numbers.
            if (!Enum.TryParse<EditionType>(str, true, out editionType)) return EditionType.Basic;
            return editionType;
        }
        private void SetEditionType(EditionType editionType)
        {
            // The enum is stored as its name string, which GetEditionType parses back.
            Microsoft.Win32.Registry.SetValue(HKEY_ROOT, HVALUE_EDITION_TYPE, editionType);
        }

        public static Core.IBoardWindow BoardWindow
        {
            get
            {
                // Returns the first open window implementing IBoardWindow, or null when no board
                // is open.
                return Application.Current.Windows.OfType<Core.IBoardWindow>().FirstOrDefault();
            }
        }

        public static BoardMainViewModel BoardViewModel
        {
            get
            {
                return GetBoardViewModel();
            }
        }

        public static ClassModel CurrentClass
        {
            get
            {
                return ClassModel.CurrentClass;
            }
        }

        public static User User
        {
            get
            {
                return UserManager.Instance.GetCurrentUserInfo();
            }
        }

        /// <summary>
        /// Logged in means UserManager returns a current user; each access queries it again.
        /// </summary>
        public static bool IsLogin
        {
            get
            {
                return User != null;
            }
        }

        /// <summary>
        /// Built once on first access from AppConfig, so later changes to HDDomain or the URL
        /// settings are not seen by this instance.
        /// </summary>
        UpdateCfg _UpdateCfg;
        public UpdateCfg UpdateCfg
        {
            get
            {
                if (_UpdateCfg == null)
                {
                    _UpdateCfg = new UpdateCfg
                    {
                        SoftType = AppConfig.Get("SoftType"),
                        NewVersionUrl = AppConfig.Get("HDDomain") + AppConfig.Get("GetCheckNewUrl"),
                        GetSoftUpdateInfoUrl = AppConfig.Get("HDDomain") + AppConfig.Get("GetNewVersionFilesUrl"),
                        UpgradeFlag = AppConfig.Get("UpgradeFlag"),
                        UpgradeZipFileUrl = AppConfig.Get("HDDomain") + AppConfig.Get("GetUpgradeZipFileUrl")
                    };
                }
                return _UpdateCfg;
            }
        }

        /// <summary>
        /// Prefers the logged-in user's ID. Without one, it returns the account of the first
        /// locally stored user, and if there is none, the literal "undefined".
        /// </summary>
        public string UserId
        {
            get
            {
                if (User != null && !string.IsNullOrEmpty(User.UserId)) return User.UserId;

                var allUsers = UserManager.Instance.GetLocalUser();
                if (allUsers != null && allUsers.Count > 0)
                    return allUsers.FirstOrDefault().UserAccount;

                return "undefined";
            }
        }
        /// <summary>
        /// Same fallback order as UserId: the current user's platform code, then the first local
        /// user's code, then "undefined".
        /// </summary>
        string IUpdateApp.PlatformCode
        {
            get
            {
                if (User != null && !string.IsNullOrEmpty(User.PlatformCode)) return User.PlatformCode;
                var allUsers = UserManager.Instance.GetLocalUser();
                if (allUsers != null && allUsers.Count > 0)
                    return allUsers.FirstOrDefault().PlatformCode;
                return "undefined";
            }
        }

        public static event EventHandler IsOnlineChanged;
        private static void OnIsOnlineChanged(EventArgs e)
        {
            // Both static events are raised with a null sender because no instance owns them.
            if (IsOnlineChanged != null) IsOnlineChanged(null, e);
        }

        public static event EventHandler IsOnlineChanging;
        private static void OnIsOnlineChanging(EventArgs e)
        {
            if (IsOnlineChanging != null) IsOnlineChanging(null, e);
        }

        public static bool IsOnline
        {
            get
            {
                return _isOnline;
            }
            set
            {
                // Listeners get IsOnlineChanging while the old value is still readable, then
                // IsOnlineChanged after the field is updated; setting the same value raises
                // neither event.
                if (value != _isOnline)
                {
                    OnIsOnlineChanging(EventArgs.Empty);
                    _isOnline = value;
                    OnIsOnlineChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Each access fetches the statistics event from the host's event facade, so
        /// AppContext.Current must already be set, as the constructor does.
        /// </summary>
        public static IModuleStatistics Statistics
        {
            get
            {
                return MireRa.Framework.AppContext.EventFacade.GetEvent<ModuleStatisticsEvent>();
            }
        }

        /// <summary>
        /// Walks from the board window to its view to its view model and returns null at the first
        /// missing link.
        /// </summary>
        private static BoardMainViewModel GetBoardViewModel()
        {
            var boardWindow = BoardWindow;
            if (boardWindow == null) return null;
            var boardView = boardWindow.BoardView;
            if (boardView == null) return null;
            return boardView.ViewModel;
        }

        #region INotifyPropertyChanged members

        [field: NonSerialized]
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            // Copying the handler to a local keeps a subscriber removed on another thread between
            // the check and the call from causing a null invocation.
            var handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
