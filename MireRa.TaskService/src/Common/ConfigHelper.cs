using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace MireRa.TaskService.Common
{
    /// <summary>
    /// Settings of the service: its own appSettings (Get) and the main program's config
    /// MireRaApp.exe.config in the same folder (MireRaConfiguration), which holds the server domains.
    /// </summary>
    public static class ConfigHelper
    {
        /// <summary>
        /// The appSettings value converted to T; defaultValue when it is missing or not a T.
        /// </summary>
        public static T Get<T>(string key, T defaultValue)
        {
            string value = ConfigurationManager.AppSettings[key];
            if (string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }
            try
            {
                return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Opened on every read, so values the main program saves are seen without a restart.
        /// </summary>
        public static Configuration MireRaConfiguration
        {
            get
            {
                string runpath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                var map = new ExeConfigurationFileMap { ExeConfigFilename = Path.Combine(runpath, "MireRaApp.exe.config") };
                return ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            }
        }
    }
}
