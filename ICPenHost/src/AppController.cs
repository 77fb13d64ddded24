/*
 * Wraps a Windows service controller for one fixed service name in a process-wide singleton, and
 * adds firewall and elevation helpers for the host process. Callers check IsInstall first, then
 * call AppStart, which succeeds only while the service is already running and then sends it a
 * custom command. The firewall methods delegate to FireWallHelper using this executable's own
 * path. The static helpers test for administrator rights and relaunch the same executable
 * elevated.
 */
using System;
using System.Reflection;
using System.ServiceProcess;
using System.Diagnostics;
using System.Security.Principal;

namespace Quanevel.InteractiveClassroom.BuletoothPen.ICPenHost
{
    public class AppServiceException : Exception
    {
        #region 构造
        public AppServiceException(string msg)
            : base(msg)
        {
        }
        #endregion
    }
    public class AppServiceController : IDisposable
    {
        #region 属性
        public static AppServiceController Current;
        public ServiceController Controller { get; private set; }
        #endregion
        #region 构造
        /// <summary>
        /// The static constructor runs once, before Current is first read, so every caller shares
        /// one ServiceController bound to the same service name.
        /// </summary>
        static AppServiceController()
        {
            Current = new AppServiceController("ICService");
        }
        private AppServiceController(string name)
        {
            Controller = new ServiceController(name);
        }
        #endregion
        #region 服务方法
        public void AppStart()
        {
            // AppStart never starts a stopped service. Any status other than Running, including
            // StartPending, throws AppServiceException.
            if (Controller.Status == ServiceControllerStatus.Running)
            {
                Controller.ExecuteCommand(CommandConst.COMMAND_NETFWADDAPP);
                // This blocks the caller for 3 seconds after the command is sent and before
                // returning.
                System.Threading.Thread.Sleep(3000);
                return;
            }
            else
            {
                throw new AppServiceException("服务启动失败!请重新安装程序!");
            }
        }
        #endregion
        #region 防火墙

        public bool CheckFireWall()
        {
            // Returns true when no rule change is needed: either the firewall is off, or an
            // enabled authorized entry for this executable already exists.
            return FireWallHelper.IsNeedToEnableAppAllow(Assembly.GetExecutingAssembly().Location) == false;
        }

        public void AddFireWall()
        {
            FireWallHelper.EnsureAppAllow("互动课堂蓝牙笔辅助进程", Assembly.GetExecutingAssembly().Location);
        }
        #endregion
        #region 工具方法
        public bool IsInstall()
        {
            try
            {
                // Any exception raised by this read is reported as not installed.
                return !string.IsNullOrEmpty(Controller.ServiceName);
            }
            catch
            {
                return false;
            }
        }
        public void Dispose()
        {
            this.Controller.Dispose();
        }
        #endregion

        #region 命令参数
        public class CommandConst
        {
            public const int COMMAND_NETFWADDAPP = 130;
        }
        #endregion

        public static bool IsAdministrator()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Returns true as soon as the launch is requested, without waiting for the new process. No
        /// command-line arguments are passed to it.
        /// </summary>
        public static bool RestartAsAdmin()
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = System.Reflection.Assembly.GetExecutingAssembly().Location;
                // The "runas" verb asks Windows to launch the process elevated. If the user
                // declines the prompt, Process.Start throws and the method returns false.
                startInfo.Verb = "runas";

                // Start the new process
                Process.Start(startInfo);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
