/*
 * Data contract for an update manifest: package id and hash, a count and the file list, with
 * helpers that split the list by updateType. With DataContract only DataMember members are
 * serialized, so versionCode, updateContent, softName and loginPlatformFlag are neither read from
 * nor written to the payload.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Update
{
    /// <summary>
    /// 更新配置模型
    /// </summary>
    [DataContract]
    public class UpdateConfig
    {

        public string versionCode { get; set; }

        public string updateContent { get; set; }

        public string softName { get; set; }

        public string loginPlatformFlag { get; set; }

        [DataMember]
        public string id { get; set; }

        [DataMember]
        public string packageId { get; set; }

        [DataMember]
        public string packageMd5 { get; set; }

        [DataMember]
        public string count { get; set; }

        private List<UpdateFile> _fileList;

        [DataMember]
        public List<UpdateFile> fileList
        {
            // Created on first read, so the getter never returns null, even when the payload has
            // no list.
            get { return _fileList ?? (_fileList = new List<UpdateFile>()); }
            set { _fileList = value; }
        }

        /// <summary>
        /// 获取新增列表
        /// </summary>
        public List<UpdateFile> AddFileList
        {
            get
            {
                // Matches are exact and case-sensitive: only entries whose updateType is "add" are
                // returned, in a new list on every read.
                return this.fileList.Where(r => r.updateType == "add").ToList();
            }
        }

        /// <summary>
        /// 获取删除列表
        /// </summary>
        public List<UpdateFile> DeleteFileList
        {
            get
            {
                // Same for "delete"; entries with any other updateType appear in neither list.
                return this.fileList.Where(r => r.updateType == "delete").ToList();
            }
        }
    }
}
