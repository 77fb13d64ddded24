/*
 * Keeps a few user preferences in an INI-style file named NetworkSettingPreferences.dat under a
 * Users folder beside the executing assembly: the chosen network card, how students join a class,
 * and the WiFi hotspot name and password. Every property getter and setter goes straight to that
 * file through IniFile inside one shared lock, and this class keeps no copy of the values.
 */
using System;
using System.IO;
using System.Reflection;
using BelraTro.MireRa.Communication.Data.Heartbeat;
using BelraTro.MireRa.Communication.Toolkit.PrivateProfile;

namespace MireRa.Net
{
	/// <summary>
	/// 网络与课堂启动相关的用户设置
	/// </summary>
	public static class NetworkSettingPreferencesConfiguration
	{
		/// <summary>
		/// Static field initializers, including configFile = null, run before this body, so the
		/// IniFile assigned here is the one that stays; the folder is created first if it is
		/// missing.
		/// </summary>
		static NetworkSettingPreferencesConfiguration()
		{
			string configDirPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Users");
			if (!Directory.Exists(configDirPath))
			{
				Directory.CreateDirectory(configDirPath);
			}

			NetworkSettingPreferencesConfiguration.configFile = new IniFile(Path.Combine(configDirPath, configFileName));		
		}

		#region 外部使用属性
		/// <summary>
		/// 用户选中的网卡，指有IP的网卡
		/// </summary>
		public static string NetworkCardIdPreference
		{
			get
			{				
				lock (synInnerLock)
				{
					return configFile.ReadValue(networkCardSectionName, "NetworkCardIdPreference");
				}				
			}
			set
			{
				lock (synInnerLock)
				{
					configFile.WriteValue(networkCardSectionName, "NetworkCardIdPreference", value);
				}
			}
		}

		/// <summary>
		/// 学生加入课堂的方式
		/// </summary>
		public static StudentJoinClassType StudentJoinClassType
		{
			get
			{
				lock (synInnerLock)
				{
					// Blank text or text that is not an integer yields the enum's default. Any
					// integer is cast without a range check, so a stored "7" returns
					// (StudentJoinClassType)7 whether or not such a member exists.
					string v = configFile.ReadValue(classOpSectionName, "StudentJoinClassType");
					if(!string.IsNullOrWhiteSpace(v))
					{
						int jcValue = -1;
						if (int.TryParse(v, out jcValue))
							return (StudentJoinClassType)jcValue;
					}

					return default(StudentJoinClassType);
				}
			}
			set
			{
				lock (synInnerLock)
				{
					// Stored as the enum's integer value in text, which is the form the getter
					// parses back.
					configFile.WriteValue(classOpSectionName, "StudentJoinClassType", ((int)value).ToString());
				}
			}
		}

		/// <summary>
		/// WiFi热点名称
		/// </summary>
		public static string WiFiHotspotName
		{
			get
			{
				lock (NetworkSettingPreferencesConfiguration.synInnerLock)
				{
					return configFile.ReadValue(wiFiHotspotSectionName, "WiFiHotspotName");
				}
			}
			set
			{
				lock (NetworkSettingPreferencesConfiguration.synInnerLock)
				{
					configFile.WriteValue(wiFiHotspotSectionName, "WiFiHotspotName", value);
				}
			}
		}

		/// <summary>
		/// WiFi热点密码
		/// </summary>
		public static string WiFiHotspotPwd
		{
			get
			{
				lock (NetworkSettingPreferencesConfiguration.synInnerLock)
				{
					return configFile.ReadValue(wiFiHotspotSectionName, "WiFiHotspotPwd");
				}
			}
			set
			{
				lock (NetworkSettingPreferencesConfiguration.synInnerLock)
				{
					configFile.WriteValue(wiFiHotspotSectionName, "WiFiHotspotPwd", value);
				}
			}
		}
		#endregion

		#region 内部方法,变量
		/// <summary>
		/// 本地配置保存的文件名
		/// </summary>
		private const string configFileName = "NetworkSettingPreferences.dat";

		/// <summary>
		/// 本地配置保存的文件对象
		/// </summary>
		private static IniFile configFile = null;
		/// <summary>
		/// 内部操作的锁
		/// </summary>
		private static object synInnerLock = new Object();

		/// <summary>
		/// 本地配置保存的文件的“网卡”设置区段名称
		/// </summary>
		private const string networkCardSectionName = "NetworkCardPreference";

		/// <summary>
		/// 本地配置保存的文件的“课堂启动”设置区段名称
		/// </summary>
		private const string classOpSectionName = "ClassOpPreference";

		/// <summary>
		/// 本地配置保存的文件的“WIFI热点”设置区段名称
		/// </summary>
		private const string wiFiHotspotSectionName = "WiFiHotspotPreference";
		#endregion
	}
}
