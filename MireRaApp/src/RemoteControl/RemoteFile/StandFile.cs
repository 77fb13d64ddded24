/*
 * Plain file record used by the cache and the URL handler, and written to the .minfo and .uinfo
 * sidecars under its lowercase property names. totalByteCount reads and writes the same value as
 * fileSize.
 */
namespace MireRa.RemoteControl.RemoteFile
{
    /// <summary>
    /// 处理的文件对象
    /// </summary>
    public class StandFile
    {
        public int fid { set; get; }
        public string fileName { set; get; }
        public string fileExt { set; get; }
        public int filePos { set; get; }
        public int fileSize { set; get; }
        public string md5 { set; get; }
        public string url { set; get; }
        public string fullName { set; get; }
        public int source { set; get; }

        public int totalByteCount
        {
            set { fileSize = value; }
            get { return fileSize; }
        }

    }
}
