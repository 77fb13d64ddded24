/*
 * Collects retransmission requests from many clients and merges them into one plan per block and
 * segment. PutRequest files each request under the sender's IP address, so endpoints sharing an
 * address share one ClientRetransRequestInfo. GetRequest reads every client's pending counts and
 * builds, per segment, the highest count, the requesting addresses up to a threshold and whether a
 * repeat send is needed. After segments are resent, UpdateResponseHistoty drops them from every
 * client, and the Reset and Clear methods act on all clients at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace MireRa.NetTask
{
    /// <summary>
    /// 视频数据分段重传请求缓存
    /// </summary>
    internal class BlockRetransRequestBuffer
    {
        /// <summary>
        /// Protects requestDic. Most methods copy the clients under it and call into them after
        /// release, but GetRequest keeps it held for the whole merge.
        /// </summary>
        object innerSynlock = new object();

        #region 请求-数据项

        /// <summary>
        /// 终端-重传请求队列（客户端IP地址-终端请求重传数据）
        /// </summary>
        Dictionary<string, ClientRetransRequestInfo> requestDic = new Dictionary<string, ClientRetransRequestInfo>();

        #endregion

        #region 请求-数据操作方法

        /// <summary>
        /// 放置请求
        /// </summary>
        /// <param name="blockID"></param>
        /// <param name="indexOfSegmentList"></param>
        /// <param name="clientEp"></param>
        public void PutRequest(UInt64 blockID, List<UInt32> indexOfSegmentList, IPEndPoint clientEp)
        {
            // A request without an address is dropped. Only the address string identifies the
            // client, so the port plays no part.
            if (clientEp == null || clientEp.Address == null)
            {
                return;
            }
            string clientEpId = clientEp.Address.ToString();

            ClientRetransRequestInfo clientRetransRequestInfo = null;
            lock (innerSynlock)
            {
                if (!requestDic.ContainsKey(clientEpId))
                {
                    requestDic.Add(clientEpId, new ClientRetransRequestInfo(clientEpId));
                }
                clientRetransRequestInfo = requestDic[clientEpId];
            }
            // This call runs outside the buffer's lock, and the client's own lock serializes
            // concurrent puts. A null or empty segment list adds nothing, though the client entry
            // has already been created.
            clientRetransRequestInfo.Put(blockID, indexOfSegmentList);
        }


        /// <summary>
        /// 取重传请求
        /// </summary>
        /// <param name="oneClientMaxCountOfRequest"></param>
        /// <param name="clientCountInCritical">临界值</param>
        /// <returns></returns>
        public Dictionary<UInt64, Dictionary<UInt32, ResponseClientTerminalInfo>> GetRequest(int oneClientMaxCountOfRequest, UInt32 clientCountInCritical)
        {
            // centerRequestDic gathers the merged per-segment info. retDic is then rebuilt from
            // it, with each block's segments added in descending RequestCount order.
            Dictionary<UInt64, Dictionary<UInt32, ResponseClientTerminalInfo>> centerRequestDic = new Dictionary<ulong, Dictionary<uint, ResponseClientTerminalInfo>>();
            Dictionary<UInt64, Dictionary<UInt32, ResponseClientTerminalInfo>> retDic = new Dictionary<ulong, Dictionary<uint, ResponseClientTerminalInfo>>();
            lock (innerSynlock)
            {
                foreach (KeyValuePair<string, ClientRetransRequestInfo> tItem in requestDic)
                {
                    string clientEpId = tItem.Key;
                    ClientRetransRequestInfo clientRetransRequestInfo = tItem.Value;
                    if (clientRetransRequestInfo != null)
                    {
                        Dictionary<UInt64, Dictionary<UInt32, UInt32>> clientRetransRequestInfoDic = clientRetransRequestInfo.Get();
                        if (clientRetransRequestInfoDic != null && clientRetransRequestInfoDic.Count > 0)
                        {
                            foreach (KeyValuePair<UInt64, Dictionary<UInt32, UInt32>> tBlock in clientRetransRequestInfoDic)
                            {
                                UInt64 blockId = tBlock.Key;
                                List<UInt32> segmentIdList = tBlock.Value.Keys.ToList();
                                if (!centerRequestDic.ContainsKey(blockId))
                                {
                                    centerRequestDic.Add(blockId, new Dictionary<UInt32, ResponseClientTerminalInfo>());
                                }
                                foreach (UInt32 indexOfSegment in segmentIdList)
                                {
                                    UInt32 requestCount = tBlock.Value[indexOfSegment];
                                    if (!centerRequestDic[blockId].ContainsKey(indexOfSegment))
                                    {
                                        centerRequestDic[blockId].Add(indexOfSegment, new ResponseClientTerminalInfo()
                                        {
                                            ClientsIsOverCritical = false,
                                            ClientIPs = new List<string>(),
                                            ClientCount = 0,
                                            RequestCount = 0,
                                            IsNeedRepeat = false,
                                        });
                                    }

                                    ResponseClientTerminalInfo responseClientInfo = centerRequestDic[blockId][indexOfSegment];
                                    // The largest count of any client is kept, so a later client's
                                    // smaller count does not overwrite it.
                                    responseClientInfo.RequestCount = Math.Max(responseClientInfo.RequestCount, requestCount);
                                    // Once more than clientCountInCritical distinct addresses have
                                    // asked for a segment, no further addresses are recorded. With
                                    // threshold 1: A is added (1, not over), B makes it 2 > 1 and
                                    // sets the flag, and C is not listed.
                                    if (!responseClientInfo.ClientsIsOverCritical)
                                    {
                                        if (!responseClientInfo.ClientIPs.Contains(clientEpId))
                                        {
                                            responseClientInfo.ClientIPs.Add(clientEpId);
                                            responseClientInfo.ClientCount++;
                                        }
                                        if (responseClientInfo.ClientIPs.Count > clientCountInCritical)
                                        {
                                            responseClientInfo.ClientsIsOverCritical = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                foreach (KeyValuePair<UInt64, Dictionary<UInt32, ResponseClientTerminalInfo>> tBlock in centerRequestDic)
                {
                    UInt64 blockId = tBlock.Key;
                    Dictionary<UInt32, ResponseClientTerminalInfo> segmentDic = tBlock.Value;
                    if (segmentDic != null && segmentDic.Count > 0)
                    {
                        // Sorting puts the most-requested segments first as they are added to
                        // retDic. Ties keep their merge order because OrderByDescending is stable.
                        IOrderedEnumerable<KeyValuePair<UInt32, ResponseClientTerminalInfo>> orderedEnumerable = segmentDic.OrderByDescending(i => i.Value.RequestCount);
                        if (!retDic.ContainsKey(blockId))
                        {
                            retDic.Add(blockId, new Dictionary<UInt32, ResponseClientTerminalInfo>());
                        }
                        foreach (KeyValuePair<UInt32, ResponseClientTerminalInfo> tIndexOfSegment in orderedEnumerable)
                        {
                            // A segment asked for at least twice by a single client is flagged for
                            // repeat sending. For example, counts 1 from A and 2 from B give
                            // RequestCount 2, so the flag is set.
                            if (tIndexOfSegment.Value.RequestCount >= 2)
                            {
                                tIndexOfSegment.Value.IsNeedRepeat = true;
                            }
                            retDic[blockId].Add(tIndexOfSegment.Key, tIndexOfSegment.Value);
                        }
                    }
                }
            }

            return retDic;
        }

        /// <summary>
        /// 响应数据重传
        /// </summary>
        /// <param name="hasResponsedDic"></param>
        public void UpdateResponseHistoty(Dictionary<UInt64, Dictionary<UInt32, UInt32>> hasResponsedDic)
        {
            // Removes answered segments from each client's pending requests and records them in
            // that client's history. Only the keys of the inner dictionaries are used.
            if (hasResponsedDic == null || hasResponsedDic.Count <= 0)
            {
                return;
            }
            List<ClientRetransRequestInfo> tolist = null;
            lock (innerSynlock)
            {
                tolist = requestDic.Values.ToList();
            }

            foreach (ClientRetransRequestInfo tItem in tolist)
            {
                tItem.Update(hasResponsedDic);
            }
        }

        /// <summary>
        /// Clears each client's response history and leaves pending requests and the clients
        /// themselves in place.
        /// </summary>
        public void ResetResponseHistory()
        {
            List<ClientRetransRequestInfo> tolist = null;
            lock (innerSynlock)
            {
                tolist = requestDic.Values.ToList();
            }

            foreach (ClientRetransRequestInfo tItem in tolist)
            {
                tItem.ResetResponseHistory();
            }
        }

        /// <summary>
        /// 清除请求缓存
        /// </summary>
        public void ResetRequestCache()
        {
            // Drops every pending request of every client. The client entries stay, so later
            // PutRequest calls reuse them.
            List<ClientRetransRequestInfo> tolist = null;
            lock (innerSynlock)
            {
                tolist = requestDic.Values.ToList();
            }

            foreach (ClientRetransRequestInfo tItem in tolist)
            {
                tItem.ResetRequestCache();
            }
        }

        /// <summary>
        /// 清除请求缓存
        /// </summary>
        public void ClearRequest(List<UInt64> blockIDs)
        {
            // Removes whole blocks from every client's pending requests. Each client ignores a
            // null or empty list.
            List<ClientRetransRequestInfo> tolist = null;
            lock (innerSynlock)
            {
                tolist = requestDic.Values.ToList();
            };
            foreach (ClientRetransRequestInfo tItem in tolist)
            {
                tItem.ClearRequest(blockIDs);
            }
        }

        /// <summary>
        /// Per-segment result of GetRequest. One instance is shared by all addresses recorded for
        /// that segment.
        /// </summary>
        internal class ResponseClientTerminalInfo
        {
            public bool ClientsIsOverCritical
            {
                get;
                set;
            }

            public List<string> ClientIPs
            {
                get;
                set;
            }

            /// <summary>
            /// GetRequest changes this together with ClientIPs, so it stays equal to
            /// ClientIPs.Count.
            /// </summary>
            public UInt32 ClientCount
            {
                get;
                set;
            }

            /// <summary>
            /// Highest count reported by any single client for the segment, not a sum across
            /// clients.
            /// </summary>
            public UInt32 RequestCount
            {
                get;
                set;
            }

            /// <summary>
            /// 请求次数大于等于2的话，则需要重新发送
            /// </summary>
            public Boolean IsNeedRepeat
            {
                get;
                set;
            }
        }

        #endregion
    }
}
