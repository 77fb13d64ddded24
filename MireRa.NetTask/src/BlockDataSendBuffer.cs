/*
 * Caches outgoing data blocks by block id in ascending order. BlockSendData splits each block into
 * headed segments that senders drain one at a time. Push adds or replaces a block and evicts the
 * lowest id once the count passes MaxOfBlockDataInBuffer. The ReadNextSegmentInWhole overloads
 * walk a snapshot of the blocks in id order and hand out the first pending segment, while
 * TryGetBackupData serves a segment again by index for retransmission. One lock guards the
 * dictionary, and segment reads go through each block's own lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MireRa.NetTask
{
    /// <summary>
    /// 区块数据发送缓存
    /// </summary>
    internal class BlockDataSendBuffer
    {
        /// <summary>
        /// 容纳多少个区块数据
        /// </summary>
        public UInt16 MaxOfBlockDataInBuffer { get; private set; }


        /// <summary>
        /// Guards sendDataDic. Most readers copy the values under it and work on the copy after
        /// releasing it, so block-level reads do not hold up Push or Remove.
        /// </summary>
        Object innerSynLock = new object();

        #region 发送数据-数据项剪裁

        /// <summary>
        /// Sorted by id, so keys[0] in Push is always the lowest id and reads visit blocks from
        /// lowest to highest id.
        /// </summary>
        SortedDictionary<UInt64, BlockSendData> sendDataDic = new SortedDictionary<UInt64, BlockSendData>();

        #endregion

        #region 发送数据-数据操作方法


        public BlockDataSendBuffer(UInt16 maxOfBlockDataInBuffer)
        {
            this.MaxOfBlockDataInBuffer = maxOfBlockDataInBuffer;
        }

        /// <summary>
        /// Returns true whenever the block is still cached, even when the index is past its last
        /// segment; in that case dataContent is null. Returns false only when the block was evicted
        /// or removed.
        /// </summary>
        public Boolean TryGetBackupData(UInt64 blockId, UInt32 indexOfSegment, out byte[] dataContent)
        {
            lock (innerSynLock)
            {
                if (sendDataDic.ContainsKey(blockId))
                {
                    BlockSendData blockSendData = sendDataDic[blockId];
                    if (blockSendData != null)
                    {
                        byte[] backupData = blockSendData.GetBackupData(indexOfSegment);
                        dataContent = backupData;
                        return true;
                    }
                }
                dataContent = null;
                return false;
            }
        }


        /// <summary>
        /// A null or empty array or a zero segment size is ignored. Pushing an id already cached
        /// replaces that block, so all its segments become pending again.
        /// </summary>
        public void Push(UInt64 blockID, byte[] blockData, UInt32 subpackageSize)
        {
            if (blockData == null || blockData.Length == 0 || subpackageSize <= 0)
            {
                return;
            }
            lock (innerSynLock)
            {
                sendDataDic[blockID] = new BlockSendData(blockID, blockData, subpackageSize);

                // At most one block is evicted, which is enough because each push adds at most
                // one. The lowest id goes, and that can be the block just pushed: with max 2 and
                // ids 5 and 9 cached, pushing 3 gives keys [3, 5, 9] and removes 3 itself.
                if (sendDataDic.Count > MaxOfBlockDataInBuffer)
                {
                    UInt64[] keys = sendDataDic.Keys.ToArray();

                    UInt64 needToRemovedBlockId = keys[0];

                    sendDataDic.Remove(needToRemovedBlockId);
                }
            }
        }


        /// <summary>
        /// Works like the array overload, but a blank path or a missing file is ignored. The whole
        /// file is read into segments while this buffer's lock is held.
        /// </summary>
        public void Push(UInt64 blockID, string blockDataFilePath, UInt32 subpackageSize)
        {
            if (string.IsNullOrWhiteSpace(blockDataFilePath) || !System.IO.File.Exists(blockDataFilePath) || subpackageSize <= 0)
            {
                return;
            }
            lock (innerSynLock)
            {
                sendDataDic[blockID] = new BlockSendData(blockID, blockDataFilePath, subpackageSize);

                if (sendDataDic.Count > MaxOfBlockDataInBuffer)
                {
                    UInt64[] keys = sendDataDic.Keys.ToArray();

                    UInt64 needToRemovedBlockId = keys[0];

                    sendDataDic.Remove(needToRemovedBlockId);
                }
            }
        }


        /// <summary>
        /// 移除数据区块
        /// </summary>
        /// <param name="blockIDs"></param>
        public void Remove(List<UInt64> blockIDs)
        {
            if (blockIDs == null || blockIDs.Count <= 0)
            {
                return;
            }
            lock (innerSynLock)
            {
                foreach (UInt64 id in blockIDs)
                {
                    if (sendDataDic.ContainsKey(id))
                    {
                        sendDataDic.Remove(id);
                    }
                }
            }
        }

        /// <summary>
        /// 取下一个待发送的数据分段
        /// 
        /// 通过【取下一个待发送分段】来实现将已经发送过的区块移除缓存
        /// </summary>
        /// <returns></returns>
        public byte[] ReadNextSegmentInWhole()
        {
            // Copying the values under the lock lets segment reads run without blocking Push or
            // Remove. A block removed after the copy can still hand out segments during this call.
            List<BlockSendData> dataList = null;
            lock (innerSynLock)
            {
                dataList = sendDataDic.Values.ToList();
            }

            // Drained blocks return null and are skipped, but they stay cached, so their backups
            // remain available until eviction or Remove. The result is null when every block is
            // drained or the buffer is empty.
            foreach (BlockSendData tBlock in dataList)
            {
                byte[] segment = tBlock.ReadNextSegment();
                if (segment != null && segment.Length > 0)
                {
                    return segment;
                }
            }
            return null;
        }


        /// <summary>
        /// 【第一优先级】取下一个待发送的数据分段
        /// （排除身上已经有音频的终端所对应的视频数据）
        /// 
        /// 通过【取下一个待发送分段】来实现将已经发送过的区块移除缓存
        /// </summary>
        /// <returns></returns>
        public byte[] ReadNextSegmentInWhole(MultiSortedList<UInt64, UInt64> excludeBlockIdList)
        {
            List<BlockSendData> dataList = null;
            lock (innerSynLock)
            {
                dataList = sendDataDic.Values.ToList();
            }
            foreach (BlockSendData tBlock in dataList)
            {
                // Excluded blocks are skipped without dequeuing anything, so their segments stay
                // pending for a later call of either overload.
                if (excludeBlockIdList.IsExsit(tBlock.BlockID))
                {// 不发送他
                    continue;
                }

                byte[] segment = tBlock.ReadNextSegment();
                if (segment != null && segment.Length > 0)
                {
                    return segment;
                }
            }
            return null;
        }


        /// <summary>
        /// 读取掉指定的数据分块
        /// </summary>
        /// <param name="blockIDs"></param>
        public void ReadOutBlocks(List<UInt64> blockIDs)
        {
            if (blockIDs == null || blockIDs.Count <= 0)
            {
                return;
            }

            List<BlockSendData> dataList = null;
            lock (innerSynLock)
            {
                dataList = sendDataDic.Values.ToList();
            }

            // Marks every still-queued segment of the listed blocks as sent without returning
            // them. Ids not cached are ignored, and the backups stay for retransmission.
            foreach (BlockSendData tBlock in dataList)
            {
                if (blockIDs.Contains(tBlock.BlockID))
                {
                    tBlock.ReadOutAllSegments();
                }
            }
        }


        /// <summary>
        /// 迭代，当function返回false时，中步
        /// </summary>
        /// <param name="function"></param>
        public void Foreach(Func<BlockSendData, bool> function)
        {
            // The callback runs while the lock is held, so Push, Remove and the read snapshots
            // wait until iteration ends. Keys are copied first and visited from lowest to highest
            // id; a false return stops at that block.
            lock (innerSynLock)
            {
                UInt64[] blockIds = sendDataDic.Keys.ToArray();
                foreach (UInt64 tId in blockIds)
                {
                    BlockSendData data = sendDataDic[tId];
                    if (!function(data))
                    {
                        break;
                    }
                }
            }
        }


        #endregion
    }
}
