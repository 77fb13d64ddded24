/*
 * Holds a volume record that Newtonsoft.Json reads from the volumeId, volumeName and sortNum keys,
 * with sortNum as an integer.
 */
using System;
using Newtonsoft.Json;
namespace MireRa.Models.AssociateBook
{
    [Serializable]
    public class Volume
    {
        [JsonProperty("volumeId")]
        public string VolumeId { get; set; }

        [JsonProperty("volumeName")]
        public string VolumeName { get; set; }

        [JsonProperty("sortNum")]
        public int SortNum { get; set; }
    }
}
