/*
 * Holds a period record that Newtonsoft.Json reads from the periodId, periodName and sortNum keys,
 * with sortNum as an integer.
 */
using System;
using Newtonsoft.Json;
namespace MireRa.Models.AssociateBook
{
    [Serializable]
    public class Period
    {
        [JsonProperty("periodId")]
        public string PeriodId { get; set; }

        [JsonProperty("periodName")]
        public string PeriodName { get; set; }

        [JsonProperty("sortNum")]
        public int SortNum { get; set; }
    }
}
