/*
 * Describes one file of an upload queue under the JSON key names the mobile side uses, plus a file
 * stream that JSON skips. ConvertToStandFile copies the JSON-mapped values into a StandFile for
 * caching.
 */
using System.IO;
using Newtonsoft.Json;

namespace MireRa.RemoteControl.RemoteFile
{
    /// <summary>
    /// 文件队列中一个文件的接收进度（移动端以 JSON 列表发来）
    /// </summary>
    public class StandFileProgressInfo
    {
        /// <summary>
        /// The JsonProperty strings, not the C# names, must match the incoming keys; renaming a
        /// property is harmless, changing its string is not.
        /// </summary>
        [JsonProperty("fid")]
        public int Fid { get; set; }

        [JsonProperty("fileName")]
        public string FileName { get; set; }

        [JsonProperty("fileExt")]
        public string FileExt { get; set; }

        [JsonProperty("fileSize")]
        public int FileSize { get; set; }

        /// <summary>
        /// 已接收的字节数
        /// </summary>
        [JsonProperty("filePos")]
        public int FilePos { get; set; }

        [JsonProperty("md5")]
        public string MD5 { get; set; }

        /// <summary>
        /// 本地完整路径
        /// </summary>
        [JsonProperty("fullName")]
        public string FullName { get; set; }

        /// <summary>
        /// 写入中的文件流
        /// </summary>
        [JsonIgnore]
        public FileStream FStream { get; set; }

        /// <summary>
        /// 转换成缓存用的文件对象
        /// </summary>
        public StandFile ConvertToStandFile()
        {
            // FStream is not copied, so the result holds no reference to the open stream.
            return new StandFile
            {
                fid = Fid,
                fileName = FileName,
                fileExt = FileExt,
                fileSize = FileSize,
                filePos = FilePos,
                md5 = MD5,
                fullName = FullName
            };
        }
    }
}
