using System;
using System.Diagnostics;
using System.ServiceProcess;

namespace MireRa.SystemManager
{
    /// <summary>
    /// The helper the main program starts (with elevation) for what needs an administrator:
    /// <c>-startService ICService</c>, and <c>-fireWallEnable|-fireWallAdd|-fireWallAllow</c> with a
    /// Uri-escaped program path.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            CommandArgs commandArgs = CommandLine.Parse(args);
            string value;
            try
            {
                if (commandArgs.ArgPairs.TryGetValue("startService", out value))
                {
                    StartService(value);
                }
                if (commandArgs.ArgPairs.TryGetValue("fireWallEnable", out value))
                {
                    FireWallHelper.NetFwEnableApps(Uri.UnescapeDataString(value));
                }
                if (commandArgs.ArgPairs.TryGetValue("fireWallAdd", out value))
                {
                    string path = Uri.UnescapeDataString(value);
                    FireWallHelper.NetFwAddApps(GetRuleName(path), path);
                }
                if (commandArgs.ArgPairs.TryGetValue("fireWallAllow", out value))
                {
                    // 确保有规则，并对专用和公用网络生效
                    string path = Uri.UnescapeDataString(value);
                    FireWallHelper.NetFwAddApps(GetRuleName(path), path);
                    FireWallHelper.NetFwEnableApps(path);
                }
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                return 1;
            }
        }

        /// <summary>
        /// 启动服务（已在运行则不动）
        /// </summary>
        private static void StartService(string serviceName)
        {
            using (ServiceController controller = new ServiceController(serviceName))
            {
                if (controller.Status == ServiceControllerStatus.Stopped)
                {
                    controller.Start();
                }
            }
        }

        /// <summary>
        /// The rule name FireWallHelper.ClearNetFwRule looks rules up by: the file description, else (none or blank)
        /// the file name, with the main program shown as "互动课堂".
        /// </summary>
        private static string GetRuleName(string executablePath)
        {
            string name = FileVersionInfo.GetVersionInfo(executablePath).FileDescription;
            if (string.IsNullOrWhiteSpace(name))
                name = System.IO.Path.GetFileName(executablePath);
            if (name == "MireRaApp.exe" || name == "MireRaApp")
                name = "互动课堂";
            return name;
        }
    }
}
