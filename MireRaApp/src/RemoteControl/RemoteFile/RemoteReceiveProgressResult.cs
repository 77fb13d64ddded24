/*
 * Progress acknowledgement sent to the peer. It extends the base reply with a data object holding
 * current and total byte counts and a finish flag. The size constructor always marks the reply
 * successful and sets IsFinish only when both counts are equal. For example, 0/1200 is unfinished
 * and 1200/1200 is finished.
 */
using Newtonsoft.Json;

namespace MireRa.RemoteControl.RemoteFile
{
    /// <summary>
    /// 回执模型
    /// </summary>
    public class RemoteReceiveProgressResult : RemoteDefaultResult
    {

        /// <summary>
        /// The failure constructor leaves this null, so error replies carry no data object.
        /// </summary>
        [JsonProperty("data")]
        public InnerData Data { set; get; }
        /// <summary>
        /// 远程控制统一的返回数据结构
        /// </summary>
        public RemoteReceiveProgressResult() : base()
        {
        }

        public RemoteReceiveProgressResult(bool isOk, string exMsg = "")
            : base(isOk, exMsg)
        {

        }
        /// <summary>
        /// 接收进度
        /// </summary>
        public RemoteReceiveProgressResult(long currentSize, long totalSize)
            : this(true, "")
        {
            this.Data = new InnerData
            {
                CurrentSize = currentSize,
                TotalSize = totalSize,
                IsFinish = currentSize == totalSize,
            };
        }
		
        public class InnerData
        {
            [JsonProperty("isFinish")]
            public bool IsFinish { set; get; }
			
            [JsonProperty("totalSize")]
            public long TotalSize { set; get; }

            [JsonProperty("currentSize")]
            public long CurrentSize { set; get; }
        }

    }

}
