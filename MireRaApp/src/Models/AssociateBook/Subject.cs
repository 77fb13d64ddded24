/*
 * Holds a subject record that Newtonsoft.Json reads from the subjectId, subjectName and sortNum
 * keys, with sortNum as an integer.
 */
using System;
using Newtonsoft.Json;
namespace MireRa.Models.AssociateBook
{
    [Serializable]
    public class Subject
    {
        [JsonProperty("subjectId")]
        public string SubjectId { get; set; }

        [JsonProperty("subjectName")]
        public string SubjectName { get; set; }

        [JsonProperty("sortNum")]
        public int SortNum { get; set; }
    }
}
