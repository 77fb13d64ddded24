/*
 * Entry point of the host process. Named mutexes keep it to a single instance. It asks the service
 * to run its command, and if the firewall entry is missing it either adds the entry or relaunches
 * itself elevated to do so. Setup failures are logged and startup continues. It then runs App,
 * while a background watchdog exits the process once the companion pipe and the companion process
 * are both gone.
 */
using System;
using Quanevel.Common.Utility;
using Logger = Quanevel.Common.Utility.Logger;
using System.IO;
using System.Reflection;
using System.Threading;
using MireRa.Core.Pipe;

namespace Quanevel.InteractiveClassroom.BuletoothPen.ICPenHost
{
    class Program
    {
        static void Main(string[] args)
        {
            bool createdNew = false;
            // This mutex guards the setup phase. A second launch that finds it held gets
            // createdNew false and returns without doing anything.
            using (var m = new Mutex(true, "Quanevel.InteractiveClassroom.BuletoothPen.CMDHost.Start", out createdNew))
            {
                if (createdNew)
                {
                    #region 服务启动+防火墙开启
                    try
                    {
                        if (AppServiceController.Current.IsInstall())
                        {
                            AppServiceController.Current.AppStart();
                        }
                        else
                        {
                            Logger.Log.Warn("服务未安装！");
                        }
                        if (!AppServiceController.Current.CheckFireWall())
                        {
                            Logger.Log.Warn("未添加到防火墙实例!");
                            if (!AppServiceController.IsAdministrator())
                            {
                                // The mutex is closed before the elevated relaunch. This is its
                                // only handle, so closing it destroys the named object and lets
                                // the new process get createdNew true. This process returns
                                // whether or not the relaunch succeeded.
                                m.Close();
                                AppServiceController.RestartAsAdmin();
                                return;
                            }
                            else
                            {
                                AppServiceController.Current.AddFireWall();
                                Logger.Log.Warn("添加到防火墙!");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Log.Warn(ex);
                    }
                    #endregion
                    // 检查是否已经启动。
                    using (var hostMutex = new Mutex(true, "Quanevel.InteractiveClassroom.BuletoothPen.CMDHost", out createdNew))
                    {
                        if (createdNew)
                        {
                            // 加载 Log 配置文件。
                            Logger.LogManager.LogPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Log.config");

                            Logger.Log.Info("蓝牙笔服务已启动");

                            var thread = new Thread(CheckRun) { IsBackground = true };
                            thread.Start();
                            App.Current.Run();

                            // The background watchdog thread would be killed if Main returned, so
                            // the main thread is parked here. The process then ends only through
                            // Environment.Exit in CheckRun.
                            while (true)
                            {
                                Thread.Sleep(1000);
                            }
                        }
                        else
                        {
                            Environment.Exit(1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Waits 5 seconds, creates the pipe client, and waits 10 more seconds. It then polls every
        /// 3 seconds while either the pipe is connectable or the relative-path process exists. When
        /// both checks fail, it shuts App down and exits with code 0. Any exception is logged and
        /// also exits with code 0.
        /// </summary>
        static void CheckRun()
        {
            try
            {
                Thread.Sleep(5 * 1000);
                var client = new PipeClientService(PipeNames.MireRaPipeName);
                GC.KeepAlive(client);
                Thread.Sleep(10 * 1000);
                while (client.CanConnect || ProcessHelper.ExistProcessByRelativePath("..\\MireRaApp.exe"))
                {
                    Thread.Sleep(3000);
                }

                App.Current.Shutdown();

                Logger.Log.Info("蓝牙笔服务已关闭");
                Environment.Exit(0);
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex);
                Environment.Exit(0);
            }
        }
    }
}
