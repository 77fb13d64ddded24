/*
 * Holds a media frame's id, timestamp, type, BelongToKeyId, IndexOfDiff and byte content as plain
 * mutable properties with no validation or other logic.
 */
using System;

using BelraTro.MireRa.Communication.Data;

namespace MireRa.NetTask
{
    /// <summary>
    /// 帧数据信息
    /// </summary>
    internal class MediaFrameInfo
    {
        #region 属性

        private UInt32 id;
        public UInt32 Id
        {
            get { return id; }
            set { id = value; }
        }


        private UInt32 timeStamps;
        public UInt32 TimeStamps
        {
            get { return timeStamps; }
            set { timeStamps = value; }
        }

        private MediaFrameType frameType;
        public MediaFrameType FrameType
        {
            get { return frameType; }
            set { frameType = value; }
        }

        private UInt32 belongToKeyId;
        public UInt32 BelongToKeyId
        {
            get { return belongToKeyId; }
            set { belongToKeyId = value; }
        }

        /// <summary>
        /// Stored as a Byte, so values range from 0 to 255.
        /// </summary>
        private Byte indexOfDiff;
        public Byte IndexOfDiff
        {
            get { return indexOfDiff; }
            set { indexOfDiff = value; }
        }

        private byte[] dataContent;
        public byte[] DataContent
        {
            get { return dataContent; }
            set { dataContent = value; }
        }

        #endregion

        #region 构造方法

        /// <summary>
        /// Leaves every property at its default: numbers at zero, FrameType at the default
        /// MediaFrameType value and DataContent null.
        /// </summary>
        public MediaFrameInfo()
        {
        }

        #endregion
    }
}
