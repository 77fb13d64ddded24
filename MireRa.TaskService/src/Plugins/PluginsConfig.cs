/*
 * Types for reading a list of plugins from the application configuration file. TaskConfigSection
 * exposes a Plugins collection whose add, clear and remove elements become PluginConfigElement
 * items keyed by Name, each with Name, Path and MainClass attributes. PluginConfig is a plain
 * class with matching name, module path and class fields that carries no configuration binding.
 */
using System;
using System.Configuration;


namespace MireRa.TaskService.Plugins
{
    public class PluginConfig
    {
        public string Name
        {
            get;
            set;
        }
        public string MainModulePath
        {
            get;
            set;
        }
        public string MainClass
        {
            get;
            set;
        }
    }


    public class TaskConfigSection : ConfigurationSection
    {

        /// <summary>
        /// The collection is read from a Plugins element, and the item tags inside it are add,
        /// clear and remove.
        /// </summary>
        [ConfigurationProperty("Plugins", IsDefaultCollection = false)]
        [ConfigurationCollection(typeof(PluginConfigCollection),
            AddItemName = "add",
            ClearItemsName = "clear",
            RemoveItemName = "remove")]
        public PluginConfigCollection Plugins
        {
            get
            {
                return (PluginConfigCollection)base["Plugins"];
            }
        }
    }





    public class PluginConfigCollection : ConfigurationElementCollection
    {
        public PluginConfigCollection() { }



        public PluginConfigElement this[int index]
        {
            get { return (PluginConfigElement)BaseGet(index); }
            set
            {
                // Setting an index replaces the element there: the old one is removed and the new
                // one inserted at the same position.
                if (BaseGet(index) != null)
                    BaseRemoveAt(index);
                BaseAdd(index, value);
            }
        }


        // 添加一个元素
        public void Add(PluginConfigElement serviceConfig)
        {
            BaseAdd(serviceConfig);
        }


        // 清除所有元素
        public void Clear()
        {
            BaseClear();
        }


        // 创建一个新元素
        protected override ConfigurationElement CreateNewElement()
        {
            return new PluginConfigElement();
        }


        // 获取元素的Key
        protected override object GetElementKey(ConfigurationElement element)
        {
            // Name is the key, so Remove by element or by name finds an item by its Name alone.
            return ((PluginConfigElement)element).Name;
        }


        // 删除一个元素
        public void Remove(PluginConfigElement serviceConfig)
        {
            BaseRemove(serviceConfig.Name);
        }


        // 根据索引删除一个元素
        public void RemoveAt(int index)
        {
            BaseRemoveAt(index);
        }

        // 根据名字移除一个元素
        public void Remove(string name)
        {
            BaseRemove(name);
        }

    }








    public class PluginConfigElement : ConfigurationElement
    {
        public PluginConfigElement() { }

        /// <summary>
        /// All three attributes are required in the configuration; the defaults Name and File are
        /// only what a newly built element holds before it is filled.
        /// </summary>
        [ConfigurationProperty("Name", DefaultValue = "Name", IsRequired = true, IsKey = true)]
        public String Name
        {
            get { return (String)this["Name"]; }
            set { this["Name"] = value; }
        }

        [ConfigurationProperty("Path", DefaultValue = "File", IsRequired = true, IsKey = false)]
        public String Path
        {
            get { return (String)this["Path"]; }
            set { this["Path"] = value; }
        }

        [ConfigurationProperty("MainClass", DefaultValue = "File", IsRequired = true, IsKey = false)]
        public String MainClass
        {
            get { return (String)this["MainClass"]; }
            set { this["MainClass"] = value; }
        }
    }

}
