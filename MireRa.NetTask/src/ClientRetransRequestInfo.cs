/*
 * Tracks, for one client, which segments of which blocks it has asked to have resent and how often
 * each was asked for. Put raises the per-segment count, and the Get overloads copy pending
 * requests out. Update removes segments once they have been resent and notes them in a response
 * history. ClearRequest, ResetRequestCache and ResetResponseHistory discard pending requests or
 * history independently. Every method takes the same lock, so calls from different threads are
 * serialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MireRa.NetTask
{
    /// <summary>
    /// 目标客户端的重传请求
    /// </summary>
    internal class ClientRetransRequestInfo
    {
        /// <summary>
        /// 对应的终端的Id
        /// </summary>
        public string ClientEpID { get; private set; }

        /// <summary>
        /// Guards both dictionaries, and every method takes it. Returned collections are fresh
        /// copies, so callers can iterate them without this lock.
        /// </summary>
        Object innerSynlock = new object();

        #region 请求-数据项

        /// <summary>
        /// 重传请求队列
        /// 数据区块Id，需要重传的分段索引Id
        /// </summary>
        Dictionary<UInt64, Dictionary<UInt32, UInt32>> requestBlockSegmentDic = new Dictionary<ulong, Dictionary<UInt32, UInt32>>();

        /// <summary>
        /// 已经响应过的请求
        /// </summary>
        Dictionary<UInt64, Dictionary<UInt32, UInt32>> hasResponseBlockSegmentDic = new Dictionary<ulong, Dictionary<UInt32, UInt32>>();

        #endregion

        #region 构造方法

        public ClientRetransRequestInfo(string clientEpID)
        {
            this.ClientEpID = clientEpID;
        }


        #endregion

        #region 请求-数据操作方法

        /// <summary>
        /// 终端请求重传数据分段
        /// </summary>
        /// <param name="blockID">数据区块Id</param>
        /// <param name="indexOfSegmentList">待重传的片段们的Index</param>
        public void Put(UInt64 blockID, List<UInt32> indexOfSegmentList)
        {
            // A null or empty list adds nothing and creates no block entry.
            if (indexOfSegmentList == null || indexOfSegmentList.Count <= 0)
            {
                return;
            }
            lock (innerSynlock)
            {
                // Each occurrence increments, so duplicates count twice. Put(7, [1, 1, 2]) on an
                // empty map yields {1: 2, 2: 1} under block 7, and a later Put(7, [2]) raises
                // segment 2 to 2.
                foreach (UInt32 indexOfSegment in indexOfSegmentList)
                {
                    if (!requestBlockSegmentDic.ContainsKey(blockID))
                    {
                        requestBlockSegmentDic.Add(blockID, new Dictionary<UInt32, UInt32>());
                    }
                    Dictionary<UInt32, UInt32> segmentsDic = requestBlockSegmentDic[blockID];
                    if (!segmentsDic.ContainsKey(indexOfSegment))
                    {
                        segmentsDic.Add(indexOfSegment, 1);
                    }
                    else
                    {
                        segmentsDic[indexOfSegment] = segmentsDic[indexOfSegment] + 1;
                    }
                }
            }
        }



        /// <summary>
        /// 取数据分块段重传请求
        /// </summary>
        /// <param name="maxCountOfRequest">如果小于0或等于0，则会返回为空的集合</param>
        /// <returns></returns>
        public Dictionary<UInt64, Dictionary<UInt32, UInt32>> Get(int maxCountOfRequest)
        {
            // Caps the total number of segments across all blocks at maxCountOfRequest, walking in
            // dictionary enumeration order. The values are the segment indexes, not counts. With
            // max 3, block A holding 0 and 1 and block B holding 4 and 5 returns A {0, 1} and B
            // {4}.
            Dictionary<UInt64, Dictionary<UInt32, UInt32>> dic = new Dictionary<ulong, Dictionary<UInt32, UInt32>>();
            if (maxCountOfRequest <= 0)
            {
                return dic;
            }
            int curCountOfRequest = 0;
            lock (innerSynlock)
            {
                foreach (KeyValuePair<UInt64, Dictionary<UInt32, UInt32>> tBlockItem in requestBlockSegmentDic)
                {
                    // Checked before a block is added, so no empty block entry appears once the
                    // cap is reached.
                    if (curCountOfRequest >= maxCountOfRequest)
                    {
                        break;
                    }

                    UInt64 blockId = tBlockItem.Key;
                    Dictionary<UInt32, UInt32> segmentsDic = tBlockItem.Value;

                    if (segmentsDic != null && segmentsDic.Count > 0)
                    {
                        dic.Add(blockId, new Dictionary<uint, uint>());
                        foreach (KeyValuePair<UInt32, UInt32> tSegmentItem in segmentsDic)
                        {
                            if (curCountOfRequest >= maxCountOfRequest)
                            {
                                break;
                            }
                            UInt32 indexOfSegment = tSegmentItem.Key;
                            dic[blockId].Add(indexOfSegment, indexOfSegment);
                            curCountOfRequest++;
                        }
                    }
                }
            }
            return dic;
        }


        /// <summary>
        /// 取数据分块段重传请求，请求数据分块Id-请求分块段索引-请求次数（服务器重传该分块段多少次）
        /// </summary>
        /// <returns></returns>
        public Dictionary<ulong, Dictionary<uint, uint>> Get()
        {
            // Unlike Get(int), this returns every pending segment with its request count.
            // GetRequest in the buffer merges these counts across clients.
            Dictionary<UInt64, Dictionary<UInt32, UInt32>> dic = new Dictionary<ulong, Dictionary<UInt32, UInt32>>();
            lock (innerSynlock)
            {
                foreach (KeyValuePair<UInt64, Dictionary<UInt32, UInt32>> tBlockItem in requestBlockSegmentDic)
                {
                    UInt64 blockId = tBlockItem.Key;
                    Dictionary<UInt32, UInt32> segmentsDic = tBlockItem.Value;

                    if (segmentsDic != null && segmentsDic.Count > 0)
                    {
                        dic.Add(blockId, new Dictionary<uint, uint>());
                        foreach (KeyValuePair<UInt32, UInt32> tSegmentItem in segmentsDic)
                        {
                            UInt32 indexOfSegment = tSegmentItem.Key;
                            UInt32 responseCount = tSegmentItem.Value;
                            dic[blockId].Add(indexOfSegment, responseCount);
                        }
                    }
                }
            }
            return dic;
        }



        /// <summary>
        /// 更新请求队列
        /// </summary>
        /// <param name="hasResponsedDic">已经进行了重传的数据</param>
        public void Update(Dictionary<UInt64, Dictionary<UInt32, UInt32>> hasResponsedDic)
        {
            if (hasResponsedDic == null || hasResponsedDic.Count <= 0)
            {
                return;
            }
            lock (innerSynlock)
            {
                foreach (KeyValuePair<UInt64, Dictionary<UInt32, UInt32>> tBlockItem in hasResponsedDic)
                {
                    UInt64 blockId = tBlockItem.Key;
                    Dictionary<UInt32, UInt32> segmentsDic = tBlockItem.Value;

                    if (segmentsDic != null && segmentsDic.Count > 0)
                    {
                        foreach (KeyValuePair<UInt32, UInt32> tSegmentItem in segmentsDic)
                        {
                            UInt32 indexOfSegment = tSegmentItem.Key;

                            // Segments that are not pending are still recorded in the history
                            // below. A block is dropped once its last pending segment goes, so the
                            // Get overloads never see an empty block left by this step.
                            if (requestBlockSegmentDic.ContainsKey(blockId))
                            {
                                if (requestBlockSegmentDic[blockId].ContainsKey(indexOfSegment))
                                {
                                    requestBlockSegmentDic[blockId].Remove(indexOfSegment);
                                }
                                if (requestBlockSegmentDic[blockId].Count <= 0)
                                {
                                    requestBlockSegmentDic.Remove(blockId);
                                }
                            }

                            // History values repeat the segment index; only key presence matters.
                            if (!hasResponseBlockSegmentDic.ContainsKey(blockId))
                            {
                                hasResponseBlockSegmentDic.Add(blockId, new Dictionary<uint, uint>());
                            }
                            if (!hasResponseBlockSegmentDic[blockId].ContainsKey(indexOfSegment))
                            {
                                hasResponseBlockSegmentDic[blockId].Add(indexOfSegment, indexOfSegment);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 清空已经响应过的请求片段的记录
        /// </summary>
        public void ResetResponseHistory()
        {
            // Leaves pending requests untouched.
            lock (innerSynlock)
            {
                hasResponseBlockSegmentDic.Clear();
            }
        }

        /// <summary>
        /// 清除请求缓存
        /// </summary>
        public void ResetRequestCache()
        {
            lock (innerSynlock)
            {
                // Clears all pending requests but keeps the response history.
                requestBlockSegmentDic.Clear();
            }
        }

        /// <summary>
        /// 清除请求缓存
        /// </summary>
        public void ClearRequest(List<UInt64> blockIDs)
        {
            if (blockIDs == null || blockIDs.Count <= 0)
            {
                return;
            }
            lock (innerSynlock)
            {
                // Drops whole blocks with all their segment counts. Unknown ids are ignored, and
                // the history is kept.
                foreach (UInt64 tId in blockIDs)
                {
                    if (requestBlockSegmentDic.ContainsKey(tId))
                    {
                        requestBlockSegmentDic.Remove(tId);
                    }
                }
            }
        }

        #endregion
    }
}
