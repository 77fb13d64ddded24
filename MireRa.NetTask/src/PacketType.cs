namespace MireRa.NetTask
{
    /// <summary>
    /// 屏幕分片报文的命令类型（报文头第1个字节）
    /// </summary>
    public enum PacketType : byte
    {
        /// <summary>
        /// 媒体(屏幕)数据
        /// </summary>
        PT_MEDIA = 1
    }
}
