namespace MireRa.NetTask
{
    /// <summary>
    /// 媒体帧类型（写入媒体分片报文头）
    /// </summary>
    public enum MediaFrameType : byte
    {
        /// <summary>
        /// 视频关键帧
        /// </summary>
        VideoKeyFrame = 1,

        /// <summary>
        /// 视频非关键帧
        /// </summary>
        VideoNordFrame = 2
    }
}
