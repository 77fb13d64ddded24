/*
 * Holds the receive state for one sender endpoint: blocks still being reassembled, keyed by block
 * id, and the ids of blocks already completed, so that late copies of a finished block are not
 * buffered again. Both lists share one capacity, and the sender's endpoint is kept for the
 * lifetime of the object.
 */
using System.Net;

namespace MireRa.NetTask.Udp
{
    class ClientReceiveBlockDataBuffer
    {
        #region properties
        private MultiSortedList<ulong, DatagramPackageInfo> receiveBuffer;
        private MultiSortedList<ulong, ulong> hasReceivedBlockIdList;

        public MultiSortedList<ulong, DatagramPackageInfo> ReceiveBuffer
        {
            get { return receiveBuffer; }
        }

        public MultiSortedList<ulong, ulong> HasReceivedBlockIdList
        {
            get { return hasReceivedBlockIdList; }
        }
        private IPEndPoint sourceIPEndPoint;

        public IPEndPoint SourceIPEndPoint
        {
            get { return sourceIPEndPoint; }
        }
        #endregion
        public ClientReceiveBlockDataBuffer(uint recvBufferCapacityOfBlockData, IPEndPoint srcIPEndPoint)
        {
            receiveBuffer = new MultiSortedList<ulong, DatagramPackageInfo>(recvBufferCapacityOfBlockData);
            hasReceivedBlockIdList = new MultiSortedList<ulong, ulong>(recvBufferCapacityOfBlockData);
            sourceIPEndPoint = srcIPEndPoint;
        }
    }

}
