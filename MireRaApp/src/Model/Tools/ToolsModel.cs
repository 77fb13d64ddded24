using newtonsoft = Newtonsoft.Json;

namespace MireRa.Model.Tools
{
    /// <summary>
    /// 工具插件类模型
    /// </summary>
    [System.Serializable]
    public class ToolsModel
    {
        /// <summary>
        /// 插件唯一ID
        /// </summary>
        [newtonsoft.JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        /// <summary>
        /// 插件名称
        /// </summary>
        [newtonsoft.JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// 插件版本
        /// </summary>
        [newtonsoft.JsonProperty(PropertyName = "version")]
        public string Version { get; set; }

        /// <summary>
        /// 插件类别：class->课堂上使用的插件  mgr->课程管理中使用的插件
        /// </summary>
        [newtonsoft.JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        /// <summary>
        /// 插件图标
        /// </summary>
        [newtonsoft.JsonProperty(PropertyName = "icon")]
        public string Icon { get; set; }

        /// <summary>
        /// 插件主程序
        /// </summary>
        [newtonsoft.JsonProperty(PropertyName = "assembly")]
        public string Assembly { get; set; }

        /// <summary>
        /// 插件入口类
        /// </summary>
        [newtonsoft.JsonProperty(PropertyName = "entry")]
        public string Entry { get; set; }
    }
}
