/*
 * Runs a WMI query that selects all properties of the class named by the enum value, and turns
 * each returned object into a dictionary from property name to value. The searcher, the result
 * collection and each object are disposed once they are finished with, so only the copied property
 * values remain.
 */
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace BelraTro.MireRa.Communication.Toolkit.Management
{
    public static class ManagementObjectSearcherHelper
    {
        private const string querySentence = "select * from ";

        /// <summary>
        /// WMI,获取各类硬件信息
        /// </summary>
        /// <param name="managementObjectType"></param>
        /// <returns></returns>
        public static List<Dictionary<string, object>> GetWMIInfo(ManagementObjectType managementObjectType)
        {
            var result = new List<Dictionary<string, object>>();
            // The enum member's name is used as the WMI class name; a member named Win32_Processor
            // would give "select * from Win32_Processor".
            using (var managementObjectSearcher = new ManagementObjectSearcher(querySentence + managementObjectType.ToString()))
            {
                using (var managementObjectCollection = managementObjectSearcher.Get())
                {
                    foreach (var managementBaseObject in managementObjectCollection)
                    {
                        var managementBaseObjectItem = new Dictionary<string, object>();
                        using (managementBaseObject)
                        {
                            var propertyDatas = managementBaseObject.Properties;
                            if (propertyDatas != null)
                            {
                                foreach (var propertyData in propertyDatas)
                                {
                                    // Values are copied as returned, so a property with no value
                                    // is stored as null.
                                    managementBaseObjectItem[propertyData.Name] = propertyData.Value;
                                }
                            }
                        }
                        result.Add(managementBaseObjectItem);
                    }
                }
            }
            return result;
        }
    }
}
