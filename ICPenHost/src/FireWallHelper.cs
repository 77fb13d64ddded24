/*
 * Manages the Windows Firewall authorized-applications list through the HNetCfg COM manager. Each
 * private helper creates its own manager instance and works on the current profile, matching
 * entries by executable path. EnsureAppAllow enables an existing entry or adds a new one, then
 * searches again to confirm the result. IsNeedToEnableAppAllow is the matching read-only test.
 * Both treat a disabled firewall as needing nothing. On any exception, however, the ensure path
 * reports failure, while the check reports that work is needed.
 */
using System;
using NetFwTypeLib;

namespace Quanevel.InteractiveClassroom.BuletoothPen.ICPenHost
{
    public static class FireWallHelper
    {
        #region 创建防火墙应用列列表
        /// <summary>
        /// Returns true when the firewall is disabled, or when an enabled entry for appPath exists
        /// after the change. Returns false on any exception.
        /// </summary>
        public static bool EnsureAppAllow(string friendlyName, string appPath)
        {
            try
            {
                if (NetFwEnable())
                {
                    INetFwAuthorizedApplication app = NetFwSearch(appPath);
                    if (app != null)
                    {
                        if (!app.Enabled)
                        {
                            app.Enabled = true;
                        }
                    }
                    else
                    {
                        NetFwAddApps(friendlyName, appPath);
                    }
                    // The search is repeated after the modification, so the result reflects what
                    // the profile now holds rather than assuming the write took effect.
                    app = NetFwSearch(appPath);
                    return (app != null && app.Enabled);
                }
                else
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Builds the new entry before searching. If an entry with the same path is already
        /// present, it is enabled instead of being added a second time.
        /// </summary>
        private static void NetFwAddApps(string name, string executablePath)
        {
            Type netFwMgrType = NetFwProgID.GetTypeFromProgID("HNetCfg.FwMgr");
            INetFwMgr netFwMgr = (INetFwMgr)Activator.CreateInstance(netFwMgrType);
            Type objectOfTheClassToCreate = NetFwProgID.GetTypeFromProgID("HNetCfg.FwAuthorizedApplication");
            INetFwAuthorizedApplication netFwApplication = (INetFwAuthorizedApplication)Activator.CreateInstance(objectOfTheClassToCreate);
            netFwApplication.Name = name;
            netFwApplication.ProcessImageFileName = executablePath;
            netFwApplication.Enabled = true;

            var appExist = NetFwSearch(netFwMgr, netFwApplication.ProcessImageFileName);
            if (appExist == null)
            {
                netFwMgr.LocalPolicy.CurrentProfile.AuthorizedApplications.Add(netFwApplication);
            }
            else
            {
                appExist.Enabled = true;
            }
        }
        private static bool NetFwEnable()
        {
            Type netFwMgrType = NetFwProgID.GetTypeFromProgID("HNetCfg.FwMgr");
            INetFwMgr netFwMgr = (INetFwMgr)Activator.CreateInstance(netFwMgrType);
            return netFwMgr.LocalPolicy.CurrentProfile.FirewallEnabled;
        }
        private static INetFwAuthorizedApplication NetFwSearch(string executablePath)
        {
            Type netFwMgrType = NetFwProgID.GetTypeFromProgID("HNetCfg.FwMgr");
            INetFwMgr netFwMgr = (INetFwMgr)Activator.CreateInstance(netFwMgrType);
            return NetFwSearch(netFwMgr, executablePath);
        }
        private static INetFwAuthorizedApplication NetFwSearch(INetFwMgr netFwMgr, string executablePath)
        {
            // A linear scan over the profile's entries that returns the first match, or null when
            // none matches.
            foreach (INetFwAuthorizedApplication application in netFwMgr.LocalPolicy.CurrentProfile.AuthorizedApplications)
            {
                // The comparison ignores case, so "C:\App\X.exe" matches "c:\app\x.EXE". A path
                // written in another form, such as a relative path, does not match.
                if (string.Equals(executablePath, application.ProcessImageFileName, StringComparison.InvariantCultureIgnoreCase))
                {
                    return application;
                }
            }
            return null;
        }

        /// <summary>
        /// A true result means the caller should add or enable the entry: the firewall is on and no
        /// enabled entry exists for appPath.
        /// </summary>
        public static bool IsNeedToEnableAppAllow(string appPath)
        {
            try
            {
                if (NetFwEnable())
                {
                    INetFwAuthorizedApplication app = NetFwSearch(appPath);
                    if (app != null && app.Enabled)
                        return false;
                    else
                        return true;
                }
                else
                {
                    // When the firewall is off, no rule is needed.
                    return false;
                }
            }
            catch
            {
                // An exception, such as a COM failure, counts as needing work.
                return true;
            }
        }
        #endregion
    }
}
