namespace MireRa.NetTask.Protocol
{
    /// <summary>
    /// 白板数据类型（写入分片报文头第5个字节）
    /// </summary>
    public enum BoardType : byte
    {
        /// <summary>
        /// 普通白板数据
        /// </summary>
        Common = 0,

        /// <summary>
        /// 整页板书
        /// </summary>
        FullPage = 1,

        /// <summary>
        /// 背景
        /// </summary>
        Background = 2
    }
}
