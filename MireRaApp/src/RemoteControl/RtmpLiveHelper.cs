/*
 * Manages a local nginx streaming server and an external RTMP player process, and finds the video
 * files the server writes. StartupServer copies the Nginx folder beside the executing assembly
 * into a Nginx folder under the common application data directory when that copy is incomplete,
 * passes the copied executable to FireWallHelper.EnsureAppAllow, kills any running nginx processes
 * and starts a new hidden one. The player is started and adjusted by launching RTMPPlayer.exe with
 * command-line arguments and stopped by killing processes by name. The file lookups read the live
 * folder of the server copy by last write time.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using MireRa.Core;
using MireRa.CommonUtils.Logger;
using Environment = System.Environment;
using Process = System.Diagnostics.Process;

namespace MireRa.RemoteControl
{
    internal static class RtmpLiveHelper
    {
        /// <summary>
        /// Serializes StartupServer calls so two threads cannot copy files or stop and start the
        /// server at once; StopServer and the other members do not take this lock.
        /// </summary>
        static object rootInnerSynlock = new object();

        public static bool StartupServer()
        {
            //临界资源保护，确保该部分操作的原子性。
            lock (rootInnerSynlock)
            {
                try
                {
                    string nginxFilePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Nginx");

                    // Creates the live folder in the bundled source first, so a later copy carries
                    // it and the copied tree passes CheckServerPath, which requires it.
                    CheckLivePath(nginxFilePath);

                    string serverBasePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData, Environment.SpecialFolderOption.DoNotVerify), "Nginx");

                    // The copy only happens when a required entry is missing, so an existing
                    // complete copy, its configuration included, is reused as is.
                    if (!CheckServerPath(serverBasePath))
                    {
                        System.IO.DirectoryInfo serverDir = new DirectoryInfo(serverBasePath);
                        if (!serverDir.Exists)
                        {
                            serverDir.Create();
                        }
                        BelraTro.MireRa.Communication.Toolkit.IO.DirectoryHelper.DirectoryCopy(nginxFilePath, serverBasePath);

                        //拷贝完毕后，再次检查拷贝后的文件是否完整。
                        if (!CheckServerPath(serverBasePath))
                        {
                            return false;
                        }
                    }

                    string serverFilePath = Path.Combine(serverBasePath, "nginx.exe");

                    // The firewall helper gets the copied executable, which is the one actually
                    // started, not the bundled one.
                    MireRa.Core.FireWallHelper.EnsureAppAllow(serverFilePath);

                    // Kills every process named nginx before starting, including any not launched
                    // by this class.
                    StopServer();

                    var psi = new System.Diagnostics.ProcessStartInfo();
                    // Shell execution with a hidden window style starts the server without a
                    // visible window, with the server copy as working directory.
                    psi.UseShellExecute = true;
                    psi.CreateNoWindow = true;
                    psi.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                    psi.WorkingDirectory = serverBasePath;
                    psi.FileName = serverFilePath;
                    System.Diagnostics.Process process = null;
                    // A throwing or null start is swallowed and reported as false; true means only
                    // that a process was created, not that the server is accepting connections.
                    try
                    {
                        process = System.Diagnostics.Process.Start(psi);
                    }
                    catch
                    {
                    }
                    if (process != null)
                    {
                        return true;
                    }
                    return false;
                }
                catch (System.Exception ex)
                {
                    // Any other failure, such as a copy or firewall error, is logged and reported
                    // as false.
                    MireRa.CommonUtils.Logger.Log.Error("启动流媒体服务器失败,异常信息:" + ex.ToString());
                    return false;
                }
            }
        }

        private static void CheckLivePath(string nginxFileBaseDirTmp)
        {
            if (!System.IO.Directory.Exists(Path.Combine(nginxFileBaseDirTmp, "live")))
            {
                var liveDir = new DirectoryInfo(Path.Combine(nginxFileBaseDirTmp, "live"));
                liveDir.Create();
            }
        }

        /// <summary>
        /// A copy counts as complete only when nginx.exe, conf\mime.types and conf\nginx.conf exist
        /// as files and logs and live exist as folders; the first missing entry returns false.
        /// </summary>
        private static bool CheckServerPath(string serverBaseDirPath)
        {
            if (!System.IO.File.Exists(Path.Combine(serverBaseDirPath, "nginx.exe")))
            {
                return false;
            }
            if (!System.IO.File.Exists(Path.Combine(serverBaseDirPath, "conf\\mime.types")))
            {
                return false;
            }
            if (!System.IO.File.Exists(Path.Combine(serverBaseDirPath, "conf\\nginx.conf")))
            {
                return false;
            }
            if (!System.IO.Directory.Exists(Path.Combine(serverBaseDirPath, "logs")))
            {
                return false;
            }
            if (!System.IO.Directory.Exists(Path.Combine(serverBaseDirPath, "live")))
            {
                return false;
            }
            return true;
        }

        const string NginxProcessName = "nginx";

        /// <summary>
        /// Kills and disposes each process named nginx; a kill that throws, for example because the
        /// process already exited, is ignored and the next one is tried.
        /// </summary>
        public static void StopServer()
        {
            Process[] processes = Process.GetProcessesByName(NginxProcessName);
            if (processes != null)
            {
                foreach (var item in processes)
                {
                    try
                    {
                        item.Kill();
                    }
                    catch
                    {

                    }
                    item.Dispose();
                }
            }
        }

        /// <summary>
        /// True only when exactly two processes named nginx exist; none, one, or three or more give
        /// false.
        /// </summary>
        public static bool IsStartupServer
        {
            get
            {
                Process[] processes = Process.GetProcessesByName(NginxProcessName);
                if (processes != null)
                {
                    if (processes.Length == 2)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Rtmp服务监听的端口
        /// </summary>
        public static ushort RtmpServerPort
        {
            get
            {
                return 8935;
            }
        }

        /// <summary>
        /// 直播的应用HOST
        /// </summary>
        public static string LiveApplicationName
        {
            get
            {
                return "live";
            }
        }

        /// <summary>
        /// 直播的应用实例名
        /// </summary>
        public static string LiveStreamName
        {
            get
            {
                return "stream";
            }
        }

        /// <summary>
        /// 获取客户端订阅的URL
        /// </summary>
        public static string ClientSubscribeUrl
        {
            get
            {
                string result = string.Empty;
                result = @"rtmp://localhost:" + RtmpServerPort + @"/" + LiveApplicationName + @"/" + LiveStreamName;
                return result;
            }
        }

        /// <summary>
        /// 启动直播流播放器
        /// </summary>
        /// <param name="width"></param>
        /// <param name="heght"></param>
        public static void ShowRtmpPlayerWindow(int width, int heght)
        {
            // The player path is built from the calling assembly's location, not the executing
            // one, so it depends on which assembly calls this method.
            string playerPath = Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetCallingAssembly().Location), @"Resources\rtmpplayer", "RTMPPlayer.exe");

            System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo();
            psi.FileName = playerPath;
            psi.UseShellExecute = false;
            // The URL is quoted as the first argument, followed by the same muteon flag
            // RtmpPlayerSetting passes for a zero volume.
            psi.Arguments = "\"" + ClientSubscribeUrl + "\" muteon";

            // The launch runs on a thread-pool task, so this method returns before the player
            // starts and a failure is only logged.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    MireRa.CommonUtils.Logger.Log.Info(@"启动RtmpPlayer:{0}", psi.Arguments);
                    System.Diagnostics.Process.Start(psi);
                }
                catch (System.Exception ex)
                {
                    MireRa.CommonUtils.Logger.Log.Error("启动RtmpPlayer失败,异常信息:" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 关闭直播流播放器
        /// </summary>
        public static void CloseRtmpPlayerWindow()
        {
            // Kills every RTMPPlayer process, whoever started it, ignoring kill failures and
            // disposing each handle.
            Process[] processes = Process.GetProcessesByName(@"RTMPPlayer");
            if (processes != null)
            {
                foreach (var item in processes)
                {
                    try
                    {
                        MireRa.CommonUtils.Logger.Log.Info(@"关闭RtmpPlayer进程");
                        item.Kill();
                    }
                    catch
                    {
                    }
                    item.Dispose();
                }
            }
        }

        /// <summary>
        /// 调整直播相关参数
        /// </summary>
        /// <param name="volume"></param>
        public static void RtmpPlayerSetting(double volume)
        {
            // Does nothing unless a player is already running; it then launches RTMPPlayer.exe
            // again with only the mute flag as argument.
            var rtmpPlayer = Process.GetProcessesByName(@"RTMPPlayer");
            if (rtmpPlayer != null && rtmpPlayer.Length > 0)
            {
                //设置声音大小，中间状态
                string arguments = volume == 0 ? "muteon" : "muteoff";

                // Only a volume of exactly 0 selects muteon; any other value, negative included,
                // selects muteoff, and the path is resolved from the calling assembly as in
                // ShowRtmpPlayerWindow.
                string playerPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetCallingAssembly().Location), @"Resources\rtmpplayer", "RTMPPlayer.exe");

                System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo();
                psi.FileName = playerPath;
                psi.UseShellExecute = false;
                psi.Arguments = arguments;

                // As when showing the player, the launch runs on a task and failures are only
                // logged.
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    try
                    {
                        MireRa.CommonUtils.Logger.Log.Info(@"设置直播参数RtmpPlayer:{0}", psi.Arguments);
                        System.Diagnostics.Process.Start(psi);
                    }
                    catch (System.Exception ex)
                    {
                        MireRa.CommonUtils.Logger.Log.Error("设置直播参数RtmpPlayer失败,异常信息:" + ex.ToString());
                    }
                });
            }
        }

        /// <summary>
        /// 获取最后一个直播HLS视频文件的路径
        /// </summary>
        /// <returns></returns>
        public static string GetLastLiveVideo()
        {
            // Reads the live folder of the server copy, not the bundled one; an absent or empty
            // folder returns an empty string.
            string serverBasePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData, Environment.SpecialFolderOption.DoNotVerify), "Nginx");
            if (System.IO.Directory.Exists(Path.Combine(serverBasePath, "live")))
            {
                var liveDir = new DirectoryInfo(Path.Combine(serverBasePath, "live"));
                var liveVideoFiles = liveDir.GetFiles();
                if (liveVideoFiles != null && liveVideoFiles.Count() > 0)
                {
                    // Sorting ascending by last write time puts the newest file last, so Last
                    // returns the most recently written file.
                    Array.Sort(liveVideoFiles, delegate(FileInfo x, FileInfo y)
                    {
                        return x.LastWriteTime.CompareTo(y.LastWriteTime);
                    });
                    return liveVideoFiles.Last().FullName;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取一个时间段内的直播视频文件
        /// </summary>
        /// <param name="startDT"></param>
        /// <param name="endDT"></param>
        /// <returns></returns>
        public static string GetLiveVideoByTimePeriod(DateTime? startDT,DateTime? endDT)
        {
            // Both bounds are required; if either is null the result is an empty string.
            if (startDT.HasValue && endDT.HasValue)
            {
                string serverBasePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData, Environment.SpecialFolderOption.DoNotVerify), "Nginx");
                if (System.IO.Directory.Exists(Path.Combine(serverBasePath, "live")))
                {
                    // The window is widened by two seconds on each side: 10:00:00 to 10:05:00
                    // becomes 09:59:58 to 10:05:02, so a file written at 10:05:01 still matches.
                    startDT = startDT.Value.AddSeconds(-2);
                    endDT = endDT.Value.AddSeconds(2);
                    var liveDir = new DirectoryInfo(Path.Combine(serverBasePath, "live"));
                    var liveVideoFiles = liveDir.GetFiles();
                    if (liveVideoFiles != null && liveVideoFiles.Count() > 0)
                    {
                        // Returns the first file, in the order GetFiles lists them, whose last
                        // write time falls inside the widened window inclusively; the files are
                        // not sorted, so with several matches it is not necessarily the earliest
                        // or newest.
                        foreach (var item in liveVideoFiles)
                        {
                            if (item.LastWriteTime.CompareTo(startDT) >= 0)
                            {
                                if (item.LastWriteTime.CompareTo(endDT) <= 0)
                                {
                                    return item.FullName;
                                }
                            }
                        }
                    }
                }
            }
            return string.Empty;
        }
    }
}
