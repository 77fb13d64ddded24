namespace MireRa.NetTask
{
    /// <summary>
    /// 块数据的组播发送方式
    /// </summary>
    public enum BlockDataSendMode
    {
        /// <summary>
        /// 串行：整个缓冲区逐片发送
        /// </summary>
        SerialMode = 0,

        /// <summary>
        /// 并行：每次每个块各发送一片
        /// </summary>
        ParallelMode = 1,

        /// <summary>
        /// 串行（SerialMode 的另一名称）
        /// </summary>
        Serialize = SerialMode
    }
}
