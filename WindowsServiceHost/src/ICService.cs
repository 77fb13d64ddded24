/*
 * Runs as a Windows service that starts a silent-update timer and a network task service, and on
 * request adds a firewall authorization for a helper executable. Start-up work runs on a
 * long-running background task. Any exception during start, stop or a custom command is logged
 * rather than thrown. Custom control codes 128–255 are accepted and logged. Code 0x82 looks for
 * the helper in the Externals folder beside the service assembly; when the firewall is on, it
 * enables that helper's existing entry or adds a new one.
 */
using MireRa.TaskService;
using NetFwTypeLib;
using System;
using System.Reflection;
using System.ServiceProcess;
using System.Threading.Tasks;

namespace WindowsServiceHost
{
    public class ICService : ServiceBase
    {
        /// <summary>
        /// Value 130, inside the 128–255 range left to user-defined commands; a controller sends it
        /// to trigger OnNetFwAddApp.
        /// </summary>
        public const int COMMAND_NETFWADDAPP = 0x82;

        private System.ComponentModel.IContainer components;

        public ICService()
        {
            InitializeComponent();
            // The host of the framework's events and functions, as MireRaApp.exe's App has; the task service
            // registers on it what MireRa.Transports' uploads ask ("ConfigParam").
            MireRa.Framework.AppContext.Current = new MireRa.Framework.AppHost();
        }

        protected override void OnStart(string[] args)
        {
            // OnStart returns at once while the work runs elsewhere, so the start is not held up.
            // A failure here is only logged, and the service still reports running.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    ServiceLog.Info("成功打开服务！");
                    WindowsServiceHost.SilentUpdate.SlientUpdateMain sm = new WindowsServiceHost.SilentUpdate.SlientUpdateMain();
                    // The timer starts before the task service; if this step throws,
                    // NetTaskService.Start is skipped.
                    sm.StartTimer();

                    NetTaskService.Start();
                }
                catch (Exception ex)
                {
                    ServiceLog.Error(ex, "打开服务发生异常");
                }
            }, TaskCreationOptions.LongRunning);
        }

        protected override void OnStop()
        {
            try
            {
                // If Stop throws, the success message is skipped and the error is logged; OnStop
                // still returns normally.
                NetTaskService.Stop();
                ServiceLog.Info("成功关闭服务！");
            }
            catch (Exception ex)
            {
                ServiceLog.Error(ex, "关闭服务发生异常");
            }

        }

        protected override void OnCustomCommand(int command)
        {
            base.OnCustomCommand(command);
            // 128 - 255间 用户可用。
            if (command >= 0x80 && command <= 0xFF)
            {
                try
                {
                    // 自定义的命令。
                    if (command == COMMAND_NETFWADDAPP)
                    {
                        OnNetFwAddApp();
                    }
                    // 记录日记
                    ServiceLog.Info("OnCustomCommand：" + command);
                }
                catch (Exception ex)
                {
                    ServiceLog.Error(ex);
                }
            }
        }


        private void OnNetFwAddApp()
        {
            try
            {
                // The helper is found relative to the executing assembly's folder, not the process
                // working directory.
                string dir = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string filePath = System.IO.Path.Combine(dir, @"Externals\ICPenHost.exe");
                ServiceLog.Info("OnNetFwAddApp:" + filePath);
                if (System.IO.File.Exists(filePath))
                {
                    try
                    {

                        // With the firewall disabled nothing is changed, yet success is still
                        // logged below.
                        if (MireRa.SystemManager.FireWallHelper.IsFireWallEnable())
                        {
                            INetFwAuthorizedApplication app = MireRa.SystemManager.FireWallHelper.NetFwSearch(filePath);
                            if (app != null)
                            {
                                // A found entry is reused and only switched on if it is off, so
                                // repeated commands do not add duplicates.
                                if (!app.Enabled) { app.Enabled = true; }
                            }
                            else
                            {
                                MireRa.SystemManager.FireWallHelper.NetFwAddApps("互动课堂蓝牙笔辅助进程", filePath);
                            }

                        }
                        ServiceLog.Info("添加防火墙成功！");
                    }
                    catch (Exception ex)
                    {
                        ServiceLog.Error(ex);
                    }
                }
                else
                {
                    ServiceLog.Info(string.Format("添加防火墙失败，路径不存在：{0}", filePath));
                }
            }
            catch (Exception ex)
            {
                ServiceLog.Error(ex);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Components are released only on an explicit Dispose, not on the finalizer path.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.ServiceName = "ICService";
        }

        #endregion
    }
}
