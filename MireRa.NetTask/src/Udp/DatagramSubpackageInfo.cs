/*
 * Splits one block into header-prefixed subpackages on the sending side and tracks which of them
 * still await an ack. The constructor builds the full list once. The sender then resends whatever
 * remains and removes entries as ResolveHeader decodes ack datagrams carrying a block id and a
 * subpackage index.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace MireRa.NetTask.Udp
{
    /// <summary>
    /// Udp包
    /// </summary>
    class DatagramSubpackageInfo
    {
        #region properties

        private const ushort headerLength = 16;
        /// <summary>
        /// 头部长度
        /// </summary>
        private const ushort ackHeaderLength = 12;
        private MultiSortedList<uint, byte[]> toSendSubpackageList;

        /// <summary>
        /// 要发送的子包列表
        /// </summary>
        public MultiSortedList<uint, byte[]> ToSendSubpackageList
        {
            get { return toSendSubpackageList; }
        }

        private IPEndPoint targetAddr;

        /// <summary>
        /// 目标Ip地址
        /// </summary>
        public IPEndPoint TargetAddr
        {
            get { return targetAddr; }
        }
        #endregion
        public static bool ResolveHeader(byte[] data, ref ulong blockId, ref uint indexOfSubpackage)
        {
            // Data shorter than 12 bytes is rejected; longer data is accepted, and only its first
            // 12 bytes are read.
            if (data == null || data.Length < ackHeaderLength)
            {
                return false;
            }
            blockId = BitConverter.ToUInt64(data, 0);
            indexOfSubpackage = BitConverter.ToUInt32(data, 8);
            return true;
        }
        #region private functor
        private MultiSortedList<uint, byte[]> SubPackage(byte[] blockData, ulong blockId, uint subPackageSize)
        {
            MultiSortedList<uint, byte[]> subpackageList = new MultiSortedList<uint, byte[]>();
            // Null or empty data, or a size of zero, yields an empty list, so the block has
            // nothing to send.
            if (blockData != null && blockData.Length > 0 && subPackageSize > 0)
            {
                using (MemoryStream stream = new MemoryStream(blockData))
                {
                    stream.Seek(0, SeekOrigin.Begin);
                    // Ceiling division: 3000 bytes at 1450 per subpackage gives 2 full subpackages
                    // plus 1 for the 100-byte remainder, so 3; 2900 bytes gives exactly 2.
                    uint sumSubpackage = (uint)(blockData.Length / subPackageSize + ((blockData.Length % subPackageSize) > 0 ? 1 : 0));
                    byte[] data = null;
                    uint i = 0;
                    // Every subpackage except the last carries a full subPackageSize of payload;
                    // the last takes whatever remains, which is a full chunk when the length
                    // divides evenly.
                    for (; i < sumSubpackage - 1; i++)
                    {
                        //每个子包的大小 header+size
                        data = new byte[headerLength + subPackageSize];
                        //block编号：8个字节
                        Buffer.BlockCopy(BitConverter.GetBytes(blockId), 0, data, 0, 8);
                        //子包总数量：4个字节
                        Buffer.BlockCopy(BitConverter.GetBytes(sumSubpackage), 0, data, 8, 4);
                        //子包编号：4个字节
                        Buffer.BlockCopy(BitConverter.GetBytes(i), 0, data, 12, 4);
                        // Each read advances the stream, so the next subpackage continues where
                        // this one ended.
                        stream.Read(data, headerLength, (int)subPackageSize);
                        subpackageList.Add(i, data);
                    }
                    //最后一个数据包
                    data = new byte[headerLength + (stream.Length - stream.Position)];
                    Buffer.BlockCopy(BitConverter.GetBytes(blockId), 0, data, 0, 8);
                    Buffer.BlockCopy(BitConverter.GetBytes(sumSubpackage), 0, data, 8, 4);
                    Buffer.BlockCopy(BitConverter.GetBytes(i), 0, data, 12, 4);
                    stream.Read(data, headerLength, (int)(stream.Length - stream.Position));
                    subpackageList.Add(i, data);
                }
            }
            return subpackageList;
        }
        #endregion

        #region construct
        /// <summary>
        /// 创建一个Datagram块
        /// </summary>
        /// <param name="blockId">块的ID</param>
        /// <param name="blockData">块数据</param>
        /// <param name="subpackageSize">子包大小</param>
        /// <param name="targetAddr">目标地址</param>
        public DatagramSubpackageInfo(ulong blockId, byte[] blockData, uint subpackageSize, IPEndPoint targetAddr)
        {
            toSendSubpackageList = SubPackage(blockData, blockId, subpackageSize);
            this.targetAddr = targetAddr;
        }

        #endregion construct
    }
}
