namespace MireRa.NetTask.Protocol
{
    /// <summary>
    /// 要广播的白板数据体
    /// </summary>
    public class BoardDataInfo
    {
        /// <summary>
        /// 白板数据类型
        /// </summary>
        public BoardType BoardType { get; set; }

        /// <summary>
        /// 白板数据内容
        /// </summary>
        public byte[] DataContent { get; set; }
    }
}
