/*
 * Plain holder for an image's size, chunk size, ids, a whole data buffer and a collection of
 * byte-array pieces keyed by ushort; it has no behaviour of its own, and with no access modifier
 * it is visible only inside its assembly.
 */
using System;

namespace MireRa.NetTask
{
    /// <summary>
    /// 图片结构体
    /// </summary>
    class ImgInfo
    {
        ulong imgSize;
        public ulong ImgSize
        {
            get
            {
                return imgSize;
            }
            set
            {
                imgSize = value;
            }
        }
        ushort chunkSize;
        public ushort ChunkSize
        {
            get
            {
                return chunkSize;
            }
            set
            {
                chunkSize = value;
            }
        }
        uint uid;
        public uint Uid
        {
            get
            {
                return uid;
            }
            set
            {
                uid = value;
            }
        }
        uint belongTo;
        public uint BelongTo
        {
            get
            {
                return belongTo;
            }
            set
            {
                belongTo = value;
            }
        }
        byte index_From;
        public byte Index_From
        {
            get
            {
                return index_From;
            }
            set
            {
                index_From = value;
            }
        }
        /// <summary>
        /// Starts at byte.MaxValue rather than 0 when never set.
        /// </summary>
        byte pi = byte.MaxValue;
        public byte Pi
        {
            get
            {
                return pi;
            }
            set
            {
                pi = value;
            }
        }
        byte[] imgData;
        public byte[] ImgData
        {
            get
            {
                return imgData;
            }
            // The setter stores the caller's array reference, so later changes to that array show
            // through.
            set
            {
                imgData = value;
            }
        }

        /// <summary>
        /// Created with the object and exposed without a setter, so every caller works on this one
        /// collection and only this class could replace it.
        /// </summary>
        MultiSortedList<ushort, Byte[]> imgSubFra = new MultiSortedList<ushort, byte[]>();

        public MultiSortedList<ushort, Byte[]> ImgSubFra {
            get { return imgSubFra; }
        }
    }
}
