namespace MireRa.NetTask.Protocol
{
    /// <summary>
    /// 一帧白板数据（由BoardSender分片发送）
    /// </summary>
    public class BoardFrame
    {
        /// <summary>
        /// 帧Id
        /// </summary>
        public uint Id { get; set; }

        /// <summary>
        /// 白板数据类型
        /// </summary>
        public BoardType BoardType { get; set; }

        /// <summary>
        /// 帧数据内容
        /// </summary>
        public byte[] DataContent { get; set; }
    }
}
