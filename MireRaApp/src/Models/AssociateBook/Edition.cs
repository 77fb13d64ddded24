/*
 * Holds an edition record that Newtonsoft.Json reads from the editionId, editionName and sortNum
 * keys, with sortNum as an integer.
 */
using System;
using Newtonsoft.Json;
namespace MireRa.Models.AssociateBook
{
    [Serializable]
    public class Edition
    {
        [JsonProperty("editionId")]
        public string EditionId { get; set; }

        [JsonProperty("editionName")]
        public string EditionName { get; set; }

        [JsonProperty("sortNum")]
        public int SortNum { get; set; }
    }
}
