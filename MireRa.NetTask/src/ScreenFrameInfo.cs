using System;

namespace MireRa.NetTask
{
    /// <summary>
    /// 视频帧
    /// </summary>
    public class ScreenFrameInfo
    {
        /// <summary>
        /// 视频帧的发送编号，uint类型，全局唯一，每个视频帧的编号范围为（0~4294967295）（0xFFFFFFFF）
        /// </summary>
        private UInt32 id;

        /// <summary>
        /// 视频帧的发送编号，uint类型，全局唯一，每个视频帧的编号范围为（0~4294967295）（0xFFFFFFFF）
        /// </summary>
        public UInt32 Id { get { return this.id; } set { this.id = value; } }

        /// <summary>
        /// 用于视频源帧的同步，uint类型，如果该帧是关键帧则是本身编号，否则是最近的关键帧的编号，解码端使用该编号来探测解码起始时机。
        /// </summary>
        private UInt32 belongToKeyId;
        /// <summary>
        /// 用于视频源帧的同步，uint类型，如果该帧是关键帧则是本身编号，否则是最近的关键帧的编号，解码端使用该编号来探测解码起始时机。
        /// </summary>
        public UInt32 BelongToKeyId { get { return this.belongToKeyId; } set { this.belongToKeyId = value; } }

        /// <summary>
        /// byte类型，属于关键帧的视频帧，该取值为0xFF，其余帧范围是（0~0xFE）（0~254），用于视频帧的差分合并
        /// </summary>
        private byte indexOfDiff;
        /// <summary>
        /// byte类型，属于关键帧的视频帧，该取值为0xFF，其余帧范围是（0~0xFE）（0~254），用于视频帧的差分合并
        /// </summary>
        public byte IndexOfDiff { get { return this.indexOfDiff; } set { this.indexOfDiff = value; } }

        /// <summary>
        /// 是否为关键帧，bool类型
        /// </summary>
        private bool isKey;

        /// <summary>
        /// 是否为关键帧，bool类型
        /// </summary>
        public bool IsKey { get { return this.isKey; } set { this.isKey = value; } }

        /// <summary>
        /// 视频帧的数据内容
        /// </summary>
        private byte[] dataContent;
        /// <summary>
        /// 视频帧的数据内容
        /// </summary>
        public byte[] DataContent { get { return this.dataContent; } set { this.dataContent = value; } }
    }
}
