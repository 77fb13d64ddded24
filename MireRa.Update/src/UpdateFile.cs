/*
 * Data contract for one file in an update manifest, all fields strings: where to download it, its
 * name and its filePath relative to the save folder, its size, its expected MD5 and the updateType
 * that UpdateConfig uses to split additions from deletions.
 */
using System.Runtime.Serialization;

namespace Update
{
    /// <summary>
    /// 需要更新的文件
    /// </summary>
    [DataContract]
    public class UpdateFile
    {

        [DataMember]
        public string pkId { get; set; }

        [DataMember]
        public string softId { get; set; }

        [DataMember]
        public string downloadUrl { get; set; }

        [DataMember]
        public string fileName { get; set; }

        [DataMember]
        public string filePath { get; set; }

        [DataMember]
        public string fileSize { get; set; }

        [DataMember]
        public string fileMd5 { get; set; }

        [DataMember]
        public string updateType { get; set; }

        [DataMember]
        public string createTime { get; set; }

        [DataMember]
        public string absoluteUrl { get; set; }
    }
}
