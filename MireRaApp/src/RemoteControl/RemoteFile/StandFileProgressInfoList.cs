/*
 * Groups the files of one upload session with overall byte totals, percent progress and cancel or
 * error flags. Clone gives event handlers a copy whose list is not affected when files are later
 * added to or removed from the original.
 */
using System.Collections.Generic;

namespace MireRa.RemoteControl.RemoteFile
{
    /// <summary>
    /// 一次上传的文件队列及总进度
    /// </summary>
    public class StandFileProgressInfoList
    {
        private List<StandFileProgressInfo> files = new List<StandFileProgressInfo>();

        public List<StandFileProgressInfo> Files
        {
            get { return files; }
            set { files = value; }
        }

        /// <summary>
        /// 接收会话
        /// </summary>
        public string SessionId { get; set; }

        public long TotalFileSize { get; set; }

        public long TotalFilePos { get; set; }

        /// <summary>
        /// 总进度（0-100）
        /// </summary>
        public double Progress { get; set; }

        public bool IsCancelled { get; set; }

        public bool IsError { get; set; }

        /// <summary>
        /// 复制一份（文件列表另建，文件项共用），供事件外传
        /// </summary>
        public StandFileProgressInfoList Clone()
        {
            StandFileProgressInfoList result = (StandFileProgressInfoList)MemberwiseClone();
            // MemberwiseClone alone would share the list. The new list keeps additions and
            // removals apart, but the StandFileProgressInfo items are still shared, so a changed
            // FilePos shows in both.
            result.files = new List<StandFileProgressInfo>(files);
            return result;
        }

        public override string ToString()
        {
            // E.g. SessionId:s1,Files:2,512/1024,Progress:50,IsCancelled:False,IsError:False.
            return string.Format("SessionId:{0},Files:{1},{2}/{3},Progress:{4},IsCancelled:{5},IsError:{6}",
                SessionId, files.Count, TotalFilePos, TotalFileSize, Progress, IsCancelled, IsError);
        }
    }
}
