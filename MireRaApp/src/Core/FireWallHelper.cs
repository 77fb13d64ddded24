/*
 * Manages Windows Firewall exceptions through the HNetCfg COM objects. It reads whether the
 * current profile's firewall is on, looks up, adds, enables and removes authorized applications,
 * and adds or removes globally open ports. Each public method creates its own manager object, so
 * calls share no state. EnsureAppAllow is the high-level path: it inspects the rules itself, makes
 * each change by launching MireRa.SystemManager.exe from beside this assembly with a switch and
 * the escaped path, then searches again to report the outcome. CheckEnvironment reports whether
 * that helper executable is present.
 */
using MireRa.CommonUtils.Logger;
using NetFwTypeLib;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

namespace MireRa.Core
{
    /// <summary>
    /// 本地允许访问类
    /// 兼容xp以上操作系统
    /// </summary>
    public static class FireWallHelper
    {
        /// <summary>
        /// 检查防火墙服务状态
        /// </summary>
        /// <returns></returns>
        public static bool CheckEnvironment()
        {
            // The path is built from the executing assembly's directory, not the working
            // directory, and matches the path SudoProcess launches.
            string systemManagerPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "MireRa.SystemManager.exe");
            return File.Exists(systemManagerPath);
        }

        /// <summary>
        /// 检查或设置本地信任应用程序
        /// </summary>
        /// <returns></returns>
        public static bool EnsureAppAllow(string appPath)
        {
            try
            {
                // When the current profile's firewall is off, nothing is changed and the method
                // returns true, because no exception is needed.
                if (NetFwEnable())
                {
                    // An existing entry is only re-enabled and a missing one is added. Both
                    // changes go through the helper process, not through the COM calls in this
                    // class.
                    var env = NetFwSearch(appPath);
                    if (env != null)
                    {
                        if (!env.Enabled)
                        {
                            // The path is escaped so it stays a single argument. For example, each
                            // space in C:\Program Files\a.exe reaches the helper as %20.
                            SudoProcess($"-fireWallEnable {Uri.EscapeDataString(appPath)}");
                        }
                    }
                    else
                    {
                        SudoProcess($"-fireWallAdd {Uri.EscapeDataString(appPath)}");
                    }
                    // NetFwAllow returns false while the private or public profile firewall is on,
                    // so in that case the helper is also asked to run its allow action.
                    if (!NetFwAllow())
                    {
                        SudoProcess($"-fireWallAllow {Uri.EscapeDataString(appPath)}");
                    }

                    // The rules are read again because the helper runs in another process, so its
                    // outcome can only be seen in the firewall state. SudoProcess waits at most 10
                    // seconds, so a slower helper can make this return false.
                    env = NetFwSearch(appPath);
                    return env != null && env.Enabled;
                }
                return true;
            }
            catch (COMException)
            {
                //HRESULT: 0x80070490 UAC 关闭导致调用失败，信任成功
                return true;
            }
            catch (Win32Exception w)
            {
                //UAC 用户取消等原因导致调用失败，必须人工其它操作添加信任
                Log.Error($"FireWallHelper EnsureAppAllow, UAC 用户取消等原因导致调用失败", w);
                // Only this branch reports failure. COM errors and all other exceptions are
                // treated as success.
                return false;
            }
            catch (Exception)
            {
                // 防火墙调用失败，非管理员权限，认为信任成功
                return true;
            }
        }

        /// <summary>
        /// 添加端口
        /// </summary>
        /// <param name="name">名字</param>
        /// <param name="port">端口号</param>
        /// <param name="protocol">协议（TCP or UDP）</param>
        public static void NetFwAddPorts(string name, int port, string protocol)
        {
            //取得防火墙管理对象
            INetFwMgr firewallManager = (INetFwMgr)Activator.CreateInstance(NetFwProgID.GetTypeFromProgID("HNetCfg.FwMgr"));
            //创建端口对象
            INetFwOpenPort openPort = (INetFwOpenPort)Activator.CreateInstance(NetFwProgID.GetTypeFromProgID("HNetCfg.FwOpenPort"));
            openPort.Name = name;
            // The protocol text is compared after ToUpper. "tcp" and "TCP" select TCP, and any
            // other value, such as "udp" or "icmp", selects UDP.
            openPort.Port = port;
            //判断是什么协议
            if (protocol.ToUpper() == "TCP")
                openPort.Protocol = NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP;
            else
                openPort.Protocol = NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP;
            //端口的作用域为所有计算机
            openPort.Scope = NET_FW_SCOPE_.NET_FW_SCOPE_ALL;
            //是否立即启用
            openPort.Enabled = true;
            // The entry is fully built before the duplicate check. It is added only when no open
            // port has the same number and protocol. The name plays no part in the match.
            bool portAlreadyOpen = false;
            //检查端口是否已经开启
            foreach (INetFwOpenPort existingPort in firewallManager.LocalPolicy.CurrentProfile.GloballyOpenPorts)
            {
                // Both sides use the same protocol enum, so port 8080 open for UDP does not count
                // as a match for port 8080 on TCP.
                if (existingPort.Port == openPort.Port && existingPort.Protocol == openPort.Protocol)
                {
                    portAlreadyOpen = true;
                    break;
                }
            }
            if (portAlreadyOpen)
            {
                // A duplicate is only logged. The existing entry's name, scope and enabled state
                // stay as they are.
                Log.Info("exist");
            }
            //将端口添加到防火墙并且是开启状态
            if (!portAlreadyOpen)
            {
                firewallManager.LocalPolicy.CurrentProfile.GloballyOpenPorts.Add(openPort);
            }
        }

        /// <summary>
        /// 添加应用程序
        /// </summary>
        /// <param name="name">名字</param>
        /// <param name="executablePath">完全限定路径</param>
        public static void NetFwAddApps(string name, string executablePath)
        {
            INetFwMgr objNetFwMgr = (INetFwMgr)Activator.CreateInstance(NetFwProgID.GetTypeFromProgID("HNetCfg.FwMgr"));
            INetFwAuthorizedApplication objFwApp = (INetFwAuthorizedApplication)Activator
                .CreateInstance(NetFwProgID.GetTypeFromProgID("HNetCfg.FwAuthorizedApplication"));
            // The lookup uses only the executable path, ignoring case. The name is used only when
            // a new entry is created.
            objFwApp.Name = name;
            objFwApp.ProcessImageFileName = executablePath;
            objFwApp.Enabled = true;

            INetFwAuthorizedApplication objFwAuthorizedApplication = NetFwSearch(objNetFwMgr, objFwApp.ProcessImageFileName);
            if (objFwAuthorizedApplication == null)
            {
                objNetFwMgr.LocalPolicy.CurrentProfile.AuthorizedApplications.Add(objFwApp);
            }
            else
            {
                // An existing entry keeps its name and other settings. Only its Enabled flag is
                // switched on, directly on the policy entry.
                objFwAuthorizedApplication.Enabled = true;
            }
        }

        /// <summary>
        /// 删除端口
        /// </summary>
        /// <param name="port">端口</param>
        /// <param name="protocol">端口协议(TCP/UDP)</param>
        public static void NetFwDelApps(int port, string protocol)
        {
            // Like NetFwAddPorts, this match is case-insensitive.
            INetFwMgr fw = (INetFwMgr)Activator.CreateInstance(NetFwProgID.GetTypeFromProgID("HNetCfg.FwMgr"));
            // As in NetFwAddPorts, any protocol text other than TCP selects the UDP entry.
            if (protocol.ToUpper() == "TCP")
                fw.LocalPolicy.CurrentProfile.GloballyOpenPorts.Remove(port, NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP);
            else
                fw.LocalPolicy.CurrentProfile.GloballyOpenPorts.Remove(port, NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP);

        }
        /// <summary>
        /// 删除应用程序
        /// </summary>
        /// <param name="executablePath">完全限定路径</param>
        public static void NetFwDelApps(string executablePath)
        {
            // The path goes straight to the collection's Remove, without the NetFwSearch lookup
            // that the add path uses.
            INetFwMgr fw = (INetFwMgr)Activator.CreateInstance(NetFwProgID.GetTypeFromProgID("HNetCfg.FwMgr"));
            fw.LocalPolicy.CurrentProfile.AuthorizedApplications.Remove(executablePath);
        }

        /// <summary>
        /// 是否允许本地程序
        /// </summary>
        /// <returns></returns>
        public static bool NetFwExists(string executablePath)
        {
            var netFwMgr = (INetFwMgr)Activator.CreateInstance(NetFwProgID.GetTypeFromProgID("HNetCfg.FwMgr"));
            // Returns true when any authorized application on the current profile has this image
            // path, whatever its Enabled flag.
            return NetFwSearch(netFwMgr, executablePath) != null;
        }

        /// <summary>
        /// 根据防火墙的类型判断防火墙是否开启
        /// </summary>
        /// <returns></returns>
        public static bool NetFwEnable()
        {
            var netFwMgr = (INetFwMgr)Activator.CreateInstance(NetFwProgID.GetTypeFromProgID("HNetCfg.FwMgr"));
            // Reads only the current profile. NetFwAllow instead checks the private and public
            // profiles through the newer policy object.
            return netFwMgr.LocalPolicy.CurrentProfile.FirewallEnabled;
        }

        /// <summary>
        /// A fresh manager is created on every call, so EnsureAppAllow's second search sees any
        /// change the helper has already made.
        /// </summary>
        public static INetFwAuthorizedApplication NetFwSearch(string executablePath)
        {
            var netFwMgr = (INetFwMgr)Activator.CreateInstance(NetFwProgID.GetTypeFromProgID("HNetCfg.FwMgr"));
            return NetFwSearch(netFwMgr, executablePath);
        }

        /// <summary>
        /// 返回程序是否已经允许
        /// </summary>
        /// <returns></returns>
        private static INetFwAuthorizedApplication NetFwSearch(INetFwMgr netFwMgr, string executablePath)
        {
            // A linear scan that returns the first entry whose path matches, ignoring case; for
            // example, c:\app\x.exe matches C:\App\X.exe. It returns null when nothing matches.
            foreach (INetFwAuthorizedApplication apps in netFwMgr.LocalPolicy.CurrentProfile.AuthorizedApplications)
            {
                if (string.Equals(executablePath, apps.ProcessImageFileName, StringComparison.InvariantCultureIgnoreCase))
                {
                    return apps;
                }
            }
            return null;
        }

        private static void SudoProcess(string param)
        {
            try
            {
                string systemManagerPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "MireRa.SystemManager.exe");
                // Shell execution is used with a hidden window. The wait is capped at 10 seconds
                // and its result is not checked, so a helper that is still running is simply left
                // to finish.
                Process.Start(new ProcessStartInfo()
                {
                    UseShellExecute = true,
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    WorkingDirectory = Environment.CurrentDirectory,
                    FileName = systemManagerPath,
                    Arguments = param,
                }).WaitForExit(10000);
            }
            catch (Exception e)
            {
                // The failure is logged with its arguments and then passed on, so the catch blocks
                // in EnsureAppAllow decide the result by exception type.
                Log.Error($"SudoProcess Param: {param}", e);
                throw e;
            }
        }

        private static void AddDirectorySecurity(string FileName, string Account, FileSystemRights Rights, AccessControlType ControlType)
        {
            try
            {
                DirectoryInfo dInfo = new DirectoryInfo(FileName);
                DirectorySecurity dSecurity = dInfo.GetAccessControl();
                dSecurity.AddAccessRule(new FileSystemAccessRule(Account, Rights, InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit, PropagationFlags.None, ControlType));
                dInfo.SetAccessControl(dSecurity);
            }
            catch (Exception e)
            {
                Log.Error("文件夹设置权限失败", e);
            }
        }

        private static bool NetFwAllow()
        {
            // Uses the per-profile policy object, which is separate from the INetFwMgr used by the
            // other methods.
            var fwPolicy2 = (INetFwPolicy2)Activator.CreateInstance(NetFwProgID.GetTypeFromProgID("HNetCfg.FwPolicy2"));

            if (fwPolicy2 == null)
            {
                return false;
            }
            //无法开启防火墙，升级获得无渠道，不能设置信任
            if (fwPolicy2.get_FirewallEnabled(NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PRIVATE)
                || fwPolicy2.get_FirewallEnabled(NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PUBLIC))
            {
                // True is returned only when both the private and the public profile firewalls are
                // off.
                return false;
            }
            return true;
        }
    }

}
