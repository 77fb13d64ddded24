/*
 * Holds the receive state of one file: where it came from, its name, extension and path, progress
 * from 0 to 100, and whether it was cancelled or failed.
 */
namespace MireRa.RemoteControl.RemoteFile
{
    /// <summary>
    /// 标准文件（单个文件）的接收状态
    /// </summary>
    public class StandFileMetadata
    {
        /// <summary>
        /// 文件来源
        /// </summary>
        public enum StandFileSource
        {
            /// <summary>
            /// Zero is also Source's default value, so a new object reports None.
            /// </summary>
            None = 0
        }

        public StandFileSource Source { get; set; }

        public string FileName { get; set; }

        public string FileExt { get; set; }

        /// <summary>
        /// 本地文件路径（Url文件为其地址）
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// 进度（0-100）
        /// </summary>
        public double Progress { get; set; }

        public bool IsCancelled { get; set; }

        public bool IsError { get; set; }
    }
}
