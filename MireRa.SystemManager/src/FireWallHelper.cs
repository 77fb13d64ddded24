/*
 * Reads and changes Windows Firewall settings through its COM interfaces, each method creating its
 * own manager or policy object so no state is held between calls. Two object models are used side
 * by side: INetFwMgr with the current profile's open ports and authorized applications, and
 * INetFwPolicy2 with its rule list. Applications are looked up by executable path with a
 * case-insensitive comparison that returns the first match. Adding an application re-enables an
 * existing entry instead of adding another. The clear methods count rules by path and then remove
 * rules by a name derived from the file's version info.
 */
using System;
using NetFwTypeLib;
using System.IO;
using System.Diagnostics;

namespace MireRa.SystemManager
{
    /// <summary>
    /// 防火墙辅助类
    /// </summary>
    public class FireWallHelper
    {
		/// <summary>
		/// 防火墙是否开启
		/// </summary>
		public static bool IsFireWallEnable()
		{
			// Reports the current profile only; other profiles are not checked.
			INetFwMgr netFwMgr = (INetFwMgr)Activator.CreateInstance(NetFwProgID.GetTypeFromProgID("HNetCfg.FwMgr"));
			if (netFwMgr.LocalPolicy.CurrentProfile.FirewallEnabled == true)	// 防火墙是否开启
				return true;
			return false;
		}

		/// <summary>
		/// 增加开放端口，外部进来的端口管理
		/// </summary>
		/// <param name="name">端口Name(唯一),用于和其他app的同一端口区别</param>
		/// <param name="port">监听的端口,外部进来的端口管理，用于通讯</param>
		/// <param name="protocol">协议 TCP/UDP</param>
		public static void NetFwAddPorts(string name, int port, string protocol)
		{
			INetFwMgr netFwMgr = (INetFwMgr)Activator.CreateInstance(NetFwProgID.GetTypeFromProgID("HNetCfg.FwMgr"));
			INetFwOpenPort portClass = (INetFwOpenPort)Activator.CreateInstance(NetFwProgID.GetTypeFromProgID("HNetCfg.FwOpenPort"));
			portClass.Name = name;
			portClass.Port = port;
			// Any protocol string other than TCP in any letter case, including an empty one, is
			// treated as UDP; a null protocol throws at ToUpper.
			if (protocol.ToUpper() == "TCP")
			{
				portClass.Protocol = NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP;
			}
			else
			{
				portClass.Protocol = NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP;
			}
			portClass.Scope = NET_FW_SCOPE_.NET_FW_SCOPE_ALL;
			portClass.Enabled = true;

			bool portIsExist = false;
			foreach (INetFwOpenPort openPort in netFwMgr.LocalPolicy.CurrentProfile.GloballyOpenPorts)
			{
				if (portClass == openPort)
				{
					portIsExist = true;
					break;
				}
			}
			if (portIsExist == false)
			{
				netFwMgr.LocalPolicy.CurrentProfile.GloballyOpenPorts.Add(portClass);
			}
		}

		/// <summary>
		/// 增加允许访问的程序
		/// </summary>
		/// <param name="name">程序Name(唯一),其他软件不要相同</param>
		/// <param name="executablePath">程序地址 xxx.exe 或者 后面要加上程序的令牌(如：MireRa.PCA.exe|*),不然会有win10的弹出提示</param>
		public static void NetFwAddApps(string name, string executablePath)
		{
			// win8以上操作系统
			INetFwPolicy2 policy2 = (INetFwPolicy2)Activator.CreateInstance(NetFwProgID.GetTypeFromProgID("HNetCfg.FwPolicy2"));
			// The else branch runs only when CreateInstance gives no policy object, and it falls
			// back to the INetFwMgr authorized-application list.
			if (policy2 != null)
			{
				// The lookup uses a separate policy instance and matches ApplicationName ignoring
				// case; when a rule exists only Enabled is set, so its name, profiles and protocol
				// stay unchanged.
				INetFwRule rule = NetFwSearchAd(executablePath);
				if (rule == null)
				{
					INetFwRule firewallRule = (INetFwRule) Activator.CreateInstance(NetFwProgID.GetTypeFromProgID("HNetCfg.FWRule"));
					firewallRule.ApplicationName = executablePath;
					firewallRule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
					firewallRule.Enabled = true;
					firewallRule.InterfaceTypes = "All";
					// The clear methods remove by a name derived from the file, so a rule added
					// here under a different name is not removed by them; the profile mask set
					// below is 6, private (2) plus public (4), leaving out the domain profile (1).
					firewallRule.Name = name;
					//private 特定网络私有（家庭网/工作网）
					//public 公共网络（公共场所）
					//domain specifies that a rule only applies when connected to a domain.
					firewallRule.Profiles = 6;
					//It is a value of 256, which represents all IP protocols.
					firewallRule.Protocol = 256;
					//勾选域，专用，公用全部规则为 7 
					//勾选域规则为 1 
					//勾选专用规则为 2 
					//勾选公用规则为 4
					policy2.Rules.Add(firewallRule);
				}
				else
				{
					rule.Enabled = true;
				}
			}
			else
			{
				// win7以下操作系统
				INetFwMgr netFwMgr = (INetFwMgr)Activator.CreateInstance(NetFwProgID.GetTypeFromProgID("HNetCfg.FwMgr"));
				INetFwAuthorizedApplication app =
					(INetFwAuthorizedApplication)Activator.CreateInstance(
						NetFwProgID.GetTypeFromProgID("HNetCfg.FwAuthorizedApplication"));

				app.Name = name;
				app.ProcessImageFileName = executablePath;
				app.Enabled = true;
				// An existing entry found by path, ignoring case, is only re-enabled; the new app
				// object is then dropped and the stored name is kept.
				INetFwAuthorizedApplication existingApp = NetFwSearch(netFwMgr, app.ProcessImageFileName);
				if (existingApp == null)
				{
					netFwMgr.LocalPolicy.CurrentProfile.AuthorizedApplications.Add(app);
				}
				else
				{
					existingApp.Enabled = true;
				}
			}
		}

		/// <summary>
		/// 删除开放端口，外部进来的端口管理
		/// </summary>
		/// <param name="port">开放的端口</param>
		/// <param name="protocol">协议 TCP/UDP</param>
		public static void NetFwDelApps(int port, string protocol)
		{
			INetFwMgr netFwMgr = (INetFwMgr)Activator.CreateInstance(NetFwProgID.GetTypeFromProgID("HNetCfg.FwMgr"));
			// Like NetFwAddPorts, this match is case-insensitive.
			if (protocol.ToUpper() == "TCP")
			{
				// Removal goes by port number and protocol only; the name given when the port was
				// added plays no part.
				netFwMgr.LocalPolicy.CurrentProfile.GloballyOpenPorts.Remove(port, NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP);
			}
			else
			{
				netFwMgr.LocalPolicy.CurrentProfile.GloballyOpenPorts.Remove(port, NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP);
			}
		}

		/// <summary>
		/// 直接删除防火墙里面该程序
		/// </summary>
		public static void NetFwDelApps(string executablePath)
		{
			INetFwMgr netFwMgr = (INetFwMgr)Activator.CreateInstance(NetFwProgID.GetTypeFromProgID("HNetCfg.FwMgr"));
			// Only the INetFwMgr authorized-application list is touched; INetFwPolicy2 rules for
			// the same program remain.
			INetFwAuthorizedApplications RemoveApps = netFwMgr.LocalPolicy.CurrentProfile.AuthorizedApplications;
			RemoveApps.Remove(executablePath);
		}

		/// <summary>
		/// 是否存在程序防火墙
		/// </summary>
		public static bool NetFwExists(string executablePath)
		{
			INetFwMgr netFwMgr = (INetFwMgr)Activator.CreateInstance(NetFwProgID.GetTypeFromProgID("HNetCfg.FwMgr"));
			// Checks only the INetFwMgr list, so a program that has only INetFwPolicy2 rules
			// reports false; NetFwRuleCount covers those rules.
			INetFwAuthorizedApplication app = NetFwSearch(netFwMgr, executablePath);
			return (app != null);
		}

		/// <summary>
		/// 获取程序防火墙
		/// </summary>
		public static INetFwAuthorizedApplication NetFwSearch(string executablePath)
		{
			INetFwMgr netFwMgr = (INetFwMgr)Activator.CreateInstance(NetFwProgID.GetTypeFromProgID("HNetCfg.FwMgr"));
			return NetFwSearch(netFwMgr, executablePath);
		}

		/// <summary>
		/// Linear scan of the current profile's authorized applications; returns the first whose
		/// image path equals executablePath ignoring case, or null.
		/// </summary>
		private static INetFwAuthorizedApplication NetFwSearch(INetFwMgr netFwMgr, string executablePath)
		{
			foreach (INetFwAuthorizedApplication app in netFwMgr.LocalPolicy.CurrentProfile.AuthorizedApplications)
			{
				if (string.Equals(executablePath, app.ProcessImageFileName, StringComparison.InvariantCultureIgnoreCase))
				{
					return app;
				}
			}
			return null;
		}

		public static INetFwRule NetFwSearchAd(string executablePath)
		{
			INetFwPolicy2 firewallPolicy = (INetFwPolicy2)Activator.CreateInstance(NetFwProgID.GetTypeFromProgID("HNetCfg.FwPolicy2"));
			return NetFwSearchAd(firewallPolicy, executablePath);
		}

		/// <summary>
		/// Same scan over all INetFwPolicy2 rules, whatever their profile, matching
		/// ApplicationName; rules without an application name never match a non-null path.
		/// </summary>
		private static INetFwRule NetFwSearchAd(INetFwPolicy2 firewallPolicy, string executablePath)
		{
			foreach (INetFwRule app in firewallPolicy.Rules)
			{
				if (string.Equals(executablePath, app.ApplicationName, StringComparison.InvariantCultureIgnoreCase))
				{
					return app;
				}
			}
			return null;
		}

		/// <summary>
		/// 使防火墙规则对程序生效
		/// </summary>
		public static void NetFwEnableApps(string executablePath)
		{
			// Only the first matching rule is updated, and other rules for the same path keep
			// their settings; Profiles becomes 6, private plus public.
			INetFwRule rule = NetFwSearchAd(executablePath);
			if (rule != null)
			{
				rule.Enabled = true;
				rule.Profiles = 6;					//勾选全部规则为 7
				rule.Protocol = 256;				//It is a value of 256, which represents all IP protocols.
			}
			else
			{
				// win7以下操作系统
				INetFwAuthorizedApplication app = NetFwSearch(executablePath);
				// Reached only when no INetFwPolicy2 rule matched; the INetFwMgr entry is enabled
				// if one exists, and nothing happens otherwise.
				if (app != null)
				{
					app.Enabled = true;
				}
			}
		}

		public static void ClearNetFwRule(string executablePath)
		{
			int RuleCount = 0;
			INetFwPolicy2 firewallPolicy = (INetFwPolicy2)Activator.CreateInstance(NetFwProgID.GetTypeFromProgID("HNetCfg.FwPolicy2"));
			if (firewallPolicy != null)
			{
				// Rules are counted by path here, but the removal below goes by rule name.
				foreach (INetFwRule app in firewallPolicy.Rules)
				{
					if (string.Equals(executablePath, app.ApplicationName, StringComparison.InvariantCultureIgnoreCase))
					{
						RuleCount++;
					}
				}
				// Removal happens only when there are duplicates; the loop runs RuleCount - 1
				// times, so 3 matching rules give 2 Remove calls.
				if (RuleCount > 1)
				{
					// The name is the file description, else the file name, with MireRaApp mapped
					// to a fixed name; GetVersionInfo throws if executablePath is not an existing
					// file, so this step needs a plain file path.
					string name = FileVersionInfo.GetVersionInfo(executablePath).FileDescription;
					if (string.IsNullOrWhiteSpace(name))
						name = System.IO.Path.GetFileName(executablePath);
					if (name == "MireRaApp.exe" || name == "MireRaApp")
						name = "互动课堂";
					for (int i = 0; i < (RuleCount -1); i++)
					{
						firewallPolicy.Rules.Remove(name);
					}
				}
			}
		}

		public static void ClearAllNetFwRules(string executablePath)
		{
			int RuleCount = 0;
			INetFwPolicy2 firewallPolicy = (INetFwPolicy2)Activator.CreateInstance(NetFwProgID.GetTypeFromProgID("HNetCfg.FwPolicy2"));
			if (firewallPolicy != null)
			{
				foreach (INetFwRule app in firewallPolicy.Rules)
				{
					if (string.Equals(executablePath, app.ApplicationName, StringComparison.InvariantCultureIgnoreCase))
					{
						RuleCount++;
					}
				}
				// Unlike ClearNetFwRule, this runs for any match and calls Remove once per counted
				// rule, e.g. 2 matches give 2 calls, using the same name derivation.
				if (RuleCount > 0)
				{
					string name = FileVersionInfo.GetVersionInfo(executablePath).FileDescription;
					if (string.IsNullOrWhiteSpace(name))
						name = System.IO.Path.GetFileName(executablePath);
					if (name == "MireRaApp.exe" || name == "MireRaApp")
						name = "互动课堂";
					for (int i = 0; i < RuleCount; i++)
					{
						firewallPolicy.Rules.Remove(name);
					}
				}
			}
		}

		/// <summary>
		/// Returns 0 when no policy object is obtained or no rule's ApplicationName matches; rules
		/// from every profile are counted.
		/// </summary>
		public static int NetFwRuleCount(string executablePath)
		{
			int RuleCount = 0;
			INetFwPolicy2 firewallPolicy = (INetFwPolicy2)Activator.CreateInstance(NetFwProgID.GetTypeFromProgID("HNetCfg.FwPolicy2"));
			if (firewallPolicy != null)
			{
				foreach (INetFwRule app in firewallPolicy.Rules)
				{
					if (string.Equals(executablePath, app.ApplicationName, StringComparison.InvariantCultureIgnoreCase))
					{
						RuleCount++;
					}
				}
			}
			return RuleCount;
		}
	}
}
