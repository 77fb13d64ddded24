/*
 * Holds one platform's settings as read from JSON, with each property mapped to a camel-case key
 * such as "platformCode" or "loginUrl". Clone gives a separate copy that can be changed without
 * touching the original, and User.Clone uses it to copy its PlatformData.
 */
using Newtonsoft.Json;
using System;

namespace MireRa.TaskService.ClassroomTask
{
    /// <summary>
    /// 平台配置
    /// </summary>
    [Serializable]
    public class PlantForm
    {
        /// <summary>
        /// 平台id
        /// </summary>
        [JsonProperty("id")]
        public string PlantFormId { get; set; }

        /// <summary>
        /// 平台code
        /// </summary>
        [JsonProperty("platformCode")]
        public string LoginPlantFormCode { get; set; }

        /// <summary>
        /// 平台名称
        /// </summary>
        [JsonProperty("platformName")]
        public string PlantFormName { get; set; }

        /// <summary>
        /// 平台状态
        /// </summary>
        [JsonProperty("status")]
        public string Status { get; set; }

        /// <summary>
        /// 平台服务path
        /// </summary>
        [JsonProperty("platformUrl")]
        public string PlantFormUrl { get; set; }

        /// <summary>
        /// 登陆服务URL
        /// </summary>
        [JsonProperty("loginUrl")]
        public string LoginUrl { get; set; }

        /// <summary>
        /// Kept as the raw string from the "encryption" key; nothing in this class interprets it.
        /// </summary>
        [JsonProperty("encryption")]
        public string Encryption { get; set; }

        [JsonProperty("syncTime")]
        public string SyncTime { get; set; }

        /// <summary>
        /// Copies all eight properties one by one. Each is a string, which cannot be changed in
        /// place, so the copy shares no mutable state with the source.
        /// </summary>
        public PlantForm Clone()
        {
            PlantForm plant = new PlantForm()
            {
                PlantFormId = this.PlantFormId,
                LoginPlantFormCode = this.LoginPlantFormCode,
                PlantFormName = this.PlantFormName,
                Status = this.Status,
                PlantFormUrl = this.PlantFormUrl,
                LoginUrl = this.LoginUrl,
                Encryption = this.Encryption,
                SyncTime = this.SyncTime
            };
            return plant;
        }
    }
}
