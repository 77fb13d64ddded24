/*
 * Reassembles one block on the receiving side from numbered subpackages, and parses and builds the
 * datagram formats that both sides use. A subpackage starts with a 16-byte header (block id in
 * bytes 0–7, subpackage count in 8–11, index in 12–15), followed by its payload; an ack is 12
 * bytes, the block id then the index. ResolveSubpackage splits a datagram, and AddSubpackage
 * stores the payload under its index after checking that it belongs to this block.
 * IsCompletePackage tests that every index from zero up to the count is present, and
 * PackageContent then joins the payloads in index order.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace MireRa.NetTask.Udp
{
    /// <summary>
    /// 一个数据包信息
    /// </summary>
    class DatagramPackageInfo
    {
        #region field
        /// <summary>
        /// A datagram must be longer than this to carry any payload, so ResolveSubpackage rejects
        /// one of exactly 16 bytes.
        /// </summary>
        private const ushort headerLength = 16;
        /// <summary>
        /// 头部长度
        /// </summary>
        private const ushort ackHeaderLength = 12;
        /// <summary>
        /// block编号
        /// </summary>
        private ulong blockId;
        /// <summary>
        /// 数据包数量
        /// </summary>
        private uint sumOfSubpackage;
        /// <summary>
        /// Payloads keyed by subpackage index; AddSubpackage keeps at most one entry per index, so
        /// the first copy of a retransmitted subpackage is the one kept.
        /// </summary>
        private MultiSortedList<uint, byte[]> hasReceivedSubpackageList;

        /// <summary>
        /// 已收到的子包列表
        /// </summary>
        public MultiSortedList<uint, byte[]> HasReceivedSubpackageList
        {
            get { return hasReceivedSubpackageList; }
        }
        private IPEndPoint sourceAddr;

        public IPEndPoint SourceAddr
        {
            get { return sourceAddr; }
        }
        /// <summary>
        /// 阻塞块Id
        /// </summary>
        public ulong BlockId
        {
            get { return blockId; }
        }

        public uint SumOfSubpackage
        {
            get { return sumOfSubpackage; }
        }

        /// <summary>
        /// 判断是否已收到完整包
        /// </summary>
        public bool IsCompletePackage
        {
            get
            {
                // Fewer stored indices than the count means at least one is missing, which answers
                // without probing each index; with a count of zero this reports complete.
                uint[] indexArray = hasReceivedSubpackageList.KeyList.ToArray();
                if (indexArray == null || indexArray.Length < sumOfSubpackage)
                {
                    return false;
                }
                bool result = true;
                for (uint i = 0; i < sumOfSubpackage; i++)
                {
                    if (!hasReceivedSubpackageList.IsExsit(i))
                    {
                        result = false;
                        break;
                    }
                }
                return result;
            }
        }
        private byte[] packageContent;
        /// <summary>
        /// 数据包数据
        /// </summary>
        public byte[] PackageContent
        {
            get
            {
                // Built once, on the first read after completion, and then cached; before
                // completion this returns null. For subpackages of 1450, 1450 and 100 bytes the
                // result is 3000 bytes in index order.
                if (packageContent == null && IsCompletePackage)
                {
                    byte[] content = null;
                    using (MemoryStream dataStream = new MemoryStream())
                    {
                        dataStream.Seek(0, SeekOrigin.Begin);
                        for (uint i = 0; i < sumOfSubpackage; i++)
                        {
                            byte[] packageData = hasReceivedSubpackageList[i];
                            if (packageData != null && packageData.Length > 0)
                            {
                                dataStream.Write(packageData, 0, packageData.Length);
                            }
                        }
                        content = dataStream.ToArray();
                    }

                    packageContent = content;
                }

                return packageContent;
            }
        }

        #endregion field

        public static byte[] CreateAckData(ulong blockId, uint indexOfSubpackage)
        {
            byte[] ackData = new byte[ackHeaderLength];
            // Both fields use BitConverter's machine byte order, matching how ResolveHeader reads
            // them back.
            Buffer.BlockCopy(BitConverter.GetBytes(blockId), 0, ackData, 0, 8);
            Buffer.BlockCopy(BitConverter.GetBytes(indexOfSubpackage), 0, ackData, 8, 4);
            return ackData;
        }
        /// <summary>
        /// 创建一个新的包
        /// </summary>
        /// <param name="blockId"></param>
        /// <param name="sumOfSubpackage"></param>
        public DatagramPackageInfo(ulong blockId, uint sumOfSubpackage, IPEndPoint sourceAddr)
        {
            this.blockId = blockId;
            this.sumOfSubpackage = sumOfSubpackage;
            this.sourceAddr = sourceAddr;
            hasReceivedSubpackageList = new MultiSortedList<uint, byte[]>();
        }


        public void AddSubpackage(byte[] subpackageData, IPEndPoint srcAddr)
        {
            //判断数据发送方是否为最初建包时的Ip
            if (!IPEndPointHelper.IsSameIpEndPoint(this.sourceAddr, srcAddr))
            {
                return;
            }
            ulong packageId = 0;
            uint sumOfSubpackage = 0;
            uint indexOfSubpackage = 0;
            byte[] dataContent = null;
            if (ResolveSubpackage(subpackageData, ref packageId, ref sumOfSubpackage, ref indexOfSubpackage, ref dataContent))
            {
                //判断是否是相同类型的包
                if (this.blockId == packageId && this.sumOfSubpackage == sumOfSubpackage
                    && indexOfSubpackage < sumOfSubpackage && !hasReceivedSubpackageList.IsExsit(indexOfSubpackage)
                    && dataContent != null && dataContent.Length > 0)
                {
                    // Only a payload whose header matches this block's id and count, and whose
                    // index is in range, not yet stored and non-empty, reaches here; anything else
                    // is ignored without any signal.
                    hasReceivedSubpackageList.Add(indexOfSubpackage, dataContent);
                }
            }
        }
        public static bool ResolveSubpackage(byte[] subpackageData, ref ulong blockId, ref uint sumOfSubpackage, ref uint indexOfSubpackage, ref byte[] dataContent)
        {
            if (subpackageData == null || subpackageData.Length <= headerLength)
            {
                return false;
            }
            blockId = BitConverter.ToUInt64(subpackageData, 0);
            sumOfSubpackage = BitConverter.ToUInt32(subpackageData, 8);
            indexOfSubpackage = BitConverter.ToUInt32(subpackageData, 12);
            // The payload is everything after the header, copied into its own array, so it does
            // not share the received datagram buffer.
            dataContent = new byte[subpackageData.Length - headerLength];
            Buffer.BlockCopy(subpackageData, headerLength, dataContent, 0, subpackageData.Length - headerLength);
            return true;
        }

    }
}
