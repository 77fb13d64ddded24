/*
 * Splits one block of bytes, from an array or a file, into segments that each start with a 16-byte
 * header. Every segment is kept both in a send queue and in a backup map keyed by index. Senders
 * dequeue segments once through ReadNextSegment or discard the rest with ReadOutAllSegments, and
 * GetBackupData serves any segment again for retransmission. A queued segment and its backup are
 * the same array instance, and queue and map have separate locks, so draining does not block
 * backup lookups.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace MireRa.NetTask
{
    internal class BlockSendData
    {
        /// <summary>
        /// id
        /// </summary>
        public UInt64 BlockID { get; private set; }

        /// <summary>
        /// 分段的数量
        /// </summary>
        public UInt32 SumOfSegments { get; private set; }

        /// <summary>
        /// 已经发送的数量
        /// </summary>
        public UInt32 HasSendSegments { get; private set; }

        /// <summary>
        /// 一个分段大小
        /// </summary>
        public UInt32 SizeOfSegment { get; private set; }

        /// <summary>
        /// Filled only by the constructors and only shrinks after that.
        /// </summary>
        Queue<byte[]> segmentDataBuffer = new Queue<byte[]>();
        /// <summary>
        /// Not changed after construction, so backups outlive the drained queue.
        /// </summary>
        Dictionary<UInt32, byte[]> backupSegmentDic = new Dictionary<UInt32, byte[]>();

        object sendBufferOpLock = new object();
        object backupOpLock = new object();

        /// <summary>
        /// Null or empty data or a zero size returns at once, leaving BlockID 0, zero segments and
        /// empty collections.
        /// </summary>
        public BlockSendData(UInt64 blockID, byte[] blockData, UInt32 sizeOfSegment)
        {
            if (blockData == null || blockData.Length == 0 || sizeOfSegment <= 0)
            {
                return;
            }
            this.BlockID = blockID;
            this.SizeOfSegment = sizeOfSegment;
            this.HasSendSegments = 0;
            // Ceiling division: 2500 bytes with 1000-byte segments gives 2 + 1 = 3 segments.
            this.SumOfSegments = (UInt32)(blockData.Length / sizeOfSegment + ((blockData.Length % sizeOfSegment) > 0 ? 1 : 0));

            for (UInt32 i = 0; i < SumOfSegments; i++)
            {
                // Header layout is bytes 0–7 for the block id, 8–11 for the segment count and
                // 12–15 for the segment index, each in BitConverter's machine byte order.
                byte[] headData = new byte[16];
                Array.Copy(BitConverter.GetBytes(blockID), 0, headData, 0, 8);
                Array.Copy(BitConverter.GetBytes(SumOfSegments), 0, headData, 8, 4);
                Array.Copy(BitConverter.GetBytes(i), 0, headData, 12, 4);
                byte[] segmentData = null;
                if (i < SumOfSegments - 1)
                {
                    int startIndex = (int)(i * sizeOfSegment);
                    segmentData = new byte[headData.Length + sizeOfSegment];
                    Array.Copy(headData, 0, segmentData, 0, headData.Length);
                    Array.Copy(blockData, startIndex, segmentData, headData.Length, sizeOfSegment);
                }
                else
                {
                    int startIndex = (int)(i * sizeOfSegment);
                    // The last segment takes the remainder. In the 2500-byte example, index 2
                    // copies 2500 − 2000 = 500 bytes into a 516-byte array.
                    int actualSizeOfSegment = (int)(blockData.Length - i * sizeOfSegment);
                    segmentData = new byte[headData.Length + actualSizeOfSegment];
                    Array.Copy(headData, 0, segmentData, 0, headData.Length);
                    Array.Copy(blockData, startIndex, segmentData, headData.Length, actualSizeOfSegment);
                }

                segmentDataBuffer.Enqueue(segmentData);

                backupSegmentDic[i] = segmentData;
            }
        }


        public BlockSendData(UInt64 blockID, string blockDataFilePath, UInt32 sizeOfSegment)
        {
            if (string.IsNullOrWhiteSpace(blockDataFilePath) || !File.Exists(blockDataFilePath) || sizeOfSegment <= 0)
            {
                return;
            }
            this.BlockID = blockID;
            this.SizeOfSegment = sizeOfSegment;
            this.HasSendSegments = 0;
            // The whole file is loaded into memory during construction, and FileShare.Read lets
            // other readers open it meanwhile.
            using (FileStream fs = new FileStream(blockDataFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                long fileLength = fs.Length;
                this.SumOfSegments = (UInt32)(fileLength / sizeOfSegment + ((fileLength % sizeOfSegment) > 0 ? 1 : 0));
                fs.Seek(0, SeekOrigin.Begin);
                for (UInt32 i = 0; i < SumOfSegments; i++)
                {
                    byte[] headData = new byte[16];
                    Array.Copy(BitConverter.GetBytes(blockID), 0, headData, 0, 8);
                    Array.Copy(BitConverter.GetBytes(SumOfSegments), 0, headData, 8, 4);
                    Array.Copy(BitConverter.GetBytes(i), 0, headData, 12, 4);
                    int actualSizeOfSegment = 0;
                    if (i < SumOfSegments - 1)
                    {
                        actualSizeOfSegment = (int)sizeOfSegment;                      
                    }
                    else
                    {
                        actualSizeOfSegment = (int)(fileLength - i * sizeOfSegment);
                    }
                    byte[] segmentData = new byte[headData.Length + actualSizeOfSegment];
                    Array.Copy(headData, 0, segmentData, 0, headData.Length);
                    fs.Read(segmentData, headData.Length, actualSizeOfSegment);

                    segmentDataBuffer.Enqueue(segmentData);

                    backupSegmentDic[i] = segmentData;
                }
            }
        }


        /// <summary>
        /// 从分段数据缓存中依次取出片段数据
        /// </summary>
        /// <returns>如果为null或length==0，则表示已经读取完所有片段的内容</returns>
        public byte[] ReadNextSegment()
        {
            lock (sendBufferOpLock)
            {
                if (segmentDataBuffer.Count > 0)
                {
                    // HasSendSegments counts dequeued segments, so it reaches SumOfSegments once
                    // the queue is empty. A null return then signals the block is drained.
                    HasSendSegments++;
                    return segmentDataBuffer.Dequeue();
                }
                return null;
            }
        }

        public void ReadOutAllSegments()
        {
            lock (sendBufferOpLock)
            {
                if (segmentDataBuffer.Count > 0)
                {
                    // The discarded segments count as sent, so HasSendSegments ends equal to
                    // SumOfSegments.
                    HasSendSegments = HasSendSegments + (UInt32)segmentDataBuffer.Count;
                    segmentDataBuffer.Clear();
                }
            }
        }

        /// <summary>
        /// 取备份数据
        /// </summary>
        /// <param name="indexOfSegment"></param>
        /// <returns></returns>
        public byte[] GetBackupData(UInt32 indexOfSegment)
        {
            // Returns null for any index at or past SumOfSegments.
            lock (backupOpLock)
            {
                if (backupSegmentDic.ContainsKey(indexOfSegment))
                {
                    return backupSegmentDic[indexOfSegment];
                }
                return null;
            }
        }
    }
}
