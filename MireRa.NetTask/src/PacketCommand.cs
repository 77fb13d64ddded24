namespace MireRa.NetTask
{
    /// <summary>
    /// 媒体分片报文的命令字（报文头第1个字节）
    /// </summary>
    public enum PacketCommand : byte
    {
        /// <summary>
        /// 媒体数据
        /// </summary>
        Media = 1
    }
}
