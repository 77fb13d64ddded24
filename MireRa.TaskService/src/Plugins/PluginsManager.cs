using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;

namespace MireRa.TaskService.Plugins
{
    /// <summary>
    /// Loads the plug-ins listed in the service config's section "TaskConfig" (TaskConfigSection):
    /// each Path assembly (relative to the service folder) is loaded, its MainClass created as an
    /// IPluginModule and initialized. A plug-in that fails to load is logged and left out.
    /// </summary>
    public sealed class PluginsManager
    {
        public static PluginsManager Instance { get; } = new PluginsManager();

        public List<IPluginModule> PluginModuleList { get; } = new List<IPluginModule>();

        private PluginsManager()
        {
        }

        public void LoadAllAssembly()
        {
            var section = ConfigurationManager.GetSection("TaskConfig") as TaskConfigSection;
            if (section == null)
            {
                return;
            }
            string runpath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            foreach (PluginConfigElement element in section.Plugins)
            {
                var config = new PluginConfig { Name = element.Name, MainModulePath = Path.Combine(runpath, element.Path), MainClass = element.MainClass };
                try
                {
                    var assembly = Assembly.LoadFrom(config.MainModulePath);
                    var module = (IPluginModule)Activator.CreateInstance(assembly.GetType(config.MainClass, true));
                    module.Initialize();
                    PluginModuleList.Add(module);
                }
                catch (Exception ex)
                {
                    Logger.Log.Error("加载插件失败:" + config.Name, ex);
                }
            }
        }
    }
}
