/*
 * Input to MediaSender.PostData: a frame's type, which drives the key-frame and delta numbering
 * there, and the bytes to be split into packets.
 */
namespace MireRa.NetTask
{
    public class MediaDataInfo
    {
        private MediaFrameType frameType; //帧类型
        private byte[] dataContent; //帧数据内容

        /// <summary>
        /// 帧类型
        /// </summary>
        public MediaFrameType FrameType
        {
            get { return this.frameType; }
            set { this.frameType = value; }
        }

        /// <summary>
        /// 帧数据内容
        /// </summary>
        public byte[] DataContent
        {
            get { return this.dataContent; }
            set { this.dataContent = value; }
        }
    }
}
